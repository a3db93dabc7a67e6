using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Favorite.BeldeRix.Extensions;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;

namespace Favorite.BeldeRix.ViewModels
{
    /// <summary>
    /// Shows a timecard, or an assigned shift, one row per activity. A pending timecard that is
    /// not yet complete moves on to signing from here: through the worksite's disclosure when the
    /// disclosure text is enabled, otherwise straight to the employee's attestation or to the
    /// supervisor's details.
    /// </summary>
    public class TimecardReviewPageViewModel : BaseViewModel
    {
        private Timecard timecard;
        private bool showAsAssignedShift;
        private string winnerAreaClassCode;

        private INavigationService NavigationService { get; }
        private IUserInstanceService UserInstance { get; }

        public ObservableCollection<TimecardReviewActivityViewModel> Activities { get; } = new ObservableCollection<TimecardReviewActivityViewModel>();

        public DelegateCommand SignCommand { get; }

        public Timecard Timecard
        {
            get => timecard;
            set => SetProperty(ref timecard, value);
        }

        public bool ShowAsAssignedShift
        {
            get => showAsAssignedShift;
            set => SetProperty(ref showAsAssignedShift, value);
        }

        public string WinnerAreaClassCode
        {
            get => winnerAreaClassCode;
            set => SetProperty(ref winnerAreaClassCode, value);
        }

        public string PageTitle => ShowAsAssignedShift ? "Assigned Shift" : "Review Timecard";

        public string TimecardDate => Timecard?.ScheduledStartDateTimeDisplay?.ToString("dddd, MMMM d") ?? string.Empty;

        public string WorksiteName => Timecard?.Worksite?.WorksiteName ?? Timecard?.Activity?.FirstOrDefault()?.CustomerName;

        /// <summary>
        /// The recorded rest breaks and meals, e.g. "2 Rest Breaks, 1 Meal(s)"; empty when the
        /// meal and break page was not used. The meals are a pending timecard's selected options,
        /// or, where there are none, those that the timecard's activities hold.
        /// </summary>
        public string BreaksInfo
        {
            get
            {
                var meals = (Timecard as PendingTimecard)?.SelectedMealOptions;
                var mealCount = meals?.Count > 0 ? meals.Count : Timecard?.Activity?.Count(a => a.MealOptionDecodeValueID.HasValue) ?? 0;
                if (Timecard?.NumberOfBreaks == null && mealCount == 0)
                {
                    return string.Empty;
                }
                return $"{Timecard.NumberOfBreaks ?? 0} Rest Breaks, {mealCount} Meal(s)";
            }
        }

        public bool HasBreaksInfo => !string.IsNullOrEmpty(BreaksInfo);

        /// <summary>
        /// Only a pending timecard that has not been completed yet can be signed.
        /// </summary>
        public bool CanSign => !ShowAsAssignedShift && Timecard is PendingTimecard pendingTimecard && !pendingTimecard.IsComplete;

        public TimecardReviewPageViewModel(IDialogService dialogService, INavigationService navigationService, IUserInstanceService userInstance)
            : base(dialogService)
        {
            NavigationService = navigationService;
            UserInstance = userInstance;
            SignCommand = new DelegateCommand(Sign);
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back from the signing pages keeps the timecard as it is.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            if (!parameters.ContainsKey("Timecard"))
            {
                await DialogService.AlertAsync("No Timecard selected to review.", "Missing Timecard");
                await NavigationService.NavigateToCalendarPage();
                return;
            }

            Timecard = parameters["Timecard"] as Timecard;
            ShowAsAssignedShift = parameters.ContainsKey("ShowAsAssignedShift") && (bool)parameters["ShowAsAssignedShift"];
            WinnerAreaClassCode = parameters.ContainsKey("WinnerAreaClassCode") ? parameters["WinnerAreaClassCode"] as string : null;

            Activities.Clear();
            foreach (var activity in Timecard.Activity)
            {
                Activities.Add(new TimecardReviewActivityViewModel(activity, Timecard));
            }

            RaisePropertyChanged(string.Empty);
        }

        private async void Sign()
        {
            var userInfo = await UserInstance.GetUserInfoAsync();
            if (userInfo.ApplicationSettings.IsDisclosureTextEnabled && Timecard.Worksite?.DisclosureID != null)
            {
                await NavigationService.NavigateToDisclosurePage(Timecard);
            }
            else if (userInfo.ApplicationSettings.IsAttestationEnabled)
            {
                Timecard.Attestation = new AttestationInfo(userInfo.ApplicationSettings.AttestationStatement);
                await NavigationService.NavigateToProfileSignaturePage(Timecard);
            }
            else
            {
                Timecard.Attestation = null;
                await NavigationService.NavigateToRequestTimecardApproval(Timecard);
            }
        }
    }
}
