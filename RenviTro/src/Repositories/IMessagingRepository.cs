/*
 * Contract for messaging: listing contacts and conversations, reading one thread, sending, marking
 * and counting unread messages, built on StaffingDTO.Common types parameterised by
 * ContactDetailsDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using StaffingDTO.Common;

namespace RenviTro.Repositories
{
    public interface IMessagingRepository
    {
        /// <summary>
        /// contactId defaults to 0 when the caller passes none.
        /// </summary>
        Task<RepositoryResult<ContactsDto<ContactDetailsDto>>> GetContactsAsync(int contactId = 0);

        Task<RepositoryResult<List<MessageContactDto<ContactDetailsDto>>>>
            GetConversationsAsync(bool includeArchived = false);

        /// <summary>
        /// Reads one contact's thread in a window given by offset and limit; includeArchived
        /// defaults to false, as in GetConversationsAsync.
        /// </summary>
        Task<RepositoryResult<MessageContactDto<ContactDetailsDto>>>
            GetMessagesForThreadAsync(int contactId, int offset, int limit, bool includeArchived = false);

        Task<RepositoryResult<SendMessageOutDto>> SendMessageAsync(SendMessageDto sendMessageDto);
        Task<RepositoryResult<bool>> MarkMessagesAsync(MarkMessageDto markMessageDto);
        Task<RepositoryResult<int>> GetUnreadMessageCountAsync();
    }
}
