/*
 * Wraps one conversation entry for a message list. The DTO constructor takes the first message as
 * the one shown. With a single contact it wraps that contact; otherwise it builds a
 * comma-separated recipient list and marks the entry as a mass conversation. FullName, Client and
 * ImageUri read from Contact when there is one, and fall back to group values when Contact is
 * null. Tap and long-press commands exist only when the caller passes the matching actions.
 */
using System;
using System.Linq;
using RenviTro.Extensions;
using RenviTro.Helpers;
using Prism.Commands;
using StaffingDTO.Common;

namespace RenviTro.ViewModels
{
    public class MessageGroupViewModel : ExtendedBindableBase
    {
        #region private backing fields

        private bool _conversationIsArchived;
        private string recipients;

        private ContactViewModel _contact;
        private MessageViewModel _message;

        #endregion

        public bool ConversationIsArchived
        {
            get => _conversationIsArchived;
            set => SetProperty(ref _conversationIsArchived, value);
        }

        /// <summary>
        /// The prefix follows direction: IsSender true reads "Sent ...", false reads "Received
        /// ...". SentAt is turned into local time before formatting. The text reads Message, which
        /// only the DTO constructor sets.
        /// </summary>
        public string DateText => $"{(Message.IsSender ? "Sent" : "Received")} {Message.SentAt.ToLocalTime().FormatDateTextForMessageGroup()}";

        public bool IsMassConversation { get; private set; } = false;

        public string FullName
        {
            get
            {
                return Contact == null ? recipients : Contact.FullName;
            }
        }

        public string Client => Contact == null ? "Group Message" : Contact.Client;

        public bool IsEnabled => _contact == null || _contact.IsEnabled;

        public Uri ImageUri => Contact == null ? new Uri("http://images.example/public/group-message.png") : Contact.ImageUri;

        public ContactViewModel Contact
        {
            get => _contact;
            set => SetProperty(ref _contact, value);
        }

        public MessageViewModel Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public DelegateCommand<object> MessageGroupTappedCommand { get; set; }

        public DelegateCommand<object> MessageGroupLongPressedCommand { get; set; }

        public MessageGroupViewModel()
        {
        }

        public MessageGroupViewModel(
            MessageContactDto<ContactDetailsDto> messageContact,
            Action<object> messageGroupTappedAction = null,
            Action<object> messageGroupLongPressedAction = null)
        {
            if (messageContact == null)
                throw new ArgumentNullException("MessageContactDto was null.");            
            
            // First() throws InvalidOperationException when Messages is empty, so the DTO needs at
            // least one message.
            Message = new MessageViewModel(messageContact.Messages.First());
            // A null IsArchivedConversation counts as not archived.
            ConversationIsArchived = messageContact.IsArchivedConversation.HasValue && messageContact.IsArchivedConversation.Value;
            // Only exactly one contact produces a Contact. Zero contacts also take the else
            // branch, where string.Join yields an empty recipients string and the entry still
            // counts as mass.
            if (messageContact.Contacts.Count == 1)
            {
                Contact = new ContactViewModel(messageContact.Contacts.First());
            }
            else
            {
                // Each contact adds its formatted first name, so three contacts give three names
                // separated by a comma and a space.
                recipients = string.Join(", ", messageContact.Contacts.Select(s => s.FirstName.FirstCharToUpper()).ToList());
                IsMassConversation = true;
            }

            // With no action given, the matching command stays null.
            if (messageGroupTappedAction != null)
            {
                MessageGroupTappedCommand = new DelegateCommand<object>(messageGroupTappedAction);
            }

            if (messageGroupLongPressedAction != null)
            {
                MessageGroupLongPressedCommand = new DelegateCommand<object>(messageGroupLongPressedAction);
            }
        }

        public MessageGroupViewModel(ContactViewModel contact)
        {
            Contact = contact;
        }
    }
}
