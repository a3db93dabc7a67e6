using Favorite.Platform.Dtos;
using RenviTro.Helpers;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RenviTro.Views
{
    /// <summary>
    /// View model for the Messages list: one row per conversation, newest first, filtered by
    /// contact or client name, by unread state, and with or without archived conversations.
    /// </summary>
    public class MessagingViewModel : BaseViewModel
    {
        #region Fields
        private IMessagingRepository _messagingRepository;
        private ICommonNavigation _commonNavigationService;
        private IEventAggregator _eventAggregator;
        private IErrorService _errorService;

        private bool _navigationBarIsVisible;
        private bool _messageListIsRefreshing;
        private bool _showArchivedConversations;
        private bool _showUnreadMessagesOnly;
        private string _filterMessagesText;

        private List<MessageGroupViewModel> _allMessageGroups;
        private ObservableCollection<MessageGroupViewModel> _displayedMessages = new ObservableCollection<MessageGroupViewModel>();
        #endregion

        #region Properties
        /// <summary>
        /// True when the page is pushed under a navigation bar: the filter button then sits in the
        /// toolbar instead of the page's own header.
        /// </summary>
        public bool NavigationBarIsVisible
        {
            get => _navigationBarIsVisible;
            set
            {
                SetProperty(ref _navigationBarIsVisible, value);
                RaisePropertyChanged(nameof(ShowToolbarFilter));
            }
        }

        public bool ShowToolbarFilter => NavigationBarIsVisible;

        public bool MessageListIsRefreshing
        {
            get => _messageListIsRefreshing;
            set => SetProperty(ref _messageListIsRefreshing, value);
        }

        public string FilterMessagesText
        {
            get => _filterMessagesText;
            set
            {
                SetProperty(ref _filterMessagesText, value);
                RaisePropertyChanged(nameof(ShowClearMessagesFilterButton));
                FilterMessages();
            }
        }

        public bool ShowClearMessagesFilterButton => !string.IsNullOrEmpty(FilterMessagesText);

        /// <summary>
        /// The server leaves archived conversations out unless asked, so a change reloads the list.
        /// </summary>
        public bool ShowArchivedConversations
        {
            get => _showArchivedConversations;
            set
            {
                if (SetProperty(ref _showArchivedConversations, value))
                {
                    RefreshMessages();
                }
            }
        }

        public bool ShowUnreadMessagesOnly
        {
            get => _showUnreadMessagesOnly;
            set
            {
                SetProperty(ref _showUnreadMessagesOnly, value);
                FilterMessages();
            }
        }

        public ObservableCollection<MessageGroupViewModel> DisplayedMessages
        {
            get => _displayedMessages;
            set => SetProperty(ref _displayedMessages, value);
        }

        /// <summary>
        /// Exactly one of the empty state, the no-match text and the list is shown.
        /// </summary>
        public bool ShowEmptyState => _allMessageGroups == null || _allMessageGroups.Count == 0;
        public bool ShowNoFilterMatchesText => !ShowEmptyState && DisplayedMessages.Count == 0;
        public bool ShowMessageGroupsList => !ShowEmptyState && !ShowNoFilterMatchesText;
        #endregion

        #region Commands
        public DelegateCommand RefreshMessagesCommand => new DelegateCommand(RefreshMessages);
        public DelegateCommand ClearMessagesFilterCommand => new DelegateCommand(() => FilterMessagesText = string.Empty);
        public DelegateCommand NewMessageCommand => new DelegateCommand(StartNewConversation);
        public DelegateCommand<object> ArchiveMessageGroupCommand => new DelegateCommand<object>(ArchiveMessageGroup);
        #endregion

        #region Constructor
        public MessagingViewModel(IMessagingRepository messagingRepository, ICommonNavigation commonNavigationService, IEventAggregator eventAggregator,
                                  IErrorService errorService, IDialogService dialogService, IConnectivityService connectivityService = null)
            : base(dialogService, connectivityService)
        {
            _messagingRepository = messagingRepository;
            _commonNavigationService = commonNavigationService;
            _eventAggregator = eventAggregator;
            _errorService = errorService;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The page calls this on its first appearance: the list is loaded then, unless navigation
        /// to the page already loaded it.
        /// </summary>
        public override async Task OnTabActivated(NavigationParameters parameters)
        {
            if (_allMessageGroups == null)
            {
                await LoadMessageGroupsAsync();
            }
        }

        /// <summary>
        /// Forward navigation sets up the header and loads the list if the page's first appearance
        /// has not; coming back from a thread reloads it, as the thread may have been read or
        /// answered.
        /// </summary>
        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("ContactId") || parameters.ContainsKey("ForceRefresh"))
                {
                    await LoadMessageGroupsAsync();
                }

                return;
            }

            if (parameters.ContainsKey("NavigationBarIsVisible") && parameters["NavigationBarIsVisible"] is bool navigationBarIsVisible)
            {
                NavigationBarIsVisible = navigationBarIsVisible;
            }

            await OnTabActivated(null);
        }

        /// <summary>
        /// A new message arrived while this page is shown: the list is reloaded on the UI thread
        /// (pushes arrive on a worker thread).
        /// </summary>
        public void HandleMessageNotification(NotificationData notification)
        {
            Device.BeginInvokeOnMainThread(async () => await LoadMessageGroupsAsync());
        }

        private async void RefreshMessages()
        {
            await LoadMessageGroupsAsync();
        }

        private async Task LoadMessageGroupsAsync()
        {
            // A load already running will show the latest list.
            if (MessageListIsRefreshing)
            {
                return;
            }

            MessageListIsRefreshing = true;
            var success = false;

            try
            {
                var result = await _messagingRepository.GetConversationsAsync(ShowArchivedConversations);

                if (result == null || result.Status == RepositoryResultStatus.Failure || result.Data == null)
                {
                    throw new Exception("GetConversations request failed. " + result?.ErrorMsg);
                }

                _allMessageGroups = result.Data
                    .Where(m => m.Messages != null && m.Messages.Count > 0)
                    .Select(m => new MessageGroupViewModel(m, MessageGroupTapped, MessageGroupLongPressed))
                    .ToList();
                success = true;
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessagingViewModel.LoadMessageGroupsAsync");
            }
            finally
            {
                MessageListIsRefreshing = false;
                FilterMessages();
            }

            if (!success)
            {
                await DialogService.AlertAsync("Unable to load your messages, please try again.", "Messages");
                return;
            }

            await PublishUnreadMessageCountAsync();
        }

        /// <summary>
        /// Tells the rest of the app (the unread badge) how many messages are still unread.
        /// </summary>
        private async Task PublishUnreadMessageCountAsync()
        {
            var unreadCountResult = await _messagingRepository.GetUnreadMessageCountAsync();

            if (unreadCountResult.Status == RepositoryResultStatus.Success)
            {
                _eventAggregator.GetEvent<UnreadMessageEvent>().Publish(unreadCountResult.Data);
            }
        }

        /// <summary>
        /// The name filter is case-insensitive and matches the contact's name or the client
        /// anywhere in the text; the unread filter keeps conversations whose last message came in
        /// unread.
        /// </summary>
        private void FilterMessages()
        {
            IEnumerable<MessageGroupViewModel> groups = _allMessageGroups ?? new List<MessageGroupViewModel>();
            var filterText = FilterMessagesText?.Trim().ToLowerInvariant();

            if (!string.IsNullOrEmpty(filterText))
            {
                groups = groups.Where(g => (g.FullName ?? string.Empty).ToLowerInvariant().Contains(filterText)
                                        || (g.Client ?? string.Empty).ToLowerInvariant().Contains(filterText));
            }

            if (ShowUnreadMessagesOnly)
            {
                groups = groups.Where(g => !g.Message.IsSender && !g.Message.IsRead);
            }

            DisplayedMessages = new ObservableCollection<MessageGroupViewModel>(groups);
            RaisePropertyChanged(nameof(ShowEmptyState));
            RaisePropertyChanged(nameof(ShowNoFilterMatchesText));
            RaisePropertyChanged(nameof(ShowMessageGroupsList));
        }

        private async void MessageGroupTapped(object messageGroup)
        {
            // Group conversations have no single contact to open a thread with.
            if (!(messageGroup is MessageGroupViewModel group) || group.Contact == null)
            {
                return;
            }

            try
            {
                var parameters = new NavigationParameters();
                parameters.Add("MessageContactKey", group.Contact);
                await _commonNavigationService.NavigateToMessageThreadPage(parameters);
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessagingViewModel.MessageGroupTapped");
                await DialogService.AlertAsync("A problem was encountered while opening the conversation, please try again.", "Messages");
            }
        }

        private async void MessageGroupLongPressed(object messageGroup)
        {
            if (!(messageGroup is MessageGroupViewModel group))
            {
                return;
            }

            var option = group.ConversationIsArchived ? "Unarchive" : "Archive";
            var userInput = await DialogService.ActionSheetAsync("Conversation Options", "Cancel", null, default, option);

            if (userInput == option)
            {
                ArchiveMessageGroup(group);
            }
        }

        /// <summary>
        /// Archives (or unarchives) every message of the conversation with the row's contact.
        /// </summary>
        private async void ArchiveMessageGroup(object messageGroup)
        {
            if (!(messageGroup is MessageGroupViewModel group) || group.Contact == null)
            {
                return;
            }

            try
            {
                var thread = await _messagingRepository.GetMessagesForThreadAsync(group.Contact.Id, 0, int.MaxValue, true);

                if (thread.Status == RepositoryResultStatus.Failure || thread.Data?.Messages == null)
                {
                    throw new Exception("GetMessagesForThread request failed. " + thread.ErrorMsg);
                }

                var messageIds = thread.Data.Messages.Select(m => m.Id).ToList();
                var dto = new StaffingDTO.Common.MarkMessageDto();

                if (group.ConversationIsArchived)
                {
                    dto.UnarchivedMessageIds = messageIds;
                }
                else
                {
                    dto.ArchivedMessageIds = messageIds;
                }

                var markResult = await _messagingRepository.MarkMessagesAsync(dto);

                if (markResult.Status == RepositoryResultStatus.Failure)
                {
                    throw new Exception("Mark messages request failed. " + markResult.ErrorMsg);
                }

                DialogService.Toast($"Conversation {(group.ConversationIsArchived ? "Unarchived" : "Archived")}", TimeSpan.FromSeconds(1.5));
                await LoadMessageGroupsAsync();
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessagingViewModel.ArchiveMessageGroup");
                await DialogService.AlertAsync("A problem was encountered while archiving the conversation, please try again.", "Archive Conversation");
            }
        }

        private async void StartNewConversation()
        {
            try
            {
                await _commonNavigationService.NavigateToContactsPage();
            }
            catch (Exception ex)
            {
                _errorService.BuildAndLogError(ex, "MessagingViewModel.StartNewConversation");
            }
        }
        #endregion
    }
}
