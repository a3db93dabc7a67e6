/*
 * Backs an edit page for a profile's federal W-4 filing status. On navigation it reads the profile
 * id from the local API identity, works on a clone of the passed-in W-4 resource, and builds three
 * filing-status items, marking the one whose text equals the current FilingStatusCode. Tapping an
 * item clears the other selections and writes its text into the clone. Save sends the clone to the
 * repository and, when no error message is returned, opens the W-4 information page; Cancel only
 * goes back.
 */
using RenviTro.Dtos;
using RenviTro.Repositories;
using RenviTro.Services;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Resource = RenviTro.Properties.Resource;

namespace RenviTro.Views
{
    public class FederalW4InformationEditPageViewModel : ViewModels.BaseViewModel
    {
        /// <summary>
        /// Set only in OnNavigatedTo, from the identity's nameid; Save sends it as the profile key.
        /// </summary>
        private int profileId;
        private ProfileW4InformationResource profileW4InformationResource;
        public string Title
        {
            get { return "Federal W4 Information"; }
        }
        public ProfileW4InformationResource ProfileW4InformationResource
        {
            get { return profileW4InformationResource; }
            set { SetProperty(ref profileW4InformationResource, value); }
        }
        /// <summary>
        /// Holds the items built in OnNavigatedTo; ItemTapped changes the Selected flags on these
        /// instances.
        /// </summary>
        private List<SelectionItem> allListItems;
        private ObservableCollection<SelectionItem> displayedListItems;
        public ObservableCollection<SelectionItem> DisplayedListItems
        {
            get { return displayedListItems; }
            set { SetProperty(ref displayedListItems, value); }
        }
        private IProfileRepository ProfileRepository { get; }
        private ICommonNavigation CommonNavigationService { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand W4LinkCommand { get; }
        public DelegateCommand<SelectionItem> ItemTappedCommand { get; }
        /// <summary>
        /// These texts are also the values written to FilingStatusCode, so a stored code that
        /// matches none of them leaves every item unselected.
        /// </summary>
        private const string Single = "Single or Married filing separately";
        private const string Married = "Married filing jointly (or Qualifying widow(er))";
        private const string HeadOfHousehold = "Head of Household";
        private const string FederalW4Url = "https://www.irs.gov/pub/irs-pdf/fw4.pdf";
        public ILocalProfileService LocalProfileService { get; }
        public FederalW4InformationEditPageViewModel(IDialogService dialogService, 
            IConnectivityService connectivityService, 
            IProfileRepository profileRepository, 
            ICommonNavigation commonNavigationService, 
            ILocalProfileService localProfileService)
            : base(dialogService, connectivityService)
        {
            LocalProfileService = localProfileService;
            ProfileRepository = profileRepository;
            CommonNavigationService = commonNavigationService;

            SaveCommand = new DelegateCommand(async () => await Save());
            CancelCommand = new DelegateCommand(async () => await Cancel());
            W4LinkCommand = new DelegateCommand(async () => await W4Link());
            ItemTappedCommand = new DelegateCommand<SelectionItem>(ItemTapped);
        }
        public override Task OnNavigatedTo(INavigationParameters parameters)
        {
            // The nameid claim must parse as an integer; otherwise navigation throws
            // KeyNotFoundException before any list is built.
            if (!int.TryParse(LocalProfileService.GetApiIdentity().nameid, out profileId))
            {
                throw new KeyNotFoundException("Profile Id is not found.");
            }
            // The caller must pass the resource under the "FederalW4Information" key; a null entry
            // makes the Clone call below throw.
            var profileW4InformationResource = (ProfileW4InformationResource)parameters["FederalW4Information"];
            // All edits go to this clone, and the clone is what Save sends.
            ProfileW4InformationResource = (ProfileW4InformationResource)profileW4InformationResource.Clone();

            allListItems = new List<SelectionItem>();

            allListItems.Add(new SelectionItem()
            {
                Text = Single,
                Selected = Single == ProfileW4InformationResource.FilingStatusCode
            });
            allListItems.Add(new SelectionItem()
            {
                Text = Married,
                Selected = Married == ProfileW4InformationResource.FilingStatusCode
            });
            allListItems.Add(new SelectionItem()
            {
                Text = HeadOfHousehold,
                Selected = HeadOfHousehold == ProfileW4InformationResource.FilingStatusCode
            });

            DisplayedListItems = new ObservableCollection<SelectionItem>(allListItems);

            return base.OnNavigatedTo(parameters);
        }
        private async Task Save()
        {
            var result = await ProfileRepository.PutProfileW4InformationAsync(profileId, ProfileW4InformationResource);
            // Any non-null ErrorMsg counts as failure, even an empty one: the alert is shown and
            // the page stays open.
            if (result.ErrorMsg != null)
            {
                await DialogService.AlertAsync(result.ErrorMsg, "Save W4 Information Error", Resource.OK);
                return;
            }

            // On success it navigates to the W-4 information page by name rather than going back
            // like Cancel.
            await CommonNavigationService.NavigateToThisPage("FederalW4InformationPage");
        }

        private async Task Cancel()
        {
            await CommonNavigationService.NavigationService.GoBackAsync();
        }
        private async Task W4Link()
        {
            await Launcher.OpenAsync(new Uri(FederalW4Url));
        }
        /// <summary>
        /// Bound to list taps through ItemTappedCommand; a null tap is ignored.
        /// </summary>
        private async void ItemTapped(SelectionItem selectedItem)
        {
            if (selectedItem == null)
            {
                return;
            }

            await Task.Run(() =>
            {
                // Every item is cleared before the tapped one is marked, so exactly one stays
                // selected; this runs on a thread-pool thread through Task.Run.
                foreach (var item in allListItems)
                {
                    item.Selected = false;
                }

                selectedItem.Selected = true;

                // For example, tapping "Head of Household" stores that exact string as the filing
                // status code, which Save then sends.
                ProfileW4InformationResource.FilingStatusCode = selectedItem.Text;
            });


        }
    }
}
