/*
 * Thin wrappers over the messaging endpoints cover contacts, conversation lists, a paged thread
 * read, the unread count, and sending and marking messages. Each method builds its URI from its
 * arguments, calls the inherited GetApiData or PostApiData, and returns the ApiReturnData
 * unchanged. Paging and the archive choice travel only in the URI that ApiEndpointInfo builds.
 */
using Prism.Events;
using RenviTro.Dtos;
using StaffingDTO.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    /// <summary>
    /// Contacts and message threads of the messaging API.
    /// </summary>
    public class MessagingService : ApiServiceBase, IMessagingService
    {
        public MessagingService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        /// <summary>
        /// contactId defaults to 0 and is passed to the URI builder like any other value; what 0
        /// selects is decided there.
        /// </summary>
        public async Task<ApiReturnData<ContactsDto<ContactDetailsDto>>> GetContacts(int contactId = 0)
        {
            return await GetApiData<ContactsDto<ContactDetailsDto>>(ApiEndpointInfo.GetContactsUri(contactId), string.Empty, true);
        }

        public async Task<ApiReturnData<List<MessageContactDto<ContactDetailsDto>>>> GetConversations(bool includeArchived = false)
        {
            return await GetApiData<List<MessageContactDto<ContactDetailsDto>>>(ApiEndpointInfo.GetConversationsUri(includeArchived), string.Empty, true);
        }

        /// <summary>
        /// No bounds are checked on offset and limit here, so the caller has to track the offset
        /// from one page to the next.
        /// </summary>
        public async Task<ApiReturnData<MessageContactDto<ContactDetailsDto>>> GetMessagesForThread(int contactId, int offset, int limit, bool includeArchived = false)
        {
            return await GetApiData<MessageContactDto<ContactDetailsDto>>(ApiEndpointInfo.GetMessagesForThreadUri(contactId, offset, limit, includeArchived), string.Empty, true);
        }

        public async Task<ApiReturnData<int>> GetUnreadMessageCount()
        {
            return await GetApiData<int>(ApiEndpointInfo.GetUnreadMessageCountUri(), string.Empty, true);
        }

        /// <summary>
        /// The DTO is posted as given, with no metadata filled in, and the reply is read as a
        /// SendMessageOutDto.
        /// </summary>
        public async Task<ApiReturnData<SendMessageOutDto>> SendMessage(SendMessageDto sendMessageDto)
        {
            return await PostApiData<SendMessageOutDto>(ApiEndpointInfo.SendMessageUri(), sendMessageDto, true);
        }

        /// <summary>
        /// The reply is read as a plain string.
        /// </summary>
        public async Task<ApiReturnData<string>> MarkMessages(MarkMessageDto markMessageDto)
        {
            return await PostApiData<string>(ApiEndpointInfo.MarkMessageUri(), markMessageDto, true);
        }
    }
}
