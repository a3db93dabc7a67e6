/*
 * Shows a pending timecard for supervisor signing and enables submission only once the pad is
 * signed. If the timecard carries an attestation, that attestation must also be agreed.
 * OnNavigatedTo takes the timecard from the "Timecard" navigation parameter, builds the shift
 * summary strings and raises change notifications for the derived display properties. The view
 * supplies GetSignatureImageBytes and ToggleViewFunc. CanTimecardSubmitExecute, which
 * ContinueCommand observes, is recomputed when IsSigned changes or the agreement toggles.
 */
using Favorite.BeldeRix.Extensions;
using Favorite.BeldeRix.Views;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Favorite.BeldeRix.ViewModels
{
    public class SignaturePageViewModel : TimecardProcessingViewModel
    {
        private bool isSigned;
        private bool isAttestationAgreed;
        private string attestationStatement;
        private bool isAttestationEnabled;
        private bool isTextToSignatureMode;

        /// <summary>
        /// True only when a timecard is loaded, the meal-and-break policy setting is on and the
        /// timecard's worksite has a meal-break policy ID.
        /// </summary>
        public bool IsMealBreaksEnabled => CurrentTimecard is not null && UserInstance.GetUserInfo().ApplicationSettings.IsMealAndBreakPolicyEnabled ? CurrentTimecard.Worksite.TimeEntryMealBreakPolicyID.HasValue : false;
        /// <summary>
        /// Assigned by the view; GetSupervisorSignature awaits it, so it must be set before the
        /// signature is requested.
        /// </summary>
        public Func<Task<byte[]>> GetSignatureImageBytes { get; set; }

        public Action<bool> ToggleViewFunc { get; internal set; }

        /// <summary>
        /// Formats as, for example, "Tue, Mar 5"; it is empty when there is no timecard or no
        /// scheduled start.
        /// </summary>
        public string TimecardDate => CurrentTimecard?.ScheduledStartDateTimeDisplay.HasValue ?? false ?
                                                      CurrentTimecard.ScheduledStartDateTimeDisplay.Value.ToString("ddd, MMM d") :
                                                      string.Empty;

        public DateTime? StartTime => CurrentTimecard?.Activity?.FirstOrDefault()?.StartDateTimeDisplay;

        public DateTime? EndTime => CurrentTimecard?.Activity?.LastOrDefault()?.EndDateTimeDisplay;

        /// <summary>
        /// Spans from the first activity's start to the last activity's end with meals not
        /// deducted. TotalHours is unformatted, so 8h30m gives "(8.5 Hrs)". If either end is null,
        /// the lifted subtraction yields null and the result is empty.
        /// </summary>
        public string Hours
        {
            get
            {
                var end = CurrentTimecard?.Activity?.LastOrDefault()?.EndDateTimeDisplay;
                var start = CurrentTimecard?.Activity?.FirstOrDefault()?.StartDateTimeDisplay;
                TimeSpan? diff = end - start;
                if (diff.HasValue)
                {
                    return string.Format("({0} Hrs)",diff.Value.TotalHours );
                }
                return string.Empty;
                
            }
        }

        public string SupervisorFullName => CurrentTimecard?.Supervisor?.FullName?.Trim();

        /// <summary>
        /// Concatenation keeps the separators when the supervisor is null, giving " |  - ".
        /// </summary>
        public string SupervisorInfo => CurrentTimecard?.Supervisor?.FullName + " | " + CurrentTimecard?.Supervisor?.Title + " - ";

        public ICommand ContinueCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand IAgreeCommand { get; set; }

        public string ShiftStartDate { get; set; }

        public string ShiftHoursWithMealInfo { get; set; }

        public bool IsSigned
        {
            get => isSigned;
            set
            {
                // Only a real change recomputes submit availability.
                if (isSigned != value)
                {
                    SetProperty(ref isSigned, value);
                    ValidateSignaturePad(value);
                }
            }
        }

        public bool IsAttestationAgreed
        {
            get => isAttestationAgreed;
            set
            {
                SetProperty(ref isAttestationAgreed, value);
            }
        }

        public string AttestationStatement
        {
            get => attestationStatement;
            set => SetProperty(ref attestationStatement, value);
        }

        public bool IsAttestationEnabled
        {
            get => isAttestationEnabled;
            set => SetProperty(ref isAttestationEnabled, value);
        }

        public bool IsTextToSignatureMode
        {
            get => isTextToSignatureMode;
            set
            {
                if (isTextToSignatureMode != value)
                {
                    SetProperty(ref isTextToSignatureMode, value);
                    // The view must assign ToggleViewFunc before this value changes, since it is
                    // invoked directly.
                    ToggleViewFunc.Invoke(value);
                }
            }
        }

        public SignaturePageViewModel(
             IErrorService errorService,
            IUserInstanceService userInstanceService,
            ITimecardRepository timecardRepo,
            INavigationService navigationService,
            ICachedDataService cachedDataService,
            ITimecardLogoImageGetter timecardLogoGetter,
            IDialogService dialogService, IAppConfigurationSettings appConfiguration, IEventAggregator eventAggregator, IScheduleRepository scheduleRepository)
            : base(timecardRepo, cachedDataService, userInstanceService, appConfiguration, timecardLogoGetter, errorService, navigationService, dialogService, eventAggregator, scheduleRepository)
        {
            // Submission stays disabled until a signature is validated.
            CanTimecardSubmitExecute = false;

            ContinueCommand = new DelegateCommand(RunSubmitTimecard).ObservesCanExecute(() => CanTimecardSubmitExecute);
            BackCommand = new DelegateCommand(GoBackExecute);
            // Uses a plain Xamarin Command, which is always executable and toggles the agreement.
            IAgreeCommand = new Command(AttestationAgreed);
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back from a later page keeps the current timecard and signing state instead
            // of reloading.
            if (parameters.GetNavigationMode() == Prism.Navigation.NavigationMode.Back)
                return;
            // Without a timecard, the user is alerted and sent to the calendar page.
            if (!parameters.ContainsKey("Timecard"))
            {
                await DialogService.AlertAsync("A timecard must be selected for signing.", "Missing Timecard", "Ok");
                await NavigationService.NavigateToCalendarPage();
                return;
            }
            CurrentTimecard = parameters["Timecard"] as PendingTimecard;
            CalulateActivity();
            if (CurrentTimecard.Attestation is not null)
            {
                IsAttestationEnabled = true;
                AttestationStatement = CurrentTimecard.Attestation.AttestationStatement;
            }
            else
            {
                // Mode starts false, so this calls ToggleViewFunc only if the mode was previously
                // true.
                IsTextToSignatureMode = false;
            }
        }

        public async override Task<byte[]> GetSupervisorSignature()
        {
            return await GetSignatureImageBytes();
        }

        private void ValidateSignaturePad(bool isSigned)
        {
            // With an attestation, both the signature and the agreement are required; signed but
            // not agreed gives false. Otherwise the signature alone decides.
            CanTimecardSubmitExecute = IsAttestationEnabled ? (isSigned && IsAttestationAgreed) : isSigned;
        }

        private void CalulateActivity()
        {
            try
            {
                if (CurrentTimecard == null || CurrentTimecard.Activity == null || CurrentTimecard.Activity.Count == 0)
                    return;

                // The first activity's start is the shift start. The end is overwritten in the
                // loop, finishing with the last activity's end. A null display time throws here,
                // and the catch leaves the summary strings unset or stale.
                var activityStartDateTime = CurrentTimecard.Activity[0].StartDateTimeDisplay.Value;
                var activityEndDateTime = CurrentTimecard.Activity[0].EndDateTimeDisplay.Value;

                int sumMealLength = 0;
                double hours = 0;
                ShiftStartDate = activityStartDateTime.ToString("MMMM d, yyyy");

                foreach (var item in CurrentTimecard.Activity)
                {
                    activityEndDateTime = item.EndDateTimeDisplay.Value;
                    sumMealLength += item.MealLength;
                    // Each activity adds its duration minus its meal minutes. For example,
                    // 8:00–12:30 with a 30m meal gives 4.0 and 13:00–17:00 gives 4.0. The result
                    // is "8:00 AM to 5:00 PM less 30m meal = 8.00 hrs".
                    hours += ((item.EndDateTimeDisplay - item.StartDateTimeDisplay) - TimeSpan.FromMinutes(item.MealLength)).Value.TotalHours;
                }

                ShiftHoursWithMealInfo = String.Format("{0} to {1} less {2}m meal = {3} hrs", activityStartDateTime.ToString("h:mm tt"),
                activityEndDateTime.ToString("h:mm tt"), sumMealLength, string.Format("{0:0.00}", hours));
            }
            catch
            {
                //Do Nothing Explicitly
            }
            finally
            {
                // Runs even after the early return or an exception, so the bindings reread every
                // getter that depends on CurrentTimecard.
                RaisePropertyChanged(nameof(ShiftStartDate));
                RaisePropertyChanged(nameof(ShiftHoursWithMealInfo));
                RaisePropertyChanged(nameof(SupervisorInfo));
                RaisePropertyChanged(nameof(SupervisorFullName));
                RaisePropertyChanged(nameof(StartTime));
                RaisePropertyChanged(nameof(EndTime));
                RaisePropertyChanged(nameof(Hours));
                RaisePropertyChanged(nameof(TimecardDate));
                RaisePropertyChanged(nameof(IsMealBreaksEnabled));
            }
        }

        private void AttestationAgreed(object obj)
        {
            // The IsAttestationAgreed setter does not revalidate, so the toggle rechecks with the
            // current IsSigned here.
            IsAttestationAgreed = !IsAttestationAgreed;
            ValidateSignaturePad(IsSigned);
        }
    }
}
