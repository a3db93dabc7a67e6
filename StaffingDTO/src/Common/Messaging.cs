using System;
using System.Collections.Generic;

namespace StaffingDTO.Common
{
    /// <summary>
    /// The contacts a user may message.
    /// </summary>
    public class ContactsDto<T>
    {
        public List<T> Contacts { get; set; }
    }

    /// <summary>
    /// One contact. A null IsEnabled is read as enabled.
    /// </summary>
    public class ContactDetailsDto
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ContactTitle { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Client { get; set; }
        public bool? IsEnabled { get; set; }
    }

    /// <summary>
    /// A conversation: its messages, newest first, and the contacts taking part.
    /// </summary>
    public class MessageContactDto<T>
    {
        public List<MessageDto> Messages { get; set; }
        public List<T> Contacts { get; set; }
        public bool? IsArchivedConversation { get; set; }
    }

    /// <summary>
    /// One message. IsSender is true when the current user sent it.
    /// </summary>
    public class MessageDto
    {
        public int Id { get; set; }
        public string Body { get; set; }
        public DateTime SentAt { get; set; }
        public bool IsSender { get; set; }
        public bool IsRead { get; set; }
        public bool IsArchived { get; set; }
    }

    /// <summary>
    /// A new message and the contact ids it goes to.
    /// </summary>
    public class SendMessageDto
    {
        public string Body { get; set; }
        public List<int> SendTo { get; set; }
    }

    /// <summary>
    /// The id given to a sent message, and an optional note for the sender.
    /// </summary>
    public class SendMessageOutDto
    {
        public int MessageId { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// Message ids to mark read, archived or unarchived; any list may be null.
    /// </summary>
    public class MarkMessageDto
    {
        public List<int> ReadMessageIds { get; set; }
        public List<int> ArchivedMessageIds { get; set; }
        public List<int> UnarchivedMessageIds { get; set; }
    }
}
