/*
 * Drives a page for adding, editing or deleting availability entries on a calendar. Navigation
 * chooses the mode: an existing available item puts it in edit mode for that one entry, while
 * otherwise the user toggles days in a date window to add entries in bulk. LoadPage fills the form
 * from the edited item or from user settings, then loads schedules and availability as calendar
 * markers. The save commands share one path: AddAvailability or UpdateAvailability runs under a
 * progress dialog, the result is shown, and an AvailabilityChangedEvent is published on success.
 * Each command then finishes differently: go to the root page, refresh, or open search results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Favorite.BeldeRix.Extensions;
using RenviTro;
using RenviTro.Extensions;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using CalendarPageAvailableItemViewModel = RenviTro.ViewModels.CalendarPageAvailableItemViewModel;
using Device = Xamarin.Forms.Device;

namespace Favorite.BeldeRix.ViewModels
{
    /// <summary>
    /// Holds form state (dates, start time, duration, type) and the markers bound to the calendar.
    /// Edit or add mode depends on whether EditAvailability is set.
    /// </summary>
    public class AddAvailabilityPageViewModel : BaseViewModel
    {
        bool _isAllDay;
        /// <summary>
        /// Copied from MySettings.CanMatch in LoadPage. SetSaveAndMatchButtonVisibility reads it,
        /// so it must be set before SelectedAvailabilityType is assigned.
        /// </summary>
        bool _userCanSaveAndMatch;
        bool _saveAndMatchButtonIsVisible;
        AvailabilityType _selectedAvailabilityType;
        private bool _ShowDelete;
        private string _AvailTitle;
        private DateTime _CalMaxDate;
        private bool _calendarIsEnabled;

        private INavigationService NavigationService { get; }
        private IEventAggregator EventAggregator { get; }
        private IErrorService ErrorService { get; }
        private IAvailabilityRepository AvailabilityRepository { get; }
        private IScheduleRepository ScheduleRepository { get; }

        public ICommand CellTappedCommand { get; private set; }
        public DelegateCommand SaveAndMatchCommand { get; set; }
        public DelegateCommand SaveAndAddMoreCommand { get; set; }
        public DelegateCommand SaveAndFinishCommand { get; set; }
        public DelegateCommand DeleteCommand { get; private set; }

        public bool IsAllDay
        {
            get => _isAllDay;
            set => SetProperty(ref _isAllDay, value);
        }

        public bool SaveAndMatchButtonIsVisible
        {
            get => _saveAndMatchButtonIsVisible;
            set => SetProperty(ref _saveAndMatchButtonIsVisible, value);
        }

        /// <summary>
        /// Rebuilt on every get from the enum names in declaration order, each passed through
        /// SplitCamelCase for display.
        /// </summary>
        public List<string> AvailabilityTypes =>
            Enum.GetNames(typeof(AvailabilityType)).Select(a => a.SplitCamelCase()).ToList();

        public AvailabilityType SelectedAvailabilityType
        {
            get => _selectedAvailabilityType;
            set
            {
                // The value is stored before the visibility check, so
                // SetSaveAndMatchButtonVisibility sees the new type.
                SetProperty(ref _selectedAvailabilityType, value);
                SetSaveAndMatchButtonVisibility();
            }
        }

        public ObservableCollection<Appointment> Appointments
        {
            get => _appointments;
            private set => SetProperty(ref _appointments, value);
        }

        public UserSettings MySettings { get; private set; }

        /// <summary>
        /// Read from the "AvailabilityFunc" navigation parameter on a New navigation. LoadPage
        /// calls it with true, and a null list from it falls back to AvailabilityRepository.
        /// SaveAndMatch passes it on to the search results page.
        /// </summary>
        private AvailabilityDelegate GetAvailabilityFunc { get; set; }

        private ObservableCollection<Appointment> _appointments = new ObservableCollection<Appointment>();

        /// <summary>
        /// Days the user has toggled on, stored at midnight. AddAvailability turns each one into an
        /// entry, and EvaluateCellStyle highlights them. They are cleared after a successful add or
        /// update response.
        /// </summary>
        public ObservableCollection<DateTime> CurrentDateSelections { get; set; } = new ObservableCollection<DateTime>();
        

        /// <summary>
        /// Lower bound of the tappable and loaded date range: today at midnight, fixed when the
        /// view model is built.
        /// </summary>
        DateTime _CalMinDate = DateTime.Now.Date;
        DateTime? _CalSelectedDate = DateTime.Now.Date;
        /// <summary>
        /// Default start time until LoadPage replaces it from the edited item or user settings.
        /// </summary>
        TimeSpan _StartTime = new TimeSpan(7, 0, 0);
        DateTime? _calDisplayedDate = DateTime.Now;
        /// <summary>
        /// Replaced in LoadPage by the duration between the start and end times.
        /// </summary>
        TimeSpan _Hours = new TimeSpan(1, 1, 1);

        /// <summary>
        /// One shared instance returned for every selected date cell, so all highlighted days look
        /// the same.
        /// </summary>
        readonly CalendarCellStyle selectedCalendarCellStyle = new CalendarCellStyle
        {
            BorderThickness = 0,
            BackgroundColor = Color.CornflowerBlue,
            FontAttributes = FontAttributes.Bold,
            TextColor = Color.White
        };

        /// <summary>
        /// The base constructor receives the dialog service and a null second argument. The
        /// commands bind to the private handlers below.
        /// </summary>
        public AddAvailabilityPageViewModel(IUserInstanceService userInstance, IAvailabilityRepository availabiltiyRepository, IScheduleRepository scheduleRepository, IEventAggregator eventAggregator, IErrorService errorService,
            IDialogService dialogService, INavigationService navigationService) : base(dialogService, null)
        {
            ErrorService = errorService;
            EventAggregator = eventAggregator;
            NavigationService = navigationService;
            AvailabilityRepository = availabiltiyRepository;
            ScheduleRepository = scheduleRepository;

            SaveAndMatchCommand = new DelegateCommand(SaveAndMatch);
            SaveAndAddMoreCommand = new DelegateCommand(SaveAndAddMore);
            SaveAndFinishCommand = new DelegateCommand(SaveAndFinish);
            CellTappedCommand = new Command<DateTime?>(CalCellTapped);
            DeleteCommand = new  DelegateCommand(DeleteAvailAsync);

            // With null user info MySettings stays null, and LoadPage reports "Request for user
            // data failed."
            MySettings = userInstance.GetUserInfo()?.UserSettings;
            // The upper bound keeps the current time of day. For example, at 14:30 with a 30-day
            // window it is 14:30 on the 30th day ahead. That day's midnight cell still passes
            // IsValidDate's inclusive check.
            CalMaxDate = DateTime.Now.AddDays(userInstance.GetUserInfo().ApplicationSettings
                .ScheduleSearchWindowDaysForward);
        }

        

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // On returning to this page by going back, the app goes to the root page instead of
            // reloading the form.
            if (parameters?.GetNavigationMode() == NavigationMode.Back)
            {
                await NavigationService.GoRootPageAsync(NavigationService.GetRootPage());
                return;
            }

            // Only a fresh navigation supplies the availability delegate, and a missing one stops
            // the page with an exception.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                GetAvailabilityFunc = parameters.GetValue<AvailabilityDelegate>("AvailabilityFunc");

                if (GetAvailabilityFunc == null)
                    throw new NullReferenceException("Pass AvailabilityFunc refrence to reduce the query or remove this line.");
            }

            // "CalendarItem" picks the mode. An available item starts edit mode for that entry. A
            // filler item only preselects its day in add mode.
            if (parameters.ContainsKey("CalendarItem"))
            {
                if (parameters["CalendarItem"] is CalendarPageAvailableItemViewModel avail)
                {
                    EditAvailability = avail;
                    CalSelectedDate = EditAvailability.StartDateTime;
                    // A MinValue start is treated as no date, so nothing is preselected.
                    if (CalSelectedDate.HasValue && CalSelectedDate.Value != DateTime.MinValue)
                        CurrentDateSelections.Add(CalSelectedDate.Value);
                }
                else if (parameters["CalendarItem"] is CalendarPageFillerItemViewModel fillerItem)
                {
                    CalSelectedDate = fillerItem.StartDateTime;
                    CurrentDateSelections.Add(fillerItem.StartDateTime.Value);
                }
            }
            // The calendar opens on the chosen item's date, or on today when none was given.
            CalDisplayedDate = CalSelectedDate ?? DateTime.Now;
            // Load failures come back as a ProgressResult rather than an exception, and are shown
            // to the user as an alert.
            var pageLoadResult = await RunTaskWithProgressDialog(LoadPage, "Loading");

            if (!pageLoadResult.Success)
            {
               await DialogService.AlertAsync(pageLoadResult.Message, pageLoadResult.Title, Resource.OK);
            }
        }

        /// <summary>
        /// Returns a failed ProgressResult at the first failing step: missing settings, schedules,
        /// or fallback availability. Any exception is also turned into a failed result, so callers
        /// only need to check Success.
        /// </summary>
        async Task<ProgressResult> LoadPage()
        {
            try
            {
                // In edit mode the calendar is disabled. IsValidDate also rejects taps while
                // EditAvailability is set.
                CalendarIsEnabled = EditAvailability == null;

                Appointments.Clear();

                if (MySettings == null)
                {
                    return new ProgressResult(false, Resource.Error, "Request for user data failed.");
                }
                   
                // Must come before the SelectedAvailabilityType assignments below, because their
                // setter computes button visibility from this flag.
                _userCanSaveAndMatch = MySettings.CanMatch;

                List<Availability> availDataList;

                if (EditAvailability != null)
                {
                    IsAllDay = EditAvailability.IsAllDay;
                    
                    // All-day entries have no meaningful time of day, so the pickers show the
                    // user's default start and end instead.
                    if (!IsAllDay)
                    {
                        StartTime = EditAvailability.StartDateTime.Value.TimeOfDay;
                        // The stored end time is turned into a duration from the start. For
                        // example, a start of 07:00 and an end of 15:30 give 8:30.
                        Hours = StartTime.GetDifferenceBetweenTimeSpansForDurationPicker(EditAvailability.EndDateTime.Value.TimeOfDay);
                    }
                    else
                    {
                        StartTime = MySettings.DefaultAvailabilityStartTime;
                        Hours = StartTime.GetDifferenceBetweenTimeSpansForDurationPicker(MySettings.DefaultAvailabilityEndTime);
                    }

                    // A negative entry is shown as NotAvailable, and any other entry as Available.
                    SelectedAvailabilityType = EditAvailability.IsNegative
                        ? AvailabilityType.NotAvailable
                        : AvailabilityType.Available;
                    AvailTitle = "Availability Detail";
                    ShowDelete = true;
                }
                else
                {
                    StartTime = MySettings.DefaultAvailabilityStartTime;
                    Hours = MySettings.DefaultAvailabilityStartTime.GetDifferenceBetweenTimeSpansForDurationPicker(MySettings.DefaultAvailabilityEndTime);
                    SelectedAvailabilityType = AvailabilityType.Available;
                    AvailTitle = "Add Per Diem Availability";
                    ShowDelete = false;
                }

                // Schedules are fetched first, and a failure here aborts before any availability
                // request.
                var scheduleResult = await ScheduleRepository.GetSchedulesAsync(false);

                if (scheduleResult.Status == RepositoryResultStatus.Failure)
                {
                    return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(scheduleResult.ErrorMsg) ? "Request for schedule data failed." : scheduleResult.ErrorMsg);
                }

                // The delegate from the calling page is tried first. A null list means the
                // repository is queried below.
                availDataList = await GetAvailabilityFunc?.Invoke(true);

                if (availDataList == null)
                {
                    var getAvailabilityResult = await AvailabilityRepository.GetAvailabilityAsync(false);

                    if (getAvailabilityResult.Status == RepositoryResultStatus.Failure)
                    {
                        return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(getAvailabilityResult.ErrorMsg) ? "Request for availability data failed." : getAvailabilityResult.ErrorMsg);
                    }
                    availDataList = getAvailabilityResult.Data.Items;
                }

                List<Appointment> availAppointments = new List<Appointment>();
                List<Appointment> scheduleAppointments = new List<Appointment>();

                // Only schedules starting inside the CalMinDate–CalMaxDate window become markers.
                // Each marker is all-day, with the same start and end, so it marks a day rather
                // than a time span.
                if (scheduleResult.Data != null)
                {
                    var sList = scheduleResult.Data.Schedules.Where(s => s.StartDateTime >= CalMinDate && s.StartDateTime <= CalMaxDate);

                    foreach (var s in sList)
                    {
                        scheduleAppointments.Add(new Appointment
                        {
                            StartDate = s.StartDateTime,
                            EndDate = s.StartDateTime,
                            Title = "",
                            Color = Color.FromHex("#00AD9D"),
                            IsAllDay = true,
                            Detail = ""
                        });
                    }
                }

                if (availDataList != null)
                {
                    // Availability outside the same window is dropped. Negative entries are grey,
                    // and positive ones are red.
                    var aList = availDataList.Where(s => s.StartDateTime >= CalMinDate && s.StartDateTime <= CalMaxDate);

                    foreach (var a in aList)
                    {
                        availAppointments.Add(new Appointment
                        {
                            StartDate = a.StartDateTime,
                            EndDate = a.StartDateTime,
                            Title = "",
                            Color = a.IsNegative ? Color.FromHex("#7F7F7F") : Color.Red,
                            IsAllDay = true,
                            Detail = ""
                        });
                    }
                }


                //  Workaround for an Android-only calendar bug
                if (Device.RuntimePlatform == "Android")
                {
                    await Task.Delay(100);
                }

                // Schedule markers come before availability markers. The list is wrapped in a new
                // collection and assigned through the setter, so the calendar receives one
                // property change instead of one per item.
                var source = scheduleAppointments.Concat(availAppointments).ToList();

                Appointments = new ObservableCollection<Appointment>(source);

                //  Workaround for an Android-only calendar bug
                if (Device.RuntimePlatform == "Android")
                {
                    await Task.Delay(100);
                }

                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                // The exception is logged through ErrorService, and the message it builds becomes
                // the failed result shown to the user.
                return new ProgressResult(false, Resource.Error, ErrorService.BuildAndLogError(ex, "AddNewShiftViewModel.LoadPage"));
            }
        }

        /// <summary>
        /// Needs at least one selected day, or edit mode. After a successful save the app returns
        /// to the root page. After a failed save the page stays open with the selections intact.
        /// </summary>
        async void SaveAndFinish()
        {
            if (CurrentDateSelections.Count > 0 || EditAvailability != null)
            {
                ProgressResult saveResult;
                if (EditAvailability == null)
                {
                    saveResult = await AddAvailabilityDialog();
                }
                else
                {
                    saveResult = await UpdateAvailabilityDialog();
                }
                
                if (saveResult.Success)
                {
                    await NavigationService.GoRootPageAsync(NavigationService.GetRootPage());
                }
            }
            else
            {
                DisplayNoDateSelectedDialog();
            }
        }

        /// <summary>
        /// Saves the same way as SaveAndFinish. On success it opens search results ordered by
        /// availability start time, passing along the delegate the page was given.
        /// </summary>
        async void SaveAndMatch()
        {
            if (CurrentDateSelections.Count > 0 || EditAvailability != null)
            {
                ProgressResult saveResult;
                if (EditAvailability == null)
                {
                    saveResult = await AddAvailabilityDialog();
                }
                else
                {
                    saveResult = await UpdateAvailabilityDialog();
                }

                if (saveResult.Success)
                {
                    // The sort key is passed as the enum member's name string.
                    var SearchOptions = new SearchFilter(1, OrderTypeEnum.AvailabilityStartTime.ToString(), null, string.Empty,
                        new List<int>(), new List<int>(), new List<int>(), null, new List<int>(), new List<int>(), null,
                        new List<int>(), "", new List<string>(), true, null);

                    var parameters = new NavigationParameters()
                    {
                        { "SearchOptions", SearchOptions },
                        { "PageTitle", Resource.AvailabilityResultPageTitle },
                        { "EnableSaveSearch", false },
                        { "AvailabilityFunc", GetAvailabilityFunc }
                    };

                    await NavigationService.NavigateToSearchResultPage(false, parameters, true, true);
                }
            }
            else
            {
                DisplayNoDateSelectedDialog();
            }
        }
        /// <summary>
        /// Stays on the page after a successful save and reloads it, so new markers appear.
        /// AddAvailability has already cleared the selected days.
        /// </summary>
        async void SaveAndAddMore()
        {
            if (CurrentDateSelections.Count > 0 || EditAvailability != null)
            {
                ProgressResult saveResult;
                if (EditAvailability == null)
                {
                    saveResult = await AddAvailabilityDialog();
                }
                else
                {
                    saveResult = await UpdateAvailabilityDialog();
                }

                if (saveResult.Success)
                {
                    var pageLoadResult = await RunTaskWithProgressDialog(LoadPage, "Refreshing");

                    if (!pageLoadResult.Success)
                    {
                        await DialogService.AlertAsync(pageLoadResult.Message, pageLoadResult.Title, Resource.OK);
                    }
                }
            }
            else
            {
                DisplayNoDateSelectedDialog();
            }
                
        }

        /// <summary>
        /// Fire-and-forget: callers do not wait for the alert to close.
        /// </summary>
        async void DisplayNoDateSelectedDialog()
        {
            await DialogService.AlertAsync("You must select a date before saving.");
        }

        /// <summary>
        /// Publishes AvailabilityChangedEvent only on success. The alert is shown either way,
        /// because the message lists added and failed days or the error.
        /// </summary>
        async Task<ProgressResult> AddAvailabilityDialog()
        {
            ProgressResult result = await RunTaskWithProgressDialog(AddAvailability, "Adding Availability");

            if (result.Success)
            {
                EventAggregator.GetEvent<AvailabilityChangedEvent>().Publish();
            }
            await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
            return result;
        }

        /// <summary>
        /// Same pattern as AddAvailabilityDialog, but for a single update of the edited entry.
        /// </summary>
        async Task<ProgressResult> UpdateAvailabilityDialog()
        {
            ProgressResult result = await RunTaskWithProgressDialog(UpdateAvailability, "Saving Availability");

            if (result.Success)
            {
                EventAggregator.GetEvent<AvailabilityChangedEvent>().Publish();
            }
            await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);

            return result;
        }

        /// <summary>
        /// Sends one entry per selected day in a single request, with a null Id and an empty match
        /// list. For example, a selected day at midnight plus a StartTime of 07:00 starts at 07:00
        /// that day, and Hours of 8:30 ends it at 15:30.
        /// </summary>
        async Task<ProgressResult> AddAvailability()
        {
            string message = string.Empty;

            var list = new Availabilites();
            foreach (var date in CurrentDateSelections)
            {
                DateTime sdt = date.Add(StartTime);
                var newavail = new Availability(IsAllDay, null, sdt, sdt.AddMinutes(Hours.TotalMinutes), SelectedAvailabilityType == AvailabilityType.NotAvailable, "", new List<Match>());
                list.Items.Add(newavail);
            }

            var result = await AvailabilityRepository.AddAvailabilityAsync(list);

            if (result.Status == RepositoryResultStatus.Failure)
            {
                message = string.IsNullOrWhiteSpace(result.ErrorMsg) ? "Request to add availabilities failed." : result.ErrorMsg;
                return new ProgressResult(false, Resource.Error, message);
            }

            if (result.Data == null)
            {
                return new ProgressResult(false, Resource.Error, "No add availabilities data received.");
            }

            // Added days are listed in start order, with an all-day entry shown as 00:00.
            if (result.Data.Availabilities_Added.Count > 0)
            {
                message = $"{message}Availability Added:{Environment.NewLine}{string.Join(Environment.NewLine, result.Data.Availabilities_Added.OrderBy(s => s.StartDateTime).Select(s => "• " + s.StartDateTime.ToString("MM/dd/yyyy") + " @ " + FormatHourlyText(s)))}{Environment.NewLine}";
            }

            // Failed days are listed after a blank line, in the order the repository returned
            // them.
            if (result.Data.Availabilities_Failed.Count > 0)
            {
                message = $"{message}{Environment.NewLine}Availability Failed:{Environment.NewLine}{string.Join(Environment.NewLine, result.Data.Availabilities_Failed.Select(s => "• " + s.StartDateTime.ToString("MM/dd/yyyy") + " @ " + FormatHourlyText(s)))}";
            }

            // Reached whenever the repository returned data, even if no day was added. The result
            // counts as successful when at least one day was added, so a partial save still
            // triggers navigation or refresh.
            CurrentDateSelections.Clear();
            EditAvailability = null;
            return new ProgressResult(result.Data.Availabilities_Added.Count > 0, "Add Availability Results", message);
        }

        /// <summary>
        /// Rebuilds the edited entry from the form, keeping its Id. The day comes from
        /// CalSelectedDate, which was set from the item on navigation. Taps cannot clear it in edit
        /// mode, because IsValidDate rejects them before CalCellTapped reaches its reset.
        /// </summary>
        async Task<ProgressResult> UpdateAvailability()
        {

            var sdt = CalSelectedDate.Value.Date.Add(StartTime);
            var edt = sdt.AddMinutes(Hours.TotalMinutes);

            var newavail = new Availability(IsAllDay, EditAvailability.Id, sdt, edt, SelectedAvailabilityType == AvailabilityType.NotAvailable, "", new List<Match>());

            var result = await AvailabilityRepository.UpdateAvailabilityAsync(newavail);

            if (result.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(result.ErrorMsg) ? "Request to update availability failed." : result.ErrorMsg);
            }

            if (result.Data == null)
            {
                return new ProgressResult(false, Resource.Error, "No update availability data received.");
            }

            string message = $"{string.Empty}Availability updated:{Environment.NewLine} {result.Data.Availability.StartDateTime.Date.ToString("MM/dd/yyyy")} @ {FormatHourlyText(result.Data.Availability)}";
            CurrentDateSelections.Clear();
            EditAvailability = null;
            return new ProgressResult(true, "Update Availability Results", message);
        }

        /// <summary>
        /// Only acts in edit mode on an entry with a start time, and only after the user confirms.
        /// The app returns to the root page once the delete succeeds.
        /// </summary>
        async void DeleteAvailAsync()
        {
            if (EditAvailability == null || !EditAvailability.StartDateTime.HasValue)
                return;

            if(!await DialogService.ConfirmAsync($"Are you sure you want to delete the availability for {EditAvailability.StartDateTime.Value.ToString("MM/dd/yyyy")}?", "Warning", "Delete Availability", "Cancel"))
            {
                return;
            }

            // The edited item is passed as the task argument and received by AvailDelete as an
            // object.
            ProgressResult result = await RunTaskWithProgressDialog(AvailDelete, "Deleting Availability", EditAvailability);

            await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);

            if (result.Success)
            {
               await NavigationService.GoRootPageAsync(NavigationService.GetRootPage());
            }
        }

        /// <summary>
        /// Unlike add and update, this method publishes AvailabilityChangedEvent itself rather than
        /// leaving it to a dialog wrapper.
        /// </summary>
        async Task<ProgressResult> AvailDelete(object availability)
        {
            CalendarPageAvailableItemViewModel avail = availability as CalendarPageAvailableItemViewModel;
            if (availability == null)
            {
                return new ProgressResult(false, Resource.Error, "No delete availability data given.");
            }

            var result = await AvailabilityRepository.CancelAvailabilityAsync(avail.Id);

            if (result.Status == RepositoryResultStatus.Failure)
            {
                return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(result.ErrorMsg) ? "Request to delete availability failed." : result.ErrorMsg);
            }

            // A false response counts as a failure, even when the request status was not Failure.
            if (result.Data == false)
            {
                return new ProgressResult(false, Resource.Error, "No delete availability data received.");
            }

            string message = $"{string.Empty}Availability Deleted:{Environment.NewLine} {avail.StartDateTime.Value.ToString("MM/dd/yyyy")} @ {avail.StartDateTime.Value.ToString("HH:mm")}";

            EventAggregator.GetEvent<AvailabilityChangedEvent>().Publish();

            return new ProgressResult(true, "Delete Availability Results", message);
        }

        /// <summary>
        /// The match button is shown only when the user can match and the type is Available. A
        /// NotAvailable selection hides it.
        /// </summary>
        void SetSaveAndMatchButtonVisibility()
        {
            SaveAndMatchButtonIsVisible = _userCanSaveAndMatch &&
                                          SelectedAvailabilityType == AvailabilityType.Available;
        }

        /// <summary>
        /// All-day entries show 00:00; others show their start in 24-hour form.
        /// </summary>
        string FormatHourlyText(Availability avil)
        {
            return avil.IsAllDay ? "00:00" : avil.StartDateTime.ToString("HH:mm");
        }

        /// <summary>
        /// Toggles the tapped day in or out of CurrentDateSelections. Dates are cut to midnight so
        /// Contains matches the stored values. CalSelectedDate is cleared afterwards, leaving
        /// CurrentDateSelections as the only record of the chosen days.
        /// </summary>
        void CalCellTapped(DateTime? cellDate)
        {
            if (!IsValidDate(cellDate))
                return;

            DateTime date = cellDate.Value.Date;

            if (CurrentDateSelections.Contains(date))
            {
                CurrentDateSelections.Remove(date);
            }
            else
            {
                CurrentDateSelections.Add(date);
            }

            CalSelectedDate = null;
        }

        /// <summary>
        /// Both bounds are inclusive and compared against the date at midnight. Any date is
        /// rejected in edit mode, which stops selections from changing while one entry is being
        /// edited.
        /// </summary>
        bool IsValidDate(DateTime? date)
        {
            if (!date.HasValue)
                return false;

            var localDate = date.Value.Date;

            return localDate >= CalMinDate && localDate <= CalMaxDate && EditAvailability == null;
        }

        /// <summary>
        /// Returns null, meaning no custom style, for non-date cells and for days not selected.
        /// Comparison is by calendar day only.
        /// </summary>
        public CalendarCellStyle EvaluateCellStyle(CalendarCell cell)
        {
            if (cell.Type != CalendarCellType.Date || !(cell is CalendarDateCell dateCell))
                return null;

            bool result = CurrentDateSelections?.Any(d => d.Date.Equals(dateCell.Date.Date)) == true;

            if (!result)
                return null;

            return selectedCalendarCellStyle;
        }

        #region Properties

        /// <summary>
        /// Non-null means edit mode. It is set from the "CalendarItem" navigation parameter and
        /// cleared after a successful add or update response.
        /// </summary>
        CalendarPageAvailableItemViewModel EditAvailability { get; set; }

        public bool ShowDelete
        {
            get => _ShowDelete;
            set => SetProperty(ref _ShowDelete, value);
        }

        public string AvailTitle
        {
            get => _AvailTitle;
            set => SetProperty(ref _AvailTitle, value);
        }

        public DateTime CalMinDate
        {
            get => _CalMinDate;
            set => SetProperty(ref _CalMinDate, value);
        }

        public DateTime CalMaxDate
        {
            get => _CalMaxDate;
            set => SetProperty(ref _CalMaxDate, value);
        }

        public DateTime? CalSelectedDate
        {
            get => _CalSelectedDate;
            set => SetProperty(ref _CalSelectedDate, value);
        }

        /// <summary>
        /// A new lambda is returned on every get, each forwarding to EvaluateCellStyle.
        /// </summary>
        public Func<CalendarCell, CalendarCellStyle> SetStyleForCellFunc => (arg) => EvaluateCellStyle(arg);

        public TimeSpan StartTime
        {
            get => _StartTime;
            set => SetProperty(ref _StartTime, value);
        }

        public bool CalendarIsEnabled
        {
            get => _calendarIsEnabled;
            set => SetProperty(ref _calendarIsEnabled, value);
        }

        public DateTime? CalDisplayedDate
        {
            get => _calDisplayedDate;
            set => SetProperty(ref _calDisplayedDate, value);
        }

        /// <summary>
        /// Duration added to the start time in minutes to compute the end time when saving.
        /// </summary>
        public TimeSpan Hours
        {
            get => _Hours;
            set => SetProperty(ref _Hours, value);
        }

        #endregion
    }
}
