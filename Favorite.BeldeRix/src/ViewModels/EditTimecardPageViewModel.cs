/*
 * Drives a page for editing a pending timecard. On forward navigation it reads the timecard, nurse
 * information and worksites from the navigation parameters, loads area and cost-center options,
 * and then wraps each pending activity in an activity view model. The first activity is the
 * primary one and every later one is a float: adding a float continues from the last activity, and
 * an end-time change on one activity moves the next and drops any after it. Saving fills meal
 * start times, validates, saves through the repository and opens the meal page or the review page.
 * Activity and collection events clear the timecard's chosen meal options so they are picked
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenviTro;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Favorite.BeldeRix.Extensions;
using Device = Xamarin.Essentials.DeviceInfo;

namespace Favorite.BeldeRix.ViewModels
{
    public class EditTimecardPageViewModel : BaseViewModel
    {
        #region Members

        /// <summary>
        /// Backing field for NoCostCenters. LoadOptions sets it, and when true SaveTimeCard skips
        /// both the cost-center check and the timecard-level cost-center fill.
        /// </summary>
        private bool noCostCenters;
        /// <summary>
        /// Set only after a successful save. OnNavigatedFrom passes it on as "ForceRefresh" so the
        /// page being returned to knows whether to reload.
        /// </summary>
        private bool _timecardWasSaved;
        /// <summary>
        /// Placeholder row used by ForceiOSCellSizeUpdate. It is created once on first use and then
        /// reused, and is only in Activities for a brief moment.
        /// </summary>
        private EditTimecardActivityViewModel _emptyCell;

        private IUserInstanceService UserInstance { get; }
        public INavigationService NavigationService { get; }
        public ITimecardRepository Repository { get; }
        public IErrorService ErrorService { get; set; }
        public IDeviceInfoService DeviceInfoService { get; set; }

        #endregion

        #region Properties

        public PendingTimecard Timecard { get; set; }
        public ObservableCollection<EditTimecardActivityViewModel> Activities { get; }
        /// <summary>
        /// Taken from the first activity. It is an empty string until activities are loaded.
        /// </summary>
        public string WorksiteName => Activities.FirstOrDefault()?.WorksiteName ?? "";

        /// <summary>
        /// A missing user info or missing employee settings gives false rather than throwing.
        /// </summary>
        public bool IsPriorityPayEnabled =>
            UserInstance.GetUserInfo()?.EmployeeSettings?.IsPriorityPay == true;

        private IProfileRepository ProfileRepository { get; }
        public NurseInformation NurseInformation { get; set; }
        public ObservableCollection<Worksite> WorksiteOptions
        {
            get => worksiteOptions;
            set => SetProperty(ref worksiteOptions, value);
        }
        public ObservableCollection<Area> AreaOptions { get; set; } = new ObservableCollection<Area>();
        /// <summary>
        /// Meal lengths in 15-minute steps from 0 to 120 minutes. New floats start at "0m".
        /// </summary>
        public List<string> MealDurationOptions { get; set; } = new List<string>
        {
            "0m",
            "15m",
            "30m",
            "45m",
            "60m",
            "75m",
            "90m",
            "105m",
            "120m"
        };
        public ObservableCollection<CostCenter> CostCenterOptions { get; set; } = new ObservableCollection<CostCenter>();

        #endregion

        #region Commands

        public DelegateCommand SaveTimeCardCommand { get; set; }
        public DelegateCommand AddFloatCommand { get; set; }
        public ICommand RemoveFloatCommand { get; set; }
        public ICommand NoCostCentersAlertCommand { get; set; }

        #endregion

        #region Constructor

        public EditTimecardPageViewModel(IDialogService dialogService, INavigationService navigationService, ITimecardRepository repository, IErrorService errorService, IDeviceInfoService deviceInfoService, IProfileRepository profileRepository, IUserInstanceService userInstance) :
            base(dialogService)
        {
            Activities = new ObservableCollection<EditTimecardActivityViewModel>();
            UserInstance = userInstance;
            NavigationService = navigationService;
            Repository = repository;
            ErrorService = errorService;
            DeviceInfoService = deviceInfoService;
            ProfileRepository = profileRepository;

            SaveTimeCardCommand = new DelegateCommand(SaveTimeCard);
            AddFloatCommand = new DelegateCommand(() => AddFloat());
            // The parameter is the Order of the first activity to delete; that activity and every
            // one after it go.
            RemoveFloatCommand = new DelegateCommand<int?>(PromptToRemoveFloat);
            NoCostCentersAlertCommand = new DelegateCommand(AlertNoCostCenters);
        }

        #endregion

        #region Tasks

        private void AlertNoCostCenters()
        {
            DialogService.Alert("No Cost Centers");
        }

        /// <summary>
        /// async void because it runs as a command handler. Nothing is removed unless the user
        /// confirms.
        /// </summary>
        private async void PromptToRemoveFloat(int? order)
        {
            var removeFloat = await DialogService.ConfirmAsync("Are you sure you want to delete your float shift?", "Warning");

            if (!removeFloat)
                return;

            RemoveFloats(order);
        }

        private void RemoveFloats(int? order)
        {
            // ToList takes a snapshot because the loop removes from Activities, and changing a
            // collection while enumerating it throws. For example, with orders 0, 1, 2 and order
            // 1, activities 1 and 2 are removed. A null order matches nothing, because a lifted
            // comparison with null is false.
            foreach (var floatActivity in Activities.Where(f => f.Order >= order).ToList())
            {
                // Detach handlers so a removed view model no longer calls back into this page.
                floatActivity.ActivityChildrenChanged -= ForceiOSCellSizeUpdate;
                floatActivity.EndTimeUpdated -= UpdateActivityTimes;
                // Removes the activity from both the model list that is saved and the displayed
                // list, keeping them in step.
                Timecard.PendingActivity.Remove(floatActivity.Activity);
                Activities.Remove(floatActivity);
            }

            // Detaches the meal-option reset from collection changes. AddFloat attaches it again.
            Activities.CollectionChanged -= Activities_CollectionChanged;
        }

        private void AddFloat()
        {
            // The new float follows the activity with the highest Order. Max throws on an empty
            // sequence, so activities must already be loaded.
            var highestOrder = Activities.Max(f => f.Order);
            var previousActivity = Activities.First(f => f.Order == highestOrder);
            var floatActivity = CreateActivity(previousActivity);

            floatActivity.ActivityChildrenChanged += ForceiOSCellSizeUpdate;
            floatActivity.EndTimeUpdated += UpdateActivityTimes;
            floatActivity.ActivityPropertyChanged = ResetSelectedMealOptions;
            // Added to the pending model list as well so that the float is included when the
            // timecard is saved.
            Timecard.PendingActivity.Add(floatActivity.Activity);
            Activities.Add(floatActivity);
            // From now on, adding or removing rows resets the selected meal options.
            Activities.CollectionChanged += Activities_CollectionChanged;
        }

        private EditTimecardActivityViewModel CreateActivity(EditTimecardActivityViewModel previousActivity)
        {
            // The ActivityId is the previous one plus 1. Start and end both copy the previous end,
            // so the float begins as an empty span directly after it. Area, cost center and
            // customer are carried over.
            var newActivity = new Activity
            {
                ActivityId = previousActivity.Activity.ActivityId + 1,
                Area = previousActivity.Activity.Area,
                StartDateTime = previousActivity.Activity.EndDateTimeDisplay.ToString(),
                EndDateTime = previousActivity.Activity.EndDateTimeDisplay.ToString(),
                CostCenter = previousActivity.Activity.CostCenter,
                CustomerNumber = previousActivity.Activity.CustomerNumber,
                CustomerName = previousActivity.Activity.CustomerName
            };
            // Order is the previous Order plus 1, which keeps orders contiguous for RemoveFloats
            // and UpdateActivityTimes. Charge and special-circumstance flags are cleared, and the
            // meal length starts at "0m".
            return new EditTimecardActivityViewModel(newActivity, AreaOptions.ToList(), CostCenterOptions.ToList(), IsPriorityPayEnabled, IsMealPageVisible)
            {
                Order = previousActivity.Order + 1,
                SelectedFacility = previousActivity.SelectedFacility,
                StartTime = previousActivity.EndTime,
                EndTime = previousActivity.EndTime,
                Area = previousActivity.Area,
                MealDuration = "0m",
                CostCenter = previousActivity.CostCenter,
                IsInCharge = false,
                IsSpecialCircumstances = false,
                IsFloat = true
            };
        }

        private async void SaveTimeCard()
        {
            // Meal start times are computed from the current start and end times before validation
            // and saving, so the saved values match the edits.
            SetMealStartTime();

            if (!ValidateTimecard())
                return;

            // When cost centers exist and the timecard has no code of its own, it takes the first
            // activity cost center that is not blank. It stays null if every activity's cost
            // center is blank.
            if (!NoCostCenters && string.IsNullOrWhiteSpace(Timecard.CostCenterCd))
            {
                Timecard.CostCenterCd = Timecard.PendingActivity.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.CostCenter))?.CostCenter;
            }

            var result = await Repository.SavePendingTimecardAsync(Timecard);
            // On failure the user stays on the page, and _timecardWasSaved remains false.
            if (result.Status == RepositoryResultStatus.Failure)
            {
                await DialogService.AlertAsync("Unable to save changes", "Error");
                return;
            }

            _timecardWasSaved = true;
            // The meal page path leaves meal options to that page. The review path clears them and
            // copies PendingActivity into Activity first.
            if (IsMealPageVisible)
            {
                await NavigationService.NavigateToMealPage(Timecard);
            }
            else
            {
                Timecard.SelectedMealOptions = null;
                Timecard.Activity = Timecard.PendingActivity;
                await NavigationService.NavigateToTimecardReview(Timecard);
            }
        }

        /// <summary>
        /// Only activities with a meal length get a meal start. Example: with a 07:00 start and a
        /// 19:00 end the shift is 720 minutes, half is 360, so the meal starts at 13:00.
        /// StartDateTimeDisplay must have a value.
        /// </summary>
        private void SetMealStartTime()
        {
            // Set MealStartTime (at 50% of the shift length)
            foreach (var ac in Activities)
            {
                if (ac.Activity.MealLength > 0)
                {
                    var shiftLengthInMinutes = (ac.EndTime - ac.StartTime).TotalMinutes;
                    var shiftMealStartTimeInMinutes = shiftLengthInMinutes / 2;
                    ac.Activity.MealStartDateTime =
                        ac.Activity.StartDateTimeDisplay.Value + TimeSpan.FromMinutes(shiftMealStartTimeInMinutes);
                }
            }
        }

        /// <summary>
        /// Stops at the first activity that fails and shows one toast. The checks run in this
        /// order: positive duration, approval name when in charge, then cost center when cost
        /// centers exist.
        /// </summary>
        private bool ValidateTimecard()
        {
            foreach (var ac in Activities)
            {
                if (ac.Hours <= TimeSpan.Zero)
                {
                    DialogService.Toast("The duration must be larger than 0. Please check start and end time.");
                    return false;
                }

                if (ac.IsInCharge && (string.IsNullOrWhiteSpace(ac.ApprovalName)))
                {
                    DialogService.Toast("Please enter Approval");
                    return false;
                }

                if (!NoCostCenters && ac.CostCenter == null)
                {
                    DialogService.Toast("Please Select a Cost Center");
                    return false;
                }
            }

            return true;
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            //This is so it doesn't fire when returning to the page from the calendar or meal pages
            if (parameters.GetNavigationMode() == NavigationMode.Back)
                return;

            // All three parameters are required; otherwise the user is alerted and sent to the
            // calendar page.
            if (!parameters.ContainsKey("Timecard") || !parameters.ContainsKey("NurseInformation") || !parameters.ContainsKey("Worksites"))
            {
                await DialogService.AlertAsync("Not enough info passed in to edit.", "Missing info");
                await NavigationService.NavigateToCalendarPage(false, null, null, true);
                return;
            }

            Timecard = parameters["Timecard"] as PendingTimecard;
            NurseInformation = parameters["NurseInformation"] as NurseInformation;
            WorksiteOptions = new ObservableCollection<Worksite>(parameters["Worksites"] as List<Worksite>);

            // IsMealPageVisible depends on Timecard, so it is raised only after Timecard is
            // assigned.
            RaisePropertyChanged("IsMealPageVisible");

            // Options must be loaded first, because each activity view model gets copies of
            // AreaOptions and CostCenterOptions when it is built.
            await LoadOptions(Timecard);
            LoadActivities(Timecard);

            // An empty property name tells bindings that every property changed, which refreshes
            // derived values such as TimecardDate and WorksiteName.
            RaisePropertyChanged(string.Empty);
        }

        public override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("ForceRefresh", _timecardWasSaved);

            return base.OnNavigatedFrom(parameters);
        }

        private void LoadActivities(PendingTimecard timecard)
        {
            Activities.Clear();

            var isFloat = false;

            var order = 0;

            // On the first edit, the pending list is seeded with a new list holding the saved
            // activities. Later edits change PendingActivity until the review path copies it back.
            if (Timecard.PendingActivity.Count == 0)
            {
                timecard.PendingActivity = new List<Activity>(timecard.Activity);
            }

            foreach (var a in timecard.PendingActivity)
            {
                var activity = new EditTimecardActivityViewModel(a, AreaOptions.ToList(), CostCenterOptions.ToList(), IsPriorityPayEnabled, IsMealPageVisible)
                {
                    Order = order++,
                    IsFloat = isFloat
                };
                activity.ActivityChildrenChanged += ForceiOSCellSizeUpdate;
                activity.EndTimeUpdated += UpdateActivityTimes;
                activity.ActivityPropertyChanged += ResetSelectedMealOptions;
                Activities.Add(activity);

                // Only the first activity has IsFloat false. Orders run 0, 1, 2 and so on in list
                // order.
                isFloat = true;
            }
        }

        /// <summary>
        /// On iOS only, the placeholder row is added and then removed 100 ms apart, which makes the
        /// list lay out its rows again. Exceptions are logged here because an async void method
        /// would otherwise pass them up uncaught.
        /// </summary>
        private async void ForceiOSCellSizeUpdate()
        {
            try
            {
                if (DeviceInfoService.PlatformEnum == DevicePlatform.iOS)
                {
                    _emptyCell = _emptyCell ?? new EditTimecardActivityViewModel(true, IsPriorityPayEnabled);

                    await Task.Delay(100);

                    Activities.Add(_emptyCell);

                    await Task.Delay(100);

                    Activities.Remove(_emptyCell);
                }
            }
            catch (Exception ex)
            {
                ErrorService.BuildAndLogError(ex, "EditTimecardPageViewModel:ForceiOSCellSizeUpdate");
            }
        }

        private async Task LoadOptions(Timecard timecard)
        {
            // Areas are refilled from the nurse information on each load.
            AreaOptions.Clear();

            foreach (var area in NurseInformation.Areas)
            {
                AreaOptions.Add(area);
            }

            var worksiteOption = WorksiteOptions.FirstOrDefault(w => w.WorksiteId == timecard.WorksiteId);
            // With no matching worksite, CostCenterOptions keeps whatever it held before.
            if (worksiteOption != null)
            {
                var costCenters = new List<CostCenter>();
                // A non-zero account number fetches client cost centers from the profile
                // repository. An error message leaves the list empty. With a zero account number,
                // the worksite's own list is used.
                if (worksiteOption.AccountNumber != 0)
                {
                    var clientCostCenters = await ProfileRepository.GetClientCostCenters(Convert.ToInt32(worksiteOption.AccountNumber));

                    if (string.IsNullOrEmpty(clientCostCenters.ErrorMsg))
                    {
                        costCenters = clientCostCenters.Data.CostCenters.Cast<CostCenter>().ToList();
                    }
                }
                else
                {
                    costCenters = worksiteOption.CostCenters;
                }

                CostCenterOptions.Clear();

                foreach (var costCenter in costCenters)
                {
                    CostCenterOptions.Add(costCenter);
                }
            }

            // No options means cost centers are neither required nor filled in on save.
            NoCostCenters = CostCenterOptions.Count == 0;
        }

        /// <summary>
        /// Example: with orders 0, 1, 2, an end-time change on 0 sets activity 1's start and end to
        /// that time and removes activity 2. Nothing happens when the sender is the last activity.
        /// </summary>
        private void UpdateActivityTimes(EditTimecardActivityViewModel sender, EventArgs args)
        {
            var activityModel = Activities.FirstOrDefault(a => a.Order == sender.Order + 1);

            if (activityModel == null)
                return;

            activityModel.StartTime = sender.EndTime;
            activityModel.EndTime = sender.EndTime;
            RemoveFloats(activityModel.Order + 1);
        }

        private void Activities_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetSelectedMealOptions();
        }

        /// <summary>
        /// The chosen meals and the break count no longer fit the changed activities, so they are
        /// cleared to be chosen again.
        /// </summary>
        private void ResetSelectedMealOptions()
        {
            Timecard.SelectedMealOptions = new List<MealOptionItem>();
            Timecard.NumberOfBreaks = null;
        }

        public bool NoCostCenters
        {
            get => noCostCenters;
            set => SetProperty(ref noCostCenters, value);
        }

        /// <summary>
        /// Shows the day name, month name and day number, or an empty string before a timecard is
        /// loaded.
        /// </summary>
        public string TimecardDate => Timecard?.ScheduledStartDateTimeDisplay != null ? Timecard.ScheduledStartDateTimeDisplay.Value.ToString("dddd, MMMM d") : string.Empty;
        public string EmployeeClass => Timecard?.Classification;
        /// <summary>
        /// The meal page appears only when the app-wide meal and break policy is on and the
        /// timecard's worksite has a policy ID. It is false while Timecard is null.
        /// </summary>
        public bool IsMealPageVisible => Timecard != null && UserInstance.GetUserInfo().ApplicationSettings.IsMealAndBreakPolicyEnabled && Timecard.Worksite.TimeEntryMealBreakPolicyID.HasValue;

        private ObservableCollection<Worksite> worksiteOptions = new ObservableCollection<Worksite>();
        #endregion
    }
}
