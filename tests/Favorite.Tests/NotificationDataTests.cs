/*
 * Checks that NotificationData built from a push's key/value pairs keeps its type, ids, time, text
 * and deep-link fields after a Newtonsoft JSON round trip, the form in which activities hand a
 * notification on. One message push with camelCase keys and one shift push with PascalCase keys
 * are tested, so both spellings are read.
 */
using System;
using System.Collections.Generic;
using Favorite.Platform.Dtos;
using Newtonsoft.Json;
using Xunit;

namespace Favorite.Tests
{
    public class NotificationDataTests
    {
        /// <summary>
        /// The activities pass a notification on as JSON in the "pushdata" extra; a tapped
        /// notification must still say what it is and where it leads.
        /// </summary>
        private static NotificationData ThroughPushdata(NotificationData data)
        {
            // Serializes and then deserializes, so only what survives JSON reaches the assertions.
            return JsonConvert.DeserializeObject<NotificationData>(JsonConvert.SerializeObject(data));
        }

        [Fact]
        public void DataMessageKeepsTypeSenderAndDeepLinkThroughPushdataJson()
        {
            var message = ThroughPushdata(new NotificationData(new Dictionary<string, string>
            {
                { "notificationType", "NewMessage" },
                { "senderId", "42" },
                { "messageId", "1007" },
                { "sentAt", "2024-03-05T14:30:00Z" },
                { "title", "New message" },
                { "message", "Can you cover Friday?" },
            }));

            Assert.True(message.HasData);
            Assert.Equal(NotificationType.NewMessage, message.NotificationType);
            // The sender and message ids arrive as strings and come back as ints.
            Assert.Equal(42, message.SenderId);
            Assert.Equal(1007, message.MessageId);
            // Converting to UTC keeps the check independent of the local time zone of the test
            // machine.
            Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0, DateTimeKind.Utc), message.SentAt.Value.ToUniversalTime());
            Assert.Equal("Can you cover Friday?", message.Message);

            var shift = ThroughPushdata(new NotificationData(new Dictionary<string, string>
            {
                { "NotificationType", "NewShiftAdded" },
                { "SearchType", "contract" },
                { "SavedSearchId", "17" },
                { "OrderIds", "301, 302" },
                { "SubText", "ICU nights" },
            }));

            Assert.True(shift.HasData);
            Assert.Equal(NotificationType.NewShiftAdded, shift.NotificationType);
            Assert.Equal("contract", shift.SearchType);
            // The saved search id stays a string, unlike the message ids.
            Assert.Equal("17", shift.SavedSearchId);
            // The comma list is split into separate ids with the space removed.
            Assert.Equal(new[] { "301", "302" }, shift.OrderIds);
            Assert.Equal("ICU nights", shift.SubText);
        }
    }
}
