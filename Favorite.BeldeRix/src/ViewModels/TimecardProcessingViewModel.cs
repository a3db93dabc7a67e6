/*
 * Runs the submission of a pending timecard after supervisor approval, as a base class for screens
 * that collect the supervisor's details and signature. RunSubmitTimecard runs up to three steps in
 * order, each inside a progress dialog. FinalizeTimecard checks the meals and puts the signature,
 * location and a rendered timecard image into CurrentTimecard.Verification. ProcessClockOut sends
 * a clock-out when the timecard asks for one, and SubmitTimecard hands the timecard to the
 * repository. A failed step stops the chain with a dialog. Derived classes supply the signature
 * through GetSupervisorSignature and may fill CurrentTimecard.Supervisor by overriding
 * SetSupervisorInfo.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Favorite.BeldeRix.Extensions;
using Favorite.BeldeRix.ViewModels;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Location = RenviTro.Helpers.Location;

namespace Favorite.BeldeRix.ViewModels
{
    public abstract class TimecardProcessingViewModel : BaseViewModel
    {
        protected IErrorService ErrorService { get; }
        protected INavigationService NavigationService { get; }
        protected ICachedDataService CachedDataService { get; }
        protected ITimecardRepository TimecardRepository { get; }
        protected IAppConfigurationSettings AppConfigurationSettings { get; }
        protected ITimecardLogoImageGetter TimecardLogoImageGetter { get; }
        protected IUserInstanceService UserInstance { get; }
        protected IEventAggregator EventAggregator { get; }
        protected IScheduleRepository ScheduleRepository { get; }
        /// <summary>
        /// Holds the timecard that every step reads and changes; the submit flow dereferences it,
        /// so it must be set before RunSubmitTimecard runs.
        /// </summary>
        private PendingTimecard currentTimecard;
        public PendingTimecard CurrentTimecard
        {
            get { return currentTimecard; }
            set { SetProperty(ref currentTimecard, value); }
        }

        private bool canContinueExecute;
        public bool CanTimecardSubmitExecute
        {
            get { return canContinueExecute; }
            set { SetProperty(ref canContinueExecute, value); }
        }

        public TimecardProcessingViewModel(
            ITimecardRepository timecardRepository,
            ICachedDataService cachedDataService,
            IUserInstanceService userInstanceService,
            IAppConfigurationSettings appConfigurationSettings,
            ITimecardLogoImageGetter timecardLogoImageGetter,
            IErrorService errorService,
            INavigationService navigationService,
            IDialogService dialogService,
            IEventAggregator eventAggregator,
            IScheduleRepository scheduleRepository)
            : base(dialogService)
        {
            ErrorService = errorService;
            NavigationService = navigationService;
            CachedDataService = cachedDataService;
            TimecardRepository = timecardRepository;
            UserInstance = userInstanceService;
            TimecardLogoImageGetter = timecardLogoImageGetter;
            AppConfigurationSettings = appConfigurationSettings;
            EventAggregator = eventAggregator;
            ScheduleRepository = scheduleRepository;
        }

        /// <summary>
        /// FinalizeTimecard calls this hook just before it reads CurrentTimecard.Supervisor; the
        /// base version does nothing, so Supervisor must already be non-null or be set by an
        /// override.
        /// </summary>
        public virtual void SetSupervisorInfo()
        {
        }

        public void GoBackExecute()
        {
            NavigationService.GoBackAsync();
        }

        /// <summary>
        /// This method is async void, so callers start the submit flow but cannot wait for it to
        /// finish.
        /// </summary>
        protected async void RunSubmitTimecard()
        {
            try
            {
                // Submission is disabled only while the location permission is checked. The
                // finally block turns it back on even if the check throws, so it is already
                // enabled again when the later steps run.
                CanTimecardSubmitExecute = false;
                await Location.CheckPermissions<Permissions.LocationWhenInUse>();
            }
            finally
            {
                CanTimecardSubmitExecute = true;
            }

            // Finalization comes first because it builds the Verification data that the submission
            // sends; if it fails, nothing is clocked out or submitted.
            var finalizeResult = await RunTaskWithProgressDialog(FinalizeTimecard, "Validating Timecard");
            if (!finalizeResult.Success)
            {
                // When ConfirmAsync returns false, the submitted event is published and the app
                // moves to the calendar, focused on the scheduled start; otherwise the user stays
                // on this page.
                var goToCalendar = await DialogService.ConfirmAsync(finalizeResult.Message, finalizeResult.Title, "Ok", "Go to Calendar");
                if (!goToCalendar)
                {
                    var parameters = new NavigationParameters
                        {
                            { "FocusDate", CurrentTimecard.ScheduledStartDateTime }
                        };

                    EventAggregator.GetEvent<TimecardSubmittedEvent>().Publish(parameters);
                    await NavigationService.NavigateToCalendarPage(true, parameters);
                }

                return;
            }

            // Clock-out happens only when the timecard asks for it, between finalization and
            // submission; a failed clock-out also stops the submission and offers the same
            // calendar choice.
            if (CurrentTimecard.ShouldClockOut)
            {
                var clockOutResult = await RunTaskWithProgressDialog(ProcessClockOut, "Clocking Out");
                if (!clockOutResult.Success)
                {
                    var goToCalendar = await DialogService.ConfirmAsync(clockOutResult.Message, clockOutResult.Title, "Ok", "Go to Calendar");
                    if (!goToCalendar)
                    {
                        var parameters = new NavigationParameters
                        {
                            { "FocusDate", CurrentTimecard.ScheduledStartDateTime }
                        };

                        EventAggregator.GetEvent<TimecardSubmittedEvent>().Publish(parameters);
                        await NavigationService.NavigateToCalendarPage(true, parameters);
                    }
                    
                    return;
                }   
            }

            var results = await RunTaskWithProgressDialog(SubmitTimecard, "Submitting Timecard");
            // Any result with a message gets a dialog. Failures offer a call to customer service,
            // which dials the configured number through a tel: URI, and successes such as the
            // cached Offline result get a plain alert.
            if (results.HasMessage)
            {
                if (!results.Success)
                {
                    var existOnApp = await DialogService.ConfirmAsync(results.Message, results.Title, "Ok", "Call Customer Service");
                    if (!existOnApp)
                    {
                        await Launcher.OpenAsync(new Uri($"tel:{AppConfigurationSettings.CustomerServiceNumber}"));
                    }
                }
                else
                {
                    await DialogService.AlertAsync(results.Message, results.Title, "Ok");
                }
            }

            if (results.Success)
            {
                var parameters = new NavigationParameters
                {
                    { "FocusDate", CurrentTimecard.ScheduledStartDateTime }
                };

                // Users with CanPerDiemSavedSearch also get tab index 3 added to the parameters,
                // which the toast describes as job search, before the shared calendar navigation.
                if (UserInstance.GetUserInfo().UserSettings.CanPerDiemSavedSearch)
                {
                    parameters.Add("TabbedPageIndex", 3);
                    DialogService.Toast("Your timecard has been submitted. Redirecting to job search.");
                }
                    
                EventAggregator.GetEvent<TimecardSubmittedEvent>().Publish(parameters);
                await NavigationService.NavigateToCalendarPage(true, parameters);
            }
        }

        /// <summary>
        /// Returns a failed ProgressResult at the first problem: a meal with a length but no start
        /// time, a missing signature, or an image that could not be rendered. Changes made before a
        /// failure, such as the cached supervisor info or the stored signature bytes, stay in
        /// place. On success the timecard is marked complete and gets a TimecardVerification.
        /// </summary>
        protected async Task<ProgressResult> FinalizeTimecard()
        {
            foreach(var activity in CurrentTimecard.Activity)
            {
                // For example, an activity with MealLength 30 and a null MealStartDateTime fails
                // the whole timecard; activities with MealLength 0 are not checked.
                if(activity.MealLength > 0)
                {
                    if (!activity.MealStartDateTime.HasValue)
                    {
                        return new ProgressResult(false, "Error Activity", "The start datetime of meal is not initialized." + Environment.NewLine
                            + "Please sync your calendar and resubmit.");
                    }
                }
            }

            SetSupervisorInfo();

            if (CurrentTimecard.Supervisor.ProfileId.HasValue)
            {
                await CachedDataService.SaveSupervisorInfo(CurrentTimecard.Supervisor);
            }

            var signatureBytes = await GetSupervisorSignature();
            if (signatureBytes == null || signatureBytes.Length == 0)
            {
                return new ProgressResult(false, "Error Signature",
                    $"The supervisor signature could not be extracted this time.{Environment.NewLine}Please try it later.");
            }

            CurrentTimecard.SupervisorSignatureImageBytes = signatureBytes;

            // If no location comes back, both coordinates become 0 instead of failing the
            // timecard.
            var location = await Location.GetLocation(ErrorService);
            CurrentTimecard.ApprovedByLatitude = location?.lat ?? 0;
            CurrentTimecard.ApprovedByLongitude = location?.lng ?? 0;
            CurrentTimecard.SignedTimestamp = DateTime.Now.ToLocalTime();

            SKImage timecardImage = null;
            // A rendering exception is logged and then caught by the null check below, so it
            // becomes a failed result instead of escaping.
            try
            {
                timecardImage = TimecardImageHelper.CreateTimecardImage(CurrentTimecard, TimecardLogoImageGetter);
            }
            catch (Exception x)
            {
                ErrorService.BuildAndLogError(x, nameof(TimecardProcessingViewModel) + "." + nameof(SubmitTimecard));
            }

            if (timecardImage == null)
            {
                return new ProgressResult(false, "Error Creating Timecard", "Unable to create your timecard. Please try again.");
            }

            byte[] imageBytes;
            // The PNG bytes are copied into an array inside these using blocks, before the encoded
            // data and its stream are disposed.
            using (var data = timecardImage.Encode(SKEncodedImageFormat.Png, 100))
            using (var stream = data.AsStream())
            {
                imageBytes = new Byte[stream.Length];
                stream.Position = 0;
                stream.Read(imageBytes, 0, imageBytes.Length);
            }

            CurrentTimecard.IsComplete = true;

            // Coordinates use the invariant culture, so 12.5 is never written as 12,5. The
            // timestamp uses the current culture's G pattern and reads the clock again, so it can
            // differ slightly from SignedTimestamp. A null supervisor email becomes an empty
            // string.
            CurrentTimecard.Verification = new TimecardVerification
            {
                FirstName = CurrentTimecard.Supervisor.FirstName,
                LastName = CurrentTimecard.Supervisor.LastName,
                Title = CurrentTimecard.Supervisor.Title,
                Latitude = CurrentTimecard.ApprovedByLatitude.ToString(CultureInfo.InvariantCulture),
                Longitude = CurrentTimecard.ApprovedByLongitude.ToString(CultureInfo.InvariantCulture),
                SupervisorEmail = CurrentTimecard.Supervisor.EmailAddress ?? string.Empty,
                TimeStamp = string.Format("{0:G}", DateTime.Now),
                TimeCardImageBytes = imageBytes,
                SignatureImageBytes = CurrentTimecard.SupervisorSignatureImageBytes
            };

            // The signature property is cleared only after Verification has taken its reference to
            // the array, so the signature still travels inside Verification.
            CurrentTimecard.Attestation = null;
            CurrentTimecard.SupervisorSignatureImageBytes = null;

            return new ProgressResult(true);
        }

        /// <summary>
        /// Sends a clock-out for the schedule with the current UTC time and location, using 0 for
        /// each coordinate when no location is found. Only a Failure status counts as an error;
        /// every other status is a success.
        /// </summary>
        protected async Task<ProgressResult> ProcessClockOut()
        {
            var location = await Location.GetLocation(ErrorService);
            var clockOutViewModel = new PendingClockOut
            {
                AvailabilityId = CurrentTimecard.ScheduleId,
                ClockOut = DateTime.UtcNow,
                ClockOutLatitude = (decimal)(location?.lat ?? 0),
                ClockOutLongitude = (decimal)(location?.lng ?? 0)
            };

            var result = await ScheduleRepository.SubmitClockOutAsync(clockOutViewModel);
            if (result.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, "Error Clock Out", $"Unable to clock out.{Environment.NewLine}Please try it later.");
            }

            return new ProgressResult(true);
        }

        protected async Task<ProgressResult> SubmitTimecard()
        {
            // Maps the repository status to a result. Failure gives the repository's message, or a
            // default when that is blank, then a blank line and a customer-service hint. Cached is
            // a success that carries an Offline message, and any other status is a plain success.
            var result = await TimecardRepository.SubmitTimecardAsync(CurrentTimecard);
            switch (result.Status)
            {
                case RepositoryResultStatus.Failure:
                    var sb = new StringBuilder();
                    sb.AppendLine(!string.IsNullOrWhiteSpace(result.ErrorMsg) ? result.ErrorMsg : "Unable to submit your timecard. Please try again.");
                    sb.AppendLine();
                    sb.AppendLine("If this problem persists, please contact customer service in regards to this error.");
                    return new ProgressResult(false, "Error Submitting Timecard", sb.ToString());

                case RepositoryResultStatus.Cached:
                    return new ProgressResult(true, "Offline", "You are offline, but your timecard has been saved for delivery. Refresh the app to send once connection is restored.");
            }

            return new ProgressResult(true);
        }

        /// <summary>
        /// The concrete screen implements this; a null or empty array makes FinalizeTimecard fail
        /// with a signature error.
        /// </summary>
        public abstract Task<byte[]> GetSupervisorSignature();
    }
}
