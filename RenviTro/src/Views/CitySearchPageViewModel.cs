/*
 * Backs a city search page: each change to the search term queries the city repository and sets
 * flags that choose between the results list, an empty-state message and an error message. Picking
 * a city or cancelling navigates back, passing a CityStateResultDto or null under the
 * "CityStateKey" parameter. Searches start from the SearchTerm setter without being awaited, so
 * several can run at once. Each search remembers the term it started with and drops its outcome if
 * the term has changed since.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Favorite.Platform.Dtos;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Resources;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;

namespace RenviTro.Views
{
    public class CitySearchPageViewModel : BaseViewModel
    {
        private IErrorService ErrorService { get; }
        private INavigationService NavigationService { get; }
        private ICityRepository CityRepository { get; }

        public CitySearchPageViewModel(
            IErrorService errorService,
            IDialogService dialogService,
            INavigationService navigationService,
            ICityRepository cityRepository) : base(dialogService, null)
        {
            ErrorService = errorService;
            NavigationService = navigationService;
            CityRepository = cityRepository;
        }

        #region Properties

        private string _searchTerm;
        public string SearchTerm
        {
            get { return _searchTerm; }
            set
            {
                // The term is stored before the search starts, so OnSearchTermChanged and the
                // stale-result check in GetCitySearchResults both read the new value.
                SetProperty(ref _searchTerm, value);
                OnSearchTermChanged();
            }
        }

        private List<CityPredictionDto> cities = new List<CityPredictionDto>();
        public List<CityPredictionDto> Cities
        {
            get { return cities; }
            set
            {
                SetProperty(ref cities, value);
            }
        }

        private bool wasError;
        public bool WasError
        {
            get
            {
                return wasError;
            }
            set
            {
                SetProperty(ref wasError, value);
            }
        }

        private bool _showSearchResultsList;
        public bool ShowSearchResultsList
        {
            get
            {
                return _showSearchResultsList;
            }
            set
            {
                SetProperty(ref _showSearchResultsList, value);
            }
        }

        private bool _showFilterEmptyState;
        public bool ShowFilterEmptyState
        {
            get
            {
                return _showFilterEmptyState;
            }
            set
            {
                SetProperty(ref _showFilterEmptyState, value);
            }
        }

        /// <summary>
        /// This is computed from SearchTerm and has no setter of its own, so OnSearchTermChanged
        /// raises its change notice by hand.
        /// </summary>
        public bool ShowClearFilterButton => !string.IsNullOrWhiteSpace(SearchTerm);

        private string errorMessage;
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                SetProperty(ref errorMessage, value);
            }
        }
        #endregion

        #region Commands
        public DelegateCommand<CityPredictionDto> ItemSelectedCommand => new DelegateCommand<CityPredictionDto>(CitySelected);
        public DelegateCommand CancelCommand => new DelegateCommand(Cancel);
        public DelegateCommand ClearFilterCommand => new DelegateCommand(ClearFilter);
        #endregion

        #region Command Actions
        private async void CitySelected(CityPredictionDto city)
        {
            // The previous page receives the chosen city wrapped in a CityStateResultDto under
            // "CityStateKey"; Cancel uses the same key with null, so a null value there marks a
            // cancelled search.
            await NavigationService.GoBackAsync(new NavigationParameters { { "CityStateKey", new CityStateResultDto(city) } });
        }

        private async void Cancel()
        {
            await NavigationService.GoBackAsync(new NavigationParameters { { "CityStateKey", null } });
        }

        private void ClearFilter()
        {
            // This goes through the setter rather than the field, so the cleared term runs
            // OnSearchTermChanged and resets the list and the flags.
            SearchTerm = string.Empty;
        }
        #endregion

        #region Data Functions
        /// <summary>
        /// This runs as async void from the setter, so the caller never waits and a new keystroke
        /// can start another search before this one ends.
        /// </summary>
        private async void OnSearchTermChanged()
        {
            RaisePropertyChanged(nameof(ShowClearFilterButton));

            // A blank or whitespace term skips the repository: the list is emptied and shown, with
            // neither the empty-state message nor the error visible.
            if (string.IsNullOrWhiteSpace(SearchTerm))
            {
                Cities = new List<CityPredictionDto>();
                WasError = false;
                ShowFilterEmptyState = false;
                ShowSearchResultsList = true;
                return;
            }

            await GetCitySearchResults();
        }

        private async Task GetCitySearchResults()
        {
            // The term is captured before the await so it can be compared with the live SearchTerm
            // afterwards. For example, if "Bos" is sent, then "Bost", and the "Bos" reply arrives
            // last, its term no longer matches and the reply is ignored.
            var term = SearchTerm;
            try
            {
                var response = await CityRepository.GetCityListAsync(term);

                // A newer term or a cleared filter supersedes this search.
                if (term != SearchTerm)
                {
                    return;
                }

                // A null response, a Failure status or any non-blank ErrorMsg is turned into an
                // exception so all three share the catch path. The message is the repository's
                // ErrorMsg when present, otherwise Strings.GenericErrorMsg.
                if (response == null || response.Status == RepositoryResultStatus.Failure || !string.IsNullOrWhiteSpace(response.ErrorMsg))
                {
                    throw new Exception(string.IsNullOrWhiteSpace(response?.ErrorMsg) ? Strings.GenericErrorMsg : response.ErrorMsg);
                }

                Cities = response.Data;
                WasError = false;

                // An empty result list hides the list and shows the filter empty state; one or
                // more cities do the reverse.
                ShowSearchResultsList = Cities.Count > 0;
                ShowFilterEmptyState = !ShowSearchResultsList;
            }
            catch (Exception exc)
            {
                // The failure is logged before the stale check, so errors from superseded searches
                // are still recorded; the call's return value is discarded.
                _ = ErrorService.BuildAndLogError(exc, "CitySearchPageViewModel.GetCitySearchResults");
                if (term != SearchTerm)
                {
                    return;
                }
                // The user sees only this fixed text; the exception's message reaches the log
                // alone.
                ErrorMessage = "A problem was encountered while searching for cities. Please try again.";
                WasError = true;
                ShowFilterEmptyState = false;
                ShowSearchResultsList = false;
            }
        }
        #endregion
    }
}
