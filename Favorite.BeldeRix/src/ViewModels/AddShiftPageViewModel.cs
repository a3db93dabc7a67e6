/*
 * Backs a page for recording a completed shift. On navigation it loads the nurse's areas and
 * classifications and the worksite list behind a progress dialog. Each worksite change reloads the
 * cost centers for that worksite's account number. Saving first validates the selections and
 * builds an AddShift from them. It then verifies the nurse's document credentials when the client
 * credential setting is on, submits the shift, publishes ShiftChangedEvent and returns to the root
 * page. The shouldLoadCostCenters flag is shared between the navigation handlers and the cost
 * center loader. ShiftToAdd must be set by SaveShift before the credential check and the submit
 * read it.
 */
using System;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Services;
using Prism.Commands;
using Prism.Navigation;
using RenviTro.ViewModels;
using System.Collections.ObjectModel;
using RenviTro.Repositories;
using System.Threading.Tasks;
using RenviTro.Dtos;
using Prism.Events;
using RenviTro.Properties;
using System.Windows.Input;
using RenviTro;
using System.Collections.Generic;
using System.Linq;
using StaffingDTO.DocAndCred;
using System.Net;

namespace Favorite.BeldeRix.ViewModels
{
    public class AddShiftPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Set true on every OnNavigatedTo and false on OnNavigatedFrom. While it is false,
        /// LoadCostCenters returns at once, so a worksite change raised while leaving the page
        /// leaves the cost center list as it is.
        /// </summary>
        private bool shouldLoadCostCenters = true;
        /// <summary>
        /// Starts true. LoadCostCenters sets it false when the request fails or the worksite has no
        /// cost centers, and Validate only requires a cost center while it is true.
        /// </summary>
        private bool areCostCenters = true;
        private INurseWorksite selectedWorksite;
        private Area selectedArea;
        private Classification selectedClassification;
        private ICostCenter selectedCostCenter;
        private DateTime shiftDate = DateTime.Now;

        private IEventAggregator EventAggregator { get; }
        private IErrorService ErrorService { get; }
        private IProfileRepository ProfileRepository { get;}
        public IScheduleRepository ScheduleRepository { get;}
        private IProfileService ProfileService { get; }
        public INavigationService NavigationService { get; }
        public IUserInstanceService UserInstance { get; }

        private NurseInformation NurseInfo { get; set; }
        /// <summary>
        /// Built by SaveShift after validation. VerifyProfileDocumentCredential and SubmitShift
        /// read it, so they are only meaningful after SaveShift has assigned it.
        /// </summary>
        private AddShift ShiftToAdd { get; set; }

        public ICommand CreateShiftCommand { get; set; }
        public ICommand WorksiteChangedCommand { get; set; }

        public ObservableCollection<INurseWorksite> NurseWorksites { get; set; } = new ObservableCollection<INurseWorksite>();
        public ObservableCollection<Area> Areas { get; set; } = new ObservableCollection<Area>();
        public ObservableCollection<Classification> Classifications { get; set; } = new ObservableCollection<Classification>();
        public ObservableCollection<ICostCenter> CostCenters { get; set; } = new ObservableCollection<ICostCenter>();

        public bool AreCostCenters
        {
            get { return areCostCenters; }
            set { SetProperty(ref areCostCenters, value); }
        }

        public INurseWorksite SelectedWorksite
        {
            get { return selectedWorksite; }
            set { SetProperty(ref selectedWorksite, value); }
        }

        public Area SelectedArea
        {
            get { return selectedArea; }
            set { SetProperty(ref selectedArea, value); }
        }

        public Classification SelectedClassification
        {
            get { return selectedClassification; }
            set { SetProperty(ref selectedClassification, value); }
        }

        public ICostCenter SelectedCostCenter
        {
            get { return selectedCostCenter; }
            set { SetProperty(ref selectedCostCenter, value); }
        }
        /// <summary>
        /// Recomputed on every read, so the upper bound of the date picker keeps moving with the
        /// clock instead of being fixed when the page opened.
        /// </summary>
        public DateTime MaximumDate
        {
            get
            {
                return DateTime.Now;
            }
        }
        public DateTime MinimumDate
        {
            get
            {
                // AddMonths clamps the day to the last day of the earlier month when that month is
                // shorter, so the range is never invalid at a month's end.
                return DateTime.Now.AddMonths(-3);
            }
        }

        /// <summary>
        /// Zero counts as "not entered" in Validate. SaveShift converts it to decimal hours, for
        /// example 7 hours 30 minutes becomes 7.5.
        /// </summary>
        public TimeSpan ShiftDuration { get; set; } = TimeSpan.Zero;
        public DateTime ShiftDate
        {
            get { return shiftDate; }
            set { SetProperty(ref shiftDate, value); }
        }

        /// <summary>
        /// Null means no start time was picked, and Validate rejects the save in that case.
        /// </summary>
        public TimeSpan? ShiftStartTime { get; set; }

        public AddShiftPageViewModel(IProfileRepository profileRepository, 
            IEventAggregator eventAggregator, IScheduleRepository scheduleRepository, 
            IProfileService profileService, 
            INavigationService navigationService, 
            IErrorService errorService,
            IUserInstanceService userInstance,
            IDialogService dialogService) : base(dialogService)
        {
            UserInstance = userInstance;
            EventAggregator = eventAggregator;
            ErrorService = errorService;
            ProfileRepository = profileRepository;
            ScheduleRepository = scheduleRepository;
            NavigationService = navigationService;
            ProfileService = profileService;

            CreateShiftCommand = new DelegateCommand(SaveShift);
            WorksiteChangedCommand = new DelegateCommand(WorksiteChanged);
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {

            // The date is preset only when the parameter is a CalendarPageItemViewModel. Any other
            // value, or a null one, leaves ShiftDate unchanged.
            if(parameters.ContainsKey("CalendarItem"))
            {
                var calendarItem = parameters["CalendarItem"] as CalendarPageItemViewModel;
                if(calendarItem != null)
                {
                    ShiftDate = calendarItem.Day;
                }
            }
            // Loading is re-enabled here because OnNavigatedFrom switched it off when the page was
            // last left.
            shouldLoadCostCenters = true;
            // A failed load does not close the page. Its title and message are shown in an alert
            // and the lists keep whatever was added before the failure.
            var result = await RunTaskWithProgressDialog(LoadPage, Resource.LoadingMessaging);// calls load page
            if(!result.Success)
            {
                await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
            }
            return;
        }

        public override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            shouldLoadCostCenters = false;
            return base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// This is async void because it runs from a command. The ProgressResult of LoadCostCenters
        /// is discarded, so a failed request is visible only through AreCostCenters becoming false.
        /// </summary>
        private async void WorksiteChanged()
        {
            await LoadCostCenters();
        }

        private async Task<ProgressResult> LoadPage()
        {
            try
            {
                var employeeInfo = await ProfileRepository.GetNurseInformationAsync();
                if(employeeInfo.Status == RepositoryResultStatus.Failure)
                {
                    // When the repository gives no error text, a fixed fallback message is used
                    // instead.
                    return new ProgressResult(false, "Error", 
                        string.IsNullOrWhiteSpace(employeeInfo.ErrorMsg) ? "Request for employee information data failed." : employeeInfo.ErrorMsg);
                }

                NurseInfo = employeeInfo.Data;
                // Areas and classifications are appended to the bound collections, not replaced.
                foreach (var item in NurseInfo.Areas)
                {
                    Areas.Add(item);
                }

                foreach (var item in NurseInfo.Classes)
                {
                    Classifications.Add(item);
                }

                var worksites = await ProfileRepository.GetNurseWorksitesAsync();
                // Missing data is treated the same as a failed status.
                if (worksites.Status == RepositoryResultStatus.Failure || worksites.Data == null)
                {
                    return new ProgressResult(false, "Error", 
                        string.IsNullOrWhiteSpace(worksites.ErrorMsg) ? "Request for work site information failed." : worksites.ErrorMsg);
                }

                // The list is replaced only when the new list has entries. An empty result keeps
                // the worksites already shown.
                if (worksites.Data.Worksites.Count > 0)
                {
                    NurseWorksites.Clear();
                    foreach (var item in worksites.Data.Worksites)
                    {
                        NurseWorksites.Add(item);
                    }
                }

                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into a failed result, so OnNavigatedTo shows an
                // alert instead of letting the exception escape.
                return new ProgressResult(false, "Error", ErrorService.BuildAndLogError(ex, "AddNewShiftViewModel.LoadPage"));
            }
        }

        private async Task<ProgressResult> LoadCostCenters()
        {
            if (!shouldLoadCostCenters) //if we are navigating away from page don't do anything
            {
                return new ProgressResult(true);
            }
            // The selection and the list are cleared before any early return. This way no cost
            // center from the previously chosen worksite survives a deselection or a failed
            // request.
            SelectedCostCenter = null;
            CostCenters.Clear();
            if (SelectedWorksite == null)
            {
                return new ProgressResult(true);
            }

            // The worksite's account number is converted to an int for the cost center request.
            var result = await ProfileRepository.GetClientCostCenters(Convert.ToInt32(SelectedWorksite.AccountNumber));
            if (result.Status == RepositoryResultStatus.Failure)
            {
                // Switching this off also stops Validate from requiring a cost center when none
                // could be loaded.
                AreCostCenters = false;
                return new ProgressResult(false, "Error",
                        string.IsNullOrWhiteSpace(result.ErrorMsg) ? "Request for cost center information failed." : result.ErrorMsg);
            }
            var costCenters = result.Data.CostCenters;
            // A null or empty list is reported to the user, yet the method still returns success.
            if (costCenters == null || costCenters.Count == 0)
            {
                AreCostCenters = false;
                await DialogService.AlertAsync("No Cost Centers for the Facility!");
            }
            else
            {
                AreCostCenters = true;
                foreach (var costCenter in costCenters)
                {
                    CostCenters.Add(costCenter);
                }
            }
            return new ProgressResult(true);
        }

        private async void SaveShift()
        {
            // Validate shows its own alert, so this only needs to stop.
            if (!await Validate())
            {
                return;
            }
            // StartTime falls back to 0 only if no time is set, which Validate has already ruled
            // out. CostCenterId stays null when no cost center is selected.
            ShiftToAdd = new AddShift
            {
                ProfileId = NurseInfo.ProfileId,
                BranchId = SelectedWorksite.BranchId,
                Hours = Convert.ToDecimal(ShiftDuration.TotalHours),
                WorkDate = ShiftDate,
                StartTime = ShiftStartTime?.ConvertToIntTime() ?? 0,
                WorksiteId = SelectedWorksite.WorksiteId,
                ClassId = SelectedClassification.Id,
                AreaId = SelectedArea.Id,
                CostCenterId = SelectedCostCenter?.Id,
            };
            var userInfo = await UserInstance.GetUserInfoAsync();// get the app settings
            // The credential check runs only when this application setting is on. A failed check
            // ends the save before anything is submitted.
            if(userInfo.ApplicationSettings.IsClientCredentialEnabled)
            {
                var credsResult =  await RunTaskWithProgressDialog(VerifyProfileDocumentCredential, Resource.VerifyingCredentialMessage);
                if(!credsResult.Success)
                {
                    await DialogService.AlertAsync(credsResult.Message, credsResult.Title);
                    return;// no need to go booking shift if credentials are not valid
                }
            }

            var result = await RunTaskWithProgressDialog(SubmitShift, Resource.SavingMessage);
            if (!result.Success)
            {
                await DialogService.AlertAsync(result.Message, result.Title);
            }
            else
            {
                // On success the user goes back to the root page. On failure the page stays open
                // with the entered values.
                await NavigationService.GoRootPageAsync(NavigationService.GetRootPage());
            }
        }

        private async Task<ProgressResult> VerifyProfileDocumentCredential()
        {
            try
            {
                // One request is built for the chosen worksite's client and worksite, validated on
                // the work date with its time part dropped.
                var verifications = new List<CredentialValidationRequestDto>();
                verifications.Add(new CredentialValidationRequestDto()
                {
                    ClientId = SelectedWorksite.ClientId,
                    WorksiteId = SelectedWorksite.WorksiteId,
                    DateToValidate = ShiftToAdd.WorkDate.Date
                });


                var data = await ProfileService.VerifyProfileDocumentCredential(ShiftToAdd.ProfileId, verifications);
                if (data.StatusCode != HttpStatusCode.OK)
                {
                    // The message carries the status code in brackets after the error text, for
                    // example "message [NotFound]".
                    return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, $"{data.ErrorMsg} [{data.StatusCode}]");
                }
                // Only the first returned entry is inspected. It fails the check when it lists any
                // invalid required documents, and its validation date and formatted reason are
                // shown on separate lines.
                if (data.Data != null && data.Data.Any() && data.Data[0].InvalidRequiredDocuments.Count > 0)
                {
                    var failureMsg = $"{data.Data[0].ValidationDate}:{Environment.NewLine}{data.Data[0].InvalidReasonFormatted}";
                    return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, failureMsg);
                }

                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported under the credential title, like other
                // credential failures.
                var msg = ErrorService.BuildAndLogError(ex, "AddShiftPageViewModel.VerifyProfileDocumentCredential");
                return new ProgressResult(false, Resource.VerifyDocumentCredentialTitle, msg);
            }
        }


        private async Task<ProgressResult> SubmitShift()
        {
            var result = await ScheduleRepository.AddCompletedShiftAsync(ShiftToAdd);
            // Any status other than Success counts as a failure and is shown with the title "Save
            // Failed".
            if(result.Status != RepositoryResultStatus.Success)
            {
                return new ProgressResult(false, "Save Failed", result.ErrorMsg);            
            }
            // The event is published only after a successful add, so subscribers refresh only when
            // a shift was actually stored.
            EventAggregator.GetEvent<ShiftChangedEvent>().Publish();
            return new ProgressResult(true);
        }

        private async Task<bool> Validate()
        {
            // A cost center is required only while AreCostCenters is true. For a worksite with no
            // cost centers, the shift can be saved with CostCenterId left null.
            if (SelectedWorksite == null
                || SelectedArea == null
                || SelectedClassification == null
                || !ShiftStartTime.HasValue
                || ShiftDuration == TimeSpan.Zero 
                || (AreCostCenters && SelectedCostCenter == null))
            {
                await DialogService.AlertAsync("Please fill in all required values");
                return false;
            }
            return true;
        }
    }
}
