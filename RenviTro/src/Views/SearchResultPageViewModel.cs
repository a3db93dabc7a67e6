using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Events;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RenviTro.Views
{
    /// <summary>
    /// Lists the results of one job search grouped by date and availability. It also serves the
    /// availability results page, which is told apart only by its title, and it handles sorting,
    /// conflict-free selection, saving the search and calling the branch.
    /// </summary>
    public class SearchResultPageViewModel : BaseViewModel
    {
        #region ctor
        public SearchResultPageViewModel(IUserInstanceService userInstance, ISearchResultRepository searchResultRepository,
            IErrorService errorService,

            IDialogService dialogService
            , IEventAggregator eventAggregator, ICommonNavigation commonNavigationService)
            : base(dialogService)
        {
            UserInstance = userInstance;
            EventAggregator = eventAggregator;
            SearchResultRepository = searchResultRepository;
            ErrorService = errorService;
            CommonNavigationService = commonNavigationService;

            ItemTappedCommand = new Command<Match>(ItemTapped);
            SaveCommand = new DelegateCommand(EditSearch);
            SelectCommand = new DelegateCommand(SelectMatches);
            CloseModalCommand = new DelegateCommand(CloseModalFunc);
            ShowSortCommand = new DelegateCommand(ShowSortPopupFunc);
            ShowSearchFilterCommand = new DelegateCommand(ShowSearchFilterFunc);
            // The command parameter is dialled as text after being converted with ToString.
            CallBranchCommand = new Command((obj) => PhoneCallFunction(obj.ToString()));
            // Sort choices from the popup arrive through this event until Cleanup unsubscribes.
            EventAggregator.GetEvent<SortTypeSelectedEvent>().Subscribe(SorTypeSelectedFunc);
        }
        private async void ShowSearchFilterFunc()
        {
            await DialogService.AlertAsync(SearchCriteriaDetails, "Search Filter");
        }

        /// <summary>
        /// Unsubscribes from the sort type selection event.
        /// </summary>
        public override void Cleanup()
        {
            EventAggregator.GetEvent<SortTypeSelectedEvent>().Unsubscribe(SorTypeSelectedFunc);
        }
        #endregion

        #region members
        private bool isSortVisible;
        private bool isSearchCriteriaVisible;
        /// <summary>
        /// These two limit saving a new search in EditSearch and are filled from the navigation
        /// parameters.
        /// </summary>
        int SavedSearchMaximum;
        int SavedSearchCounted;
        private string searchCriteriaDetails;
        private SearchFilter searchParameters;
        private ObservableCollection<Grouping<MatchGroup, Match>> _groupedMatches;
        private bool _canSaveSearch;
        private bool _selectButtonIsEnabled;
        private bool _pageIsModal;
        private bool _showEmptyState;
        private string _emptyStateMessage;
        private string _pageTitle;
        public string saveOrEdit;
        #endregion

        #region services
        private IUserInstanceService UserInstance { get; }
        private ISearchResultRepository SearchResultRepository { get; }
        private ICommonNavigation CommonNavigationService { get; }
        private IErrorService ErrorService { get; }
        private IEventAggregator EventAggregator { get; }
        #endregion

        #region command
        public ICommand ItemTappedCommand { get; private set; }
        /// <summary>
        /// edit search button action.
        /// </summary>
        public DelegateCommand SaveCommand { get; set; }

        public DelegateCommand SelectCommand { get; set; }
        /// <summary>
        /// Edit the search filter.
        /// </summary>
        public DelegateCommand EditSavedSearchCommand { get; set; }
        /// <summary>
        /// Close the modal window .
        /// </summary>
        public DelegateCommand CloseModalCommand { get; set; }
        /// <summary>
        /// Call the branch.
        /// </summary>
        public Command CallBranchCommand { get; set; }
        /// <summary>
        /// Open sorting popup.
        /// </summary>
        public DelegateCommand ShowSortCommand { get; set; }
        /// <summary>
        /// view the applied short and filter
        /// </summary>
        public DelegateCommand ShowSearchFilterCommand { get; set; }
        #endregion

        #region properties
        /// <summary>
        /// Is sort button visible.
        /// </summary>
        public bool IsSortVisible
        {
            get => isSortVisible;
            set => SetProperty(ref isSortVisible, value);
        }

        /// <summary>
        /// Is search criteria visible.
        /// </summary>
        public bool IsSearchCriteriaVisible
        {
            get => isSearchCriteriaVisible;
            set => SetProperty(ref isSearchCriteriaVisible, value);
        }

        /// <summary>
        /// Text of search criteria popup.
        /// </summary>
        public string SearchCriteriaDetails
        {
            get => searchCriteriaDetails;
            set => SetProperty(ref searchCriteriaDetails, value);
        }

        /// <summary>
        /// Search parameters used for the current search.
        /// </summary>
        public SearchFilter SearchParameters
        {
            get => searchParameters;
            set => SetProperty(ref searchParameters, value);
        }

        /// <summary>
        /// Available order matches grouped.
        /// </summary>
        public ObservableCollection<Grouping<MatchGroup, Match>> GroupedMatches
        {
            get => _groupedMatches;
            set => SetProperty(ref _groupedMatches, value);
        }

        /// <summary>
        /// Can the search be saved on not.
        /// </summary>
        public bool CanSaveSearch
        {
            get => _canSaveSearch;
            set => SetProperty(ref _canSaveSearch, value);
        }

        /// <summary>
        /// Is the order selection button availble.
        /// </summary>
        public bool SelectButtonIsEnabled
        {
            get => _selectButtonIsEnabled;
            set => SetProperty(ref _selectButtonIsEnabled, value);
        }

        /// <summary>
        /// Open modal mode for this page or not.
        /// </summary>
        public bool PageIsModal
        {
            get => _pageIsModal;
            set => SetProperty(ref _pageIsModal, value);
        }

        /// <summary>
        /// Should the empty state view be shown or not.
        /// </summary>
        public bool ShowEmptyState
        {
            get => _showEmptyState;
            set => SetProperty(ref _showEmptyState, value);
        }

        /// <summary>
        /// The message for empty state model.
        /// </summary>
        public string EmptyStateMessage
        {
            get => _emptyStateMessage;
            set => SetProperty(ref _emptyStateMessage, value);
        }

        /// <summary>
        ///  Page title for assignment and availability page and
        /// </summary>
        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        /// <summary>
        /// Button text for click event.
        /// </summary>
        public string SaveOrEdit
        {
            get => saveOrEdit;
            // This raises PropertyChanged even when the value is unchanged.
            set
            {
                saveOrEdit = value;
                RaisePropertyChanged(nameof(SaveOrEdit));
            }
        }

        private AvailabilityDelegate GetAvailabilityFunc { get; set; }
        #endregion

        #region Private Method
        /// <summary>
        /// Dials the given phone number.
        /// </summary>
        /// <param name="PhoneNumber"></param>
        private void PhoneCallFunction(string PhoneNumber)
        {
            if (string.IsNullOrWhiteSpace(PhoneNumber))
                return;
            var number = PhoneNumber.Replace("-", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty);
            // Only '-', '(' and ')' are removed, and any other character counts toward the length.
            // Example: "1-800-555-0100" becomes "18005550100", which is 11 characters, so it is
            // dialled as "tel:+18005550100".
            Launcher.OpenAsync(new Uri("tel:" + (number.Length == 11 ? "+" : "") + number));
        }

        /// <summary>
        /// Closes the modal window.
        /// </summary>
        /// <returns></returns>
        private async void CloseModalFunc()
        {
            // ForceRefresh asks the destination page to reload once the modal closes.
            await CommonNavigationService.NavigateAfterSearchResultsModalClosed(new NavigationParameters { { "ForceRefresh", true } });
        }

        /// <summary>
        /// show sort popup
        /// </summary>
        /// <returns></returns>
        private async void ShowSortPopupFunc()
        {
            await CommonNavigationService.NavigateToSortMenuPopupPage();
        }

        /// <summary>
        /// Order search result.
        /// </summary>
        private OrderSearchResult SearchResultData { get; set; }

        /// <summary>
        /// Show availability information inside the grid header or not (needed in availability-search-order search for display).
        /// </summary>
        private bool showAvailabilityInGroupHeader { get; set; }

        /// <summary>
        /// Initial method to load the page data.
        /// </summary>
        /// <returns></returns>
        private async Task<ProgressResult> LoadPage()
        {
            try
            {
                // The page kind is decided by an exact string match against the resource title
                // passed in on navigation.
                var isAvailabilityResultPage = PageTitle == Properties.Resource.AvailabilityResultPageTitle;
                SaveOrEdit = SearchParameters.SavedSearchID.HasValue ? "Edit Search" : "Save Search";
                var searchResults = await SearchResultRepository.OrderSearch(SearchParameters);
                if (searchResults.Data == null || searchResults.Data.Matches.Count == 0)
                {
                    // On the availability page, an empty match list still goes on to build the
                    // page if the worker has any availability. The empty state is shown only when
                    // there is also no availability, or when the response had no data at all.
                    if (searchResults.Data == null || !isAvailabilityResultPage || (await GetAvailabilityFunc(false)).Count == 0)
                    {
                        ShowEmptyState = true;
                        SelectButtonIsEnabled = false;
                        IsSortVisible = false;
                        EmptyStateMessage = isAvailabilityResultPage ? "No Availability Found" : "No Results Found";
                        return new ProgressResult(false);
                    }
                }

                // This is the same object that the placeholders below are added to, so re-sorting
                // later includes them.
                SearchResultData = searchResults.Data;

                if (isAvailabilityResultPage)
                {
                    // Relies on OnNavigatedTo having set GetAvailabilityFunc for this page title
                    // on a New navigation.
                    var Availabilities = await GetAvailabilityFunc?.Invoke(false);

                    var branchPhone = (await UserInstance.GetUserInfoAsync()).UserSettings.LastWorkedBranchPhone;
                    foreach (Availability avail in Availabilities)
                    {
                        // Only availabilities the search did not already return are added, so each
                        // one appears once. Each gets a placeholder match, which keeps a day with
                        // availability but no shifts visible as its own group.
                        if (!searchResults.Data.Availabilities.Any(a => a.Id == avail.Id))
                        {
                            searchResults.Data.Availabilities.Add(avail);
                            // OrderTypeId 0 marks the placeholder, and ItemTapped ignores it. The
                            // date-only start sorts it first within its day. WorksiteName carries
                            // the branch phone, not a site name.
                            searchResults.Data.Matches.Add(new Match
                            {
                                StartDateTime = avail.StartDateTime.Date,
                                AvailabilityId = avail.Id,
                                OrderTypeId = 0,
                                WorksiteName = branchPhone,
                            });
                        }
                    }
                }

                // Sorting is offered only for OrderTypeId 1 searches, and never on the
                // availability page.
                IsSortVisible = SearchParameters.OrderTypeId == (int)OrderTypeEnum.PerDiem && !isAvailabilityResultPage ? true : false;
                ShowEmptyState = false;

                showAvailabilityInGroupHeader = SearchParameters.AvailabilityRequired;

                // GroupBy keeps the order in which keys first appear, so groups stay in start-time
                // order. There is one group per day per availability. The availability lookup
                // gives null when the group's AvailabilityId matches none.
                IEnumerable<Grouping<MatchGroup, Match>> orderedAndGroupedMatches =
                        searchResults.Data.Matches
                        .OrderBy(match => match.StartDateTime)
                        .GroupBy(match => new { match.StartDate, match.AvailabilityId })
                        .Select(match => new Grouping<MatchGroup, Match>(new MatchGroup(match.Key.StartDate,
                                searchResults.Data.Availabilities.FirstOrDefault(a => a.Id == match.Key.AvailabilityId), showAvailabilityInGroupHeader), match));
                GroupedMatches = new ObservableCollection<Grouping<MatchGroup, Match>>(orderedAndGroupedMatches);
                ValidateSelectButton();
                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                await DialogService.AlertAsync(ErrorService.BuildAndLogError(ex, "SearchResultsPageViewModel.LoadPage"),
                    Properties.Resource.Error, Properties.Resource.OK);
                return new ProgressResult(false);
            }
        }

        /// <summary>
        /// Handles when a item is tapped on the page.
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        private void ItemTapped(Match match)
        {
            // Placeholder rows for availability alone cannot be selected.
            if (match.OrderTypeId == 0)
                return;
            match.IsSelected = !match.IsSelected;
            // Clash clearing runs only when a match is selected, and only in per diem
            // searches. Deselecting never changes other rows. The tapped match itself stays
            // selected because it shares its own OrderId.
            if (match.IsSelected && searchParameters.OrderTypeId == (int)OrderTypeEnum.PerDiem)
            {
                var conflictingMatches = GroupedMatches.SelectMany((g) => g.Where((m) => m.IsSelected && MatchesAreConflicting(match, m)));
                foreach (Match conflictingMatch in conflictingMatches)
                {
                    conflictingMatch.IsSelected = false;
                }
            }

            ValidateSelectButton();
        }

        /// <summary>
        /// Matches from the same order never conflict. Otherwise they conflict when the new start
        /// falls in [old start, old end), the new end falls in (old start, old end], or the new
        /// match starts before and ends after the old one. Example: old
        /// 08:00-12:00 and new 11:00-15:00 conflict, while new 12:00-16:00 does not, because
        /// back-to-back shifts are allowed.
        /// </summary>
        private bool MatchesAreConflicting(Match newMatch, Match oldMatch)
        {
            return newMatch.OrderId != oldMatch.OrderId && (
                (newMatch.StartDateTime >= oldMatch.StartDateTime && newMatch.StartDateTime < oldMatch.EndDateTime)
                || (newMatch.EndDateTime > oldMatch.StartDateTime && newMatch.EndDateTime <= oldMatch.EndDateTime)
                || (newMatch.StartDateTime < oldMatch.StartDateTime && newMatch.EndDateTime > oldMatch.EndDateTime)
            );
        }
        #endregion

        /// <summary>
        /// Actions to run on navigation to the page.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Used to disable the save search button when the users reaches their number of max saved searches
            if (parameters.ContainsKey("SavedSearchCounted") && parameters.ContainsKey("SavedSearchMaximum"))
            {
                // A value that fails to parse becomes 0. When the keys are absent, both keep their
                // earlier values, which start at 0. With Counted 0 and Maximum 0, EditSearch
                // refuses to save a new search.
                int.TryParse(parameters["SavedSearchCounted"].ToString(), out SavedSearchCounted);
                int.TryParse(parameters["SavedSearchMaximum"].ToString(), out SavedSearchMaximum);
            }

            // To support navigation with no actual data the search options must be accessable
            if (!parameters.ContainsKey("SearchOptions") && SearchParameters == null)
            {
                await DialogService.AlertAsync("Search Parameters must be supplied", "Missing Search Parameters", Properties.Resource.OK);
                await CommonNavigationService.NavigationService.GoBackAsync();
            }

            // Save, modal and title settings are read only on first arrival. Returning to the page
            // keeps the values from that first visit.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // The defaults are: saving allowed, not modal, and the title "Assignments".
                CanSaveSearch = parameters.ContainsKey("EnableSaveSearch") ? parameters.GetValue<bool>("EnableSaveSearch") : true;
                PageIsModal = parameters.ContainsKey("PageIsModal") && parameters.GetValue<bool>("PageIsModal");
                PageTitle = parameters.ContainsKey("PageTitle") ? parameters.GetValue<string>("PageTitle") : "Assignments";

                // Setting AvailabilityFunk which used in empty availability calculation for availability results page.
                if (PageTitle == Properties.Resource.AvailabilityResultPageTitle)
                {
                    // The availability page cannot tell an empty result from having no
                    // availability without this delegate, so a missing one is an error.
                    GetAvailabilityFunc = parameters.GetValue<AvailabilityDelegate>("AvailabilityFunc");
                    if (GetAvailabilityFunc == null)
                        throw new NullReferenceException("Should pass AvailabilityFunc refrence to figure out empty availability from match results.");
                }
            }

            if (parameters.ContainsKey("SearchOptions"))
            {
                // A newly passed filter replaces the one kept from the earlier visit.
                SearchParameters = parameters.GetValue<SearchFilter>("SearchOptions");
            }

            if (parameters.ContainsKey("SearchOptionsDescp"))
            {
                SearchCriteriaDetails = parameters.GetValue<string>("SearchOptionsDescp");
                // The criteria summary is hidden for a saved search, whose filter is opened
                // through Edit Search instead.
                IsSearchCriteriaVisible = SearchParameters.SavedSearchID.HasValue ? false : true;
            }

            // NoRefresh keeps the current groups and the user's selections instead of searching
            // again.
            if (parameters.ContainsKey("NoRefresh") && parameters.GetValue<bool>("NoRefresh") == true)
            {
                return;
            }

            await RunTaskWithProgressDialog(LoadPage, "Searching");
        }

        public override async Task OnNavigatedFrom(INavigationParameters parameters)
        {
            // This will allow the restoration of the search parameters on returning this page from another page
            parameters.Add("SearchOptions", SearchParameters);

            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                // if this page was opened to re-run a saved search and the user hit the back button,
                // navigate back to the Saved Searches page.
                if (SearchParameters.SavedSearchID.HasValue)
                {
                    await CommonNavigationService.NavigationService.RemoveView("SearchCriteriaPage");
                }
            }

            await base.OnNavigatedFrom(parameters);
        }
        #region Button methods
        /// <summary>
        /// This will navigate to the confirm preferences page which will determine the which preferences to update
        /// </summary>
        private async void SelectMatches()
        {
            // Whole groups are passed on, so the next page receives their unselected matches too.
            var selectedMatches = GroupedMatches.Where(g => g.Any(m => m.IsSelected)).ToList();

            // At most 10 selected matches of OrderTypeId 2 or 3 may be sent. OrderTypeId 1 matches
            // are not counted. Eleven such selections show the warning and nothing is sent.
            if (selectedMatches.Sum(g => g.Count(m => m.IsSelected && m.OrderTypeId != null && (m.OrderTypeId == (int)OrderTypeEnum.Contract || m.OrderTypeId == (int)OrderTypeEnum.DirectHire))) > 10)
            {
                var WarningMessage = "You have exceeded the number of orders you can propose yourself to. Please remove yourself from orders to proceed.";
                await DialogService.AlertAsync(WarningMessage);
                return;
            }

            NavigationParameters parameters = new NavigationParameters
            {
                { "selection", SearchParameters.OrderTypeId },
                { "SelectedMatches", selectedMatches }
            };

            await CommonNavigationService.NavigateToThisPage("ConfirmMatchesPage", parameters);
        }

        /// <summary>
        /// This will return the filter needed for the search criteria screen to populate controls
        /// </summary>
        private async void EditSearch()
        {
            // Editing an existing saved search does not add one, so the limit check is skipped.
            if (SearchParameters.SavedSearchID.HasValue)
            {
                await CommonNavigationService.NavigateToThisPage("SearchCriteriaPage");
                return;
            }

            // New searches may be saved only while the count is below the maximum.
            if (SavedSearchCounted < SavedSearchMaximum)
            {
                await CommonNavigationService.NavigateToThisPage("SearchCriteriaPage");
            }
            else
            {
                string message = "You have exceeded the allowed number of saved searches and thus your search cannot be saved. Please " +
                    "cancel the search and remove at least one saved search to continue.";
                await DialogService.AlertAsync(message, "Warning", Properties.Resource.OK);
            }
        }
        #endregion

        private void ValidateSelectButton()
        {
            // Comparing with true turns a null GroupedMatches into false.
            SelectButtonIsEnabled = GroupedMatches?.Any(g => g.Any(m => m.IsSelected)) == true;
        }

        #region Sorting Methods
        /// <summary>
        /// Handles when sort button type a one of the section in sort popup.
        /// </summary>
        /// <param name="parameters"></param>
        public void SorTypeSelectedFunc(string parameters)
        {
            // To keep groupings and keys from delegate commands
            IEnumerable<Grouping<MatchGroup, Match>> orderedAndGroupedMatches = null;

            // The grouped list is bound to the UI, so it is rebuilt on the main thread. The switch
            // assigns the captured local inside the lambda.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (parameters)
                {
                    // Every sort orders by StartDate first so groups stay in date order, and only
                    // the order within a day changes. Here the most recently worked comes first,
                    // then preferred matches, since true sorts before false when descending.
                    case "Last Worked Date":
                        orderedAndGroupedMatches =
                            SearchResultData.Matches
                                .OrderBy(match => match.StartDate)
                                .ThenByDescending(match => match.LastWorkedDate)
                                .ThenByDescending(match => match.IsMatchPreference)
                                .GroupBy(match => new { match.StartDate, match.AvailabilityId })
                                .Select(match => new Grouping<MatchGroup, Match>(new MatchGroup(match.Key.StartDate,
                                    SearchResultData.Availabilities.FirstOrDefault(a => a.Id == match.Key.AvailabilityId), showAvailabilityInGroupHeader), match));
                        break;

                    // Highest hourly rate first within each day.
                    case "Pay Rate":
                        orderedAndGroupedMatches =
                            SearchResultData.Matches
                                .OrderBy(match => match.StartDate)
                                .ThenByDescending(match => match.HourlyRate)
                                .GroupBy(match => new { match.StartDate, match.AvailabilityId })
                                .Select(match => new Grouping<MatchGroup, Match>(new MatchGroup(match.Key.StartDate,
                                    SearchResultData.Availabilities.FirstOrDefault(a => a.Id == match.Key.AvailabilityId), showAvailabilityInGroupHeader), match));
                        break;

                    // Nearest worksite first within each day.
                    case "Closest":
                        orderedAndGroupedMatches =
                            SearchResultData.Matches
                                .OrderBy(match => match.StartDate)
                                .ThenBy(match => match.WorksiteDistance)
                                .GroupBy(match => new { match.StartDate, match.AvailabilityId })
                                .Select(match => new Grouping<MatchGroup, Match>(new MatchGroup(match.Key.StartDate,
                                    SearchResultData.Availabilities.FirstOrDefault(a => a.Id == match.Key.AvailabilityId), showAvailabilityInGroupHeader), match));
                        break;

                    // An unknown choice falls back to the original start-time order used when the
                    // page loads.
                    default:
                        orderedAndGroupedMatches =
                            SearchResultData.Matches
                                .OrderBy(match => match.StartDateTime)
                                .GroupBy(match => new { match.StartDate, match.AvailabilityId })
                                .Select(match => new Grouping<MatchGroup, Match>(new MatchGroup(match.Key.StartDate,
                                    SearchResultData.Availabilities.FirstOrDefault(a => a.Id == match.Key.AvailabilityId), showAvailabilityInGroupHeader), match));
                        break;
                }

                GroupedMatches = new ObservableCollection<Grouping<MatchGroup, Match>>(orderedAndGroupedMatches);
            });
        }
        #endregion
    }
}
