/*
 * Drives an assignments screen with two tabs, one listing the user's saved searches and one
 * listing order proposals (submittals) grouped by order type. OnNavigatedTo and OnTabActivated
 * both run PreLoad. PreLoad loads whichever tab is selected through LoadPage under a progress
 * dialog, then, for users allowed per diem saved searches, may open search results right away. Tab
 * commands, pull-to-refresh commands and SavedSearchChangedEvent reload the lists through
 * SavedSearchLoad or SubmittalLoad, which share the empty-state texts and visibility flags.
 * AssignmentForceSearchEvent sets ForceAssignentSearch so the next PreLoad runs the first per diem
 * saved search, and Cleanup removes both event subscriptions.
 */
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using RenviTro.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RenviTro.Views
{
    /// <summary>
    /// Passes the dialog service to ToolbarBaseViewModel, whose DialogService, IsPreLoaded and
    /// RunTaskWithProgressDialog members this class uses for alerts, load state and progress
    /// dialogs.
    /// </summary>
    public class AssignmentsPageViewModel : ToolbarBaseViewModel
    {
        /// <summary>
        /// Backing fields for bindable flags; all start false, so the empty view and saved-search
        /// editing stay off until a load sets them.
        /// </summary>
        bool _ShowEmpty,_listIsRefreshing, _SavedSearchEditable;
        /// <summary>
        /// Null until SubmittalLoad first receives a non-null Submittals list; each load replaces
        /// the whole collection rather than editing it.
        /// </summary>
        ObservableCollection<Grouping<string, SubmittalItem>> _groupedSubmittals;
        bool _SubmittalSelected;
        string _noResultsTitle, _NoResultsMessage;

        /// <summary>
        /// Starts at the default FontAttributes value, None, until SubmittalSelect sets it to Bold.
        /// </summary>
        FontAttributes _SubmittalFontAttr;
        IUserInstanceService UserInstance { get; }
        public IEventAggregator EventAggregator { get; }
        IProfileRepository ProfileRepository { get; }
        IErrorService ErrorService { get; }
        ICommonNavigation CommonNavigationService { get; }
        INavigationService NavigationService { get; }
        public DelegateCommand DeleteSearchesCommand { get; private set; }
        public DelegateCommand SearchCommand { get; private set; }
        public DelegateCommand SavedSearchCommand { get; private set; }
        public DelegateCommand SubmittalCommand { get; private set; }
        public DelegateCommand SavedSearchRefreshCommand { get; private set; }
        public DelegateCommand SubmittalRefreshCommand { get; private set; }
        public ICommand DeleteSavedSearchCommand { get; private set; }
        public ICommand SavedSearchItemCommand { get; private set; }

        private bool _navigationBarIsVisible = true;

        /// <summary>
        /// Set by AssignmentForceSearchEvent and cleared at the end of PreLoad's per diem branch;
        /// while true, PreLoad runs the first Per Diem saved search.
        /// </summary>
        public bool ForceAssignentSearch { get; set; }

        public bool ShowEmpty
        {
            get { return _ShowEmpty; }
            set { SetProperty(ref _ShowEmpty, value); }
        }

        public bool ListIsRefreshing
        {
            get { return _listIsRefreshing; }
            set { SetProperty(ref _listIsRefreshing, value); }
        }

        public bool NavigationBarIsVisible
        {
            get { return _navigationBarIsVisible; }
            set { SetProperty(ref _navigationBarIsVisible, value); }
        }

        /// <summary>
        /// Auto-property without change notification, so SavedSearchLoad raises PropertyChanged
        /// itself after swapping in a new collection.
        /// </summary>
        public ObservableCollection<SavedSearchItem> SavedSearches { get; set; } =
            new ObservableCollection<SavedSearchItem>();

        /// <summary>
        /// Starts true, which makes LoadPage fetch saved searches on the first load;
        /// SavedSearchSelect and SubmittalSelect set it opposite to SubmittalSelected.
        /// </summary>
        bool _SavedSearchSelected = true;
        public bool SavedSearchSelected
        {
            get { return _SavedSearchSelected; }
            set { SetProperty(ref _SavedSearchSelected, value); }
        }

        bool _ShowSavedSearchList = true;
        public bool ShowSavedSearchList
        {
            get { return _ShowSavedSearchList; }
            set { SetProperty(ref _ShowSavedSearchList, value); }
        }

        FontAttributes _SavedSearchFontAttr = FontAttributes.Bold;
        public FontAttributes SavedSearchFontAttr
        {
            get { return _SavedSearchFontAttr; }
            set { SetProperty(ref _SavedSearchFontAttr, value); }
        }

        public bool SavedSearchEditable
        {
            get { return _SavedSearchEditable; }
            set { SetProperty(ref _SavedSearchEditable, value); }
        }

        public ObservableCollection<Grouping<string, SubmittalItem>> GroupedSubmittals
        {
            get { return _groupedSubmittals; }
            set { SetProperty(ref _groupedSubmittals, value); }
        }

        public bool SubmittalSelected
        {
            get { return _SubmittalSelected; }
            set { SetProperty(ref _SubmittalSelected, value); }
        }

        bool _ShowSubmittalList = true;
        public bool ShowSubmittalList
        {
            get { return _ShowSubmittalList; }
            set { SetProperty(ref _ShowSubmittalList, value); }
        }

        public string NoResultsTitle
        {
            get { return _noResultsTitle; }
            set { SetProperty(ref _noResultsTitle, value); }
        }

        public string NoResultsMessage
        {
            get { return _NoResultsMessage; }
            set { SetProperty(ref _NoResultsMessage, value); }
        }

        public FontAttributes SubmittalFontAttr
        {
            get { return _SubmittalFontAttr; }
            set { SetProperty(ref _SubmittalFontAttr, value); }
        }

        public AssignmentsPageViewModel(IProfileRepository profileRepository, IUserInstanceService userInstance,
            IErrorService errorService, IEventAggregator eventAggregator, ICommonNavigation commonNavigationService, 
            INavigationService navigationService, Services.IDialogService dialogService) 
            : base(dialogService)
        {
            UserInstance = userInstance;
            EventAggregator = eventAggregator;
            ProfileRepository = profileRepository;
            ErrorService = errorService;
            CommonNavigationService = commonNavigationService;
            NavigationService = navigationService;
            // Commands are created once here; the DelegateCommand<object> handlers receive the
            // bound item and ignore anything that is not a SavedSearchItem.
            DeleteSearchesCommand = new DelegateCommand(DeleteSearches);
            SearchCommand = new DelegateCommand(SearchAsync);
            SavedSearchCommand = new DelegateCommand(SavedSearchSelect);
            SubmittalCommand = new DelegateCommand(SubmittalSelect);
            SavedSearchRefreshCommand = new DelegateCommand(SavedSearchRefresh);
            SubmittalRefreshCommand = new DelegateCommand(SubmittalRefresh);
            DeleteSavedSearchCommand = new DelegateCommand<object>(DeleteSavedSearchAsync);
            SavedSearchItemCommand = new DelegateCommand<object>(SavedSearchExecuteAsync);
            // Cleanup unsubscribes these with the same handler methods, so the handlers must stay
            // as named methods rather than lambdas.
            eventAggregator.GetEvent<SavedSearchChangedEvent>().Subscribe(RefreshCalled);
            eventAggregator.GetEvent<AssignmentForceSearchEvent>().Subscribe(ForceAssignentSearchCalled);
        }

        public override void Cleanup()
        {
            EventAggregator.GetEvent<SavedSearchChangedEvent>().Unsubscribe(RefreshCalled);
            EventAggregator.GetEvent<AssignmentForceSearchEvent>().Unsubscribe(ForceAssignentSearchCalled);
        }

        /// <summary>
        /// Also clears IsPreLoaded, the same flag PreLoad sets to true on a deep link and to false
        /// after a failed load.
        /// </summary>
        void ForceAssignentSearchCalled()
        {
            ForceAssignentSearch = true;
            IsPreLoaded = false;
        }

        /// <summary>
        /// Posts to the main thread, so the saved-search list is reloaded without the
        /// progress dialog and the caller does not wait.
        /// </summary>
        public void RefreshCalled() => Device.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                // The returned ProgressResult is discarded. A repository failure or missing data
                // returns early before the list is cleared, so the old list stays and nothing is
                // shown or logged; only thrown exceptions reach the catch.
                await SavedSearchLoad();
            }
            catch (Exception ex)
            {
                ErrorService.BuildAndLogError(ex, "AssignmentsPageViewModel:RefreshCalled", null, 0, ErrorType.Error);
            }
        });
        public override async Task OnTabActivated(NavigationParameters parameters)
        {
            // Tab activation uses the same loading path as navigation, including the automatic per
            // diem navigation.
            await PreLoad(parameters);
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Back navigation skips PreLoad, so returning from a pushed page neither reloads the
            // list nor repeats the automatic navigation to search results.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
                return;
            await PreLoad(parameters);
        }


        /// <summary>
        /// Loads the selected tab, then decides whether to navigate on. For a per diem user, a
        /// DeepLink parameter stops here with IsPreLoaded set. With no saved search of order type
        /// Per Diem, it opens per diem results from a PerdiemSearchFilter built with 25. Otherwise,
        /// when ForceAssignentSearch is set, it runs the first Per Diem saved search. SavedSearches
        /// is whatever the last saved-search load left, so when the submittal tab is the one
        /// loaded, the check uses that earlier list.
        /// </summary>
        async Task PreLoad(INavigationParameters parameters)
        {
            ProgressResult progressResult = await RunTaskWithProgressDialog(LoadPage, "Loading");

            // A failed load shows its message and leaves IsPreLoaded false, skipping all of the
            // automatic navigation below.
            if (!progressResult.Success)
            {
                await DialogService.AlertAsync(progressResult.Message, progressResult.Title, Resource.OK);
                IsPreLoaded = false;
                return;
            }

            UserInfo user = await UserInstance.GetUserInfoAsync();

            if (user.UserSettings.CanPerDiemSavedSearch)
            {

                // Returns before ForceAssignentSearch is reset, so a pending forced search stays
                // pending for a later PreLoad.
                if (parameters != null && parameters.ContainsKey("DeepLink"))
                {
                    IsPreLoaded = true;
                    return;
                }

                if (!SavedSearches.Any(s => s.OrderType == "Per Diem"))
                {
                    // The results page gets saving disabled and a description from the filter's
                    // ToString; on iOS an empty PageTitle is passed as well.
                    var searchFilter = new PerdiemSearchFilter(25);
                    var navParams = new NavigationParameters
                    {
                        { "SearchOptions", searchFilter },
                        { "EnableSaveSearch", false },
                        { "SearchOptionsDescp", searchFilter.ToString()}
                    };
                    if (Device.RuntimePlatform == "iOS")
                    {
                        navParams.Add("PageTitle", string.Empty);
                    }

                        await CommonNavigationService.NavigateToThisPage(nameof(SearchResultPage), navParams);
                }
                else if (SavedSearches.Count() == 0)
                {
                    SearchAsync();
                }
                else if (ForceAssignentSearch)
                {
                    // Only the first Per Diem entry in list order is run.
                    var savedSearch = SavedSearches.FirstOrDefault(s => s.OrderType == "Per Diem");
                    if (savedSearch != null)
                    {
                        SavedSearchExecuteAsync(savedSearch);
                    }

                }
                // Reset after the branches above so the same event does not force another search
                // on the next PreLoad.
                ForceAssignentSearch = false;
            }
        }

        /// <summary>
        /// Chooses the loader by tab flag, with saved searches winning if both flags are true; with
        /// neither flag set it reports success without loading. Exceptions become a failed result
        /// whose message is the one BuildAndLogError returns, so PreLoad can show it in its alert.
        /// </summary>
        async Task<ProgressResult> LoadPage()
        {
            try
            {
                if (SavedSearchSelected)
                {
                    return await SavedSearchLoad();
                }

                if (SubmittalSelected)
                {
                    return await SubmittalLoad();
                }

                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                return new ProgressResult(false,
                    Resource.Error, ErrorService.BuildAndLogError(ex, "AssignmentsPageViewModel.LoadPage", null, 0, ErrorType.Error));
            }
        }

        /// <summary>
        /// Also called without awaiting from DeleteSavedSearchAsync. The finally clears
        /// ListIsRefreshing even when the load throws, so the flag never stays true after a
        /// failure.
        /// </summary>
        async void SavedSearchRefresh()
        {
            try
            {
                ListIsRefreshing = true;

                ProgressResult progressResult = await RunTaskWithProgressDialog(SavedSearchLoad, "Loading Saved Searches");

                if (!progressResult.Success)
                {
                    await DialogService.AlertAsync(progressResult.Message, progressResult.Title, Resource.OK);
                }
            }
            catch (Exception ex)
            {
                ErrorService.BuildAndLogError(ex, "AssignmentsPageViewModel:SavedSearchRefresh", null, 0, ErrorType.Error);
            }
            finally
            {
                ListIsRefreshing = false;
            }

        }

        /// <summary>
        /// Loads before switching the tab flags, so the flags and the bold font change even when
        /// the load failed and the alert was shown.
        /// </summary>
        async void SavedSearchSelect()
        {
            try
            {
                ProgressResult progressResult = await RunTaskWithProgressDialog(SavedSearchLoad, "Loading Saved Searches");

                if (!progressResult.Success)
                {
                    await DialogService.AlertAsync(progressResult.Message, progressResult.Title, Resource.OK);
                }

                SavedSearchFontAttr = FontAttributes.Bold;

                SavedSearchSelected = true;

                SubmittalSelected = false;
            }
            catch (Exception ex)
            {
                ErrorService.BuildAndLogError(ex, "AssignmentsPageViewModel:SavedSearchSelect", null, 0, ErrorType.Error);
            }
        }

        /// <summary>
        /// Sets the empty-state texts first so the shared empty view shows saved-search wording. A
        /// failed call or a null payload returns a failed result before anything is cleared,
        /// keeping the current list. Otherwise the bound collection is cleared and then replaced by
        /// a new one built from the response. If the response has no SavedSearches, the cleared
        /// list stays and counts as empty.
        /// </summary>
        async Task<ProgressResult> SavedSearchLoad()
        {
            NoResultsTitle = "No Saved Searches Found";
            NoResultsMessage = "You haven't saved any search criteria for assignments yet.  Start a search and save your criteria!";

            RepositoryResult<SavedSearch> searchResult = await ProfileRepository.SavedSearchesAsync();

            if (searchResult.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(searchResult.ErrorMsg)
                    ? "Request for saved search data failed." : searchResult.ErrorMsg);
            }

            if (searchResult.Data == null)
            {
                return new ProgressResult(false, "Data Not Found", "No saved search data received.");
            }

            SavedSearches.Clear();

            if (searchResult.Data != null && searchResult.Data.SavedSearches != null)
            {
                var temp = new ObservableCollection<SavedSearchItem>();
                foreach (var ss in searchResult.Data.SavedSearches)
                {
                    temp.Add(ss);
                }
                SavedSearches = temp;
                // Needed because the SavedSearches setter raises no notification, so the view
                // would keep showing the old collection.
                RaisePropertyChanged(nameof(SavedSearches));
            }

            // Editing is offered only when there is something to edit; the submittal list is
            // hidden either way because this loader drives the saved-search view.
            if (SavedSearches.Count > 0)
            {
                SavedSearchEditable = true;
                ShowEmpty = false;
                ShowSavedSearchList = true;
            }
            else
            {
                SavedSearchEditable = false;
                ShowEmpty = true;
                ShowSavedSearchList = false;
            }

            ShowSubmittalList = false;

            return new ProgressResult(true);
        }

        /// <summary>
        /// Asks for confirmation, then deletes by SavedSearchId under a progress dialog. After the
        /// type check, every exit reloads the list: cancelled, not deletable, failed or done.
        /// </summary>
        async void DeleteSavedSearchAsync(object item)
        {
            if (!(item is SavedSearchItem savedSearch))
            {
                return;
            }

            bool result = await DialogService.ConfirmAsync($"Are you sure you want to delete the selected saved search {savedSearch.Name}?",
                "Warning", "Delete", "Cancel");

            if (!result)
            {
                // Cancelling also reloads, like every other outcome below.
                SavedSearchRefresh();
                return;
            }

            // An item without a SavedSearchId cannot be deleted, so the list is only reloaded.
            if (!savedSearch.SavedSearchId.HasValue)
            {
                SavedSearchRefresh();
                return;
            }

            // The id goes through the argument overload of RunTaskWithProgressDialog as a boxed
            // int and is unboxed in SavedSearchDelete.
            ProgressResult progressResult = await RunTaskWithProgressDialog(SavedSearchDelete, "Deleting Saved Search", savedSearch.SavedSearchId.Value);

            if (!progressResult.Success)
            {
                await DialogService.AlertAsync(progressResult.Message, progressResult.Title, Resource.OK);
            }

            // Reloads even after a failed delete, so the list shows what the repository still
            // holds.
            SavedSearchRefresh();
        }

        /// <summary>
        /// Expects a boxed int; any other argument type makes the cast throw InvalidCastException.
        /// The boolean in the repository result is not checked; only a Failure status counts as an
        /// error.
        /// </summary>
        async Task<ProgressResult> SavedSearchDelete(object savedSearchId)
        {
            RepositoryResult<bool> profileResult = await ProfileRepository.SavedSearchDeleteAsync((int)savedSearchId);
            if (profileResult.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error,
                    string.IsNullOrWhiteSpace(profileResult.ErrorMsg) ? "Request to delete saved search failed." : profileResult.ErrorMsg);
            }

            return new ProgressResult(true);
        }

        async void DeleteSearches()
        {
            // Opens SavedSearchDeletePage without parameters; this method deletes nothing itself.
            await CommonNavigationService.NavigateToThisPage(nameof(SavedSearchDeletePage));
        }

        /// <summary>
        /// Maps the saved search's OrderType text to the enum. Contract and Direct Hire map to
        /// their own values, and any other text, including Per Diem or null, stays PerDiem. For
        /// example, Direct Hire gives OrderTypeEnum.DirectHire, whose int value goes into the
        /// SearchFilter together with the original text, the id and the name.
        /// </summary>
        async void SavedSearchExecuteAsync(object item)
        {
            if (!(item is SavedSearchItem savedSearch))
            {
                return;
            }

            OrderTypeEnum orderType = OrderTypeEnum.PerDiem;
            switch (savedSearch.OrderType)
            {
                case "Contract":
                    orderType = OrderTypeEnum.Contract;
                    break;
                case "Direct Hire":
                    orderType = OrderTypeEnum.DirectHire;
                    break;
            }

            var searchFilter = new SearchFilter((int)orderType, savedSearch.OrderType, savedSearch.SavedSearchId, savedSearch.Name);
            var navParams = new NavigationParameters
                {
                    { "SearchOptions", searchFilter }
                };

            //Disable saving of search if re-running an old search
            if (!savedSearch.SavedSearchId.HasValue)
            {
                navParams.Add("EnableSaveSearch", false);
            }

            await CommonNavigationService.NavigateToThisPage(nameof(SearchResultPage), navParams);
        }

        /// <summary>
        /// Same pattern as SavedSearchRefresh for the submittal list: the flag is cleared in
        /// finally, and thrown exceptions are logged rather than shown.
        /// </summary>
        async void SubmittalRefresh()
        {
            try
            {
                ListIsRefreshing = true;

                ProgressResult progressResult = await RunTaskWithProgressDialog(SubmittalLoad, "Loading Submittals");

                if (!progressResult.Success)
                {
                    await DialogService.AlertAsync(progressResult.Message, progressResult.Title, Resource.OK);
                }
            }
            catch (Exception ex)
            {
                ErrorService.BuildAndLogError(ex, "AssignmentsPageViewModel:SubmittalRefresh", null, 0, ErrorType.Error);
            }
            finally
            {
                ListIsRefreshing = false;
            }

        }

        /// <summary>
        /// After the load, whatever its outcome, turns off saved-search editing and bolds the
        /// submittal label; SavedSearchFontAttr is left as it was.
        /// </summary>
        async void SubmittalSelect()
        {
            try
            {
                ProgressResult progressResult = await RunTaskWithProgressDialog(SubmittalLoad, "Loading Submittals");

                if (!progressResult.Success)
                {
                    await DialogService.AlertAsync(progressResult.Message, progressResult.Title, Resource.OK);
                }

                SavedSearchEditable = false;

                SubmittalFontAttr = FontAttributes.Bold;

                SavedSearchSelected = false;

                SubmittalSelected = true;
            }
            catch (Exception ex)
            {
                ErrorService.BuildAndLogError(ex, "AssignmentsPageViewModel:SubmittalSelect", null, 0, ErrorType.Error);
            }
        }

        /// <summary>
        /// Unlike SavedSearchLoad, a null payload throws instead of returning a failed result;
        /// LoadPage turns that exception into a failed result with a logged message.
        /// </summary>
        async Task<ProgressResult> SubmittalLoad()
        {

            NoResultsTitle = "No Proposals Found";
            NoResultsMessage = "You haven't proposed yourself to any orders yet. Start a search to begin looking!";

            RepositoryResult<Submittal> submittalResult = await ProfileRepository.OrderProposalsAsync();

            if (submittalResult.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(submittalResult.ErrorMsg)
                    ? "Request for submittal data failed." : submittalResult.ErrorMsg);
            }

            if (submittalResult.Data == null)
            {
                throw new Exception("No submittal data received.");
            }

            if (submittalResult.Data != null && submittalResult.Data.Submittals != null)
            {
                // Sorting before grouping keeps start order inside each group and orders the
                // groups by their earliest item, since GroupBy keeps first-occurrence order.
                // Example: Contract starting third, Per Diem first and Contract second give a Per
                // Diem group, then a Contract group holding its second and then its third item.
                // The key pairs OrderTypeId with OrderType, so equal texts with different ids form
                // separate groups under the same header.
                IEnumerable<Grouping<string, SubmittalItem>> submittals = submittalResult.Data.Submittals.OrderBy(s => s.StartDateTime)
                    .GroupBy(s => new { s.OrderTypeId, OrderType = s.OrderType }).Select(s => new Grouping<string, SubmittalItem>(s.Key.OrderType, s));
                GroupedSubmittals = new ObservableCollection<Grouping<string, SubmittalItem>>(submittals);
            }

            // When the response has no Submittals, the previous GroupedSubmittals is kept and
            // counted here.
            if (GroupedSubmittals.Count > 0)
            {
                ShowEmpty = false;
                ShowSubmittalList = true;
            }
            else
            {
                ShowEmpty = true;
                ShowSubmittalList = false;
            }

            // Hides the saved-search list, mirroring SavedSearchLoad hiding the submittal list.
            ShowSavedSearchList = false;

            return new ProgressResult(true);
        }

        async void SearchAsync()
        {
            // Counts only saved searches that have an id, taken from the list as last loaded.
            var navParams = new NavigationParameters
            {
                {"SavedSearchCounted", SavedSearches.Where(a => a.SavedSearchId.HasValue).Count() }
            };

            await CommonNavigationService.NavigateToThisPage(nameof(SearchCriteriaPage), navParams);
        }
    }
}
