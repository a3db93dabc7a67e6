/*
 * Android implementation of the shared push-notification interface: it exposes the Firebase token
 * and builds and posts system notifications from NotificationData. BuildAndPushNotification is
 * shared with the Firebase messaging service, which passes itself as the context, while
 * SendPushNotification passes MainActivity's context. Tapping a notification reopens MainActivity
 * with the data as JSON in the "pushdata" extra, and the notification ID doubles as the
 * PendingIntent request code.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;
using Firebase.Iid;
using Newtonsoft.Json;
using System;

namespace Favorite.BeldeRix.Droid.Services
{
    public class PushNotificationService : IPushNotificationService
    {
        /// <summary>
        /// Returns null when Firebase has no instance or no token yet; GetNativeToken returns the
        /// same value.
        /// </summary>
        public string GetFCMToken() => FirebaseInstanceId.Instance?.Token ?? null;

        public string GetNativeToken() => GetFCMToken();

        public void SendPushNotification(NotificationData notificationData)

        {
            BuildAndPushNotification(notificationData, MainActivity.ActivityContext);
        }

        internal static void BuildAndPushNotification(NotificationData data, Context context)
        {
            try
            {
                var notificationDataJson = JsonConvert.SerializeObject(data);
                var resultIntent = new Intent(context, typeof(MainActivity));
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                resultIntent.PutExtra("pushdata", notificationDataJson);

                // New-message notifications use the sender's ID, so a later message from the same
                // sender replaces the earlier one; other types use the current thread's CPU time
                // in milliseconds cast to int, which usually gives a fresh ID each time.
                var pendingActivityId = (int)(data.NotificationType == NotificationType.NewMessage ? data.SenderId :
                    SystemClock.CurrentThreadTimeMillis());

                PendingIntent resultPendingIntent;
                Notification.Builder notificationBuilder;

                // API level 26 and above requires a channel ID for the builder, and only this
                // branch adds the Immutable flag.
                if ((int)Build.VERSION.SdkInt >= 26)
                {
                    var flags = (PendingIntentFlags.UpdateCurrent | PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
                    resultPendingIntent = PendingIntent.GetActivity(context, pendingActivityId, resultIntent, flags);
                    notificationBuilder = new Notification.Builder(context, MainActivity.DEFAULT_NOTIFICATION_CHANNEL_ID);
                }
                else
                {
                    var flags = (PendingIntentFlags.UpdateCurrent | PendingIntentFlags.OneShot);
                    resultPendingIntent = PendingIntent.GetActivity(context, pendingActivityId, resultIntent, flags);
                    notificationBuilder = new Notification.Builder(context);
                }
                notificationBuilder
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetContentTitle(data.Title)
                    .SetContentText(data.Message)
                    .SetSubText(data.NotificationSubTitle)
                    .SetAutoCancel(true)
                    .SetContentIntent(resultPendingIntent);

                var notificationManager = NotificationManager.FromContext(context);
                // Posting with an ID that is already shown replaces that notification, which keeps
                // one new-message notification per sender.
                notificationManager.Notify(pendingActivityId, notificationBuilder.Build());
            }
            catch (Exception ex)
            {
                (global::Xamarin.Forms.Application.Current as App).BuildAndLogError(ex, $"Droid.Services.PushNotificationService.BuildAndPushNotification");
            }
        }

        public void ClearPushNotifications(int notificationId, string key = null)
        {
            // Does nothing before MainActivity has a context, or for IDs of zero or below.
            if (MainActivity.ActivityContext == null || notificationId <= 0)
                return;

            var notificationManager = NotificationManager.FromContext(MainActivity.ActivityContext);
            notificationManager.Cancel(notificationId);
        }
    }
}
