using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Favorite.Platform.Dtos
{
    /// <summary>
    /// A push notification as the app handles it. Every member is a settable property, so the
    /// object survives the JSON round trip of the "pushdata" intent extra and a tapped
    /// notification still carries its deep link.
    /// </summary>
    public class NotificationData
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string NotificationSubTitle { get; set; }
        public string SubText { get; set; }
        public NotificationType NotificationType { get; set; }

        /// <summary>
        /// True only when the notification came as an FCM data message with at least one field.
        /// </summary>
        public bool HasData { get; set; }

        public int SenderId { get; set; }
        public int MessageId { get; set; }
        public DateTime? SentAt { get; set; }
        public string SearchType { get; set; }
        public string SavedSearchId { get; set; }
        public string[] OrderIds { get; set; }

        public NotificationData()
        {
        }

        /// <summary>
        /// From the fields of an FCM data message. Keys are the property names, in any casing;
        /// NotificationType is a member name or its number, SentAt an ISO 8601 time (read as UTC
        /// when it has no zone), OrderIds a comma-separated list. Unknown keys and
        /// values that do not parse are ignored.
        /// </summary>
        public NotificationData(IDictionary<string, string> data)
        {
            if (data == null || data.Count == 0)
            {
                return;
            }

            var fields = new Dictionary<string, string>(data, StringComparer.OrdinalIgnoreCase);

            HasData = true;
            Title = Field(fields, nameof(Title));
            Message = Field(fields, nameof(Message));
            NotificationSubTitle = Field(fields, nameof(NotificationSubTitle));
            SubText = Field(fields, nameof(SubText));
            SearchType = Field(fields, nameof(SearchType));
            SavedSearchId = Field(fields, nameof(SavedSearchId));

            if (Enum.TryParse(Field(fields, nameof(NotificationType)), true, out NotificationType type))
            {
                NotificationType = type;
            }

            if (int.TryParse(Field(fields, nameof(SenderId)), NumberStyles.Integer, CultureInfo.InvariantCulture, out var senderId))
            {
                SenderId = senderId;
            }

            if (int.TryParse(Field(fields, nameof(MessageId)), NumberStyles.Integer, CultureInfo.InvariantCulture, out var messageId))
            {
                MessageId = messageId;
            }

            if (DateTime.TryParse(Field(fields, nameof(SentAt)), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var sentAt))
            {
                SentAt = sentAt;
            }

            var orderIds = Field(fields, nameof(OrderIds));
            if (!string.IsNullOrWhiteSpace(orderIds))
            {
                OrderIds = orderIds.Split(',').Select(id => id.Trim()).Where(id => id.Length > 0).ToArray();
            }
        }

        /// <summary>
        /// From a notification message, which has only a title and a body and no data.
        /// </summary>
        public NotificationData(string title, string body)
        {
            Title = title;
            Message = body;
        }

        private static string Field(IDictionary<string, string> fields, string key)
        {
            return fields.TryGetValue(key, out var value) ? value : null;
        }
    }
}
