using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RenviTro.Views
{
    /// <summary>
    /// Backs a modal picker page: it takes a SelectionListPageConfig from the navigation
    /// parameters, filters a private copy of its items and reports the selection through the
    /// config's handlers exactly once.
    /// </summary>
    public class SelectionListPageViewModel: BaseViewModel
    {
        #region Fields
        INavigationService _navigationService;
        SelectionListPageConfig _selectionListPageConfig;
        /// <summary>
        /// The "Any" entry is found by its text, never by this key, and the inserted "Any" item
        /// carries no key at all.
        /// </summary>
        const string AnyOptionListItemId = "";

        // Note: The following fields are required to perform filtering operations.
        List<SelectionItem> _allListItems;
        ObservableCollection<SelectionItem> _displayedListItems;
        bool _filterWasApplied;
        string _filterText;
        string _maxSelectionText;

        // Note: These flags tell OnNavigatedFrom whether the modal closing was already handled by Done or Cancel,
        //       because the closing handler must not be called twice.
        bool _modalClosingWasInvoked = false;
        bool _modalWasCancelled = false;
        #endregion

        #region Public Properties
        public SelectionListPageConfig SelectionListPageConfig
        {
            get { return _selectionListPageConfig; }
            set { SetProperty(ref _selectionListPageConfig, value); }
        }

        public ObservableCollection<SelectionItem> DisplayedListItems
        {
            get { return _displayedListItems; }
            set { SetProperty(ref _displayedListItems, value); }
        }

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                SetProperty(ref _filterText, value);
                // Once any non-blank filter has been typed, the flag stays set, so clearing the
                // text later still re-filters and restores the full list.
                _filterWasApplied = !string.IsNullOrWhiteSpace(value) || _filterWasApplied;
                if (_filterWasApplied)
                {
                    FilterListItems();
                }

                RaisePropertyChanged(nameof(ShowClearFilterButton));
            }
        }

        public string MaxSelectionText
        {
            get { return _maxSelectionText; }
            set { SetProperty(ref _maxSelectionText, value); }
        }

        public bool ShowFilterEmptyState
        {
            get { return DisplayedListItems?.Count == 0; }
        }

        public bool ShowClearFilterButton
        {
            get { return !string.IsNullOrWhiteSpace(FilterText); }
        }
        #endregion

        #region Commands
        public DelegateCommand<SelectionItem> ItemTappedCommand
        {
            get { return new DelegateCommand<SelectionItem>(ItemTapped); }
        }

        public DelegateCommand DoneCommand
        {
            get { return new DelegateCommand(Done); }
        }

        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }

        public DelegateCommand ClearFilterCommand
        {
            get { return new DelegateCommand(ClearFilter); }
        }
        #endregion

        public SelectionListPageViewModel(IDialogService dialogService,
            IConnectivityService connectivityService,
            INavigationService navigationService) : base(dialogService, connectivityService)
        {
            _navigationService = navigationService;
        }

        public override Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Get config:
            if (!parameters.ContainsKey("SelectionListPageConfigKey"))
            {
                throw new Exception("Configuration was not passed into the selection list page.");
            }

            SelectionListPageConfig = parameters["SelectionListPageConfigKey"] as SelectionListPageConfig;
            if (SelectionListPageConfig == null)
            {
                throw new Exception("Failed to retrieve configuration from navigation parameters, value was null.");
            }

            // Save a copy of the list items so that we can perform filtering operations without altering the original collection.
            _allListItems = new List<SelectionItem>(SelectionListPageConfig.ListItems.Select(x => { return x; }));

            //
            // Include "any option" list item if enabled:
            //
            if (SelectionListPageConfig.IncludeAnyOption)
            {
                // Add the ANY option to the list (if it doesn't already exist):
                if (!_allListItems.Any(i => i.Text.Equals("Any")))
                {
                    _allListItems.Insert(0, new SelectionItem() { Text = "Any" });
                }

                // Select the ANY option if there isn't any other options currently selected:
                if (SelectedItemsCount() == 0)
                {
                    // Runs before the excluded items are removed, so a selection held by an
                    // excluded item still keeps "Any" off.
                    _allListItems.FirstOrDefault(i => i.Text.Equals("Any")).Selected = true;
                }
            }

            // 
            // Exclude excluded items:
            //
            if (SelectionListPageConfig.ExcludedItemIds != null)
            {
                SelectionListPageConfig.ExcludedItemIds.ForEach(exId =>
                {
                    // An excluded id matches either the string key or the integer key written as a
                    // string, for example "12" removes the item with IntKey 12. Only the first
                    // match is removed per id.
                    var existingExcluded = _allListItems.FirstOrDefault(s => s.StringKey == exId || (s.IntKey != null && s.IntKey.Value.ToString() == exId));
                    if (existingExcluded != null)
                    {
                        _allListItems.Remove(existingExcluded);
                    }
                });
            }

            DisplayedListItems = new ObservableCollection<SelectionItem>(_allListItems);
            UpdateMaxItemsText();

            return base.OnNavigatedTo(parameters);
        }

        public async override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            if (parameters == null)
            {
                // Flags the close on every departure so the previous page can tell this picker has
                // closed.
                parameters = new NavigationParameters { { "SelectionListPageClosed", true } };
            }
            else
            {
                parameters.Add("SelectionListPageClosed", true);
            }

            //
            // When enabled, leaving the page with the back button returns the selected items, unless Done or Cancel
            //     already handled the closing of the modal.
            //
            if (SelectionListPageConfig.ReturnSelectedItemsOnBackButtonPressed)
            {
                if (!_modalClosingWasInvoked && !_modalWasCancelled)
                {
                    // Reads the full list, so items hidden by the filter but selected are still
                    // returned, as with Done.
                    SelectionListPageConfig.HandleModalClosing?.Invoke(_allListItems.Where(x => x.Selected).ToList());
                }
            }
            await base.OnNavigatedFrom(parameters);
        }

        #region Private Methods
        private void UpdateMaxItemsText()
        {
            if (SelectionListPageConfig.MaxSelectedItems > 0)
            {
                // Counts across the full list, not the filtered view, for example "(2 of 3)".
                // Nothing is set when the limit is 0 or below, which means no limit.
                MaxSelectionText = $"({_allListItems.Where(x => x.Selected).Count()} of {SelectionListPageConfig.MaxSelectedItems})";
            }
        }

        private void FilterListItems()
        {
            if (string.IsNullOrWhiteSpace(FilterText))
            {
                DisplayedListItems = new ObservableCollection<SelectionItem>(_allListItems);
            }
            else
            {
                // Sort the selection items based on their proximity to the order of the search string.
                var results = _allListItems
                    .Where(x => x.Text.IndexOf(FilterText, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    .OrderBy(a => a.Text.IndexOf(FilterText, StringComparison.InvariantCultureIgnoreCase));

                // Replace our display items with filtered items:
                DisplayedListItems = new ObservableCollection<SelectionItem>(results);
            }

            // Capture update for the "show empty results" message:
            RaisePropertyChanged(nameof(ShowFilterEmptyState));
        }

        /// <summary>
        /// In single-select mode, tapping clears every item and selects the tapped one, "Any"
        /// included. The limit and the count text are not applied there.
        /// </summary>
        private async void ItemTapped(SelectionItem selectedItem)
        {
            if (selectedItem == null) { return; }

            if (!SelectionListPageConfig.EnableMultiSelect)
            {
                // Clear selection:
                foreach (var item in _allListItems)
                {
                    item.Selected = false;
                }

                // Mark item selected:
                selectedItem.Selected = true;
            }

            else
            {
                // For disabling selection still on screen:
                var turnOn = !selectedItem.Selected;

                if (SelectionListPageConfig.IncludeAnyOption)
                {
                    // If the selection was "Any", then clear all flags and return immediately since we don't need to check limits at this point:
                    if (selectedItem.Text == "Any")
                    {
                        ClearAllSelectedItems();
                        selectedItem.Selected = true;
                        return;
                    }

                    // Any selection should be turned on only if no other selection remains turned ON.
                    var turnAnyOn = !turnOn && (SelectedItemsCount() > 1 ? false : true);
                    _allListItems.FirstOrDefault(i => i.Text.Equals("Any")).Selected = turnAnyOn;
                }

                // Check if we have exceeded the selection max prior to enabling item:
                if (turnOn && SelectionListPageConfig.MaxSelectedItems > 0)
                {
                    // Note: We check for Count == MaxSelections because the item to be enabled
                    //       is not counted yet.
                    if (SelectedItemsCount() == SelectionListPageConfig.MaxSelectedItems)
                    {
                        // The count already equals the limit, so this tap would go past it. The
                        // item stays off and the count text is unchanged.
                        await DialogService.AlertAsync("You have selected the maximum amount of items. Remove one of your selections before selecting the new item.",
                            "Selection Limit");
                        return;
                    }
                }

                // Mark item turned on/off
                selectedItem.Selected = turnOn;

                // Update the max displayed text label:
                UpdateMaxItemsText();
            }
        }

        private void ClearAllSelectedItems()
        {
            // Clear all entries:
            _allListItems.ForEach(i =>
            {
                i.Selected = false;
            });
        }

        private void ClearFilter()
        {
            FilterText = string.Empty;
        }

        private int SelectedItemsCount()
        {
            return _allListItems.Count(x => x.Selected);
        }

        private async void Done()
        {
            // Collects from the full list, so items hidden by the filter but selected are still
            // returned.
            var selectedItems = _allListItems.Where(x => x.Selected)?.ToList();

            if (selectedItems.Count == 0)
            {
                DialogService.Toast("Please select at least one item.");
                return;
            }

            // Invoke the handler and flag it so that OnNavigatedFrom does not invoke it a second time.
            if (SelectionListPageConfig.HandleModalClosing != null)
            {
                SelectionListPageConfig.HandleModalClosing(selectedItems);
                // Flag is set after the handler runs and before GoBackAsync raises
                // OnNavigatedFrom, which checks it. A handler that throws leaves the flag unset
                // and skips navigation.
                _modalClosingWasInvoked = true;
            }

            // Must go back LAST after invoking to prevent RACE CONDITIONS.
            await _navigationService.GoBackAsync();
        }

        private async void Cancel()
        {
            // Note: We must flag the cancellation before going back to prevent the OnNavigatedFrom function from performing the
            //       HandleModalClosing call.
            _modalWasCancelled = true;
            if (SelectionListPageConfig.HandleModalCancelled != null)
            {
                SelectionListPageConfig.HandleModalCancelled();
            }

            await _navigationService.GoBackAsync();
        }
        #endregion
    }
}
