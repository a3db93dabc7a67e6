/*
 * Loads the signed-in profile's pay history for a configurable look-back window, shows it newest
 * first, and hands a tapped entry to a detail page. On tab activation or forward navigation,
 * PreLoad reads the profile id from the local API identity and runs LoadPayHistory under a
 * progress dialog. A failed load shows an alert. Tapping an item stores it in SelectedItem before
 * navigating, and OnNavigatedFrom copies that item and the profile id into the outgoing
 * parameters.
 */
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RenviTro.Views
{
    public class PayHistoryPageViewModel :  ToolbarBaseViewModel
    {
        /// <summary>
        /// PaymentDate strings must match this exact format, or ParseExact throws while sorting.
        /// </summary>
        private const string dateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Set by PreLoad through TryParse, used as the query key in LoadPayHistory, and passed on
        /// in OnNavigatedFrom.
        /// </summary>
        private int profileId;

        public string Title { get { return "Pay History"; } }

        private PayHistoryResultDto selectedItem;

        /// <summary>
        /// Private, so the view cannot bind to it; it only carries the tapped item to
        /// OnNavigatedFrom.
        /// </summary>
        private PayHistoryResultDto SelectedItem
        {
            get => this.selectedItem;
            set => this.SetProperty(ref this.selectedItem, value);
        }

        private bool noDataFound;

        public bool NoDataFound
        {
            get => this.noDataFound;
            set => this.SetProperty(ref this.noDataFound, value);
        }

        private ObservableCollection<PayHistoryResultDto> payHistory;

        public ObservableCollection<PayHistoryResultDto> PayHistory
        {
            get => this.payHistory;
            set => this.SetProperty(ref this.payHistory, value);
        }

        private IProfileRepository ProfileRepository { get; }

        private ICommonNavigation CommonNavigationService { get; }
        private ILocalProfileService LocalProfileService { get; }
        private IUserInstanceService UserInstance { get; }

        public ICommand ViewTappedCommand { get; }

        public PayHistoryPageViewModel(
            IUserInstanceService userInstance,
            IDialogService dialogService,            
            IConnectivityService connectivityService,
            IProfileRepository profileRepository,
            ICommonNavigation commonNavigationService,
            ILocalProfileService localProfileService
            ) : base(dialogService, connectivityService)
        {
            this.UserInstance = userInstance;
            this.ProfileRepository = profileRepository;
            this.CommonNavigationService = commonNavigationService;
            this.LocalProfileService = localProfileService;
            // The item is stored before navigating because OnNavigatedFrom, which runs during that
            // navigation, reads SelectedItem.
            this.ViewTappedCommand = new Command<PayHistoryResultDto>(async (item) =>
            {
                this.SelectedItem = item;
                await this.CommonNavigationService.NavigateToThisPage("PayHistoryDetailPage", null, false, true, false);
            });
        }

        public override async Task OnTabActivated(NavigationParameters parameters)
        {
            await this.PreLoad(parameters);
        }

        private async Task PreLoad(INavigationParameters parameters)
        {
            // TryParse leaves profileId at 0 on failure, so the method throws rather than querying
            // with that value.
            if (!int.TryParse(this.LocalProfileService.GetApiIdentity().nameid, out this.profileId))
            {
                throw new KeyNotFoundException("Profile Id is not found.");
            }

            var result = await this.RunTaskWithProgressDialog(this.LoadPayHistory, "Loading...Please wait, it may take longer than expected.");
            if (!result.Success)
            {
                await this.DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
                IsPreLoaded = false;
                return;
            }
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back from the detail page keeps the list already shown instead of reloading
            // it.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            await this.PreLoad(parameters);
        }

        public override async Task OnNavigatedFrom(INavigationParameters parameters)
        {
            // If navigation happens before any tap, SelectedItem is still null and is added as
            // such.
            parameters.Add("PayHistory", this.SelectedItem);
            parameters.Add("ProfileId", this.profileId);

            await base.OnNavigatedFrom(parameters);
        }


        private async Task<ProgressResult> LoadPayHistory()
        {

            var cuttOffTime = DateTime.Now;
            var user = await this.UserInstance.GetUserInfoAsync();

            // The window ends now and starts the configured number of days earlier, e.g. a setting
            // of 90 searches from 90 days ago up to now.
            var payHistoryResult = await this.ProfileRepository.GetPayHistoryAsync(profileId, cuttOffTime.AddDays(user.EmployeeSettings.DaysBackToSearchForPayslips * -1), cuttOffTime);
            if (payHistoryResult.Status == RepositoryResultStatus.Success)
            {
                // An empty result only sets NoDataFound; PayHistory keeps whatever list it held
                // before.
                this.NoDataFound = payHistoryResult.Data.Count == 0;

                if (payHistoryResult.Data.Count > 0)
                    this.PayHistory = new ObservableCollection<PayHistoryResultDto>(payHistoryResult.Data.OrderByDescending(x =>
                         {

                             // Sorting on the parsed date rather than the raw string, so a
                             // malformed date throws inside the load task.
                             return DateTime.ParseExact(x.PaymentDate, dateFormat, CultureInfo.InvariantCulture);


                         }));


            }
            else
            {
                // The repository's message becomes the alert that PreLoad shows to the user.
                this.NoDataFound = true;

                return new ProgressResult(false, Resource.Error, payHistoryResult.ErrorMsg);
            }

            return new ProgressResult(true);
        }
    }
}
