/*
 * Builds a job search from the server's search options for one order type, then either opens the
 * results page with it or saves it. OnNavigatedTo picks the mode and the order type and awaits
 * LoadCriteria, which fetches the options through LoadOptions and marks earlier choices in them.
 * The Options object is the shared state: the selection list page's closing callback flips its
 * Selected flags, the summary texts read them, and BuildFilter turns them back into ids.
 * SaveSearch adds or updates the search and keeps the result in savedFilter, which Save returns to
 * the previous page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;

namespace RenviTro.Views
{
    /// <summary>
    /// The criteria of a job search. Opened from the Jobs tab it builds a new search and shows
    /// its results; opened from the results page (which hands over its "SearchOptions") it saves
    /// that search under a name, or changes the saved search it came from, and returns to the
    /// results with the saved filter.
    /// </summary>
    public class SearchCriteriaPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The position of each name is the picker index, and OrderTypeId is that index plus one,
        /// so index 0 gives id 1 and the name "Per Diem"; BuildFilter and DescribeCriteria read
        /// names by the same index.
        /// </summary>
        static readonly string[] OrderTypeNames = { "Per Diem", "Contract", "Direct Hire" };

        private IProfileRepository ProfileRepository { get; }
        private IUserInstanceService UserInstance { get; }
        private IEventAggregator EventAggregator { get; }
        private ICommonNavigation CommonNavigationService { get; }

        /// <summary>
        /// Read from the "SavedSearchCounted" parameter and only passed on to the results page by
        /// Search; it stays 0 if the value does not parse.
        /// </summary>
        private int savedSearchCounted;
        /// <summary>
        /// The search handed in as "SearchOptions"; while it is null the page is in search mode,
        /// and its SavedSearchID decides whether LoadOptions fetches a saved search and SaveSearch
        /// updates instead of adding.
        /// </summary>
        private SearchFilter editedFilter;
        /// <summary>
        /// Set only by a successful SaveSearch, with the id the server returned, so that Save can
        /// hand it back to the results page.
        /// </summary>
        private SearchFilter savedFilter;
        private BaseFilter options;
        /// <summary>
        /// Stays -1 until OnNavigatedTo writes the field directly, so no order type is loaded
        /// before navigation.
        /// </summary>
        private int orderTypeIndex = -1;
        private string searchName;
        private string city;

        public SearchCriteriaPageViewModel(IProfileRepository profileRepository, IUserInstanceService userInstance,
            IEventAggregator eventAggregator, ICommonNavigation commonNavigationService, IDialogService dialogService)
            : base(dialogService)
        {
            ProfileRepository = profileRepository;
            UserInstance = userInstance;
            EventAggregator = eventAggregator;
            CommonNavigationService = commonNavigationService;

            SelectCriterionCommand = new DelegateCommand<string>(SelectCriterion);
            SelectCityCommand = new DelegateCommand(SelectCity);
            SearchCommand = new DelegateCommand(Search);
            SaveCommand = new DelegateCommand(Save);
        }

        #region Properties

        /// <summary>
        /// The picker's items, in the same order as OrderTypeNames.
        /// </summary>
        public List<string> OrderTypes { get; } = OrderTypeNames.ToList();

        /// <summary>
        /// Choosing another order type loads that type's search options, every criterion back
        /// at "Any". A negative index (the picker's as the page goes away) is no order type.
        /// </summary>
        public int OrderTypeIndex
        {
            get => orderTypeIndex;
            set
            {
                // SetProperty returns false when the index is unchanged, so picking the current
                // type again keeps the user's choices instead of reloading them.
                if (value >= 0 && SetProperty(ref orderTypeIndex, value))
                {
                    // The city belongs to the old type's criteria and is cleared with them;
                    // LoadCriteria is not awaited because a setter cannot await.
                    City = null;
                    _ = LoadCriteria();
                }
            }
        }

        /// <summary>
        /// Example: index 2 gives id 3, the "Direct Hire" entry.
        /// </summary>
        public int OrderTypeId => OrderTypeIndex + 1;

        public bool IsPerDiem => OrderTypeId == (int)OrderTypeEnum.PerDiem;

        public bool IsContractOrDirectHire => OrderTypeId == (int)OrderTypeEnum.Contract || OrderTypeId == (int)OrderTypeEnum.DirectHire;

        /// <summary>
        /// The options of the chosen order type, Selected marking the user's choices.
        /// </summary>
        public BaseFilter Options
        {
            get => options;
            private set
            {
                SetProperty(ref options, value);
                // Setting Options to null hides every criterion row, which LoadCriteria does while
                // a request is running.
                RaisePropertyChanged(nameof(ShowCriteria));
                RaiseCriteriaTexts();
            }
        }

        public bool ShowCriteria => Options != null;

        public bool IsSaveMode => editedFilter != null;

        public bool IsSearchMode => !IsSaveMode;

        public string PageTitle => IsSaveMode ? "Save Search" : "Search Criteria";

        public string SearchName
        {
            get => searchName;
            set => SetProperty(ref searchName, value);
        }

        public string City
        {
            get => city;
            set
            {
                SetProperty(ref city, value);
                RaisePropertyChanged(nameof(CityText));
            }
        }

        public string CityText => string.IsNullOrWhiteSpace(City) ? "Any" : City;

        public string ClassesText => Describe(Options?.Classes);

        public string AreasText => Describe(Options?.Areas);

        public string FacilitiesText => Describe(Options?.Facilities);

        public string DaysText => Describe((Options as PerDiemFilter)?.DaysOfTheWeek);

        public string ShiftsText => Describe((Options as PerDiemFilter)?.Shifts);

        public string DistanceText => Describe((Options as PerDiemFilter)?.DistanceInMiles);

        /// <summary>
        /// States are keyed by string ids, so they are copied into LookupItems only to reuse
        /// Describe on their names and Selected flags.
        /// </summary>
        public string StatesText => Describe((Options as ContractDirectHireFilter)?.States.Select(s => new LookupItem { Name = s.Name, Selected = s.Selected }));

        public string AlertText => Describe(Options?.Frequencies);

        #endregion

        #region Commands

        public DelegateCommand<string> SelectCriterionCommand { get; }

        public DelegateCommand SelectCityCommand { get; }

        public DelegateCommand SearchCommand { get; }

        public DelegateCommand SaveCommand { get; }

        #endregion

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Returning from the city search page or the selection list must not reload the
            // options, which would wipe the choices made so far.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // The city search page answers with the chosen city, or null when cancelled.
                if (parameters.ContainsKey("CityStateKey") && parameters["CityStateKey"] is CityStateResultDto cityState)
                {
                    // Example: a prediction "Springfield" with region "IL, USA" sets City to
                    // "Springfield, IL".
                    City = cityState.CityState;
                }
                return;
            }

            if (parameters.ContainsKey("SavedSearchCounted"))
            {
                // ToString lets both a boxed int and a string parse.
                int.TryParse(parameters["SavedSearchCounted"].ToString(), out savedSearchCounted);
            }

            // The results page hands over the search it shows: this page then saves it.
            if (parameters.ContainsKey("SearchOptions"))
            {
                // This happens before the order type is chosen below, so LoadOptions already sees
                // the search and its saved-search id.
                editedFilter = parameters.GetValue<SearchFilter>("SearchOptions");
                SearchName = editedFilter.Name;
                City = editedFilter.City;
                RaisePropertyChanged(nameof(IsSaveMode));
                RaisePropertyChanged(nameof(IsSearchMode));
                RaisePropertyChanged(nameof(PageTitle));
            }

            // The field is written directly so the setter neither clears the city just taken from
            // the search nor starts a second load. Example: OrderTypeId 3 gives index 2; a null
            // search gives 1 - 1 = 0; an id of 0 is raised to index 0 by Math.Max.
            orderTypeIndex = Math.Max(0, (editedFilter?.OrderTypeId ?? 1) - 1);
            RaisePropertyChanged(nameof(OrderTypeIndex));
            await LoadCriteria();
        }

        #region Loading

        private async Task LoadCriteria()
        {
            // IsPerDiem and IsContractOrDirectHire depend on OrderTypeIndex, which this method
            // follows, so their rows switch before the options arrive.
            RaisePropertyChanged(nameof(IsPerDiem));
            RaisePropertyChanged(nameof(IsContractOrDirectHire));
            Options = null;

            // The result's Title and Message come from LoadOptions, so the alert shows either the
            // server's error text or the fallback message.
            ProgressResult result = await RunTaskWithProgressDialog(LoadOptions, "Loading");
            if (!result.Success)
            {
                await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
            }
        }

        /// <summary>
        /// A saved search brings its options with its own choices marked; otherwise the options of
        /// the order type are marked with the choices of the search being saved, if any.
        /// </summary>
        private async Task<ProgressResult> LoadOptions()
        {
            // Null in search mode and for a search that was never saved; such a search takes its
            // choices from editedFilter below.
            int? savedSearchId = editedFilter?.SavedSearchID;
            RepositoryResult result;
            BaseFilter loaded;
            switch (OrderTypeId)
            {
                case (int)OrderTypeEnum.PerDiem:
                    var perDiem = savedSearchId.HasValue
                        ? await ProfileRepository.PerDiemSavedSearchGetterAsync(savedSearchId.Value)
                        : await ProfileRepository.PerDiemSavedSearchFiltersAsync();
                    result = perDiem;
                    loaded = perDiem.Data;
                    break;
                case (int)OrderTypeEnum.Contract:
                    var contract = savedSearchId.HasValue
                        ? await ProfileRepository.ContractSavedSearchGetterAsync(savedSearchId.Value)
                        : await ProfileRepository.ContractSavedSearchFiltersAsync();
                    result = contract;
                    loaded = contract.Data;
                    break;
                default:
                    var directHire = savedSearchId.HasValue
                        ? await ProfileRepository.DirectHireSavedSearchGetterAsync(savedSearchId.Value)
                        : await ProfileRepository.DirectHireSavedSearchFiltersAsync();
                    result = directHire;
                    loaded = directHire.Data;
                    break;
            }

            // A response without data counts as a failure, so Options is never set to null data
            // and the criteria stay hidden.
            if (result.Status == RepositoryResultStatus.Failure || loaded == null)
            {
                return new ProgressResult(false, Resource.Error,
                    string.IsNullOrWhiteSpace(result.ErrorMsg) ? "Request for search options failed." : result.ErrorMsg);
            }

            // A saved search's options already come with its own choices marked, so only an
            // unsaved search has its choices copied in.
            if (editedFilter != null && !savedSearchId.HasValue)
            {
                Mark(loaded.Classes, editedFilter.Classes);
                Mark(loaded.Areas, editedFilter.Areas);
                Mark(loaded.Facilities, editedFilter.Facilities);
                Mark(loaded.WorkSites, editedFilter.WorkSites);
                if (loaded is PerDiemFilter perDiemOptions)
                {
                    Mark(perDiemOptions.DaysOfTheWeek, editedFilter.DaysOfTheWeek);
                    Mark(perDiemOptions.Shifts, editedFilter.Shifts);
                    // Distance is a single value, wrapped in a list so Mark can compare it like
                    // the multi-choice criteria; no distance clears every option.
                    Mark(perDiemOptions.DistanceInMiles, editedFilter.DistanceInMiles.HasValue ? new List<int> { editedFilter.DistanceInMiles.Value } : null);
                }
                if (loaded is ContractDirectHireFilter stateOptions)
                {
                    // States compare string ids, so they are marked here rather than by Mark; a
                    // null list of states in the search leaves every state unselected.
                    stateOptions.States.ForEach(s => s.Selected = editedFilter.States?.Contains(s.Id) == true);
                }
            }

            if (savedSearchId.HasValue && loaded is ContractDirectHireFilter savedOptions)
            {
                // Only contract and direct-hire searches carry a city, and a saved one replaces
                // whatever the page had.
                City = savedOptions.City;
            }

            Options = loaded;
            return new ProgressResult(true);
        }

        private static void Mark(List<LookupItem> items, List<int> selectedIds)
        {
            // Every item is overwritten, so earlier marks never survive. Example: items 1, 2, 3
            // with selected ids {2} leave only item 2 selected; a null list clears all three.
            items.ForEach(i => i.Selected = selectedIds?.Contains(i.Id) == true);
        }

        #endregion

        #region Choosing criteria

        /// <summary>
        /// Opens the selection list for one criterion; distance and alert take one choice, the
        /// others several. "Any" stands for no choice.
        /// </summary>
        private async void SelectCriterion(string criterion)
        {
            if (Options == null)
            {
                return;
            }

            // States are keyed by StringKey and every other criterion by IntKey; CriterionSelected
            // matches the returned items on the same key.
            List<SelectionItem> items = criterion == "States"
                ? ((ContractDirectHireFilter)Options).States.Select(s => new SelectionItem { Text = s.Name, StringKey = s.Id, Selected = s.Selected == true }).ToList()
                : Lookups(criterion).Select(l => new SelectionItem { Text = l.Name, IntKey = l.Id, Selected = l.Selected == true }).ToList();

            // Distance and alert frequency take one choice, matching BuildFilter, which keeps only
            // the first selected id for them. A search box appears only for lists of more than ten
            // items, and the alert list has no "Any" row.
            var config = new SelectionListPageConfig
            {
                PageTitle = CriterionTitle(criterion),
                EnableMultiSelect = criterion != "DistanceInMiles" && criterion != "Frequencies",
                EnableFiltering = items.Count > 10,
                IncludeAnyOption = criterion != "Frequencies",
                ListItems = items,
                HandleModalClosing = selected => CriterionSelected(criterion, selected)
            };

            // The page calls HandleModalClosing with the chosen items when it closes; the handler
            // captures the criterion so the answer goes back to the right list.
            await CommonNavigationService.NavigateToSelectionListPage(new NavigationParameters { { "SelectionListPageConfigKey", config } });
        }

        private void CriterionSelected(string criterion, List<SelectionItem> selected)
        {
            // Each option is selected only if its key came back, so an empty answer, the "Any"
            // choice, clears the criterion.
            if (criterion == "States")
            {
                ((ContractDirectHireFilter)Options).States.ForEach(s => s.Selected = selected.Any(i => i.StringKey == s.Id));
            }
            else
            {
                Lookups(criterion).ForEach(l => l.Selected = selected.Any(i => i.IntKey == l.Id));
            }

            // The options are changed in place and Options is not reassigned, so the summary texts
            // have to be raised by hand.
            RaiseCriteriaTexts();
        }

        private List<LookupItem> Lookups(string criterion)
        {
            var perDiem = Options as PerDiemFilter;
            switch (criterion)
            {
                case "Classes": return Options.Classes;
                case "Areas": return Options.Areas;
                case "Facilities": return Options.Facilities;
                case "DaysOfTheWeek": return perDiem.DaysOfTheWeek;
                case "Shifts": return perDiem.Shifts;
                case "DistanceInMiles": return perDiem.DistanceInMiles;
                // Any name not listed, "Frequencies" among them, reaches the alert frequencies.
                default: return Options.Frequencies;
            }
        }

        private static string CriterionTitle(string criterion)
        {
            switch (criterion)
            {
                case "Classes": return "Classification";
                case "Areas": return "Specialty";
                case "Facilities": return "Facility";
                case "DaysOfTheWeek": return "Days";
                case "DistanceInMiles": return "Distance";
                case "Frequencies": return "Alert Me";
                // Criteria without their own title, such as "Shifts" and "States", show their name
                // as it is.
                default: return criterion;
            }
        }

        private async void SelectCity()
        {
            // The chosen city comes back as "CityStateKey" when the search page closes, and is
            // read by OnNavigatedTo in back mode.
            await CommonNavigationService.NavigateToThisPage(nameof(CitySearchPage), null, true);
        }

        private static string Describe(IEnumerable<LookupItem> items)
        {
            var names = items?.Where(i => i.Selected == true).Select(i => i.Name).ToList();
            // Example: Monday and Friday selected gives "Monday, Friday"; nothing selected, or no
            // list for this order type, gives "Any".
            return names == null || names.Count == 0 ? "Any" : string.Join(", ", names);
        }

        private void RaiseCriteriaTexts()
        {
            // CityText is included because LoadOptions can set City from a saved search together
            // with the options.
            foreach (var name in new[] { nameof(ClassesText), nameof(AreasText), nameof(FacilitiesText), nameof(DaysText),
                nameof(ShiftsText), nameof(DistanceText), nameof(StatesText), nameof(AlertText), nameof(CityText) })
            {
                RaisePropertyChanged(name);
            }
        }

        #endregion

        #region Search and save

        /// <summary>
        /// The search as the server reads it: the ids of the chosen options per criterion.
        /// </summary>
        private SearchFilter BuildFilter()
        {
            // A missing list yields an empty list, so criteria that the order type lacks are sent
            // as empty lists.
            List<int> ids(IEnumerable<LookupItem> items) => items?.Where(i => i.Selected == true).Select(i => i.Id).ToList() ?? new List<int>();
            var perDiem = Options as PerDiemFilter;
            var contract = Options as ContractDirectHireFilter;

            // Distance and frequency keep the first selected id or null: ids [25] give 25 and []
            // gives null. The city is sent only for contract and direct hire, and the saved-search
            // id carries over so SaveSearch updates instead of adding.
            return new SearchFilter(OrderTypeId, OrderTypeNames[OrderTypeIndex], editedFilter?.SavedSearchID, SearchName,
                ids(Options.Areas), ids(Options.Classes), ids(perDiem?.DaysOfTheWeek),
                ids(perDiem?.DistanceInMiles).Cast<int?>().FirstOrDefault(),
                ids(Options.Facilities), ids(Options.WorkSites), ids(Options.Frequencies).Cast<int?>().FirstOrDefault(),
                ids(perDiem?.Shifts), contract == null ? null : City,
                contract?.States.Where(s => s.Selected == true).Select(s => s.Id).ToList() ?? new List<string>(),
                false, null);
        }

        /// <summary>
        /// The criteria as text, shown by the results page's Search Filter button.
        /// </summary>
        private string DescribeCriteria()
        {
            var lines = new List<string>
            {
                OrderTypeNames[OrderTypeIndex],
                $"Classification: {ClassesText}",
                $"Specialty: {AreasText}",
                $"Facility: {FacilitiesText}"
            };
            // Per diem searches describe days, shifts and distance; the other types describe city
            // and states, the criteria their options have.
            lines.AddRange(IsPerDiem
                ? new[] { $"Days: {DaysText}", $"Shifts: {ShiftsText}", $"Distance: {DistanceText}" }
                : new[] { $"City: {CityText}", $"States: {StatesText}" });
            // Example: "Per Diem\nClassification: Any\nSpecialty: Any\nFacility: Any\nDays:
            // Monday\nShifts: Any\nDistance: Any".
            return string.Join("\n", lines);
        }

        private async void Search()
        {
            // Without loaded options there is nothing to build a filter from, so taps during
            // loading or after a failed load do nothing.
            if (Options == null)
            {
                return;
            }

            UserInfo user = await UserInstance.GetUserInfoAsync();
            var navParams = new NavigationParameters
            {
                { "SearchOptions", BuildFilter() },
                { "SearchOptionsDescp", DescribeCriteria() },
                { "SavedSearchCounted", savedSearchCounted },
                { "SavedSearchMaximum", user.ApplicationSettings.SavedSearchMaximum }
            };

            await CommonNavigationService.NavigateToThisPage(nameof(SearchResultPage), navParams);
        }

        private async void Save()
        {
            if (Options == null)
            {
                return;
            }

            ProgressResult result = await RunTaskWithProgressDialog(SaveSearch, Resource.SavingMessage);
            if (!result.Success)
            {
                await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
                return;
            }

            // The Jobs tab reloads its saved searches; the results page shows the saved search.
            EventAggregator.GetEvent<SavedSearchChangedEvent>().Publish();
            // The results page receives the saved filter, id included, as "SearchOptions".
            await CommonNavigationService.NavigationService.GoBackAsync(new NavigationParameters { { "SearchOptions", savedFilter } });
        }

        private async Task<ProgressResult> SaveSearch()
        {
            SearchFilter filter = BuildFilter();
            RepositoryResult<SavedSearchResult> result;
            // An id from the edited search means it exists on the server and is changed in place;
            // without one a new saved search is created.
            if (filter.SavedSearchID.HasValue)
            {
                result = await ProfileRepository.SavedSearchUpdate(new AddOrUpdateOrderSavedSearchDto
                {
                    SavedOrderSearchId = filter.SavedSearchID,
                    Name = filter.Name,
                    ActiveInd = true,
                    DVSavedOrderSearchTypeID = filter.OrderTypeId,
                    Areas = filter.Areas,
                    Classes = filter.Classes,
                    DaysOfTheWeek = filter.DaysOfTheWeek,
                    DistanceInMiles = filter.DistanceInMiles,
                    Facilities = filter.Facilities,
                    WorkSites = filter.WorkSites,
                    Frequency = filter.Frequency,
                    Shifts = filter.Shifts,
                    City = filter.City,
                    States = filter.States
                });
            }
            else
            {
                result = await ProfileRepository.SavedSearchAdd(new ModifyOrderSavedSearchDto(filter) { Name = filter.Name });
            }

            if (result.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error,
                    string.IsNullOrWhiteSpace(result.ErrorMsg) ? "Request to save the search failed." : result.ErrorMsg);
            }

            // An added search gets its new id here; if the server returns no id, the existing one
            // is kept.
            filter.SavedSearchID = result.Data.Id ?? filter.SavedSearchID;
            // Stored before returning so that Save, which runs this through the progress dialog,
            // can read it afterwards.
            savedFilter = filter;
            return new ProgressResult(true);
        }

        #endregion
    }
}
