/*
 * Shows the disclosure text that matches a timecard's worksite and then moves the timecard on in
 * its approval flow. OnNavigatedTo takes the timecard from the navigation parameters and loads the
 * disclosures. NextAction, bound through NextCommand, reads the user's application settings to
 * decide whether the timecard first needs an attestation signature.
 */
using Favorite.BeldeRix.Extensions;
using RenviTro.Repositories;
using RenviTro.Services;
using Prism.Commands;
using Prism.Navigation;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Favorite.BeldeRix.ViewModels
{
    public class DisclosurePageViewModel : RenviTro.ViewModels.BaseViewModel
    {
        private string disclosureText;
        private RenviTro.Models.Timecard Timecard { get; set; }
        public INavigationService NavigationService { get; }
        private IUserInstanceService UserInstance { get; }
        public IDisclosureRepository DisclosureRepository { get; }

        public RenviTro.Models.Disclosures Disclosures { get; set; }

        public string DisclosureText
        {
            get { return disclosureText; }
            set { SetProperty(ref disclosureText, value); }
        }

        public ICommand NextCommand { get; set; }
        public DisclosurePageViewModel(IDialogService dialogService, INavigationService navigationService, IDisclosureRepository disclosureRepository, IUserInstanceService userInstance) : base(dialogService)
        {
            UserInstance = userInstance;
            NavigationService = navigationService;
            DisclosureRepository = disclosureRepository;

            NextCommand = new DelegateCommand(NextAction);
        }

        /// <summary>
        /// Depends on OnNavigatedTo having already set Timecard; the attestation setting, not the
        /// disclosure, decides which page comes next.
        /// </summary>
        private async void NextAction()
        {
            var userInfo = await UserInstance.GetUserInfoAsync();
            if (userInfo.ApplicationSettings.IsAttestationEnabled)
            {
                Timecard.Attestation = new RenviTro.Models.AttestationInfo(userInfo.ApplicationSettings.AttestationStatement);
                await NavigationService.NavigateToProfileSignaturePage(Timecard);
            }
            else
            {
                // Any attestation left on the timecard is removed before it goes to the approval
                // request.
                Timecard.Attestation = null;
                await NavigationService.NavigateToRequestTimecardApproval(Timecard);
            }
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // On back navigation the timecard and disclosure text from the first arrival are kept,
            // so nothing is reloaded.
            if (parameters.GetNavigationMode() == NavigationMode.Back) return;

            if (!parameters.ContainsKey("Timecard"))
            {
                // Without a timecard there is nothing to show, so the user is told and sent to the
                // calendar page instead.
                await DialogService.AlertAsync("No Timecard selected to review.", "Missing Timecard");

                await NavigationService.NavigateToCalendarPage();
                return;
            }
            Timecard = parameters["Timecard"] as RenviTro.Models.Timecard;
            await LoadDisclosures();
        }

        private async Task LoadDisclosures()
        {
            Disclosures = (await DisclosureRepository.GetDisclosuresAsync()).Data;
            // Picks the disclosure whose id equals the worksite's DisclosureID; if none matches,
            // DisclosureText becomes null.
            DisclosureText = Disclosures.Items.FirstOrDefault(d => d.DisclosureId == Timecard.Worksite.DisclosureID)?.DisclosureText;
        }
    }
}
