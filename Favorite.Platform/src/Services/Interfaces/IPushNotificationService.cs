/*
 * A contract for reading push tokens, sending a notification built from NotificationData, and
 * clearing notifications by id and an optional key.
 */
using Favorite.Platform.Dtos;

namespace Favorite.Platform.Services.Interfaces
{
    public interface IPushNotificationService
    {
        string GetFCMToken();

        string GetNativeToken();

        void SendPushNotification(NotificationData notificationData);

        void ClearPushNotifications(int notificationId, string key = null);
    }
}
