// Stands in for the Android platform: the system side of the phone that a device program drives,
// written from the app's calls. Launching the app, Back and Home, the notification tray, FCM
// delivery and token refresh, open dialogs, the network switch and URIs handed to other apps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Service.Notification;
using Firebase.Iid;
using Firebase.Messaging;
using Xamarin.Essentials;

namespace Android.StandIn
{
    public static class AndroidSystem
    {
        const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        const string InstanceIdEvent = "com.google.firebase.INSTANCE_ID_EVENT";

        static readonly object gate = new object();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<string> log = new List<string>();
        static readonly List<Uri> openedUris = new List<Uri>();
        static readonly Dictionary<Type, Android.App.Service> services = new Dictionary<Type, Android.App.Service>();
        static Application application;
        static PackageIdentity package;

        internal static ActivityStack Activities { get; } = new ActivityStack();

        /// <summary>The application context (created on first use).</summary>
        public static Application ApplicationContext
        {
            get
            {
                lock (gate)
                {
                    if (application == null)
                    {
                        application = new Application();
                        application.Attach(new ContextImpl());
                    }
                    return application;
                }
            }
        }

        /// <summary>The app's identity from its manifest: AndroidManifest.xml beside the program
        /// (or in Properties/ there) unless LoadManifest named another.</summary>
        public static PackageIdentity Package
        {
            get
            {
                lock (gate)
                    return package ??= PackageIdentity.Find();
            }
        }

        public static void LoadManifest(string path)
        {
            lock (gate)
                package = PackageIdentity.FromManifest(path);
        }

        /// <summary>The app's private data folder, the one Xamarin.Essentials' FileSystem uses
        /// (env FAVORITE_DEVICE_DATA, else ~/.local/share/FavoriteDevice).</summary>
        public static string DataDirectory
        {
            get => FileSystem.AppDataDirectory;
            set => FileSystem.AppDataDirectory = value;
        }

        // ---- activities ----

        /// <summary>The app's activities, bottom first.</summary>
        public static IReadOnlyList<Activity> ActivityStack => Activities.Snapshot();

        public static Activity TopActivity => Activities.Snapshot().LastOrDefault();

        /// <summary>True while an activity of the app is resumed.</summary>
        public static bool IsAppInForeground => TopActivity?.State == ActivityState.Resumed;

        /// <summary>The launcher icon: brings the app's task to the front, or starts the
        /// MainLauncher activity of the loaded assemblies. Runs on the UI looper.</summary>
        public static void LaunchApp() => Looper.MainLooper.Post(() =>
        {
            if (Activities.Snapshot().Count > 0)
                Activities.BringToFront();
            else
                Activities.Start(LauncherIntent(), null);
        });

        /// <summary>Starts an activity as the system does (new task).</summary>
        public static void StartActivity(Intent intent)
        {
            intent.AddFlags(ActivityFlags.NewTask);
            Activities.Start(intent, null);
        }

        /// <summary>The Back key: cancels the open dialog, else goes to the top activity.</summary>
        public static void PressBack() => Looper.MainLooper.Post(() =>
        {
            var dialog = TopDialog;
            if (dialog != null)
                dialog.Cancel();
            else
                TopActivity?.OnBackPressed();
        });

        /// <summary>The Home key: the app goes to the background (pause, stop).</summary>
        public static void PressHome() => Looper.MainLooper.Post(Activities.SendToBack);

        public static Type FindMainLauncher()
        {
            var launcher = AppTypes(typeof(Activity)).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return launcher ?? throw new InvalidOperationException("No activity of the loaded assemblies has [Activity(MainLauncher = true)].");
        }

        static Intent LauncherIntent()
        {
            var intent = new Intent(Intent.ActionMain) { Component = FindMainLauncher() };
            return intent.AddFlags(ActivityFlags.NewTask);
        }

        // ---- dialogs ----

        public static IReadOnlyList<Dialog> OpenDialogs
        {
            get { lock (gate) return dialogs.ToList(); }
        }

        public static Dialog TopDialog
        {
            get { lock (gate) return dialogs.LastOrDefault(); }
        }

        internal static void DialogShown(Dialog dialog)
        {
            lock (gate)
                dialogs.Add(dialog);
        }

        internal static void DialogDismissed(Dialog dialog)
        {
            lock (gate)
                dialogs.Remove(dialog);
        }

        // ---- notification tray ----

        public static IReadOnlyList<StatusBarNotification> Tray => NotificationManager.FromContext(null).GetActiveNotifications();

        /// <summary>Taps a tray entry: fires its PendingIntent; an auto-cancel entry goes away.
        /// False if there is no such entry.</summary>
        public static bool OpenNotification(int id, string tag = null)
        {
            var entry = Tray.FirstOrDefault(n => n.Id == id && n.Tag == tag);
            if (entry == null)
                return false;
            if ((entry.Notification.Flags & NotificationFlags.AutoCancel) != 0)
                NotificationManager.Remove(entry);
            entry.Notification.ContentIntent?.Send();
            return true;
        }

        // ---- Firebase Cloud Messaging ----

        /// <summary>
        /// FCM hands a message to the phone. A data message, or any message while the app is in
        /// front, goes to the app's messaging service on a worker thread; the returned task ends
        /// when OnMessageReceived returns (its exception, if any, comes out of the task). A
        /// notification message while the app is in the background is shown in the tray by the
        /// system; opening it launches the MainLauncher activity with "google.message_id" and the
        /// data as extras.
        /// </summary>
        public static Task DeliverMessage(RemoteMessage message)
        {
            var notification = message.GetNotification();
            if (notification != null && !IsAppInForeground)
            {
                var intent = LauncherIntent().PutExtra("google.message_id", message.MessageId);
                if (message.From != null)
                    intent.PutExtra("from", message.From);
                foreach (var pair in message.Data)
                    intent.PutExtra(pair.Key, pair.Value);
                var shown = new Notification.Builder(ApplicationContext, "fcm_fallback_notification_channel")
                    .SetContentTitle(notification.Title)
                    .SetContentText(notification.Body)
                    .SetAutoCancel(true)
                    .SetContentIntent(PendingIntent.GetActivity(ApplicationContext, message.MessageId.GetHashCode(), intent, PendingIntentFlags.OneShot))
                    .Build();
                NotificationManager.Post("FCM-Notification:" + message.MessageId, 0, shown);
                return Task.CompletedTask;
            }
            return Task.Run(() =>
            {
                foreach (var service in AppServices<FirebaseMessagingService>(MessagingEvent))
                    service.OnMessageReceived(message);
            });
        }

        /// <summary>FCM issues a new token: the app's instance-id service hears OnTokenRefresh and
        /// its messaging service OnNewToken, on a worker thread.</summary>
        public static Task RefreshToken()
        {
            string token = FirebaseInstanceId.Instance.Renew();
            return Task.Run(() =>
            {
                foreach (var service in AppServices<FirebaseInstanceIdService>(InstanceIdEvent))
                    service.OnTokenRefresh();
                foreach (var service in AppServices<FirebaseMessagingService>(MessagingEvent))
                    service.OnNewToken(token);
            });
        }

        static IEnumerable<T> AppServices<T>(string action) where T : Android.App.Service
        {
            foreach (var type in AppTypes(typeof(T)))
            {
                if (!type.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                    continue;
                Android.App.Service service;
                lock (gate)
                {
                    if (!services.TryGetValue(type, out service))
                    {
                        service = (Android.App.Service)Activator.CreateInstance(type);
                        service.Attach(ApplicationContext);
                        services[type] = service;
                        service.OnCreate();
                    }
                }
                yield return (T)service;
            }
        }

        static IEnumerable<Type> AppTypes(Type baseType)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly == typeof(AndroidSystem).Assembly)
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                    if (!type.IsAbstract && baseType.IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                        yield return type;
            }
        }

        // ---- network, other apps, log ----

        /// <summary>The phone's network, the same switch as Xamarin.Essentials'
        /// Connectivity.NetworkAccess. Offline, every HTTP request of the app (through
        /// Xamarin.Android.Net.AndroidClientHandler) and every Places query fails.</summary>
        public static bool IsOnline
        {
            get => Connectivity.NetworkAccess != NetworkAccess.None;
            set => Connectivity.NetworkAccess = value ? NetworkAccess.Internet : NetworkAccess.None;
        }

        /// <summary>URIs the app handed to other apps (browser, maps, dialer).</summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get { lock (gate) return openedUris.ToList(); }
        }

        public static event EventHandler<Uri> UriOpened;

        public static void OpenUri(Uri uri)
        {
            lock (gate)
                openedUris.Add(uri);
            UriOpened?.Invoke(null, uri);
        }

        /// <summary>The system log (what the platform reports instead of doing).</summary>
        public static IReadOnlyList<string> Log
        {
            get { lock (gate) return log.ToList(); }
        }

        public static event EventHandler<string> LogWritten;

        internal static void WriteLog(string line)
        {
            lock (gate)
                log.Add(line);
            LogWritten?.Invoke(null, line);
        }
    }
}
