/*
 * Backs a page where the user confirms or corrects the category and class that document
 * recognition suggested for a picked file. OnNavigatedTo reads the document managers, the file and
 * the recognition result from navigation parameters. It builds one category item per manager and
 * preselects the category and class from the result. Both selection commands open a single-select
 * list page whose closing callback writes the chosen item back, and picking a different category
 * clears the class. ContinueFunc rewrites the result from the chosen class, navigates back and
 * hands the result and a copy of the file to the matching manager.
 */
using Favorite.Platform.Dtos;
using RenviTro.Document;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using StaffingDTO.DocAndCred;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenviTro.Views
{
    public class DocumentRecognitionPageViewModel : BaseViewModel
    {
        protected internal IErrorService ErrorService { get; }
        protected internal ICommonNavigation NavigationService { get; }

        /// <summary>
        /// Backing field for IsBusy; CanExecute reads this field directly, so every command is
        /// disabled while it is true.
        /// </summary>
        private bool isBusy;

        public string PageDescription => "Feel free to edit the category and code, if it is not correct.";
        private Guid CategoryId { get; set; }

        public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }

        public RecognizeDocumentResultDto RecognizeData { get; set; }

        public FileDataDto PickedFile { get; set; }

        /// <summary>
        /// Computed from RecognizeData, so OnNavigatedTo raises its change notification by hand
        /// after loading the result.
        /// </summary>
        public bool HasRecognizedData => RecognizeData != null;
        /// <summary>
        /// Filled from the "DocManagers" parameter; a manager is found again by comparing its
        /// ViewId string with a category item's StringKey.
        /// </summary>
        List<DocumentInfoViewModel> AllDocManagers { get; set; }

        /// <summary>
        /// Rebuilt on each forward navigation: Text is the manager title, StringKey its ViewId and
        /// IntKey its SubCategory as an int, which is later matched against LookupItem.CategoryId.
        /// </summary>
        List<SelectionItem> AvailableCategories { get; set; }

        public string SelectedCategoryText => SelectedCategory != null ? SelectedCategory.Text : string.Empty;


        SelectionItem selectedCategory;

        public SelectionItem SelectedCategory
        {
            get => selectedCategory;
            set
            {
                // The class is cleared only on a real change, because class items come from the
                // previous category's lookup; setting the same category again keeps the class.
                if (selectedCategory != value)
                {
                    selectedCategory = value;
                    RaisePropertyChanged(nameof(SelectedCategory));
                    RaisePropertyChanged(nameof(SelectedCategoryText));
                    SelectedClass = null;
                }
            }
        }


        SelectionItem selectedClass;

        public string SelectedClassText => SelectedClass != null ? SelectedClass.Text : string.Empty;
        public SelectionItem SelectedClass
        {
            get => selectedClass;
            set
            {
                // Unlike the category setter there is no equality check, so notifications fire on
                // every set, including null.
                selectedClass = value;
                RaisePropertyChanged(nameof(SelectedClass));
                RaisePropertyChanged(nameof(SelectedClassText));
            }
        }


        /// <summary>
        /// Every read builds a new command, and all of them share CanExecute as their gate.
        /// </summary>
        public ICommand ContinueCommand => new DelegateCommand(ContinueFunc, CanExecute);

        public ICommand CancelCommand => new DelegateCommand(GoBackAsync, CanExecute);

        public ICommand SelectCategoryCmd => new DelegateCommand(OpenCategorySelctionViewAsync, CanExecute);

        async void OpenCategorySelctionViewAsync()
        {
            // Clears Selected flags so the list does not open with an item marked from an earlier
            // pick.
            Parallel.ForEach(AvailableCategories, f => { f.Selected = false; });

            var pageconfig = new SelectionListPageConfig
            {
                PageTitle = "Select the appropriate category",

                EnableMultiSelect = false,
                EnableFiltering = true,
                ListItems = AvailableCategories,
                HandleModalClosing = OnCategorySelectorModalClosed
            };

            var naParams = new NavigationParameters();
            naParams.Add("SelectionListPageConfigKey", pageconfig);
            await NavigationService.NavigateToSelectionListPage(naParams,true);
        }

        /// <summary>
        /// The loop leaves the last item in the list as the category; an empty list leaves the
        /// current category unchanged.
        /// </summary>
        private void OnCategorySelectorModalClosed(List<SelectionItem> selectedItems)
        {
            foreach (var item in selectedItems)
            {
                SelectedCategory = item;
            }
        }

        public ICommand SelectClassCmd => new DelegateCommand(OpenClassSelctionViewAsync, CanExecute);

        async void OpenClassSelctionViewAsync()
        {
            // The class lookup comes from the selected category's manager, so nothing can be
            // offered without a category.
            if (SelectedCategory == null)
            {
                DialogService.Toast("Select the category first.");
                return;
            }

            string viewId = SelectedCategory.StringKey;
            DocumentInfoViewModel man = AllDocManagers.FirstOrDefault(a => a.ViewId.ToString() == viewId);
            if (man == null)
            {
                return;
            }

            // The lookup is fetched from the manager each time the selector opens.
            var lookup = await man.GetSubCategoryLookup();

            if (lookup.Count == 0)
            {
                // Only the wording differs: a "License" manager yields "Classes are not found for
                // the category …", any other "Lookups are not found …".
                string title = man.categoryTitle == "License" ? "Classes" : "Lookups";
                await DialogService.AlertAsync($"{title} are not found for the category {SelectedCategory.Text}");
                return;
            }

            Parallel.ForEach(lookup, f => { f.Selected = false; });
            var pageconfig = new SelectionListPageConfig
            {
                PageTitle = "Select the appropriate category",

                EnableMultiSelect = false,
                EnableFiltering = true,
                ListItems = lookup,
                HandleModalClosing = OnClassSelectorModalClosed
            };

            var naParams = new NavigationParameters();
            naParams.Add("SelectionListPageConfigKey", pageconfig);
            await NavigationService.NavigateToSelectionListPage(naParams, true);
        }


        /// <summary>
        /// Same rule as for the category: the last item wins and an empty list keeps the current
        /// class.
        /// </summary>
        private void OnClassSelectorModalClosed(List<SelectionItem> selectedItems)
        {
            foreach (var item in selectedItems)
            {
                SelectedClass = item;
            }
        }

        public DocumentRecognitionPageViewModel(ICommonNavigation navigationService1, IDialogService dialogService,
           IConnectivityService connectivityService, IErrorService errorService) : base(dialogService, connectivityService)

        {
            NavigationService = navigationService1;
            ErrorService = errorService;
        }

        /// <summary>
        /// PickedFile is disposed here; the null check covers navigation that passed no file.
        /// </summary>
        public override void Cleanup()
        {
            PickedFile?.Dispose();
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                await Task.Delay(30);
                // Returning from the selection list page arrives as a Back navigation; stopping
                // here keeps the user's picks instead of reloading them from the recognition
                // result.
                if (parameters?.GetNavigationMode() == Prism.Navigation.NavigationMode.Back)
                {
                    return;
                }
                // Without a "DocManagers" parameter the list stays empty and AllDocManagers stays
                // unset.
                AvailableCategories = new List<SelectionItem>();
                if (parameters.ContainsKey("DocManagers"))
                {
                    AllDocManagers = parameters.GetValue<List<DocumentInfoViewModel>>("DocManagers");
                    foreach (var manager in AllDocManagers)
                    {
                       AvailableCategories.Add(new SelectionItem { Text = manager.categoryTitle, StringKey = manager.ViewId.ToString(),
                            IntKey = (int)manager.SubCategory });
                    }
                }

                if (parameters.ContainsKey("FileData"))
                {
                    PickedFile = parameters.GetValue<FileDataDto>("FileData");
                    RaisePropertyChanged(nameof(PickedFile));
                }

                if (parameters.ContainsKey("RecognizeMoonData"))
                {
                    RecognizeData = parameters.GetValue<RecognizeDocumentResultDto>("RecognizeMoonData");
                    if (RecognizeData != null && RecognizeData.LookupItem != null)
                    {
                        // The category is matched by IntKey against LookupItem.CategoryId; no
                        // match sets it to null.
                        SelectedCategory = AvailableCategories.FirstOrDefault(f => f.IntKey == RecognizeData.LookupItem.CategoryId);
                        if (SelectedCategory != null)
                        {
                            string viewId = SelectedCategory.StringKey;
                            DocumentInfoViewModel man = AllDocManagers.FirstOrDefault(a => a.ViewId.ToString() == viewId);
                            if (man != null)
                            {
                                List<SelectionItem> lookup = await man.GetSubCategoryLookup();
                                // An empty lookup only raises an alert and leaves the class unset.
                                if (lookup.Count == 0)
                                {
                                    await DialogService.AlertAsync($"Category list cannot be loaded for {SelectedCategory.Text}");
                                }
                                else if (SelectedCategory.IntKey.Value == (int)DocumentCatogery.License)
                                {
                                    SelectedClass = lookup.FirstOrDefault(a => a.IntKey == RecognizeData.LookupItem.ClassId);
                                }
                                else
                                {
                                    SelectedClass = lookup.FirstOrDefault(a => (a as SelectionDocumentItem)?.CategoryTypeId == RecognizeData.LookupItem.CategoryTypeId);
                                } 
                            }
                        }
                    }
                }

                // Raised even when no result was passed, so bindings see the null state.
                RaisePropertyChanged(nameof(RecognizeData));
                RaisePropertyChanged(nameof(HasRecognizedData));
            }
            catch (Exception ex)
            {
                // Any failure while loading is logged through ErrorService and shown as an alert,
                // and the page stays open.
                await DialogService.AlertAsync(ErrorService.BuildAndLogError(ex, nameof(DocumentRecognitionPageViewModel) + ".OnNavigatedTo"), Properties.Resource.Error, Properties.Resource.OK);
            }
        }

        public void ContinueFunc()
        {
            // Both picks are required before the result can be rebuilt.
            if (SelectedCategory == null || SelectedClass == null)
            {
                DialogService.Toast("Check Category or class.");
                return;
            }

            string viewId = SelectedCategory.StringKey;
            DocumentInfoViewModel man = AllDocManagers.FirstOrDefault(a => a.ViewId.ToString() == viewId);
            // If no manager matches the category's StringKey, the command does nothing and shows
            // no message.
            if (man != null)
            {
                UpdateRecognizeData(man);
                // The page's Cleanup disposes PickedFile once it is popped, so the section gets
                // the file's bytes in a copy taken before going back.
                var handedOverFile = new FileDataDto { DataBytes = PickedFile.DataBytes, FileName = PickedFile.FileName, Extenstion = PickedFile.Extenstion };
                // GoBackAsync is async void and not awaited, so HandleRecognizeItem runs as soon
                // as the back navigation has started.
                GoBackAsync();
                man.HandleRecognizeItem(RecognizeData, handedOverFile);
            }
        }

        /// <summary>
        /// Creates an empty result if none was passed, then rebuilds LookupItem only when its
        /// TranslationCodeId differs from the selected class's IntKey. For example, a stored
        /// TranslationCodeId of 12 with a class IntKey of 12 keeps the item as is, while IntKey 15
        /// replaces it with values copied from the class item.
        /// </summary>
        void UpdateRecognizeData(DocumentInfoViewModel man)
        {
            RecognizeData ??= new RecognizeDocumentResultDto
            {
                LookupItem = new DocumentLookupItemDto()
            };
            if (RecognizeData.LookupItem.TranslationCodeId != SelectedClass.IntKey.Value)
            {
                // Only DocumentManagementViewModel managers are handled; any other type throws,
                // and the exception leaves ContinueFunc before navigation or hand-over.
                if (man is DocumentManagementViewModel)
                {
                    SelectionDocumentItem model = selectedClass as SelectionDocumentItem;
                    RecognizeData.LookupItem = new DocumentLookupItemDto
                    {
                        RequiresCompletionDate = model.RequiresCompletionDate,
                        RequiresExpirationDate = model.RequiresExpirationDate,
                        RequiresCertification = model.RequiresCertification,
                        RequiresLicense = model.RequiresLicense,
                        Name = model.Text,
                        Code = model.Code,
                        ClassId = model.IntKey.Value,
                        TranslationCodeId = model.TranslationCodeId,
                        CategoryTypeId = model.CategoryTypeId,
                        CategoryId = model.CategoryId,
                        CategoryName = model.CategoryName
                    };
                }
                else
                {
                    throw new NotImplementedException(man.CategoryTitle + " is not implemented in DocumentRecognitionPageViewModel.UpdateRecognizeData");
                }
            }
        }

        public async void GoBackAsync()
        {
            // Goes back through the navigation service exposed by ICommonNavigation, which pops
            // this page and later triggers Cleanup.
            await NavigationService.NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Shared by all commands; it returns false only while the page is marked busy.
        /// </summary>
        internal bool CanExecute()
        {
            return !isBusy;
        }
    }
}
