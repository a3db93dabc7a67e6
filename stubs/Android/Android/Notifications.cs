// Stands in for the Android platform (Android.App notifications and pending intents of
// Mono.Android), written from the app's calls: what is posted stays in the stand-in's tray (one
// list for the phone) until cancelled or opened; opening fires its PendingIntent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Service.Notification;
using Android.StandIn;

namespace Android.App
{
    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 0x10,
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public const string ExtraSubText = "android.subText";

        public string ChannelId { get; internal set; }
        public int Icon { get; internal set; }
        public long When { get; internal set; }
        public NotificationFlags Flags { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public Bundle Extras { get; } = new Bundle();

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) { notification.Icon = icon; return this; }

            public Builder SetContentTitle(string title) { notification.Extras.PutString(ExtraTitle, title); return this; }

            public Builder SetContentText(string text) { notification.Extras.PutString(ExtraText, text); return this; }

            public Builder SetSubText(string text) { notification.Extras.PutString(ExtraSubText, text); return this; }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.Flags = autoCancel ? notification.Flags | NotificationFlags.AutoCancel : notification.Flags & ~NotificationFlags.AutoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Notification Build()
            {
                var built = new Notification
                {
                    ChannelId = notification.ChannelId,
                    Icon = notification.Icon,
                    When = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    Flags = notification.Flags,
                    ContentIntent = notification.ContentIntent,
                };
                foreach (var key in notification.Extras.KeySet())
                    built.Extras.PutString(key, notification.Extras.GetString(key));
                return built;
            }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
    }

    /// <summary>The phone's notification tray. Notify replaces an entry with the same tag and id;
    /// from API 26 a notification whose channel was never created is dropped (and logged).</summary>
    public class NotificationManager : Java.Lang.Object
    {
        static readonly object gate = new object();
        static readonly List<StatusBarNotification> tray = new List<StatusBarNotification>();
        static readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        static readonly NotificationManager instance = new NotificationManager();

        NotificationManager() { }

        public static NotificationManager FromContext(Context context) => instance;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A second channel with the same id replaces the first one whole here; Android keeps
            // the existing channel, updates only its name and description, and may lower its
            // importance.
            lock (gate)
                channels[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (gate)
                return channels.TryGetValue(channelId ?? "", out var channel) ? channel : null;
        }

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        public void Notify(string tag, int id, Notification notification)
        {
            if ((int)Build.VERSION.SdkInt >= 26 && GetNotificationChannel(notification.ChannelId) == null)
            {
                AndroidSystem.WriteLog("NotificationService: No Channel found for pkg=" + AndroidSystem.Package.PackageName + ", channelId=" + notification.ChannelId + ", id=" + id + "; notification not posted");
                return;
            }
            // Neither a missing small icon nor, from API 33, a missing notification permission
            // stops the post here; Android throws IllegalArgumentException for the first and does
            // not show the notification for the second.
            Post(tag, id, notification);
        }

        internal static void Post(string tag, int id, Notification notification)
        {
            lock (gate)
            {
                tray.RemoveAll(n => n.Id == id && n.Tag == tag);
                tray.Add(new StatusBarNotification(AndroidSystem.Package.PackageName, tag, id, notification));
            }
        }

        public void Cancel(int id) => Cancel(null, id);

        public void Cancel(string tag, int id)
        {
            lock (gate)
                tray.RemoveAll(n => n.Id == id && n.Tag == tag);
        }

        public void CancelAll()
        {
            lock (gate)
                tray.Clear();
        }

        /// <summary>The tray, oldest first.</summary>
        public StatusBarNotification[] GetActiveNotifications()
        {
            // This answers at any API level, where Android added getActiveNotifications in API 23.
            lock (gate)
                return tray.ToArray();
        }

        internal static void Remove(StatusBarNotification entry)
        {
            lock (gate)
                tray.Remove(entry);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000,
    }

    /// <summary>
    /// A token for starting an activity later. Pending intents for the same request code and the
    /// same target share one record: UpdateCurrent puts the new extras into it, otherwise the first
    /// extras stay; a OneShot one can be sent once.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly object gate = new object();
        static readonly List<PendingIntent> records = new List<PendingIntent>();

        readonly int requestCode;
        Intent intent;
        bool oneShot;
        bool cancelled;

        PendingIntent(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            this.requestCode = requestCode;
            this.intent = new Intent(intent);
            oneShot = (flags & PendingIntentFlags.OneShot) != 0;
        }

        /// <summary>
        /// The context is ignored and no mutability flag is required, where Android throws
        /// IllegalArgumentException for an app targeting API 31 or later that gives neither
        /// Immutable nor Mutable.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (gate)
            {
                // Only request code, component and action decide a match here; Android's
                // filterEquals also compares data, type, categories and package.
                var existing = records.FirstOrDefault(r => !r.cancelled && r.requestCode == requestCode
                    && r.intent.Component == intent.Component && r.intent.Action == intent.Action);
                if ((flags & PendingIntentFlags.NoCreate) != 0)
                    return existing;
                if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
                {
                    existing.Cancel();
                    existing = null;
                }
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                        existing.intent.ReplaceExtras(intent.Extras);
                    return existing;
                }
                var created = new PendingIntent(requestCode, intent, flags);
                records.Add(created);
                return created;
            }
        }

        /// <summary>A copy of the intent it will send (stand-in: for the device's tray view).</summary>
        public Intent Intent
        {
            get { lock (gate) return new Intent(intent); }
        }

        public void Send()
        {
            Intent toSend;
            lock (gate)
            {
                if (cancelled)
                    throw new CanceledException();
                toSend = new Intent(intent);
                if (oneShot)
                    Cancel();
            }
            toSend.AddFlags(ActivityFlags.NewTask);
            AndroidSystem.Activities.Start(toSend, null);
        }

        public void Cancel()
        {
            lock (gate)
            {
                cancelled = true;
                records.Remove(this);
            }
        }

        public class CanceledException : Java.Lang.Exception
        {
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(string packageName, string tag, int id, Android.App.Notification notification)
        {
            PackageName = packageName;
            Tag = tag;
            Id = id;
            Notification = notification;
            PostTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public string PackageName { get; }
        public string Tag { get; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }
        public long PostTime { get; }
    }
}
