/*
 * Holds one category of a profile's documents for display. OrginalItems holds every document, and
 * DisplayItems is a sorted copy that drops expired items unless ShowExpired is set. Add, update
 * and delete callbacks edit OrginalItems, adjust IsExpiring flags among documents with the same
 * Code and State, and publish changes to the expiring count through the event aggregator.
 * Collection changes are marshalled to the main thread. Lookup lists are loaded by virtual loader
 * methods: each one replaces LookupLoaderTask, and the getters await that task before returning
 * the shared LookupItems.
 */
using Favorite.Platform.Dtos;
using RenviTro.Document;
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Repositories;
using RenviTro.Services;
using Prism.AppModel;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using StaffingDTO.DocAndCred;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RenviTro.ViewModels
{
    /// <summary>
    /// The base constructor leaves OrginalItems and the commands unset, so a subclass must assign
    /// them before any handler or refresh runs.
    /// </summary>
    public class DocumentInfoViewModel : ExtendedBindableBase
    {
        private bool showExpired = false;

        /// <summary>
        /// Stops a second tap from starting a command while one is still running; the add command
        /// checks and sets it under tapLock.
        /// </summary>
        internal bool IsButtonTapped { get; set; } = false;
        public int ProfileId { get; }
        public Guid ViewId { get; }
        protected List<SelectionItem> LookupItems { get; set; } = new List<SelectionItem>();
        protected IDialogService DialogService { get; }
        protected ICommonNavigation NavigationService { get; }
        protected ILookupRepository LookupRepository { get; }
        protected IEventAggregator EventAggregator { get; }
        /// <summary>
        /// Number of days ahead of today within which a document counts as expiring; the delete
        /// handler uses it to recompute flags.
        /// </summary>
        public int DocumentExpiringOffsetDay { get; private set; }
        /// <summary>
        /// Reflects OrginalItems, not DisplayItems, so it stays false when every held document is
        /// hidden as expired.
        /// </summary>
        public bool IsNoDocFound { get; set; }
        public DocumentCatogery SubCategory { get; }
        /// <summary>
        /// Assigning the current value does nothing; a changed value refilters and re-sorts
        /// DisplayItems.
        /// </summary>
        public bool ShowExpired
        {
            get => showExpired;
            set
            {
                if (showExpired != value)
                {
                    SetProperty(ref showExpired, value);
                    RefreshDisplaySource();
                }
            }
        }
        public string categoryTitle { get; }
        /// <summary>
        /// With a title of "License" and 3 displayed items this gives "License [3]"; with none it
        /// is just the title.
        /// </summary>
        public string CategoryTitle => DisplayItems?.Count > 0 ?
            $"{categoryTitle} [{DisplayItems.Count}]" : categoryTitle;
        public string AddLabel => $"Add {categoryTitle}";

        internal Task LookupLoaderTask { get; set; } = Task.CompletedTask; // to represent the item's lookup have not yet been loaded.
        public ICommand AddCommand { get; internal set; }
        public ICommand EditCommand { get; internal set; }
        public ICommand EditClassificationCommand { get; internal set; }
        /// <summary>
        /// These count only DisplayItems, so they change with the filter, and
        /// TotalExpiringDocuments is null until DisplayItems is first built.
        /// </summary>
        public bool HasExpiringDocuments => DisplayItems?.Any(a => a.IsExpiring == true) == true;
        public int? TotalExpiringDocuments => DisplayItems?.Count(a => a.IsExpiring == true);
        public ObservableCollection<IDocumnet> DisplayItems { get; set; }
        public ObservableCollection<IDocumnet> OrginalItems { get; set; }



        /// <summary>
        /// Guards the check-and-set of IsButtonTapped.
        /// </summary>
        internal readonly object tapLock = new object();

        public DocumentInfoViewModel(int profileId, IDialogService dialogService, ICommonNavigation navigationService1,
            ILookupRepository lookupRepository, IEventAggregator eventAggregator, DocumentCatogery subCategory, string categoryTitle)
        {
            ProfileId = profileId;
            ViewId = Guid.NewGuid();
            DialogService = dialogService;
            NavigationService = navigationService1;
            LookupRepository = lookupRepository;
            EventAggregator = eventAggregator;
            this.categoryTitle = categoryTitle;
            SubCategory = subCategory;
        }

        public void AddNewDocumnet(IDocumnet newDoc)
        {
            // The collections are bound to views, so the insert and the refresh run on the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                OrginalItems.Add(newDoc);
                RefreshDisplaySource();
                
            });
        }

        public void OnAddedNewFormAction(IDocumnet newDoc)
        {
            if (newDoc.IsExpiring != null)
            {
                // If a non-expiring document with the same Code and State is already held, the new
                // one is also marked non-expiring and no count change is published.
                var existExpiringDoc = OrginalItems.Any(doc => doc.Code == newDoc.Code && doc.State == newDoc.State && doc.IsExpiring != null && doc.IsExpiring == false);
                if (existExpiringDoc)
                {
                    newDoc.IsExpiring = false;
                }
                else
                {
                    if (newDoc.IsExpiring == true)
                    {
                        EventAggregator.GetEvent<ExpiringDocumentCountInCategoryChangedEvent>().Publish(1);
                    }
                    else
                    {
                        // A new non-expiring document clears the expiring flag of its same Code
                        // and State siblings. The query is lazy, so cnt is taken before the loop
                        // changes the flags. For example, two expiring siblings publish -2.
                        var docs = OrginalItems.Where(doc => doc.Code == newDoc.Code && doc.State == newDoc.State && doc.IsExpiring != null && doc.IsExpiring == true);
                        var cnt = docs.Count();
                        foreach (var d in docs)
                        {
                            d.IsExpiring = false;
                        }
                        EventAggregator.GetEvent<ExpiringDocumentCountInCategoryChangedEvent>().Publish(-cnt);
                    }
                }
            }

            // Counts are published synchronously, while the insert goes to a worker and then back
            // to the main thread.
            Task.Run(() =>
            {
                AddNewDocumnet(newDoc);
            });
        }

        public void OnUpdatedFormDataAction(IDocumnet updateDoc)
        {
            // Since IDocumnet is an interface, == compares references, so only the exact instance
            // held here triggers a refresh.
            if (OrginalItems?.FirstOrDefault(f => f == updateDoc) != null)
            {
                RefreshDisplaySource();
            }
        }

        public void OnDeletedFormDataAction(IDocumnet deleteDoc)
        {
            var thisDoc = OrginalItems.FirstOrDefault(f => f == deleteDoc);

            if (thisDoc != null)
            {
                if (thisDoc.IsExpiring != null)
                {
                    // Removing an expiring document lowers the category count by one.
                    if (thisDoc.IsExpiring == true)
                    {
                        EventAggregator.GetEvent<ExpiringDocumentCountInCategoryChangedEvent>().Publish(-1);
                    }
                    else
                    { 
                        // Siblings are re-evaluated against today plus the offset. With an offset
                        // of 30, a sibling whose ExpireDate is 10 days away becomes expiring and
                        // one 40 days away does not.
                        DateTime curdate = DateTime.Now.Date.AddDays(DocumentExpiringOffsetDay);
                        var docs = OrginalItems.Where(doc => doc.Code == thisDoc.Code && doc.State == thisDoc.State && doc.IsExpiring != null &&
                                doc.IsExpiring == false && doc.Id != thisDoc.Id).ToList();

                        foreach (var d in docs)
                        {
                            d.IsExpiring = d.ExpireDate <= curdate;
                        }

                        // If some sibling is still non-expiring, every sibling is reset to false
                        // and the count is unchanged. Otherwise, each sibling that is now expiring
                        // is published as an increment.
                        if (docs.Any(d => d.IsExpiring == false))
                        {
                            foreach (var d in docs.Where(d => d.IsExpiring == true))
                            {
                                d.IsExpiring = false;
                            }
                        }
                        else
                        {
                            EventAggregator.GetEvent<ExpiringDocumentCountInCategoryChangedEvent>().Publish(docs.Count(d => d.IsExpiring == true));
                        }
                    }
                }

                OrginalItems.Remove(thisDoc);
                RefreshDisplaySource();
            }

        }

        public void UpdateDataSource(IEnumerable<IDocumnet> iDataEnumerable, int documentExpiringOffsetDay)
        {
            // The offset is stored before the load so later delete handling uses the
            // current window.
            DocumentExpiringOffsetDay = documentExpiringOffsetDay;
            Device.BeginInvokeOnMainThread(() =>
            {
                OrginalItems.Clear();
                // On null the collection stays empty and RefreshDisplaySource is not called, so
                // DisplayItems and IsNoDocFound keep their earlier values.
                if (iDataEnumerable == null) { return; }
                iDataEnumerable.ToList().ForEach(pc =>
                {
                    OrginalItems.Add(pc);
                });
                RefreshDisplaySource();
            });
        }

        public void RefreshDisplaySource()
        {
            // Computed on the caller's thread before the marshalled block runs.
            IsNoDocFound = OrginalItems.Count == 0;
            Device.BeginInvokeOnMainThread(() =>
            {
                IEnumerable<IDocumnet> display = Enumerable.Empty<IDocumnet>();
                if (ShowExpired)
                {
                    // LINQ ordering is stable, so each later OrderBy becomes the primary key and
                    // the earlier ones break ties. The result is ordered by Name, then State, then
                    // latest ExpireDate first.
                    display = OrginalItems.
                        OrderByDescending(o => o.ExpireDate).
                        OrderBy(o => o.State).
                        OrderBy(o => o.Name);
                }
                else
                {
                    // Without ShowExpired, items whose IsExpired is true are left out.
                    display = OrginalItems.
                        Where(a => a.IsExpired == false).
                        OrderByDescending(o => o.ExpireDate).
                        OrderBy(o => o.State).
                        OrderBy(o => o.Name);
                }
                // A new collection replaces the old one, so bindings depend on the DisplayItems
                // notification. The computed properties derive from it, so they are raised as
                // well.
                DisplayItems = new ObservableCollection<IDocumnet>(display);
                RaisePropertyChanged(nameof(DisplayItems));
                RaisePropertyChanged(nameof(OrginalItems));
                RaisePropertyChanged(nameof(CategoryTitle));
                RaisePropertyChanged(nameof(IsNoDocFound));
                RaisePropertyChanged(nameof(HasExpiringDocuments));
                RaisePropertyChanged(nameof(TotalExpiringDocuments));
            });
        }

        public void ApplyFilter(bool showExpired)
        {
            ShowExpired = showExpired;
        }

        public virtual async void HandleRecognizeItem(RecognizeDocumentResultDto recogData, FileDataDto uploadFile)
        {
            // The base version only alerts; a subclass builds a document from the recognition
            // result instead.
            await DialogService.AlertAsync("Override on its own child class.");
            return;
        }

        protected virtual async void SubCategoryLoaderMethod()
        {
            await DialogService.AlertAsync("Override on its own child class.");
        }

        /// <summary>
        /// Attention: LookupItems: Is the sub category/type of the main type(documnet whatever), NOT the id to identify the specific document entity/row!
        /// </summary>
        internal async Task<List<SelectionItem>> GetSubCategoryLookup()
        {
            // The loader must assign LookupLoaderTask synchronously before the await below. The
            // base loaders leave it unchanged, so the previous task and LookupItems are used.
            SubCategoryLoaderMethod();
            // WhenAll over a single task simply waits for that task.
            await Task.WhenAll(LookupLoaderTask);
            return LookupItems;
        }

        protected virtual async void ClassLoaderMethod()
        {
            await DialogService.AlertAsync("Override on its own child class.");
        }

        /// <summary>
        /// Attention: LookupItems: Is the sub category/type of the main type(documnet whatever), NOT the id to identify the specific document entity/row!
        /// </summary>
        internal async Task<List<SelectionItem>> GetClassLookup()
        {
            // Shares LookupItems and LookupLoaderTask with the sub category lookup, so each load
            // overwrites the other's list.
            ClassLoaderMethod();
            await Task.WhenAll(LookupLoaderTask);
            return LookupItems;
        }


    }
}
