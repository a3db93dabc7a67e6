/*
 * Builds the calendar tab's list of days by merging shifts, availability entries and generated
 * empty-day fillers, and routes taps on entries to clock-in, timecard, shift or availability
 * pages. LoadItems runs its loaders in a fixed order, and each one feeds the next. Timecards come
 * first because schedule items check them for completion and priority pay. Schedules set
 * Worksites, which the nurse-worksite step then updates with account numbers, and fillers are
 * added only after shifts and availability are known. Loads come from navigation, the refresh
 * command and five subscribed events; event-driven loads run on a background task flagged by
 * IsRefreshThreadRunning, which other code polls, and Cleanup removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Favorite.BeldeRix.Extensions;
using RenviTro;
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Microsoft.AppCenter.Analytics;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Location = RenviTro.Helpers.Location;
using LocationEventArgs = RenviTro.Helpers.LocationEventArgs;

namespace Favorite.BeldeRix.ViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CalendarPageViewModel : ToolbarBaseViewModel, IRefresh
    {
        /// <summary>
        /// When true, UpdateDisplayedItems builds the list from Scheduled alone, with no fillers or
        /// availability.
        /// </summary>
        private bool _onlyShowScheduledEntries = false;
        /// <summary>
        /// Starts as an empty collection, so on first navigation PreLoad sees a count of zero and
        /// loads data.
        /// </summary>
        private ObservableCollection<Grouping<DateTime, CalendarPageItemViewModel>> _items = new ObservableCollection<Grouping<DateTime, CalendarPageItemViewModel>> { };
        private bool _matchToolbarButtonIsVisible;
        private bool isClockInEnabled;
        private bool isMessagingFeatureEnabled;
        /// <summary>
        /// Recomputed from option settings at the end of each successful LoadItems; gates what
        /// tapping a filler day does.
        /// </summary>
        private bool _allowAddAction = false;

        private IUserInstanceService UserInstance { get; }
        private IOptionSettingRepository MenuOptionSettingsRepository { get; }
        private IErrorService ErrorService { get; }
        public IEventAggregator EventAggregator { get; }
        private INavigationService NavigationService { get; }
        private IAvailabilityRepository AvailabilityRepository { get; }
        private IProfileRepository ProfileRepository { get; }
        private IScheduleRepository ScheduleRepository { get; }
        private ITimecardRepository TimecardRepository { get; }
        private IDisclosureRepository DisclosureRepository { get; }
        private ILookupRepository LookupRepository { get; }
        private IMessagingRepository _messagingRepository { get; }

        /// <summary>
        /// UpdateDisplayedItems replaces the whole collection instead of changing it. Each
        /// replacement raises PropertyChanged, which the commands built with ObservesProperty(()
        /// =&gt; Items) use to re-query CanExecute.
        /// </summary>
        public ObservableCollection<Grouping<DateTime, CalendarPageItemViewModel>> Items { get => _items; set => SetProperty(ref _items, value); }

        public DelegateCommand MessagingCommand { get; }
        public DelegateCommand TraditionalCalendarCommand { get; }

        public DelegateCommand ActionButtonCommand { get; }
        public DelegateCommand RefreshCommand { get; }
        public DelegateCommand MatchCommand { get; }
        public System.Windows.Input.ICommand OpenItemCommand { get; }

        /// <summary>
        /// Holds only CalendarPageAvailableItemViewModel entries, sorted by start time.
        /// LoadAvailability clears and refills it, and AvailabilityFunc reads it.
        /// </summary>
        private List<CalendarPageItemViewModel> Availability { get; } = new List<CalendarPageItemViewModel>();
        /// <summary>
        /// One entry per day in the search window that has no shift and no availability starting on
        /// it; rebuilt by LoadFilters.
        /// </summary>
        private List<CalendarPageItemViewModel> Fillers { get; } = new List<CalendarPageItemViewModel>();

        /// <summary>
        /// One shift item per schedule, sorted by start time. GotoAssignedShiftPage looks shifts up
        /// here by id.
        /// </summary>
        private List<CalendarPageItemViewModel> Scheduled { get; } = new List<CalendarPageItemViewModel>();

        /// <summary>
        /// Null until the first successful LoadTimecards. Schedule loading and the timecard pages
        /// search it by schedule id.
        /// </summary>
        private List<Timecard> Timecards { get; set; }

        /// <summary>
        /// GetUnreadMessageCountAsync switches this between the default and the received icon.
        /// </summary>
        private string messagingIcon = "message.png";

        public bool MatchToolbarButtonIsVisible { get => _matchToolbarButtonIsVisible; set => SetProperty(ref _matchToolbarButtonIsVisible, value); }
        
        public string MessagingIcon
        {
            get => messagingIcon;
            set => SetProperty(ref messagingIcon, value);
        }

        public bool IsClockInEnabled
        {
            get => isClockInEnabled;
            set => SetProperty(ref isClockInEnabled, value);
        }

        public bool IsMessagingFeatureEnabled
        {
            get => isMessagingFeatureEnabled;
            set => SetProperty(ref isMessagingFeatureEnabled, value);
        }

        /// <summary>
        /// True while a RefreshCalled background load is running. AvailabilityFunc and
        /// ShowRefreshSpinnerIfBusy poll it and wait until it clears.
        /// </summary>
        public bool IsRefreshThreadRunning { get; private set; }

        public bool AllowAddAction
        {
            get => _allowAddAction;
            set => SetProperty(ref _allowAddAction, value);
        }

        public bool OnlyShowScheduledEntries
        {
            get => _onlyShowScheduledEntries;
            set
            {
                // SetProperty returns true only when the value actually changes, so the list is
                // rebuilt only on a real toggle, and passing true scrolls back to today.
                if (SetProperty(ref _onlyShowScheduledEntries, value))
                {
                    UpdateDisplayedItems(true);
                }
            }
        }

        /// <summary>
        /// Result of the latest option-settings fetch, stored near the end of each successful
        /// LoadItems; DisplayActionMenu reads it to decide which add options to offer.
        /// </summary>
        private RepositoryResult<OptionSettings> OptionSettings { get; set; }

        /// <summary>
        /// Read through to the user instance on every access, not cached here.
        /// </summary>
        public NurseInformation NurseInformation => UserInstance.NurseInformation;

        /// <summary>
        /// Replaced only when a schedule response includes a worksite list. LoadNurseWorksites
        /// writes account numbers into these same objects.
        /// </summary>
        public List<Worksite> Worksites { get; set; }

        public NurseWorksites NurseWorksites { get; set; }

        /// <summary>
        /// Passed to the add-availability, match and traditional-calendar pages so they can ask for
        /// the current availability list on demand.
        /// </summary>
        private AvailabilityDelegate AvailabilityFunc { get; set; }

        public CalendarPageViewModel(
            IOptionSettingRepository menuOptionSettingsRepository,
            IAvailabilityRepository availabilityRepository,
            IProfileRepository profileRepository,
            IScheduleRepository scheduleRepository,
            ITimecardRepository timecardRepository,
            IDisclosureRepository disclosureRepository,
            ILookupRepository lookupRepository,
            IDialogService dialogService,
            IErrorService errorService,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IConnectivityService connectivityService,
            IUserInstanceService userInstance,
            IMessagingRepository messagingRepository
        ) : base(dialogService, connectivityService)
        {
            UserInstance = userInstance;
            ErrorService = errorService;
            EventAggregator = eventAggregator;
            NavigationService = navigationService;
            AvailabilityRepository = availabilityRepository;
            ProfileRepository = profileRepository;
            ScheduleRepository = scheduleRepository;
            TimecardRepository = timecardRepository;
            DisclosureRepository = disclosureRepository;
            LookupRepository = lookupRepository;
            _messagingRepository = messagingRepository;
            MessagingCommand = new DelegateCommand(OpenMessaging);
            // ObservesProperty raises CanExecuteChanged whenever Items raises PropertyChanged.
            TraditionalCalendarCommand = new DelegateCommand(TraditionalCalendar).ObservesProperty(() => Items);
            RefreshCommand = new DelegateCommand(RefreshCalendar).ObservesProperty(() => Items);
            ActionButtonCommand = new DelegateCommand(DisplayActionMenu).ObservesProperty(() => Items);
            OpenItemCommand = new DelegateCommand<object>(OpenItemCommandExecute);
            MatchCommand = new DelegateCommand(
                async () =>
                {
                    // Connectivity is checked here, so the navigation below passes
                    // ignoreCheckConnection true to skip a second check.
                    if (!ConnectivityService.CheckForConnection())
                    {
                        await DialogService.AlertAsync(Resource.NetworkErrorMessage, "Match Failed", Resource.OK);
                        return;
                    }

                    var navParams = new NavigationParameters
                    {
                        { "AvailabilityFunc", AvailabilityFunc }
                    };

                    await NavigationService.NavigateToAvailabilityMatchResults(passwordRequired: false, navParams, ignoreCheckConnection: true);
                });

            MenuOptionSettingsRepository = menuOptionSettingsRepository;

            // Waits until no background refresh is running, checking every 3 ms, because
            // LoadAvailability clears the list before refilling it. Entries of other types are
            // skipped, and negative availability is included only on request. Example: two
            // available entries, one negative: IncludeUnavailable false returns 1, true returns 2.
            AvailabilityFunc = async (IncludeUnavailable) =>
            {
                var availabilities = new List<Availability>();
                while (IsRefreshThreadRunning)
                {
                    await Task.Delay(3);
                }

                Availability.ForEach(cpivm =>
                {
                    var caivm = cpivm as CalendarPageAvailableItemViewModel;
                    if (caivm != null)
                    {
                        if (IncludeUnavailable || !caivm.NegativeAvailability)
                        {
                            availabilities.Add(caivm.Availability as Availability);
                        }
                    }
                });

                return availabilities;
            };

            // Each of these five events triggers the same background reload; Cleanup removes
            // exactly these five subscriptions.
            EventAggregator.GetEvent<AvailabilityChangedEvent>().Subscribe(RefreshCalled);
            EventAggregator.GetEvent<ScheduleChangedEvent>().Subscribe(RefreshCalled);
            EventAggregator.GetEvent<MatchedToOrderEvent>().Subscribe(RefreshCalled);
            EventAggregator.GetEvent<ShiftChangedEvent>().Subscribe(RefreshCalled);
            EventAggregator.GetEvent<TimecardSubmittedEvent>().Subscribe(RefreshCalled);
        }

        /// <summary>
        /// Must run when the view model is discarded so the five event subscriptions made in the
        /// constructor no longer call RefreshCalled.
        /// </summary>
        public override void Cleanup()
        {
            EventAggregator.GetEvent<AvailabilityChangedEvent>().Unsubscribe(RefreshCalled);
            EventAggregator.GetEvent<ScheduleChangedEvent>().Unsubscribe(RefreshCalled);
            EventAggregator.GetEvent<MatchedToOrderEvent>().Unsubscribe(RefreshCalled);
            EventAggregator.GetEvent<ShiftChangedEvent>().Unsubscribe(RefreshCalled);
            EventAggregator.GetEvent<TimecardSubmittedEvent>().Unsubscribe(RefreshCalled);
        }

        /// <summary>
        /// Parameterless form used by the event subscriptions; it forwards null parameters.
        /// </summary>
        public void RefreshCalled()
        {
            RefreshCalled(null);
        }

        /// <summary>
        /// Reloads off the UI thread with forceRefresh true and allowToScroll false, so the list is
        /// refreshed without jumping back to today. Exceptions are swallowed, and the finally block
        /// always clears the busy flag so pollers stop waiting.
        /// </summary>
        public void RefreshCalled(INavigationParameters parameters)
        {
            Task.Run(async () =>
            {
                IsRefreshThreadRunning = true;
                try
                {
                    await LoadItems(true, false);
                    if (parameters != null && parameters.ContainsKey("FocusDate"))
                    {
                        // The `as` cast yields null for a value that is not a DateTime, and
                        // SetFocusToDate then does nothing.
                        SetFocusToDate(parameters["FocusDate"] as DateTime?);
                    }
                    if (parameters.ContainsKey("TabbedPageIndex"))
                    {
                        // Tab switching must happen on the main thread; AssignmentForceSearchEvent
                        // is published before the tab changes.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            EventAggregator.GetEvent<AssignmentForceSearchEvent>().Publish();
                            // The unboxing cast needs a boxed int; any other type throws, and the
                            // surrounding catch swallows it.
                            await NavigationService.ChangeTab(nameof(CalendarPageViewModel), (int)(parameters["TabbedPageIndex"]));
                        });
                    }
                }
                catch { }
                finally { IsRefreshThreadRunning = false; }
            });
        }

        /// <summary>
        /// Used on back navigation: if a background refresh is already running, shows a progress
        /// dialog that stays open until the busy flag clears. The polled task returns null as its
        /// result.
        /// </summary>
        public void ShowRefreshSpinnerIfBusy()
        {
            if (IsRefreshThreadRunning)
            {
                Task.Run(async () =>
                {
                    await RunTaskWithProgressDialog(async () =>
                    {
                        while (IsRefreshThreadRunning)
                        {
                            await Task.Delay(3);
                        }
                        return null;
                    }, Resource.RefreshCalendar);
                });
            }
        }

        /// <summary>
        /// Ignores anything that is not a calendar item and does all work on the main thread. When
        /// offline, only entries flagged as future schedule, past unsigned, past signed or
        /// unsubmitted timecard continue; every other entry gets a network alert.
        /// </summary>
        private void OpenItemCommandExecute(object item)
        {
            if (!(item is CalendarPageItemViewModel itemViewModel))
            {
                return;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!ConnectivityService.CheckForConnection())
                {
                    if (!(itemViewModel.IsFutureSchedule || itemViewModel.IsPastUnsignedSchedule || itemViewModel.IsPastSignedSchedule || itemViewModel.IsUnsubmittedTimecard))
                    {
                        await DialogService.AlertAsync(Resource.NetworkErrorMessage, "Calendar Item Error", Resource.OK);
                        return;
                    }
                }

                // A shift tap needs a worksite from Worksites. It then offers clock-in when
                // allowed, or otherwise opens a page chosen by the entry's timecard state.
                if (item is CalendarPageShiftItemViewModel calendarEntry)
                {
                    var worksite = Worksites.FirstOrDefault(w => w.WorksiteId == calendarEntry.WorksiteId);

                    if (worksite == null)
                    {
                        await DialogService.AlertAsync("Missing worksite details. Can not view or edit item.", "Error retrieving worksite");
                        return;
                    }

                    // A null EnableClockInOut counts as disabled.
                    bool isWorksiteGeoClockInEnabled = worksite?.EnableClockInOut ?? false;

                    // Clock-in is offered only when the user-level setting, the worksite setting
                    // and the entry's CanClockIn are all true, and the worksite does not use the
                    // alternate timecard flow.
                    if (IsClockInEnabled && isWorksiteGeoClockInEnabled && calendarEntry.CanClockIn && !worksite.AltTimecardFlag)
                    {
                        string clockInForShiftButton = "Clock In for Shift";
                        string viewShiftButton = "View Shift";
                        
                        // Returns the chosen button text, which is compared with the two strings
                        // above. Cancel matches neither, so the method just returns.
                        string result = await DialogService.ActionSheetAsync("Which action would you like to take?",
                                                              "Cancel",
                                                              null,
                                                              null,
                                                              clockInForShiftButton, viewShiftButton);
                        if (result == clockInForShiftButton)
                        {
                            // Location permission is requested before the location is read; a null
                            // result from GetLocation aborts the clock-in with an alert.
                            await Location.CheckPermissions<Permissions.LocationWhenInUse>();

                            LocationEventArgs args = await Location.GetLocation(ErrorService);
                            if (args == null)
                            {
                                await DialogService.AlertAsync("Unable to determine your location. Please try again later.");
                                return;
                            }

                            // Distance between the device coordinates and the worksite address,
                            // with both pairs passed as nullable decimals.
                            var distance = Location.CalculateDistance(new ValueTuple<decimal?, decimal?>((decimal)args.lat, (decimal)args.lng), new ValueTuple<decimal?, decimal?>(worksite.Address.GeoLatitude, worksite.Address.GeoLongitude));

                            // A single UTC instant is taken, so the stored UTC and local clock-in
                            // times always describe the same moment.
                            var clockInTime = DateTime.UtcNow;
                            var scheduleToClockInto = new PendingClockIn
                            {
                                AvailabilityId = calendarEntry.Id,
                                ClockIn = clockInTime,
                                ClockInLocal = clockInTime.ToLocalTime(),
                                ClockInLatitude = (decimal)args.lat,
                                ClockInLongitude = (decimal)args.lng,
                                ClockInDistance = (decimal)distance.Value
                            };

                            var clockInResult = await ScheduleRepository.SubmitClockInAsync(scheduleToClockInto);
                            // Any status other than Failure counts as success. A background reload
                            // follows so the entry's clock-in state is updated.
                            if (clockInResult.Status != RepositoryResultStatus.Failure)
                            {
                                await DialogService.AlertAsync("You have successfully clocked in.");
                                RefreshCalled();
                            }
                            else
                            {
                                await DialogService.AlertAsync("Unable to clock in. Please try again later.");
                            }
                        }
                        else if (result == viewShiftButton)
                        {
                            GotoAssignedShiftPage(calendarEntry, worksite);
                        }
                        // Returning here keeps the clock-in branch from falling through to the
                        // timecard handling below.
                        return;
                    }

                    // A past unsigned shift opens timecard editing, unless the worksite uses the
                    // alternate timecard flow, in which case only its message is shown.
                    if (calendarEntry.IsPastUnsignedSchedule)
                    {
                        if (worksite.AltTimecardFlag)
                        {
                            await DialogService.AlertAsync(worksite.AltTimecardMessage);
                            return;
                        }

                        GotoEditTimecardPage(calendarEntry, worksite);
                    }
                    else if (calendarEntry.IsPastSignedSchedule || calendarEntry.IsUnsubmittedTimecard)
					{
                        GotoReviewTimecardPage(calendarEntry, worksite);
                    }
                    else
                    {
                        GotoAssignedShiftPage(calendarEntry, worksite);
                    }
                }
                else if (item is CalendarPageAvailableItemViewModel)
                {
                    // An availability entry opens the add-availability page with that entry passed
                    // in.
                    var navParams = new NavigationParameters
                    {
                        { "AvailabilityFunc", AvailabilityFunc }
                    };
                    await NavigationService.NavigateToAddAvailabilityPage(itemViewModel, passwordRequired: false, navParams: navParams, ignoreCheckConnection: true);
                }
                else if (item is CalendarPageFillerItemViewModel fillerItemViewModel)
                {
                    // Today counts as a future day. Example: if today is the 10th, a filler on the
                    // 10th opens add availability, while one on the 9th goes to completed shift.
                    bool isFutureDay = fillerItemViewModel.StartDateTime.Value.Date >= DateTime.Now.Date;
                    // The null-conditional makes the count comparison false when NurseWorksites is
                    // null, so past fillers then do nothing.
                    var has_Completed_Shifts = NurseWorksites?.Worksites.Count > 0;

                    if (AllowAddAction)
                    {
                        if (isFutureDay)
                        {
                            var navParams = new NavigationParameters
                            {
                                { "AvailabilityFunc", AvailabilityFunc }
                            };
                            await NavigationService.NavigateToAddAvailabilityPage(itemViewModel, passwordRequired: false, navParams: navParams, ignoreCheckConnection: true);
                        }
                        else if (has_Completed_Shifts)
                        {
                            await NavigationService.NavigateToCompletedShiftPage(itemViewModel, passwordRequired: false, ignoreCheckConnection: true);
                        }
                    }
                    else
                    {
                        // Without add permission, the alert title names the page that would have
                        // opened.
                        string pageName = isFutureDay ? "Add Availability" : "Add Shift";
                        await DialogService.AlertAsync("You have no permission.", pageName);
                    }
                }
            });
        }

        /// <summary>
        /// Finds the shift in Scheduled whose Id equals the entry's schedule id. It builds an
        /// in-memory future-schedule timecard with one activity taken from the shift, fills it
        /// through UpdateTimecard, then opens the assigned-shift page.
        /// </summary>
        private async void GotoAssignedShiftPage(CalendarPageShiftItemViewModel calendarEntry, Worksite worksite)
        {
            var shift = Scheduled.FirstOrDefault(s => s is CalendarPageShiftItemViewModel a && a.Id == calendarEntry.Schedule.ScheduleId) as CalendarPageShiftItemViewModel;
            if (shift == null)
            {
                await DialogService.AlertAsync("Missing shift information. Can not view or edit item.");
                return;
            }

            var timecard = new Timecard
            {
                ScheduleId = shift.Id,
                WorksiteId = shift.WorksiteId,
                Classification = "",
                IsFutureSchedule = true,
                Activity = new List<Activity>
                {
                    new Activity
                    {
                        // Nullable ToString uses the current culture's format and gives an empty
                        // string when no start time is set.
                        StartDateTime = shift.StartDateTime.ToString(),
                        EndDateTime = shift.EndDateTime.ToString(),
                        CustomerName = shift.ClientName,
                        Area = ""
                    }
                },
            };

            // UpdateTimecard overwrites the activity's CustomerName with the worksite name,
            // replacing the client name set just above.
            if (UpdateTimecard(timecard, calendarEntry, worksite))
            {
                await NavigationService.NavigateToAssignedShiftPage(timecard, ignoreCheckConnection: true, winnerAreaClassCode: calendarEntry.WinnerAreaClassCode);
            }
            else
            {
                await DialogService.AlertAsync("Update timecard failed.", "Error retrieving nurse information");
            }
        }

        /// <summary>
        /// Opens review only for a timecard already in Timecards with the entry's schedule id;
        /// otherwise it shows an alert.
        /// </summary>
        private async void GotoReviewTimecardPage(CalendarPageShiftItemViewModel calendarEntry, Worksite worksite)
        {
            var timecard = Timecards.FirstOrDefault(t => t.ScheduleId == calendarEntry.Schedule.ScheduleId);
            if (timecard == null)
            {
                await DialogService.AlertAsync("Could not retrieve timecard", "Error retrieving Timecard", Resource.OK);
            }
            else if (UpdateTimecard(timecard, calendarEntry, worksite))
            {
                await NavigationService.NavigateToTimecardReview(timecard, ignoreCheckConnection: true);
            }
            else
            {
                await DialogService.AlertAsync("Update timecard failed.", "Error retrieving nurse information");
            }
        }

        /// <summary>
        /// A matching timecard that is not a PendingTimecard counts as submitted and cannot be
        /// edited. A pending one is reused, and if none exists a new PendingTimecard is built from
        /// the entry's schedule.
        /// </summary>
        private async void GotoEditTimecardPage(CalendarPageShiftItemViewModel calendarEntry, Worksite worksite)
        {
            var timecard = Timecards.FirstOrDefault(t => t.ScheduleId == calendarEntry.Schedule.ScheduleId);
            if (timecard is Timecard && !(timecard is PendingTimecard))
            {
                await DialogService.AlertAsync("Can not edit submitted timecards", "Invalid action", Resource.OK);
            }
            else
            {
                if (timecard == null)
                {
                    timecard = new PendingTimecard(calendarEntry.Schedule, false);
                }

                if (UpdateTimecard(timecard, calendarEntry, worksite))
                {
                    await NavigationService.NavigateToEditTimeCard(timecard, nurseInformation: NurseInformation, worksites: Worksites, ignoreCheckConnection: true);
                }
                else
                {
                    await DialogService.AlertAsync("Update timecard failed.", "Error retrieving nurse information");
                }
            }
        }

        /// <summary>
        /// Copies profile, branch phone and worksite details onto the timecard. It returns false
        /// without changing anything if the profile, the entry's schedule or the worksite is
        /// missing. Example: first name null, last "Smith" gives " Smith". Every activity's
        /// CustomerName becomes the worksite name.
        /// </summary>
        private bool UpdateTimecard(Timecard timecard, CalendarPageShiftItemViewModel calendarEntry, Worksite worksite)
        {
            var profile = NurseInformation;
            if (profile == null || calendarEntry?.Schedule == null || worksite == null)
            {
                return false;
            }

            string firstName = profile.Name?.First ?? string.Empty;
            string lastName = profile.Name?.Last ?? string.Empty;
            timecard.EmployeeName = firstName + " " + lastName;
            timecard.EmployeeId = profile.ProfileId.ToString() ?? string.Empty;
            timecard.BranchLocalPhone = calendarEntry.Schedule.BranchLocalPhone;
            timecard.BranchPhone = calendarEntry.Schedule.BranchPhone;
            timecard.Worksite = worksite;
            foreach (var activity in timecard.Activity)
            {
                activity.CustomerName = worksite.WorksiteName;
            }
            if (timecard is PendingTimecard pendingTimecard)
            {
                // Only pending timecards carry the clock-out flag, taken from the entry's
                // CanClockOut.
                pendingTimecard.ShouldClockOut = calendarEntry.CanClockOut;
            }
            return true;
        }

        /// <summary>
        /// Loads with forceRefresh false, so repositories may answer from their own stored data;
        /// scrolling is allowed.
        /// </summary>
        private async Task<ProgressResult> LoadItemsFromCache()
        {
            return await LoadItems(false);
        }

        /// <summary>
        /// When offline, returns a failure result without calling any repository, so the current
        /// list stays as it was.
        /// </summary>
        private async Task<ProgressResult> RefreshItems()
        {
            if (!ConnectivityService.CheckForConnection())
            {
                return new ProgressResult(success: false, title: "Refresh Failed", message: Resource.NetworkErrorMessage);
            }
            return await LoadItems(true);
        }

        /// <summary>
        /// Loaders run in dependency order, and the first failure is returned at once. Lists loaded
        /// before that point are updated, but the display is not rebuilt. Any exception becomes a
        /// failure result carrying the logged error text.
        /// </summary>
        private async Task<ProgressResult> LoadItems(bool forceRefresh, bool allowToScroll = true)
        {
            try
            {
                // Reads IsMessagingFeatureEnabled as an earlier load left it, because
                // CheckMessagingSetting below updates it later on a background task.
                GetUnreadMessageCountAsync();
                // Timecards load first because LoadSchedulesAndWorksites checks them for each
                // schedule.
                ProgressResult timecardProgress = await LoadTimecards(forceRefresh);
                if(!timecardProgress.Success) 
                {
                    return timecardProgress;
                }

                // Schedules load before nurse worksites because LoadNurseWorksites walks the
                // Worksites list set here.
                ProgressResult scheduleProgress = await LoadSchedulesAndWorksites(forceRefresh);
                if (!scheduleProgress.Success)
                {
                    return scheduleProgress;
                }

                ProgressResult nurseWorksitesProgress = await LoadNurseWorksites(forceRefresh);
                if (!nurseWorksitesProgress.Success)
                {
                    return nurseWorksitesProgress;
                }

                // Shifts and availability must both be loaded before LoadFilters decides which
                // days are empty.
                ProgressResult availabilityProgress = await LoadAvailability(forceRefresh);
                if (!availabilityProgress.Success)
                {
                    return availabilityProgress;
                }

                await LoadFilters();
                // Disclosures and meal options load in the background; their failures are only
                // logged and never affect this result.
                LoadDisclosures(forceRefresh);
                LoadMealOptions(forceRefresh);
                CheckClockInSetting();
                CheckMessagingSetting();
                // The list is rebuilt before option settings are fetched, so AllowAddAction keeps
                // its previous value until the line below runs.
                UpdateDisplayedItems(allowToScroll);
                MatchToolbarButtonIsVisible = await UpdateMatchToolbarButton(forceRefresh);
                OptionSettings = await MenuOptionSettingsRepository.GetOptionSettings(forceRefresh);
                // Example: IsActiveInScheduling false and IsOnContract true gives true; null
                // settings data gives false.
                AllowAddAction = OptionSettings.Data != null && (OptionSettings.Data.IsActiveInScheduling || OptionSettings.Data.IsOnContract);
                return new ProgressResult(success: true);
            }
            catch (Exception ex)
            {
                return new ProgressResult(false, Resource.Error, ErrorService.BuildAndLogError(ex, nameof(CalendarPageViewModel) + "." + nameof(LoadItems)));
            }
        }
        /// <summary>
        /// Runs in the background and does not finish before LoadItems returns; missing user or
        /// settings data leaves clock-in disabled.
        /// </summary>
        public void CheckClockInSetting()
        {
            Task.Run(async () =>
            {
                var userInfo = await UserInstance.GetUserInfoAsync();
                IsClockInEnabled = userInfo?.ApplicationSettings?.IsMobileAppGeoClockInEnabled ?? false;
            });
        }
        /// <summary>
        /// Runs in the background like CheckClockInSetting; missing settings disable messaging.
        /// </summary>
        public void CheckMessagingSetting()
        {
            Task.Run(async () =>
            {
                var userInfo = await UserInstance.GetUserInfoAsync();
                IsMessagingFeatureEnabled = userInfo?.UserSettings?.CanReceiveClientMessage ?? false;
            });
        }

        /// <summary>
        /// Any exception while reading user info yields false, which hides the match toolbar
        /// button.
        /// </summary>
        private async Task<bool> UpdateMatchToolbarButton(bool forceRefresh)
        {
            try
            {
                var userInfo = await UserInstance.GetUserInfoAsync();
                return userInfo?.UserSettings?.CanMatch ?? false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Timecards is replaced only when the call does not fail; a blank error message is
        /// replaced with a fixed default.
        /// </summary>
        private async Task<ProgressResult> LoadTimecards(bool forceRefresh)
        {
            var repositoryResult = await TimecardRepository.GetTimecardsAsync(forceRefresh: forceRefresh);
            if (repositoryResult.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(repositoryResult.ErrorMsg) ? "Request for timecards data failed." : repositoryResult.ErrorMsg);
            }

            Timecards = repositoryResult.Data;
            return new ProgressResult(success: true);
        }

        /// <summary>
        /// Copies AccountNumber into the matching Worksite objects by id; worksites with no match
        /// keep their current value.
        /// </summary>
        private async Task<ProgressResult> LoadNurseWorksites(bool forceRefresh)
        {
            var repositoryResult = await ProfileRepository.GetNurseWorksitesAsync(forceRefresh);
            if (repositoryResult.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(repositoryResult.ErrorMsg) ? "Request for nurse worksites data failed." : repositoryResult.ErrorMsg);
            }

            NurseWorksites = repositoryResult.Data;
            foreach (Worksite existingWorksite in Worksites)
            {
                INurseWorksite worksiteWithAccountNumber = NurseWorksites.Worksites.FirstOrDefault(w => w.WorksiteId == existingWorksite.WorksiteId);
                if (worksiteWithAccountNumber != null)
                {
                    existingWorksite.AccountNumber = worksiteWithAccountNumber.AccountNumber;
                }
            }
            return new ProgressResult(success: true);
        }

        private async Task<ProgressResult> LoadSchedulesAndWorksites(bool forceRefresh)
        {
            var repositoryResult = await ScheduleRepository.GetSchedulesAsync(forceRefresh);
            if (repositoryResult.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(repositoryResult.ErrorMsg) ? "Request for schedule data failed." : repositoryResult.ErrorMsg);
            }

            // A response without a worksite list keeps the previous Worksites.
            if (repositoryResult.Data?.Worksites != null)
            {
                Worksites = repositoryResult.Data.Worksites;
            }

            // Scheduled is cleared before the rebuild, so null schedule data leaves it empty.
            Scheduled.Clear();

            if (repositoryResult.Data?.Schedules != null)
            {
                foreach (var schedule in repositoryResult.Data.Schedules.OrderBy(s => s.StartDateTime).ToList())
                {
                    // True only when a PendingTimecard for this schedule reports IsComplete;
                    // non-pending timecards with the same id do not count.
                    bool isTimecardComplete = Timecards.Any(t =>
                    {
                        if (t.ScheduleId == schedule.ScheduleId)
                        {
                            if (t is PendingTimecard pendingTimecard) {
                                return pendingTimecard.IsComplete;
                            }
                        }
                        return false;
                    });
                    // May be null when the schedule's worksite is not in the list.
                    var worksite = Worksites.FirstOrDefault(w => w.WorksiteId == schedule.WorksiteId);
                    // True when any timecard for this schedule has at least one activity marked
                    // priority pay.
                    bool isPriorityPay = Timecards.Any(t =>
                        t.ScheduleId == schedule.ScheduleId &&
                        t.Activity.Any(ptea => ptea.IsPriorityPay)
                    );
                    Scheduled.Add(new CalendarPageShiftItemViewModel(schedule, isTimecardComplete, worksite, isPriorityPay));
                }
            }

            return new ProgressResult(success: true);
        }

        private async Task<ProgressResult> LoadAvailability(bool forceRefresh)
        {
            var repositoryResult = await AvailabilityRepository.GetAvailabilityAsync(forceRefresh);
            if (repositoryResult.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(repositoryResult.ErrorMsg) ? "Request for availability data failed." : repositoryResult.ErrorMsg);
            }

            // The list is empty between this clear and the refill below, which is why
            // AvailabilityFunc waits for background refreshes.
            Availability.Clear();

            if (repositoryResult.Data != null)
            {
                Availability.AddRange(repositoryResult.Data.Items.OrderBy(a => a.StartDateTime).Select(a => new CalendarPageAvailableItemViewModel(a)));
            }

            return new ProgressResult(success: true);
        }

        /// <summary>
        /// Fire-and-forget: the disclosures are fetched only when the application setting enables
        /// them, and the result is discarded except for logging a warning on failure.
        /// </summary>
        private void LoadDisclosures(bool forceRefresh)
        {
            Task.Run(
                async () =>
                {
                    var userInfo = await UserInstance.GetUserInfoAsync();
                    if (userInfo.ApplicationSettings.IsDisclosureTextEnabled)
                    {
                        var repositoryResult = await DisclosureRepository.GetDisclosuresAsync(forceRefresh: forceRefresh);

                        if (repositoryResult.Status == RepositoryResultStatus.Failure)
                        {
                            this.ErrorService.BuildAndLogError("Request for disclosure data failed.", nameof(CalendarPageViewModel) + "." + nameof(LoadDisclosures), 0, ErrorType.Warning);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Fire-and-forget like LoadDisclosures: meal options are fetched only when the meal and
        /// break policy setting is on, and failures are logged as warnings.
        /// </summary>
        private void LoadMealOptions(bool forceRefresh)
        {
            Task.Run(
                async () =>
                {
                    var userInfo = await UserInstance.GetUserInfoAsync();
                    if (userInfo.ApplicationSettings.IsMealAndBreakPolicyEnabled)
                    {
                        var repositoryResult = await LookupRepository.GetMealOptionsLookup();

                        if (repositoryResult.Status == RepositoryResultStatus.Failure)
                        {
                            this.ErrorService.BuildAndLogError("Request for meal option failed.", nameof(CalendarPageViewModel) + "." + nameof(LoadMealOptions), 0, ErrorType.Warning);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Covers today minus daysBack through today plus daysForward, inclusive. Example: back 2,
        /// forward 3, today the 10th gives the 8th to the 13th, six days. Null application settings
        /// return early and leave the old Fillers in place.
        /// </summary>
        private async Task LoadFilters()
        {
            var applicationSettings = (await UserInstance.GetUserInfoAsync())?.ApplicationSettings;
            if (applicationSettings == null)
            {
                return;
            }

            int daysBack = applicationSettings.ScheduleSearchWindowDaysBack;
            int daysForward = applicationSettings.ScheduleSearchWindowDaysForward;

            Fillers.Clear();
            DateTime startDay = DateTime.Now.Date.AddDays(-daysBack);
            for (int i = 0; i < daysBack + daysForward + 1; i++)
            {
                DateTime currentFillerDate = startDay.AddDays(i);
                // A filler is added only if no shift and no availability entry starts on that
                // date.
                if (Scheduled.All(s => s.StartDateTime?.Date != currentFillerDate.Date) && Availability.All(s => s.StartDateTime?.Date != currentFillerDate.Date))
                {
                    Fillers.Add(new CalendarPageFillerItemViewModel(currentFillerDate));
                }
            }
        }

        private void UpdateDisplayedItems(bool allowToScroll = true)
        {
            IEnumerable<Grouping<DateTime, CalendarPageItemViewModel>> groupings = null;
            // Union drops duplicates under default equality. Items are sorted by start, grouped by
            // Day, and each group is sorted again.
            groupings = (OnlyShowScheduledEntries ? Scheduled : Fillers.Union(Scheduled).Union(Availability).ToList())
                .OrderBy(i => i.StartDateTime)
                .GroupBy(i => i.Day)
                .Select(ig => new Grouping<DateTime, CalendarPageItemViewModel>(ig.Key, ig.OrderBy(ii => ii.StartDateTime)));

            // The groupings query is lazy and runs again when the collection is built below. It
            // then makes new Grouping wrappers around the same item objects, so the flags set here
            // still hold.
            foreach (var grouping in groupings)
            {
                bool isFirstItem = true;
                foreach (var item in grouping)
                {
                    // Only the first item of each day's group gets true; the rest get false.
                    item.IsFirstEntryForDay = isFirstItem;
                    if (isFirstItem)
                    {
                        isFirstItem = false;
                    }
                }
            }

            Items = new ObservableCollection<Grouping<DateTime, CalendarPageItemViewModel>>(groupings);

            if (allowToScroll)
            {
                ScrollToTodayOrPreviousItem();
            }
        }

        private void ScrollToTodayOrPreviousItem()
        {
            // Picks today's group, or failing that the last group before today. Example: groups on
            // the 8th and 12th with today the 10th picks the 8th. If every group is after today,
            // nothing is published.
            var today = Items.FirstOrDefault(i => i.Key == DateTime.Now.Date) ?? Items.LastOrDefault(i => i.Key <= DateTime.Now.Date);
            if (today != null)
            {
                // Publishes the group's first item on the same generic event that SetFocusToDate
                // uses.
                EventAggregator.GetEvent<PubSubEvent<CalendarPageItemViewModel>>().Publish(today.First());
            }
        }

        private async void OpenMessaging()
        {
            // This is the one navigation here that passes passwordRequired true.
            await NavigationService.NavigateToMessagePage(passwordRequired: true,ignoreCheckConnection: true);
        }

        private async void TraditionalCalendar()
        {
            var navParams = new NavigationParameters
            {
                { "AvailabilityFunc", AvailabilityFunc }
            };
            await NavigationService.NavigateToTraditionalCalendarPage(passwordRequired: false, navParams, ignoreCheckConnection: true);
        }

        private async void RefreshCalendar()
        {
            // RefreshedEvent is published before the reload starts, whether or not the reload
            // later succeeds.
            EventAggregator.GetEvent<RefreshedEvent>().Publish();

            ProgressResult result = await RunTaskWithProgressDialog(RefreshItems, Resource.RefreshCalendar);
            if (!result.Success)
            {
                await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
            }
        }

        /// <summary>
        /// Builds the add-item options from option settings. Completed Shift appears only with
        /// scheduling active and at least one nurse worksite. The switch compares against the same
        /// literal strings, so renaming one label means renaming both.
        /// </summary>
        private async void DisplayActionMenu()
        {
            if (!ConnectivityService.CheckForConnection())
            {
                await DialogService.AlertAsync(Resource.NetworkErrorMessage, "Add Item Error", Resource.OK);
                return;
            }

            List<string> buttonOptions = new List<string>();
            if (OptionSettings.Data.IsActiveInScheduling)
            {
                buttonOptions.Add("Per Diem Availability");
                if (NurseWorksites?.Worksites.Count > 0)
                {
                    buttonOptions.Add("Completed Shift");
                }
            }
            if (OptionSettings.Data.IsOnContract)
            {
                buttonOptions.Add("Contract Schedules");
            }
            string result = await DialogService.ActionSheetAsync("Add Item", "Cancel", null, null, buttonOptions.ToArray());
            switch (result)
            {
                case "Per Diem Availability":
                    var navParams = new NavigationParameters
                    {
                        { "AvailabilityFunc", AvailabilityFunc }
                    };
                    await NavigationService.NavigateToAddAvailabilityPage(null, passwordRequired: false, ignoreCheckConnection: true, navParams: navParams);
                    break;
                case "Contract Schedules":
                    await NavigationService.NavigateToContractSchedulesPage(passwordRequired: false, ignoreCheckConnection: true);
                    break;
                case "Completed Shift":
                    await NavigationService.NavigateToCompletedShiftPage(null, passwordRequired: false, ignoreCheckConnection: true);
                    break;
            }
        }

        private void SetFocusToDate(DateTime? focusDate)
        {
            if (focusDate == null)
            {
                return;
            }
            // Tries the exact day, then the first group on or after it, then the last group before
            // it. Example: groups on the 5th and 9th; focus on the 7th gives the 9th, on the 12th
            // the 9th, on the 3rd the 5th.
            var item = Items.FirstOrDefault(i => i.Key.Date == focusDate.Value.Date) ?? Items.FirstOrDefault(i => i.Key.Date >= focusDate.Value.Date) ?? Items.LastOrDefault(i => i.Key.Date <= focusDate.Value.Date);
            if (item != null)
            {
                EventAggregator.GetEvent<PubSubEvent<CalendarPageItemViewModel>>().Publish(item.First());
            }
        }

        /// <summary>
        /// Loads or focuses first, then switches tabs if the caller asked for a tab index.
        /// </summary>
        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            await PreLoad(parameters);

            if (parameters.ContainsKey("TabbedPageIndex"))
            {
                await NavigationService.ChangeTab(nameof(CalendarPageViewModel), (int)(parameters["TabbedPageIndex"]));
            }
        }

        private async Task PreLoad(INavigationParameters parameters)
        {
            bool forceRefresh = false;
            if (parameters.ContainsKey("ForceRefresh"))
            {
                // ForceRefresh is honoured only when online, and the cast needs a boxed bool.
                forceRefresh = ((bool)(parameters["ForceRefresh"]) && ConnectivityService.CheckForConnection());
            }

            // Coming back with a tradcal date only moves focus to that date; nothing is loaded.
            if (parameters.ContainsKey("tradcal"))
            {
                DateTime? date = parameters["tradcal"] as DateTime?;

                SetFocusToDate(date);
            }
            else
            {
                // Example: on the first visit Items is empty, so a cached load runs; on a later
                // visit with data and no ForceRefresh, nothing loads.
                bool needRefresh = Items == null || Items.Count == 0;
                Func<Task<ProgressResult>> loadAction = LoadItemsFromCache;
                if (forceRefresh)
                {
                    loadAction = RefreshItems;
                    needRefresh = true;
                }

                if (needRefresh)
                {
                    //display progress bar
                    ProgressResult result = await RunTaskWithProgressDialog(loadAction, Resource.LoadCalendar);
                    if (!result.Success)
                    {
                        await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
                        // Clears the base class preload flag after a failed load.
                        IsPreLoaded = false;
                    }
                }

                // FocusDate is applied only when a load just ran.
                if (parameters.ContainsKey("FocusDate") & needRefresh)
                {
                    SetFocusToDate(parameters["FocusDate"] as DateTime?);
                }
            }

            // On back navigation, shows the spinner if a background refresh is still running.
            if (parameters is { } && parameters.GetNavigationMode() == NavigationMode.Back)
            {
                ShowRefreshSpinnerIfBusy();
            }
        }

        public override async Task OnTabActivated(NavigationParameters parameters)
        {
			await base.OnTabActivated(parameters);
		}

        /// <summary>
        /// Does nothing unless messaging is enabled. The count is fetched off the main thread, then
        /// the icon is updated on it. Any failure or a count of zero shows the default icon, and
        /// the count is published regardless of status.
        /// </summary>
        private void GetUnreadMessageCountAsync()
        {
            if (IsMessagingFeatureEnabled)
            {
                Task.Run(async () =>
                {
                    var unreadMessageCountResult = await _messagingRepository.GetUnreadMessageCountAsync();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (unreadMessageCountResult.Status == RepositoryResultStatus.Success
                                && unreadMessageCountResult.Data > 0)
                            {
                                this.MessagingIcon = "messageReceived.png";
                            }
                            else
                            {
                                this.MessagingIcon = "message.png";
                            }

                            EventAggregator.GetEvent<UnreadMessageEvent>().Publish(unreadMessageCountResult.Data);
                        }
                        catch { }
                    });
                });
            }
        }
    }
}
