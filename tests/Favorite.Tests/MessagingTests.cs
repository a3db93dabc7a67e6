using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using StaffingApiServer;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// Messages and contacts on the phone stand-in: the conversation list and its filters, a
    /// thread, a new conversation from the contacts, and message pushes in front and in the
    /// background. The seed holds conversations with Dana Whitfield (401, one unread), Marcus Cole
    /// (402, one unread), Alicia Gomez (405) and an archived one with Priya Natarajan (403).
    /// </summary>
    [Collection(DeviceSession.Collection)]
    public class MessagingTests
    {
        /// <summary>Signs in and opens Messages from the calendar's toolbar.</summary>
        static string OpenMessages(DeviceSession phone)
        {
            // Signing in has to come first, because the Messaging tap is issued from the screen
            // that login leaves open.
            phone.LogIn();
            return phone.Run("tap Messaging");
        }

        /// <summary>The tap handle of the conversation row (or contact row) that shows the name.</summary>
        static string Row(string screen, string name)
        {
            // Matches a handle line such as "[7] tap:" or "[7] row:", then a newline, indentation
            // and the name, and captures the digits; the name is escaped so that regex characters
            // in it are matched literally.
            var match = Regex.Match(screen, @"\[(\d+)\] (?:tap|row):\s*\n\s*" + Regex.Escape(name));
            // Failing here prints the whole screen, which shows the row layout the pattern did not
            // find.
            Assert.True(match.Success, name + " is not on the screen:\n" + screen);
            return match.Groups[1].Value;
        }

        /// <summary>A message from a contact as the server stores it, and the FCM push that
        /// announces it.</summary>
        static string Arrives(DeviceSession phone, int contactId, string body, string title)
        {
            // The message is added under the store's Gate, and the finally releases the Gate even
            // if adding fails, so server requests running at the same time do not read the list
            // while the id is taken and the row added.
            var store = phone.Server.Store;
            store.Gate.Wait();
            int id;
            try
            {
                id = store.NextId();
                // The row is stored unread and unarchived, with SentAt in local time as
                // Store.Local gives it.
                store.A("Messages").Add(new JsonObject
                {
                    ["Id"] = id, ["ContactId"] = contactId, ["Body"] = body, ["SentAt"] = Store.Local(DateTime.Now),
                    ["IsSender"] = false, ["IsRead"] = false, ["IsArchived"] = false
                });
            }
            finally
            {
                store.Gate.Release();
            }

            // Only the command text is built here; the push is not delivered until the caller
            // passes it to Run, but the message is already stored when this returns. SentAt is
            // sent as UTC round-trip text, and both ids are sent as strings.
            return "push " + new JsonObject
            {
                ["NotificationType"] = "NewMessage", ["SenderId"] = contactId.ToString(), ["MessageId"] = id.ToString(),
                ["Message"] = body, ["SentAt"] = DateTime.UtcNow.ToString("o"), ["Title"] = title
            }.ToJsonString();
        }

        /// <summary>
        /// Returns null when no message has this body and throws when more than one does, so each
        /// test must use message bodies that are not already in the store.
        /// </summary>
        static JsonObject Message(DeviceSession phone, string body) =>
            phone.Server.Store.All("Messages").SingleOrDefault(m => m.Str("Body") == body);

        [Fact]
        public void ConversationsShowAndFilterByNameUnreadAndArchived()
        {
            using var phone = DeviceSession.Start();

            var screen = OpenMessages(phone);
            Assert.Contains("Marcus Cole", screen);
            Assert.Contains("Dana Whitfield", screen);
            Assert.Contains("Alicia Gomez", screen);
            // Archived conversations stay off the list until the archived filter is turned on.
            Assert.DoesNotContain("Priya Natarajan", screen);

            // The lowercase query still finds the contact, so the name filter ignores case.
            screen = phone.Run("type Contact dana");
            Assert.Contains("Dana Whitfield", screen);
            Assert.DoesNotContain("Marcus Cole", screen);

            // The search is cleared first; otherwise the name filter would still apply together
            // with the unread filter.
            screen = phone.Run("tap md-clear", "tap Filter Messages", "toggle Show Unread Messages Only");
            Assert.Contains("Marcus Cole", screen);
            Assert.DoesNotContain("Alicia Gomez", screen);

            // Unread-only is turned off first, so that only the archived filter decides what is
            // listed.
            screen = phone.Run("toggle Show Unread Messages Only", "toggle Show Archived Conversations");
            Assert.Contains("Priya Natarajan", screen);
            Assert.Contains("ARCHIVED", screen);
        }

        [Fact]
        public void HoldingAConversationOrAMessageArchivesIt()
        {
            using var phone = DeviceSession.Start();
            var screen = OpenMessages(phone);

            // Holding a row opens a dialog that the answer command replies to; the check after it
            // requires every stored message with that contact to be archived, not just one.
            screen = phone.Run("hold " + Row(screen, "Dana Whitfield"), "answer Archive");
            Assert.DoesNotContain("Dana Whitfield", screen);
            Assert.All(phone.Server.Store.All("Messages").Where(m => m.Int("ContactId") == 401), m => Assert.Equal(true, m.Bool("IsArchived")));

            // Holding a single message inside a thread archives only that message, and the stored
            // row is checked as well as the screen.
            screen = phone.Run("tap " + Row(screen, "Marcus Cole"), "hold Thanks Marcus!", "answer Archive");
            Assert.DoesNotContain("Thanks Marcus!", screen);
            Assert.Equal(true, Message(phone, "Thanks Marcus!").Bool("IsArchived"));
        }

        [Fact]
        public void ThreadOpensReadsAndSendsAReplyButNotAnEmptyOne()
        {
            using var phone = DeviceSession.Start();
            var screen = OpenMessages(phone);

            screen = phone.Run("tap " + Row(screen, "Dana Whitfield"));
            Assert.Contains("# Dana Whitfield", screen);
            Assert.Contains("Nights, three 12s a week.", screen);
            // Opening the thread marks the seeded unread message as read on the server.
            Assert.Equal(true, phone.Server.Store.Find("Messages", "Id", 814).Bool("IsRead"));
            // The send button is disabled while the editor is empty.
            Assert.Contains("ic_send_message_disabled.png  (disabled)", screen);
            // The row count taken before sending shows that exactly one message is added.
            var stored = phone.Server.Store.A("Messages").Count;

            screen = phone.Run("type MessageThreadPage_MessageEditor Yes, please submit me.", "tap MessageThreadPage_SendMessageButton");

            Assert.Contains("Yes, please submit me.", screen);
            Assert.Equal(401, Message(phone, "Yes, please submit me.").Int("ContactId"));
            Assert.Equal(stored + 1, phone.Server.Store.A("Messages").Count);
            // The editor is cleared after sending, so the button is disabled again.
            Assert.Contains("ic_send_message_disabled.png  (disabled)", screen);
            // The device refuses a tap on a disabled control with this exception, and the count
            // after it shows that nothing was sent.
            Assert.Throws<AndroidDevice.DeviceCommandException>(() => phone.Run("tap MessageThreadPage_SendMessageButton"));
            Assert.Equal(stored + 1, phone.Server.Store.A("Messages").Count);
        }

        [Fact]
        public void NewConversationStartsFromContacts()
        {
            using var phone = DeviceSession.Start();
            OpenMessages(phone);

            // The add icon opens the contact picker, and typing narrows it to the contact whose
            // only conversation is archived.
            var screen = phone.Run("tap ic_add_white.png", "type Contact priya");
            Assert.Contains("# New Conversation", screen);
            screen = phone.Run("tap " + Row(screen, "Priya Natarajan"), "type MessageThreadPage_MessageEditor Can I pick up Friday?",
                "tap MessageThreadPage_SendMessageButton");
            Assert.Contains("# Priya Natarajan", screen);
            Assert.Equal(403, Message(phone, "Can I pick up Friday?").Int("ContactId"));

            // Going back lands on the conversation list, which now shows the new message.
            screen = phone.Run("back");
            Assert.Contains("# Messages", screen);
            Assert.Contains("Can I pick up Friday?", screen);
        }

        [Fact]
        public void PushWhileTheThreadIsOpenShowsInItWithoutANotification()
        {
            using var phone = DeviceSession.Start();
            var screen = OpenMessages(phone);
            phone.Run("tap " + Row(screen, "Dana Whitfield"));

            // Arrives is evaluated before Run executes, so the message is already stored when the
            // push arrives while this contact's thread is open.
            screen = phone.Run(Arrives(phone, 401, "I submitted you for the contract.", "Dana Whitfield"), "notifications");

            Assert.Contains("I submitted you for the contract.", screen);
            Assert.Contains("tray: (empty)", screen);
            // The message is shown in the open thread and is marked read in the store, and no
            // notification is posted.
            Assert.Equal(true, Message(phone, "I submitted you for the contract.").Bool("IsRead"));
        }

        [Fact]
        public void PushOnTheMessagesListRefreshesIt()
        {
            using var phone = DeviceSession.Start();
            OpenMessages(phone);

            // The wait gives the list time to reload after the push.
            var screen = phone.Run(Arrives(phone, 405, "Your direct deposit is set up.", "Alicia Gomez"), "wait 500");

            Assert.Contains("Your direct deposit is set up.", screen);
            // The conversation that just received a message must now be listed above a
            // conversation that had an unread message in the seed.
            Assert.True(screen.IndexOf("Alicia Gomez", StringComparison.Ordinal) < screen.IndexOf("Marcus Cole", StringComparison.Ordinal));
        }

        [Fact]
        public void PushInTheBackgroundPostsANotificationThatOpensTheThread()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();

            // "sleep" puts the app in the background before the push is delivered; the tray entry
            // reads "sender: body".
            var screen = phone.Run("sleep", Arrives(phone, 402, "Timecards are due today.", "Marcus Cole"), "notifications");
            Assert.Contains("Marcus Cole: Timecards are due today.", screen);

            // Opening the first tray entry takes the user to the sender's thread, and afterwards
            // the tray is empty.
            screen = phone.Run("open 1");
            Assert.Contains("# Marcus Cole  [", screen);
            Assert.Contains("Timecards are due today.", screen);
            Assert.Contains("tray: (empty)", phone.Run("notifications"));
        }

        [Fact]
        public void PushFromAnotherContactStaysOutOfTheOpenThreadAndIsNotified()
        {
            using var phone = DeviceSession.Start();
            var screen = OpenMessages(phone);
            phone.Run("tap " + Row(screen, "Dana Whitfield"));

            // The push comes from a different contact than the one whose thread is open.
            screen = phone.Run(Arrives(phone, 402, "Can you take Saturday?", "Marcus Cole"), "notifications");

            Assert.Contains("# Dana Whitfield", screen);
            Assert.Contains("Marcus Cole: Can you take Saturday?", screen);
            // Thread messages are drawn on their own indented lines, so this checks that the body
            // appears only in the tray entry and not in the open thread.
            Assert.DoesNotContain("\n  Can you take Saturday?", screen);
        }

        [Fact]
        public void MessagesOfflineShowTheAppsError()
        {
            using var phone = DeviceSession.Start();
            phone.LogIn();

            // With the phone offline, loading the list fails and the app shows its error dialog;
            // once the dialog is dismissed, the empty state is shown.
            var screen = phone.Run("offline", "tap Messaging");

            Assert.Contains("Unable to load your messages, please try again.", screen);
            Assert.Contains("No Messages Found", phone.Run("answer OK"));
        }
    }
}
