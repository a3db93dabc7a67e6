/*
 * Turns each incoming Firebase message into a NotificationData, lets a foreground app decide
 * whether to handle it itself, and otherwise posts a system notification through
 * PushNotificationService.BuildAndPushNotification. Errors while building or dispatching are
 * logged, and the notification is still attempted from the finally block.
 */
using Android.App;
using Favorite.Platform.Dtos;
using Favorite.BeldeRix.Droid.Services;
using Firebase.Messaging;
using System;


namespace Favorite.BeldeRix.Droid.PushNotification
{
    //Reference: Exported: Is the service to be exported for other apps to use?
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    public class RaltavexFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            bool sendNotification = true;
            NotificationData actionData = null;

            try
            {
                // Data payloads take priority; the title and body of the notification part are
                // used only when the data map is empty.
                if (message.Data.Count > 0)
                    actionData = new NotificationData(message.Data);
                else
                {
                    var notification = message.GetNotification();
                    actionData = new NotificationData(notification.Title, notification.Body);
                }

                // In the foreground the app's handler returns whether a system notification should
                // also be shown.
                if (App.IsRunningInForeground)
                    sendNotification = (global::Xamarin.Forms.Application.Current as App).HandleNotificationWithAppInForeground(actionData);
            }
            catch (Exception ex)
            {
                (global::Xamarin.Forms.Application.Current as App).BuildAndLogError(ex, $"Favorite.BeldeRix.Droid.RaltavexFirebaseMessagingService.OnMessageReceived");
            }
            finally
            {
                // Runs even after an exception was logged, so a failure before the foreground
                // check still falls back to a system notification.
                if (sendNotification)
                    PushNotificationService.BuildAndPushNotification(actionData, this);
            }
        }
    }
}
