namespace Favorite.Platform.Events
{
    /// <summary>
    /// Sender type of MessagingCenter messages about the app's stored data, e.g. "DeleteCache"
    /// after logout.
    /// </summary>
    public class ApplicationDataEvent
    {
        /// <summary>
        /// Shared sender; subscribers match on this type and the message name.
        /// </summary>
        public static ApplicationDataEvent Instance { get; } = new ApplicationDataEvent();
    }
}
