/*
 * Drives adding, editing and scanning documents for one category. The add command loads the sub
 * category lookup and shows a selection page. When the chosen type requires a class, a second
 * selection page lists professional classifications. The choice becomes a DocumentModel that opens
 * the detail page through a container. The container is wired to the base add, update and delete
 * handlers, so results flow back into the category's list and expiring counts. Locations are
 * fetched once in the background by the constructor and passed on as a getter.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.Document;
using Prism.Commands;
using StaffingDTO.DocAndCred;
using Favorite.Platform.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Prism.Events;
using RenviTro.Repositories;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Common;
using Xamarin.Forms;
using RenviTro.Helpers;

namespace RenviTro.ViewModels
{
    public class DocumentManagementViewModel : DocumentInfoViewModel
    {
        /// <summary>
        /// Stays null until the background task started by LocationsLoader has finished.
        /// </summary>
        List<SelectionItem> _locations { get; set; }
        public Func<string> PrimaryStateFunc { get; }
        /// <summary>
        /// Sub category picked in the add flow. Edit and recognition clear it, so the
        /// requires-class flag falls back to the License check.
        /// </summary>
        SelectionDocumentItem SubType { get;set; }
        IDialogService _dialogService { get; }
        public DocumentManagementViewModel(int profileId, DocumentCatogery subCategory, string categoryTitle, IDialogService dialogService, ICommonNavigation navigationService1,
            ILookupRepository lookupRepository, IEventAggregator eventAggregator, Func<string> primaryStateFunc = null)
            : base(profileId, dialogService, navigationService1, lookupRepository, eventAggregator, subCategory, categoryTitle)
        {
            OrginalItems = new ObservableCollection<IDocumnet>();
            PrimaryStateFunc = primaryStateFunc;
            _dialogService = dialogService;
            AddCommand = new DelegateCommand(async () =>
            {
                // The lock stops two quick taps from both starting the flow. The finally releases
                // the flag once navigation is awaited, not when the selector closes.
                lock (tapLock)
                {
                    if (IsButtonTapped) { return; }
                    else { IsButtonTapped = true; }
                }

                // Any exception ends the flow silently; finally still resets the tap flag,
                // including on the early returns.
                try
                {
                    var selections = await GetSubCategoryLookup();
                    if (selections.Count == 0)
                    {
                        await dialogService.AlertAsync($"Lookup for {SubCategory} cannot be found.");
                        return;
                    }

                    // A License category with a single option skips the selector and calls the
                    // close handler directly.
                    if (SubCategory == DocumentCatogery.License && selections.Count == 1)
                    {
                        dialogService.Toast($"Auto selected: {selections[0].Text}");
                        OnSubCategorySelectorClosed(selections);
                        return;
                    }

                    // Clears Selected flags so the selector opens with nothing chosen.
                    Parallel.ForEach(selections, f => { f.Selected = false; });

                    var config = new SelectionListPageConfig
                    {
                        PageTitle = $"Select {categoryTitle}",
                        EnableMultiSelect = false,
                        EnableFiltering = true,
                        ListItems = selections,
                        HandleModalClosing = OnSubCategorySelectorClosed
                    };
                    await NavigationService.NavigateToSelectionListPage(new NavigationParameters
                        {
                            { "SelectionListPageConfigKey", config }
                        });
                }
                catch { return; }
                finally { IsButtonTapped = false; }
            });

            EditCommand = new DelegateCommand<DocumentModel>(formModel =>
            {
                // This check runs without tapLock; IsViewCall stays set only while the detail page
                // is being opened.
                if (IsButtonTapped) { return; } else { formModel.IsViewCall = true; IsButtonTapped = true; }
                try
                {
                    SubType = null;
                    OpenDocumentDetailPage(formModel, ModeType.Edit);
                }
                finally { IsButtonTapped = false; formModel.IsViewCall = false; }
            });

            // An empty list and a completed task let the getters await safely before any load.
            LookupItems = new List<SelectionItem>();
            LookupLoaderTask = Task.CompletedTask;

            // Starts the location fetch without awaiting it.
            LocationsLoader();
        }

        public async void OnSubCategorySelectorClosed(List<SelectionItem> selectedItems)
        {
            SubType = selectedItems.FirstOrDefault() as SelectionDocumentItem;
            // On the class path, a second selector runs. PreProcessDocumentDetail then receives
            // the class item, while SubType keeps the sub category.
            if (SubType.RequiresClass)
            {
                var selections = await GetClassLookup();
                if (selections.Count == 0)
                {
                    await _dialogService.AlertAsync($"Classes for {SubCategory} cannot be found.");
                    return;
                }
                Parallel.ForEach(selections, f => f.Selected = false);
                var config = new SelectionListPageConfig
                {
                    PageTitle = "Select Class",
                    EnableMultiSelect = false,
                    EnableFiltering = true,
                    ListItems = selections,
                    HandleModalClosing = PreProcessDocumentDetail
                };
                await NavigationService.NavigateToSelectionListPage(new NavigationParameters
                        {
                            { "SelectionListPageConfigKey", config }
                        });
            }
            else
            {
                PreProcessDocumentDetail(selectedItems);
            }
        }

        void PreProcessDocumentDetail(List<SelectionItem> selectedItems)
        {
            try
            {
                // On the class path, newdc is the class item: its Text, Code and IntKey (the
                // classification Id) fill Name, Code and ProfessionalClassificationId, and
                // CategoryTypeId comes from SubType. Otherwise newdc and SubType are the same
                // item.
                var newdc = selectedItems.FirstOrDefault() as SelectionDocumentItem;
                var documentmodel = new DocumentModel
                {
                    RequiresCompletionDate = newdc.RequiresCompletionDate,
                    RequiresExpirationDate = newdc.RequiresExpirationDate,
                    RequiresCertification = newdc.RequiresCertification,
                    RequiresLicense = newdc.RequiresLicense,
                    Name = newdc.Text,
                    Code = newdc.Code,
                    CategoryTypeId = SubType.CategoryTypeId,
                    TranslationCodeId = newdc.TranslationCodeId,
                };
                if (SubType.RequiresClass)
                {
                    documentmodel.ProfessionalClassificationId = newdc.IntKey;
                }
                OpenDocumentDetailPage(documentmodel, ModeType.New);
            }
            catch
            {
                // Any failure building the model ends with a toast, including a selection that is
                // not a SelectionDocumentItem, whose cast gives null.
                DialogService.Toast($"Selected item cannot process this time.");
                return;
            }

        }

        private void OpenDocumentDetailPage(DocumentModel documentmodel, ModeType modeType)
        {
            // With SubType set, its RequiresClass is used. With SubType null (edit or
            // recognition), the flag is true only for the License category.
            DocumentContainer vm = new DocumentContainer(ProfileId, documentmodel, modeType, SubType?.RequiresClass ?? SubCategory == DocumentCatogery.License);
            // Links the detail page's add, update and delete results to this category's list and
            // expiring counts.
            vm.ResisterAction(OnAddedNewFormAction, OnUpdatedFormDataAction, OnDeletedFormDataAction);
            // Locations are passed as a getter, so the detail page reads whatever the background
            // load has produced at the moment it calls.
            vm.ResisterDataLoader(LocationsGetter, PrimaryStateFunc);
            DocumentManagementContainer.Instance.ResisterContainer(vm);
            try
            {
                // The singleton's Dock is reset only when navigation runs to completion. The
                // navigation task is not awaited, so the catch sees only exceptions thrown before
                // the task is returned.
                NavigationService.NavigateToThisPage("DocumentDetailPage").ContinueWith(aa => {
                    DocumentManagementContainer.Instance.Dock.Reset();
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            catch
            {
                DialogService.AlertAsync($"DocumentDetail page cannot process this time.");
            }
        }

        public override void HandleRecognizeItem(RecognizeDocumentResultDto recogData, FileDataDto uploadFile)
        {
            // Builds a new document from the recognition result, with the uploaded file attached
            // as its only document.
            var documentmodel = new DocumentModel
            {
                RequiresCompletionDate = recogData.LookupItem.RequiresCompletionDate,
                RequiresExpirationDate = recogData.LookupItem.RequiresExpirationDate,
                Name = recogData.LookupItem.Name,
                Code = recogData.LookupItem.Code,
                TranslationCodeId = recogData.LookupItem.TranslationCodeId,
                CategoryTypeId = recogData.LookupItem.CategoryTypeId,
                ExpirationDate = recogData.ExpirationDate?.ToString(),
                CompletionDate = recogData.CompletionDate?.ToString(),
                Documents = new List<ProfileDocumentDOM>()
                    {
                        new ProfileDocumentDOM
                        {
                            DataBytes = uploadFile.DataBytes,
                            FileName = uploadFile.FileName
                        }
                    }
            };
            SubType = null;
            OpenDocumentDetailPage(documentmodel, ModeType.New);
        }

        protected override void SubCategoryLoaderMethod()
        {
            // Assigns LookupLoaderTask synchronously so GetSubCategoryLookup awaits this run. The
            // worker blocks on the repository task with Result.
            LookupLoaderTask = Task.Run(() => {
                try
                {
                    var items = LookupRepository.GetDocumentLookup((int)SubCategory)?.Result?.Data;
                    // If Data is null, Select throws and the catch leaves an empty list, which the
                    // add command reports as a missing lookup. Here IntKey holds the
                    // TranslationCodeId.
                    LookupItems = new List<SelectionItem>(items.Select(x => 
                      new SelectionDocumentItem {
                        Text = x.Name,
                        IntKey = x.TranslationCodeId,
                        Code = x.Code,
                        RequiresCompletionDate = x.RequiresCompletionDate,
                        RequiresExpirationDate = x.RequiresExpirationDate,
                        TranslationCodeId = x.TranslationCodeId,
                        RequiresClass = x.RequiresClass,
                        CategoryId = x.CategoryId,
                        CategoryTypeId = x.CategoryTypeId,
                        CategoryName = x.CategoryName }));
                }
                catch
                {
                    LookupItems = new List<SelectionItem>();
                }
            });
        }

        protected override void ClassLoaderMethod()
        {
            LookupLoaderTask = Task.Run(() => {
                try
                {
                    // IntKey holds the classification Id here; PreProcessDocumentDetail later
                    // copies it to ProfessionalClassificationId.
                    var items = LookupRepository.GetProfessionalClassifications()?.Result?.Data;
                    LookupItems = new List<SelectionItem>(items.Select(x =>
                      new SelectionDocumentItem
                      {
                          Text = x.Name,
                          IntKey = x.Id,
                          Code = x.Code,
                          RequiresCertification = x.RequiresCertification,
                          RequiresLicense =  x.RequiresLicense, 
                          TranslationCodeId = x.TranslationCodeId,
                          CategoryId = x.CategoryId,
                          CategoryTypeId = x.CategoryTypeId,
                          CategoryName = x.CategoryName,
                          RequiresCompletionDate = x.RequiresCompletionDate,
                          RequiresExpirationDate = x.RequiresExpirationDate
                      }));
                }
                catch
                {
                    LookupItems = new List<SelectionItem>();
                }
            });
        }

        /// <summary>
        /// Returns null while the location load is still running.
        /// </summary>
        public List<SelectionItem> LocationsGetter()
        {
            return _locations;
        }

        void LocationsLoader()
        {
            Task.Run(() => {
                try
                {
                    var items = LookupRepository?.GetLocations()?.Result?.Data;
                    // Locations are sorted by display text; a null Data throws in Select and falls
                    // to the catch.
                    _locations = new List<SelectionItem>(items.Select(x =>
                            new SelectionItem { Text = x.Name, StringKey = x.Id }).OrderBy(x=>x.Text));
                }
                catch
                {
                    // On any failure, the detail page gets an empty list instead of null.
                    _locations = new List<SelectionItem>();
                }
            });
        }
    }
}
