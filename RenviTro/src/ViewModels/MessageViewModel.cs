/*
 * Holds one message for binding, filled either from a message DTO or from a notification. The
 * optional long-press command is created by the base constructor, which both filling constructors
 * call first. The SentAt and ContactImageUri setters also raise notifications for the values
 * derived from them, DateText and ShowContactImage, so bound views refresh those too.
 * SetMessagePropertiesFromNotification can also overwrite an existing instance, and SetRead marks
 * it read.
 */
using System;
using Favorite.Platform.Dtos;
using RenviTro.Helpers;
using Prism.Commands;
using StaffingDTO.Common;

namespace RenviTro.ViewModels
{
    public class MessageViewModel : ExtendedBindableBase
    {
        #region private backing fields

        private bool _showMessageViewOverlay;
        private string _messageText;
        private bool _isSender;
        private bool _isRead;
        private bool _isArchived;
        private Uri _contactImageUri;
        private DateTime _sentAt;

        #endregion

        public int Id { get; set; }

        public bool ShowMessageViewOverlay
        {
            get => _showMessageViewOverlay;
            set => SetProperty(ref _showMessageViewOverlay, value);
        }

        public string MessageText
        {
            get => _messageText;
            set => SetProperty(ref _messageText, value);
        }

        public bool IsSender
        {
            get => _isSender;
            set => SetProperty(ref _isSender, value);
        }

        public bool IsRead
        {
            get => _isRead;
            set => SetProperty(ref _isRead, value);
        }

        public bool IsArchived
        {
            get => _isArchived;
            set => SetProperty(ref _isArchived, value);
        }

        public Uri ContactImageUri
        {
            get => _contactImageUri;
            set
            {
                SetProperty(ref _contactImageUri, value);
                // This is raised even when SetProperty finds the value unchanged, keeping
                // ShowContactImage in step with ContactImageUri.
                RaisePropertyChanged("ShowContactImage");
            }
        }

        public bool ShowContactImage => ContactImageUri != null;

        public DateTime SentAt
        {
            get => _sentAt;
            set
            {
                SetProperty(ref _sentAt, value);
                // DateText has no setter of its own, so this notification is what makes bound text
                // follow a new SentAt.
                RaisePropertyChanged("DateText");
            }
        }

        /// <summary>
        /// Formats the local-time form of SentAt.
        /// </summary>
        public string DateText => SentAt.ToLocalTime().FormatDateTextForMessage();

        public DelegateCommand<object> MessageLongPressedCommand { get; set; }

        public MessageViewModel(
            Action<object> messageLongPressedAction = null)
        {
            if (messageLongPressedAction != null)
            {
                MessageLongPressedCommand = new DelegateCommand<object>(messageLongPressedAction);
            }
        }

        public MessageViewModel(
            MessageDto message,
            Action<object> messageLongPressedAction = null,
            Uri contactImageUri = null)
            : this(messageLongPressedAction)
        {
            if (message == null)
                throw new ArgumentNullException("MessageDto was null.");

            Id = message.Id;
            // A null uri, the default, makes ShowContactImage false.
            ContactImageUri = contactImageUri;
            SentAt = message.SentAt;
            IsRead = message.IsRead;
            IsSender = message.IsSender;
            IsArchived = message.IsArchived;
            MessageText = message.Body;
        }

        public MessageViewModel(NotificationData notification, Action<object> messageLongPressedAction = null)
            : this(messageLongPressedAction)
        {
            if (notification == null)
                throw new ArgumentNullException("MessageDto was null.");

            SetMessagePropertiesFromNotification(notification);
        }

        /// <summary>
        /// SentAt.Value throws InvalidOperationException when the notification carries no send
        /// time. The read and sender flags are forced to false, and IsArchived and ContactImageUri
        /// keep whatever values they already had.
        /// </summary>
        public void SetMessagePropertiesFromNotification(NotificationData notification)
        {
            Id = notification.MessageId;
            MessageText = notification.Message;
            SentAt = notification.SentAt.Value;
            IsRead = false;
            IsSender = false;
        }

        public void SetRead()
        {
            IsRead = true;
        }
    }
}
