/*
 * Shows a profile's federal W4 withholding data fetched from the profile repository and hands it
 * on when the page is left. On forward navigation it takes the profile id from the locally stored
 * API identity and loads the W4 resource under a progress dialog, alerting the user if that fails.
 * When the user leaves the page, the current resource is added to the navigation parameters.
 * EditCommand opens the edit page only once a resource is loaded.
 */
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Properties;
using RenviTro.Services;
using RenviTro.Repositories;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace RenviTro.Views
{
    public class FederalW4InformationPageViewModel : BaseViewModel
    {
        public string Title => "Federal W4 Information";

        public ProfileW4InformationResource ProfileW4InformationResource
        {
            get => profileW4InformationResource;
            set => SetProperty(ref profileW4InformationResource, value);
        }

        public DelegateCommand EditCommand { get; }

        public ObservableCollection<SelectionItem> DisplayedListItems
        {
            get => displayedListItems;
            set => SetProperty(ref displayedListItems, value);
        }

        private IProfileRepository ProfileRepository { get; }
        private ICommonNavigation CommonNavigationService { get; }
        private ILocalProfileService LocalProfileService { get; }

        const string Single = "Single or Married filing separately";
        const string Married = "Married filing jointly (or Qualifying widow(er))";
        const string HeadOfHousehold = "Head of Household";

        private int profileId;
        private ProfileW4InformationResource profileW4InformationResource;

        private ObservableCollection<SelectionItem> displayedListItems;

        public FederalW4InformationPageViewModel(
            IDialogService dialogService,
            IConnectivityService connectivityService,
            IProfileRepository profileRepository,
            ICommonNavigation commonNavigation,
            ILocalProfileService localProfileService)
            : base(dialogService, connectivityService)
        {
            ProfileRepository = profileRepository;
            CommonNavigationService = commonNavigation;
            LocalProfileService = localProfileService;
            // DelegateCommand takes a synchronous action, so the async Edit call is wrapped in an
            // async lambda.
            EditCommand = new DelegateCommand(async () => { await Edit(); });
        }

  
        public async override Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back from another page, such as the edit page, skips the reload and keeps the
            // resource already held.
            if (parameters.GetNavigationMode() != NavigationMode.Back)
            {
                // The identity's nameid must parse as an int; otherwise the exception is thrown
                // before any load starts and propagates out of this method.
                if (!int.TryParse(LocalProfileService.GetApiIdentity().nameid, out profileId))
                {
                    throw new KeyNotFoundException("Profile Id is not found.");
                }
                // The returned result decides whether the alert is shown, using its message and
                // title.
                ProgressResult progressResult = await RunTaskWithProgressDialog(LoadW4Information);
                if (!progressResult.Success)
                {
                    await DialogService.AlertAsync(progressResult.Message, progressResult.Title, Resource.OK);
                }
            }
            await base.OnNavigatedTo(parameters);
        }

        public override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            // Added under this key even when the resource is still null, for example when loading
            // failed.
            parameters.Add("FederalW4Information", ProfileW4InformationResource);
            return base.OnNavigatedFrom(parameters);
        }

        private async Task<ProgressResult> LoadW4Information()
        {
            var profilew4infoResult = await ProfileRepository.GetProfileW4InformationAsync(profileId);
            // Success is judged only by ErrorMsg being null, so a null Data with no error is
            // stored as a null resource.
            if (profilew4infoResult.ErrorMsg == null)
            {
                ProfileW4InformationResource = profilew4infoResult.Data;

            }
            else
            {
                return new ProgressResult(false, Resource.Error, profilew4infoResult.ErrorMsg);
            }
            return new ProgressResult(true);
        }

        private async Task Edit()
        {
            // With nothing loaded there is nothing to edit, so the command does nothing.
            if (ProfileW4InformationResource == null)
                return;

            await CommonNavigationService.NavigateToThisPage("FederalW4InformationEditPage");
        }
    }
}
