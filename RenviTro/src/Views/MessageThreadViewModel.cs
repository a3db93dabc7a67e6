/*
 * Drives one conversation screen. It loads a contact's messages page by page from the messaging
 * repository, keeps them in an observable list ordered by descending id (newest first), and lets
 * the user send, copy, archive or unarchive messages and switch between active and archived views.
 * Navigating in sets the contact, runs the first load behind a progress dialog and clears that
 * contact's push notifications. Navigating away passes back the newest message id, or a refresh
 * flag when the list is empty. Paging state lives in _offset and _limit, which sending and
 * archiving also adjust, and _loadingMessages keeps the load commands from overlapping.
 */
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Microsoft.AppCenter.Crashes;
using Prism.AppModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using StaffingDTO.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RenviTro.Views
{
    public class MessageThreadViewModel : BaseViewModel
    {
        #region Services
        private IPushNotificationService _pushNotificationService;
        private IMessagingRepository _messagingRepository;
        private ICommonNavigation _commonNavigationService;
        private IEventAggregator _eventAggregator;
        private IErrorService _errorService;
        #endregion

        #region Fields
        /// <summary>
        /// Set for the whole of a send so a second tap while the request is in flight returns at
        /// once.
        /// </summary>
        private bool _sendingMessage;
        /// <summary>
        /// Shared guard for the first load, toggle, refresh and next-page loads, so only one of
        /// them changes _offset and Messages at a time.
        /// </summary>
        private bool _loadingMessages;
        /// <summary>
        /// Start index of the most recently requested page on the server, not a count of loaded
        /// messages; sends add one and archives subtract one so later pages still line up.
        /// </summary>
        private int _offset { get; set; }
        /// <summary>
        /// Page size sent with every request; a page of exactly this size is taken to mean more may
        /// follow.
        /// </summary>
        private int _limit = 15;
        private bool _enableInfiniteScroll = true;
        private string _pageTitle;
        private string _newMessageText;
        private bool _showArchivedMessages;
        private string _newMessagePlaceholderText;
        private ObservableCollection<MessageViewModel> _messages = new ObservableCollection<MessageViewModel>();
        #endregion

        #region Properties
        public bool EnableInfiniteScroll
        {
            get { return _enableInfiniteScroll; }
            set { SetProperty(ref _enableInfiniteScroll, value); }
        }
        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }
        public string NewMessageText
        {
            get => _newMessageText;
            set 
            {
                // SendMessageButtonIsEnabled is computed from the text, so it has to be raised
                // here by hand; ObservesCanExecute on SendMessageCommand listens for it.
                SetProperty(ref _newMessageText, value);
                RaisePropertyChanged(nameof(SendMessageButtonIsEnabled));
            }
        }
        public bool SendMessageButtonIsEnabled
        {
            get { return !string.IsNullOrWhiteSpace(NewMessageText); }
        }
        public bool ShowArchivedMessages
        {
            get => _showArchivedMessages;
            set => SetProperty(ref _showArchivedMessages, value);
        }
        public string NewMessagePlaceholderText
        {
            get => _newMessagePlaceholderText;
            set => SetProperty(ref _newMessagePlaceholderText, value);
        }
        public bool IsContactEnabled
        {
            // True while no contact has been loaded, so the UI treats an unknown contact as
            // enabled.
            get { return _contact == null || _contact.IsEnabled; }
        }

        public int ContactId { get; private set; }
        private ContactViewModel _contact { get; set; }
        public ObservableCollection<MessageViewModel> Messages
        {
            get => _messages;
            set => SetProperty(ref _messages, value);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each read of these properties builds a new command; SendMessageCommand can only run
        /// while the message text is not blank.
        /// </summary>
        public DelegateCommand SendMessageCommand => new DelegateCommand(SendMessage).ObservesCanExecute(() => SendMessageButtonIsEnabled);
        public DelegateCommand ShowClientDetailsCommand => new DelegateCommand(ShowClientDetails);
        public DelegateCommand ViewArchivedButtonCommand => new DelegateCommand(ToggleViewArchivedMessages);
        public DelegateCommand LoadMoreMessagesCommand => new DelegateCommand(LoadNextPage);
        public DelegateCommand RefreshMessagesCommand => new DelegateCommand(RefreshMessages);
        #endregion

        #region Constructors
        public MessageThreadViewModel(IMessagingRepository messagingRepository, ICommonNavigation commonNavigationService, IEventAggregator eventAggregator,
                                      IErrorService errorService, IPushNotificationService pushNotificationService, IDialogService dialogService,
                                      IConnectivityService connectivityService = null) : base(dialogService, connectivityService) 
        {
            _pushNotificationService = pushNotificationService;
            _messagingRepository = messagingRepository;
            _commonNavigationService = commonNavigationService;
            _eventAggregator = eventAggregator;
            _errorService = errorService;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Merges a message delivered by push into the list. It is async void, so every failure has
        /// to be caught and logged here.
        /// </summary>
        public async void HandleNewMessageReceived(NotificationData notification)
        {
            try
            {
                // Ignores notifications from other senders and ids already in the list, so a push
                // for a message the last load already fetched is not shown twice.
                if (notification.SenderId != _contact.Id || Messages.Any(m => m.Id == notification.MessageId))
                {
                    return;
                }

                var message = new MessageViewModel(notification, MessageLongPressed);

                //Find the message preceding the new message, if any, by id
                var preceedingMessage = Messages.FirstOrDefault(m => m.Id < message.Id);

                // The list is in descending id order, so the first smaller id marks where the new
                // message belongs. Example: ids [10, 8, 5] and a new id 9 give index 1 and [10, 9,
                // 8, 5]. With no smaller id, including an empty list, it goes to index 0.
                if(preceedingMessage != null)
                {
                    Messages.Insert(Messages.IndexOf(preceedingMessage), message);
                }
                else
                {
                    Messages.Insert(0, message);
                }

                // Inserting can split or join a run of the contact's messages, so avatar placement
                // is recomputed before the server is told the messages were read.
                UpdateDisplayedClientImages();
                await MarkMessagesAsReadAsync();
            }
            catch(Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.HandleNewMessageReceived");
            }
        }
        public override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();

            // Messages.First() is the highest id because the list is kept newest first.
            if (Messages.Count() > 0)
            {
                parameters.Add("LastMsgId", Messages.First().Id);
                parameters.Add("ContactId", ContactId);
            }
            else
            {
                parameters.Add("ForceRefresh", true);
            }

            return base.OnNavigatedFrom(parameters);
        }
        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Returning to this page keeps the current list and does not reload it.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }
            
            // A full contact view model is preferred. A bare id greater than zero is also
            // accepted, and in that case _contact is filled in later by the load; with neither,
            // navigation fails with an exception.
            if (parameters.ContainsKey("MessageContactKey") &&
                (parameters["MessageContactKey"] is ContactViewModel contact))
            {
                _contact = contact;
                ContactId = _contact.Id;
            }
            else if(parameters.ContainsKey("ContactIdKey") &&
                    (parameters["ContactIdKey"] is int contactId) &&
                    contactId > 0)
            {
                ContactId = contactId;
            }
            else
            {
                throw new Exception("Contact not found. A contact view model or a contact ID must be included when navigating to the message thread page.");
            }

            _loadingMessages = true;
            // The blocking load runs under _loadingMessages so the commands can't start a second
            // load meanwhile.
            var result = await RunTaskWithProgressDialog(LoadMessagesForThreadAsync, "Loading Messages");
            _loadingMessages = false;

            //Sets page title and new message placeholder text.
            PageTitle = !string.IsNullOrWhiteSpace(_contact?.FullName) ? _contact?.FullName : "Messages";
            NewMessagePlaceholderText = "Send a message " + (!string.IsNullOrWhiteSpace(_contact?.FullName) ? $"to {_contact.FullName}" : string.Empty);

            // Notifications for this sender are cleared only once its messages have loaded
            // successfully.
            if(result.Success && ContactId > 0)
            {
                _pushNotificationService.ClearPushNotifications(ContactId, "SenderId");
            }

            if (!result.Success)
            {
                await DialogService.AlertAsync("Unable to load your messages, please try again.", "Messages");
            }
        }
        /// <summary>
        /// Loads the page at _offset for the current archive filter and reports success as a
        /// ProgressResult instead of throwing, because callers use it both behind the progress
        /// dialog and directly.
        /// </summary>
        private async Task<ProgressResult> LoadMessagesForThreadAsync()
        {
            try
            {
                var messagesApiResult = await _messagingRepository.GetMessagesForThreadAsync(ContactId, _offset, _limit, ShowArchivedMessages);

                // A null result or null data, a Failure status, or any non-blank error message all
                // count as failure; the throw goes to the catch below, which logs it and returns
                // false.
                if (messagesApiResult?.Data == null || messagesApiResult.Status == RepositoryResultStatus.Failure || !string.IsNullOrWhiteSpace(messagesApiResult.ErrorMsg))
                {
                    throw new Exception($"GetMessages request failed for recipient with ID {ContactId}. " + messagesApiResult?.ErrorMsg);
                }

                if (messagesApiResult?.Data?.Messages != null)
                {
                    //Add messages to the list.
                    var newMessages = messagesApiResult.Data.Messages.Select(m => new MessageViewModel(m, MessageLongPressed)).ToList();

                    // Offset 0 means a fresh load, so the whole collection is replaced instead of
                    // appended to. Assigning Messages raises the property change for the new
                    // collection.
                    if(_offset == 0)
                    {
                        Messages = new ObservableCollection<MessageViewModel>(newMessages.OrderByDescending(m => m.Id));
                    }
                    else
                    {
                        // Later pages skip ids already shown, since sends, archives and push
                        // arrivals shift server positions and a page can overlap what is on
                        // screen. Within the page, newest is appended first to keep the descending
                        // order.
                        foreach (var msg in newMessages.Where(m => !Messages.Any(mv => mv.Id == m.Id)).OrderByDescending(m => m.Id))
                        {
                            Messages.Add(msg);
                        }
                    }

                    if (Messages.Any(m => !m.IsRead))
                    {
                        // Fire-and-forget, so the load does not wait for the read receipt request.
                        MarkMessagesAsRead();
                    }
                    
                    // Contact details and avatar updates touch bound properties, so they run on
                    // the main thread. A returned contact refreshes IsEnabled on the existing view
                    // model or creates one when only an id was known.
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        var contact = messagesApiResult.Data.Contacts.SingleOrDefault();

                        if(contact != null)
                        {
                            if (_contact != null)
                            {
                                _contact.IsEnabled = contact.IsEnabled.Value;
                            }
                            else
                            {
                                _contact = new ContactViewModel(contact);
                            }
                        }

                        UpdateDisplayedClientImages();
                    });
                }
                else if(_contact == null && ContactId > 0) //If no messages were returned, see if the Contact info was retrieved and make a request to get it if it wasn't
                {
                    _contact = await GetContactInfoAsync();
                }

                RaisePropertyChanged(nameof(IsContactEnabled));

                //Stop allowing the user to load more messages via infinite scrolling when no more messages are available to be loaded.
                EnableInfiniteScroll = messagesApiResult?.Data?.Messages?.Count == _limit;
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.LoadMessagesForThread");
                return new ProgressResult(false); //false - an error occurred retrieving data
            }

            return new ProgressResult(true); //true - data was retrieved successfully
        }
        /// <summary>
        /// Fetches the contact by ContactId and returns null on any failure after logging, so the
        /// caller keeps going without a contact.
        /// </summary>
        private async Task<ContactViewModel> GetContactInfoAsync()
        {
            ContactViewModel contactVm;
            try
            {
                var contactApiResult = await _messagingRepository.GetContactsAsync(ContactId);

                if (contactApiResult == null || contactApiResult.Data == null ||
                    contactApiResult?.Status == RepositoryResultStatus.Failure || !string.IsNullOrWhiteSpace(contactApiResult?.ErrorMsg))
                {
                    throw new Exception($"GetContacts request failed to retrieve data for user with ID {ContactId}. " + contactApiResult?.ErrorMsg);
                }

                contactVm = new ContactViewModel(contactApiResult.Data.Contacts?.SingleOrDefault());
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.GetContactInfoAsync");
                contactVm = null;
            }

            return contactVm;
        }
        /// <summary>
        /// Walks from the oldest message (last index) toward the newest. A contact message gets the
        /// image only when it is the oldest in the list or the message just older than it (i + 1)
        /// came from the user, so each run of contact messages shows one image. Example: [contact,
        /// contact, user, contact] sets indices 3 and 1 and clears 0.
        /// </summary>
        private void UpdateDisplayedClientImages()
        {
            //Only display the contact's image next to the message bubble above the last message they sent.
            for (int i = Messages.Count - 1; i >= 0; i--)
            {
                // The user's own messages never carry the contact's image, and they are left
                // untouched.
                if (Messages[i].IsSender)
                {
                    continue;
                }

                if (i == Messages.Count - 1 || Messages[i + 1].IsSender)
                {
                    //Get the profile image for the contact.
                    Messages[i].ContactImageUri = ApiEndpointInfo.GetProfileImageForUserUri(_contact.Id);
                }
                else
                {
                    Messages[i].ContactImageUri = null;
                }
            }
        }
        private void MarkMessagesAsRead()
        {
            // Runs the request on the thread pool without awaiting it; failures are logged inside
            // MarkMessagesAsReadAsync.
            Task.Run(async () => await MarkMessagesAsReadAsync());
        }
        /// <summary>
        /// Sends every id whose IsRead is false in one request. It does not change IsRead on the
        /// local view models, and the repository result is not checked.
        /// </summary>
        private async Task MarkMessagesAsReadAsync()
        {
            try
            {
                var unreadMessageIds = Messages.Where(m => !m.IsRead).Select(m => m.Id).ToList();

                if (unreadMessageIds?.Count > 0)
                {
                    await _messagingRepository.MarkMessagesAsync(new MarkMessageDto { ReadMessageIds = unreadMessageIds }); //Mark messages as read on server.
                }
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.MarkMessagesAsRead");
            }
        }
        /// <summary>
        /// Flips the archive state of one message on the server. The DTO fills only one of its two
        /// lists, chosen by the message's current state.
        /// </summary>
        private async Task ArchiveMessage(MessageViewModel message)
        {
            try
            {
                if (message == null)
                {
                    throw new Exception("ArchiveMessage - message was null.");
                }

                var dto = new MarkMessageDto();

                if (message.IsArchived)
                {
                    dto.UnarchivedMessageIds = new List<int> { message.Id };
                }
                else
                {
                    dto.ArchivedMessageIds = new List<int> { message.Id };
                }

                var markMessageResult = await _messagingRepository.MarkMessagesAsync(dto);

                // Besides a null result, a Failure status or an error message, a false Data value
                // also counts as failure.
                if (markMessageResult == null || markMessageResult.Status == RepositoryResultStatus.Failure || !string.IsNullOrWhiteSpace(markMessageResult.ErrorMsg) || !markMessageResult.Data)
                {
                    throw new Exception($"Mark message request failed for Message with ID {message.Id}. " + markMessageResult?.ErrorMsg);
                }

                // In the active view an archived message no longer belongs, so it is removed and
                // the avatars are recomputed. In the archived view it stays in place.
                if(!ShowArchivedMessages)
                {
                    //Display message removal overlay animation and remove the message from the list.
                    message.ShowMessageViewOverlay = true;
                    Messages.Remove(message);
                    UpdateDisplayedClientImages(); //Update the displayed contact's image so the image above their last message is still displayed.
                }

                // Flipped only after the server succeeds, so on failure the catch still reports
                // the operation that was attempted.
                message.IsArchived = !message.IsArchived; //Update for when not navigating back and the message list is refreshed locally.
                // The message has left the server's ordering, so the next page starts one earlier.
                // Example: after the first page _offset is 0; archiving makes it -1, so the next
                // page asks for offset 14, where the former 16th message now sits.
                _offset--;
                DialogService.Toast($"Message {(message.IsArchived ? "Archived" : "Unarchived")}", TimeSpan.FromSeconds(1.5));
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.ArchiveMessage");
                await DialogService.AlertAsync($"A problem was encountered while {(message.IsArchived ? "unarchiving" : "archiving")} your message, please try again.", $"{(message.IsArchived ? "Unarchive" : "Archive")} Message");
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Sends the typed text to the current contact and shows the sent message locally without
        /// reloading.
        /// </summary>
        private async void SendMessage()
        {
            if (_sendingMessage)
            {
                return;
            }

            _sendingMessage = true;
            try
            {

                // The command can't run on blank text, but the check is repeated here so a direct
                // call still shows a toast instead of sending.
                if(string.IsNullOrWhiteSpace(NewMessageText))
                {
                    DialogService.Toast("Enter a message before sending.", TimeSpan.FromSeconds(1.5));
                    return;
                }

                var sendMessageDto = new SendMessageDto
                {
                    Body = NewMessageText,
                    SendTo = new List<int> { _contact.Id }
                };

                var sendMessageResult = await _messagingRepository.SendMessageAsync(sendMessageDto);

                if (sendMessageResult == null)
                {
                    throw new Exception($"SendMessage request failed for recipient with ID {_contact.Id}. " + sendMessageResult?.ErrorMsg);
                }
                else if (sendMessageResult.Status == RepositoryResultStatus.Failure && !string.IsNullOrWhiteSpace(sendMessageResult.ErrorMsg))
                {
                    DialogService.Toast(sendMessageResult.ErrorMsg, TimeSpan.FromSeconds(2));
                    return;
                }

                // Built locally from the server-assigned id. It is marked as sent by the user and
                // already read, so it is never included in a read-receipt request.
                var message = new MessageViewModel(new MessageDto
                {
                    Id = sendMessageResult.Data.MessageId,
                    Body = NewMessageText,
                    SentAt = DateTime.Now,
                    IsSender = true,
                    IsRead = true
                }, MessageLongPressed);

                Messages.Insert(0, message);
                // Clearing the text also raises SendMessageButtonIsEnabled, which disables the
                // send command.
                NewMessageText = string.Empty;

                // The new message pushes every server position down by one. Example: after the
                // first page _offset is 0, so it becomes 1 and the next page starts at 16, where
                // the old 16th message now is.
                _offset++;

                if (DeviceInfo.Platform.Equals(DevicePlatform.iOS))
                {
                    //This fixes an issue where, when the Editor control loses focus, it won't resize itself to fit within the TableView cell.
                    //In debug, this occurred when sending the messages as the yellow debug text box also pops up when sending the message and
                    //prevents the Editor from losing and regaining focus, but only while running in debug mode.
                    await Task.Delay(TimeSpan.FromSeconds(0.5));
                }

                // The server may return a note with a successful send, and it is shown as a toast.
                if (!string.IsNullOrWhiteSpace(sendMessageResult.Data.Note))
                {
                    DialogService.Toast(sendMessageResult.Data.Note, TimeSpan.FromSeconds(2));
                }
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.SendMessage");
                await DialogService.AlertAsync("A problem was encountered while sending your message. Please try again.", "Send Message");
            }
            finally
            {
                _sendingMessage = false;
            }
        }
        /// <param name="selectedMessage">Message</param>
        private async void MessageLongPressed(object selectedMessage)
        {
            try
            {
                var message = selectedMessage as MessageViewModel;

                if (message == null)
                {
                    return;
                }

                string[] options = { "Unarchive", "Archive", "Copy Text" }; //The first two options will be determined at run time.
                var userInput = await DialogService.ActionSheetAsync("Message Options", "Cancel", null, default, message.IsArchived ? options[0] : options[1], options[2]);

                // A blank result or Cancel ends without doing anything. Copy Text is matched
                // against the same array entry that was shown, and any other choice must be the
                // archive option that was offered.
                if (string.IsNullOrWhiteSpace(userInput) || userInput.Equals("Cancel", StringComparison.InvariantCultureIgnoreCase))
                {
                    //User didn't select an option, so return.
                    return;
                }
                else if (userInput == options[2])
                {
                    //Copy message text
                    await Clipboard.SetTextAsync(message.MessageText);
                    DialogService.Toast("Copied.", TimeSpan.FromSeconds(1.5));
                }
                else
                {
                    await ArchiveMessage(message);
                }
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.MessageTapped");
                await DialogService.AlertAsync($"A problem was encountered while opening the message options, please try again.", "Message Options");
            }
        }
        /// <summary>
        /// Opens the contact details popup, passing _contact under the same key that OnNavigatedTo
        /// reads.
        /// </summary>
        private async void ShowClientDetails()
        {
            try
            {
                var parameters = new NavigationParameters();
                parameters.Add("MessageContactKey", _contact);
                await _commonNavigationService.NavigateToClientDetailsPopupPage(parameters);
            }
            catch (System.Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.ShowClientDetails");
            }
        }
        /// <summary>
        /// Toggles between new messages and old messages.
        /// </summary>
        private async void ToggleViewArchivedMessages()
        {
            if (_loadingMessages)
            {
                return;
            }

            try
            {
                _loadingMessages = true;
                // The flag flips before the load so the request uses the new filter. Resetting
                // _offset to 0 makes the load replace the list instead of appending to it.
                ShowArchivedMessages = !ShowArchivedMessages;

                _offset = 0;
                await RunTaskWithProgressDialog(LoadMessagesForThreadAsync, $"Loading {(ShowArchivedMessages ? "Archived " : string.Empty)}Messages");

                // Set after the load, which overrides the page-size check, so scrolling is
                // re-enabled even after a short first page; the next page load then recomputes it.
                EnableInfiniteScroll = true;
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.ToggleViewArchivedMessages");
            }
            finally
            {
                _loadingMessages = false;
            }
        }
        /// <summary>
        /// Get the next page of results.
        /// </summary>
        private async void LoadNextPage()
        {
            // Stops when the last page was short or another load is running, so scroll events that
            // fire repeatedly don't request pages in parallel.
            if (!EnableInfiniteScroll || _loadingMessages)
            {
                return;
            }

            try
            {
                _loadingMessages = true;
                // The offset moves before the request and is rolled back on failure. Example: 15
                // becomes 30, and a failed load returns it to 15 so the same page is asked for
                // again.
                _offset += _limit;
                var result = await LoadMessagesForThreadAsync();
                if (!result.Success)
                {
                    _offset -= _limit;
                }
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.LoadNextPage");
            }
            finally
            {
                _loadingMessages = false;
            }
        }
        /// <summary>
        /// Resets the offset and loads a fresh list of messages. This can be used in the event of new messages being loaded or the refresh button is tapped.
        /// </summary>
        private async void RefreshMessages()
        {
            if (_loadingMessages)
            {
                return;
            }

            try
            {
                _loadingMessages = true;
                _offset = 0; //Reset the offset, in the event of new messages, they will be retrieved when loading page 1.
                await RunTaskWithProgressDialog(LoadMessagesForThreadAsync, "Refreshing Messages");
                // As with the archive toggle, scrolling is re-enabled unconditionally after a
                // fresh first page.
                EnableInfiniteScroll = true;
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessageThreadViewModel.RefreshMessages");
            }
            finally
            {
                _loadingMessages = false;
            }
        }
        #endregion
    }
}
