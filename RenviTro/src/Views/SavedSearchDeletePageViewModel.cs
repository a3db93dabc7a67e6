/*
 * Lets the user pick several saved searches and delete them in one batch. On navigation it loads
 * the saved searches from the profile repository behind a progress dialog and wraps each one that
 * has a positive id in a selectable list item. Tapping an item toggles its selection and re-raises
 * ReadyToDelete, which gates DeleteCommand through ObservesCanExecute. Deleting asks for
 * confirmation, removes the selected searches one request at a time, then publishes
 * SavedSearchChangedEvent and navigates back; any failure shows an alert and leaves the page open.
 */
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RenviTro.Views
{
    public class SavedSearchDeletePageViewModel : BaseViewModel
    {
        private IEventAggregator EventAggregator { get; }
        private IProfileRepository ProfileRepository { get; }

        private IErrorService ErrorService { get; }

        public INavigationService NavigationService { get; }

        /// <summary>
        /// Enabled only while ReadyToDelete is true; Prism re-checks it when PropertyChanged is
        /// raised for ReadyToDelete, which is why SavedSearchTapped raises it.
        /// </summary>
        public DelegateCommand DeleteCommand =>
            new DelegateCommand(DeleteSavedSearchAsync).ObservesCanExecute(() => ReadyToDelete);

        public DelegateCommand<SavedSearchDeleteListItem> SavedSearchTappedCommand =>
            new DelegateCommand<SavedSearchDeleteListItem>(SavedSearchTapped);

        private ObservableCollection<SavedSearchDeleteListItem> _savedSearches = new ObservableCollection<SavedSearchDeleteListItem>();

        public SavedSearchDeletePageViewModel(IEventAggregator eventAggregator, IProfileRepository profileRepository, IErrorService errorService,
            INavigationService navigationService, IDialogService dialogService) :
            base(dialogService)
        {
            EventAggregator = eventAggregator;
            ProfileRepository = profileRepository;
            ErrorService = errorService;
            NavigationService = navigationService;
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // LoadPage catches every exception and turns it into a failed ProgressResult, whose
            // title and message are shown here.
            ProgressResult loadResult = await RunTaskWithProgressDialog(LoadPage, "Loading");
            if (!loadResult.Success)
            {
                await DialogService.AlertAsync(loadResult.Message, loadResult.Title, "Ok");
            }
        }

        private async Task<ProgressResult> LoadPage()
        {
            try
            {
                await SavedSearchLoad();
                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                return new ProgressResult(false, "Error", ErrorService.BuildAndLogError(ex, "SavedSearchDeletePageViewModel.LoadPage"));
            }
        }

        /// <summary>
        /// Signals failure by throwing so that LoadPage can log and report it; its returned result
        /// is not inspected by the caller.
        /// </summary>
        private async Task<ProgressResult> SavedSearchLoad()
        {
            RepositoryResult<SavedSearch> result = await ProfileRepository.SavedSearchesAsync();
            if (result?.Data == null)
            {
                throw new Exception("No saved search data received.");
            }
            // A non-empty ErrorMsg counts as failure even when Status is not Failure, and that
            // message is shown in place of the generic one.
            if (result.Status == RepositoryResultStatus.Failure || !string.IsNullOrWhiteSpace(result.ErrorMsg))
            {
                throw new Exception(string.IsNullOrWhiteSpace(result.ErrorMsg) ? "Request for saved search data failed." : result.ErrorMsg);
            }

            // Only searches with a positive id are listed, so ids null, 0 and 7 yield a single
            // item for 7; this lets SavedSearchDelete read SavedSearchId.Value without a null
            // check. Replacing the whole collection raises a single SavedSearches change.
            SavedSearches = new ObservableCollection<SavedSearchDeleteListItem>(
                result.Data.SavedSearches.Where(s => s.SavedSearchId.HasValue && s.SavedSearchId.Value > 0)
                .Select(x => new SavedSearchDeleteListItem { SavedSearchItem = x })
                );

            return new ProgressResult(true);
        }

        private async void DeleteSavedSearchAsync()
        {
            // Returns without doing anything when nothing is selected or the user cancels the
            // confirmation.
            if (!ReadyToDelete || !await DialogService.ConfirmAsync("This will permanently remove the selected saved searches.\n\nDo you want to delete the saved searches?",
                "Delete Saved Searches", "Delete", "Cancel"))
            {
                return;
            }

            ProgressResult deleteResult = await RunTaskWithProgressDialog(SavedSearchDelete, "Deleting Saved Searches");
            if (!deleteResult.Success)
            {
                await DialogService.AlertAsync(deleteResult.Message, deleteResult.Title, "Ok");
            }
            else
            {
                // Listeners are told the saved searches changed only after every delete succeeded,
                // just before returning to the previous page.
                EventAggregator.GetEvent<SavedSearchChangedEvent>().Publish();
                await NavigationService.GoBackAsync();
            }
        }

        private async Task<ProgressResult> SavedSearchDelete()
        {
            try
            {
                var selectedSearches = SavedSearches.Where(s => s.IsSelected).Select(s => s.SavedSearchItem);
                foreach (var search in selectedSearches)
                {
                    // Requests go out one at a time in list order; the first failing one throws
                    // and stops the loop, and searches already deleted before it are not restored
                    // here.
                    RepositoryResult<bool> deleteSavedSearchResult = 
                        await ProfileRepository.SavedSearchDeleteAsync(search.SavedSearchId.Value);
                    if (deleteSavedSearchResult == null || deleteSavedSearchResult.Status == RepositoryResultStatus.Failure ||
                        !string.IsNullOrWhiteSpace(deleteSavedSearchResult.ErrorMsg))
                    {
                        throw new Exception(string.IsNullOrWhiteSpace(deleteSavedSearchResult?.ErrorMsg) ?
                            $"Request to delete saved search failed for id {search.SavedSearchId.Value}." : deleteSavedSearchResult.ErrorMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // The detailed error is only logged; the user sees a fixed retry message instead.
                ErrorService.BuildAndLogError(ex, "SavedSearchDeleteViewModel.SavedSearchDelete");
                return new ProgressResult(false, "Delete Saved Searches", "A problem was encountered while removing the saved searches. Please try again.");
            }
            return new ProgressResult(true);
        }

        private void SavedSearchTapped(SavedSearchDeleteListItem listItem)
        {
            listItem.IsSelected = !listItem.IsSelected;
            // ReadyToDelete is computed from the item flags and has no setter, so the view model
            // must announce its change itself after each toggle.
            RaisePropertyChanged(nameof(ReadyToDelete));
        }

        public ObservableCollection<SavedSearchDeleteListItem> SavedSearches
        {
            get { return _savedSearches; }
            set
            {
                SetProperty(ref _savedSearches, value);
            }
        }

        public bool ReadyToDelete
        {
            get
            {
                if (SavedSearches == null)
                {
                    return false;
                }
                // True when at least one item is selected; an empty or null collection gives
                // false.
                return SavedSearches.Where(s => s.IsSelected).Count() > 0;
            }
        }
    }
}
