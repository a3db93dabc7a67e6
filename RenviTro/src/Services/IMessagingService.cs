/*
 * Declares the messaging calls: the contact list, the conversation list, one paged thread, the
 * unread count, and sending and marking messages.
 */
using RenviTro.Dtos;
using StaffingDTO.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface IMessagingService
    {
        /// <summary>
        /// contactId defaults to 0 when omitted.
        /// </summary>
        Task<ApiReturnData<ContactsDto<ContactDetailsDto>>> GetContacts(int contactId = 0);
        Task<ApiReturnData<List<MessageContactDto<ContactDetailsDto>>>> GetConversations(bool includeArchived = false);
        /// <summary>
        /// offset and limit page the thread; includeArchived defaults to false here and in
        /// GetConversations.
        /// </summary>
        Task<ApiReturnData<MessageContactDto<ContactDetailsDto>>> GetMessagesForThread(int contactId, int offset, int limit, bool includeArchived = false);
        Task<ApiReturnData<int>> GetUnreadMessageCount();
        Task<ApiReturnData<SendMessageOutDto>> SendMessage(SendMessageDto sendMessageDto);
        Task<ApiReturnData<string>> MarkMessages(MarkMessageDto markMessageDto);
    }
}
