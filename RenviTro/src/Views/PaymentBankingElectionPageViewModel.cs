/*
 * Loads the signed-in profile's payment elections for display and passes the tapped one on to an
 * edit page. On a navigation that is not a back navigation, OnNavigatedTo parses the profile id
 * from the API identity. It then runs LoadPaymentElection under a progress dialog, which fills
 * PaymentElections and NoDataFound or returns a failure that is shown as an alert. Tapping an item
 * stores it in SelectedItem and starts navigation. OnNavigatedFrom then adds SelectedItem to the
 * outgoing parameters under "BankingElection", so the selection has to be set before navigation
 * starts.
 */
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RenviTro.Views
{
    public class PaymentBankingElectionPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned only in OnNavigatedTo and read by LoadPaymentElection, so the parse must happen
        /// before loading.
        /// </summary>
        private int profileId;
        private bool noDataFound;
        private PaymentElectionResource selectedItem;
        private ObservableCollection<PaymentElectionResource> paymentElections;

        public string Title
        {
            get { return "Payment Election"; }
        }

        public bool NoDataFound
        {
            get { return noDataFound; }
            set { SetProperty(ref noDataFound, value); }
        }

        public PaymentElectionResource SelectedItem { get => selectedItem; set => SetProperty(ref selectedItem, value); }

        public ICommand ViewTappedCommand { get; }

        public ObservableCollection<PaymentElectionResource> PaymentElections
        {
            get { return paymentElections; }
            set
            {
                SetProperty(ref paymentElections, value);
            }
        }

        private IProfileRepository ProfileRepository { get; }
        private ICommonNavigation CommonNavigationService { get; }
        private ILocalProfileService LocalProfileService { get; }

        #region -- Constructor --
        public PaymentBankingElectionPageViewModel(
            IDialogService dialogService,
            IConnectivityService connectivityService,
            IProfileRepository profileRepository,
            ICommonNavigation commonNavigationService,
            ILocalProfileService localProfileService) : base(dialogService, connectivityService)
        {
            ProfileRepository = profileRepository;
            CommonNavigationService = commonNavigationService;
            LocalProfileService = localProfileService;
            ViewTappedCommand = new Command<PaymentElectionResource>(async item =>
            {
                // This is set before navigating so that OnNavigatedFrom, which runs during this
                // navigation, passes this item and not an earlier one.
                SelectedItem = item;
                await CommonNavigationService.NavigateToThisPage("PaymentBankingElectionEditPage", null, false, true, false);
            });
        }
        #endregion

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back to this page skips the reload, which keeps the current list and
            // selection.
            if (parameters.GetNavigationMode() != NavigationMode.Back)
            {
                if (!int.TryParse(LocalProfileService.GetApiIdentity().nameid, out profileId))
                {
                    // A missing or non-numeric nameid, such as "abc", throws here instead of
                    // loading with an id of 0.
                    throw new KeyNotFoundException("Profile Id is not found.");
                }

                //Get Data
                var result = await RunTaskWithProgressDialog(LoadPaymentElection, "Loading");
                if (!result.Success)
                {
                    await DialogService.AlertAsync(result.Message, result.Title, RenviTro.Properties.Resource.OK);
                }
            }

            await base.OnNavigatedTo(parameters);
        }

        public override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            // This is added on every departure, including back navigation, and is null if nothing
            // was tapped.
            parameters.Add("BankingElection", SelectedItem);
            return base.OnNavigatedFrom(parameters);
        }

        #region -- Private helper methods --
        private async Task<ProgressResult> LoadPaymentElection()
        {
            var result = await ProfileRepository.GetPaymentElectionAsync(profileId);
            if (result.Status == RepositoryResultStatus.Success)
            {
                PaymentElections = new ObservableCollection<PaymentElectionResource>(result.Data);
                // A successful result with no items still replaces the list and raises the no-data
                // flag.
                NoDataFound = result.Data.Count == 0;
            }
            else
            {
                // On failure the previous list stays in place, but the no-data flag is raised and
                // the returned result carries the repository's error text for the alert.
                NoDataFound = true;
                return new ProgressResult(false, Resource.Error, result.ErrorMsg);
            }

            return new ProgressResult(true);
        }
        #endregion
    }
}
