/*
 * Wraps each messaging service call in a RepositoryResult, so callers get a status, data and a
 * message instead of an exception. Every method checks connectivity first, then awaits one
 * IMessagingService call and inspects the ApiReturnData it returns. The contacts, conversations,
 * thread and mark calls turn an offline state, API error text or missing data into an exception.
 * The catch block then logs it through ErrorService and replaces the text with a fixed message for
 * the caller. The unread count and send calls copy the API's error text straight onto the result
 * without logging, so only thrown exceptions reach the log.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;
using StaffingDTO.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public class MessagingRepository : BaseRepository, IMessagingRepository
    {
        /// <summary>
        /// Set once in the constructor and used by every method; connectivity and error logging
        /// come from BaseRepository.
        /// </summary>
        private IMessagingService _messagingService;

        public MessagingRepository(ICachedDataService cachedDataService, IErrorService errorService, IConnectivityService connectivityService, IMessagingService messagingService)
            : base(cachedDataService, errorService, connectivityService)
        {
            _messagingService = messagingService;
        }

        /// <summary>
        /// contactId defaults to 0 and is handed to the service unchanged; this repository gives 0
        /// no meaning of its own.
        /// </summary>
        public async Task<RepositoryResult<ContactsDto<ContactDetailsDto>>> GetContactsAsync(int contactId = 0)
        {
            var repoResult = new RepositoryResult<ContactsDto<ContactDetailsDto>>();

            try
            {
                // Offline is thrown rather than returned so it follows the same log-and-fail path
                // as API errors; the resource text only reaches the log, and the caller gets the
                // fixed message set in the catch block.
                if (!ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                ApiReturnData<ContactsDto<ContactDetailsDto>> results = await _messagingService.GetContacts(contactId);

                // Non-blank error text wins over any data, and blank text with null Data is still
                // treated as failure, so Success here always comes with non-null Data.
                if (!string.IsNullOrWhiteSpace(results.ErrorMsg))
                {
                    throw new Exception(results.ErrorMsg);
                }
                else if (results.Data == null)
                {
                    throw new Exception("Failed to retrieve contacts.");
                }

                repoResult.Data = results.Data;
                repoResult.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "MessagingRepository.GetContactsAsync", errorType: ErrorType.Error);
                // Whatever was thrown, whether the network text, the API's own text or the
                // null-data message, the caller receives this one fixed string and the details go
                // only to the log.
                repoResult.ErrorMsg = "Failed to retrieve contacts.";
                repoResult.Status = RepositoryResultStatus.Failure;
                repoResult.Data = null;
            }

            return repoResult;
        }

        /// <summary>
        /// includeArchived is forwarded as is, so by default the service is asked without archived
        /// conversations.
        /// </summary>
        public async Task<RepositoryResult<List<MessageContactDto<ContactDetailsDto>>>> GetConversationsAsync(bool includeArchived = false)
        {
            var repoResult = new RepositoryResult<List<MessageContactDto<ContactDetailsDto>>>();

            try
            {
                if (!ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                ApiReturnData<List<MessageContactDto<ContactDetailsDto>>> results = await _messagingService.GetConversations(includeArchived);

                if (!string.IsNullOrWhiteSpace(results.ErrorMsg))
                {
                    throw new Exception(results.ErrorMsg);
                }
                else if (results.Data == null)
                {
                    throw new Exception("Failed to retrieve messages.");
                }

                repoResult.Data = results.Data;
                repoResult.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "MessagingRepository.GetMessageGroupsAsync", errorType: ErrorType.Error);
                repoResult.ErrorMsg = "Failed to retrieve message groups.";
                repoResult.Status = RepositoryResultStatus.Failure;
                repoResult.Data = null;
            }

            return repoResult;
        }

        /// <summary>
        /// offset and limit are passed through unchanged with no range check here, so any paging
        /// limits are enforced, if at all, by the service.
        /// </summary>
        public async Task<RepositoryResult<MessageContactDto<ContactDetailsDto>>> GetMessagesForThreadAsync(int contactId, int offset, int limit, bool includeArchived = false)
        {
            var repoResult = new RepositoryResult<MessageContactDto<ContactDetailsDto>>();

            try
            {
                if (!ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                ApiReturnData<MessageContactDto<ContactDetailsDto>> results = await _messagingService.GetMessagesForThread(contactId, offset, limit, includeArchived);

                if (!string.IsNullOrWhiteSpace(results.ErrorMsg))
                {
                    throw new Exception(results.ErrorMsg);
                }
                else if(results.Data == null)
                {
                    throw new Exception("GetMessagesForThread API result - data was null. " + results?.ErrorMsg);
                }

                repoResult.Data = results.Data;
                repoResult.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "MessagingRepository.GetMessagesForThreadAsync", errorType: ErrorType.Error);
                repoResult.ErrorMsg = "Failed to retrieve messages for thread.";
                repoResult.Status = RepositoryResultStatus.Failure;
                repoResult.Data = null;
            }

            return repoResult;
        }

        public async Task<RepositoryResult<int>> GetUnreadMessageCountAsync()
        {
            var repoResult = new RepositoryResult<int>();

            try
            {
                if (!ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                ApiReturnData<int> results = await _messagingService.GetUnreadMessageCount();

                // Unlike the calls above, an API error here is not thrown: its text goes to the
                // caller unlogged and the count is set to 0.
                if (!string.IsNullOrWhiteSpace(results.ErrorMsg))
                {
                    repoResult.ErrorMsg = results.ErrorMsg;
                    repoResult.Status = RepositoryResultStatus.Failure;
                    repoResult.Data = 0;
                }
                else
                {
                    // With blank error text the count is taken as returned, since an int result
                    // has no null case to reject.
                    repoResult.Data = results.Data;
                    repoResult.Status = RepositoryResultStatus.Success;
                }
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "MessagingRepository.GetUnreadMessageCountAsync", errorType: ErrorType.Error);
                repoResult.ErrorMsg = "Failed to get unread message count.";
                repoResult.Status = RepositoryResultStatus.Failure;
                // Failure also reports 0, so a caller must check Status to tell a failed lookup
                // from having no unread messages.
                repoResult.Data = 0;
            }

            return repoResult;
        }

        public async Task<RepositoryResult<bool>> MarkMessagesAsync(MarkMessageDto markMessageDto)
        {
            var repoResult = new RepositoryResult<bool>();

            try
            {
                if (!ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                // The string payload is never read; success is judged only by the absence of error
                // text.
                ApiReturnData<string> results = await _messagingService.MarkMessages(markMessageDto);

                if (!string.IsNullOrWhiteSpace(results.ErrorMsg))
                {
                    throw new Exception(results.ErrorMsg);
                }

                // true is the only data on success and false the only data on failure, so Data
                // mirrors Status.
                repoResult.Data = true;
                repoResult.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "MessagingRepository.MarkMessagesAsync", errorType: ErrorType.Error);
                repoResult.ErrorMsg = "Failed to mark messages.";
                repoResult.Status = RepositoryResultStatus.Failure;
                repoResult.Data = false;
            }

            return repoResult;
        }

        public async Task<RepositoryResult<SendMessageOutDto>> SendMessageAsync(SendMessageDto sendMessageDto)
        {
            var repoResult = new RepositoryResult<SendMessageOutDto>();

            try
            {
                if (!ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                ApiReturnData<SendMessageOutDto> results = await _messagingService.SendMessage(sendMessageDto);

                // As with the unread count, the API's error text reaches the caller unchanged and
                // unlogged; Data is not assigned on this path or in the catch block.
                if (!string.IsNullOrWhiteSpace(results.ErrorMsg))
                {
                    repoResult.ErrorMsg = results.ErrorMsg;
                    repoResult.Status = RepositoryResultStatus.Failure;
                }
                else
                {
                    // Data is not checked for null, so Success can carry whatever the service
                    // returned, including null.
                    repoResult.Data = results.Data;
                    repoResult.Status = RepositoryResultStatus.Success;
                }
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "MessagingRepository.SendMessageAsync", errorType: ErrorType.Error);
                repoResult.ErrorMsg = "Failed to send message.";
                repoResult.Status = RepositoryResultStatus.Failure;
            }

            return repoResult;
        }
    }
}
