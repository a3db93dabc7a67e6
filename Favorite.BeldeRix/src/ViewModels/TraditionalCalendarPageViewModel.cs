/*
 * Backs a month calendar that shows the user's shifts and availability as all-day appointments
 * within a window of days around today. The constructor fixes the window from the application
 * settings. OnNavigatedTo takes an availability delegate on a new navigation and runs LoadPage
 * under a progress dialog. LoadPage fetches the schedules, turns schedules and availability into
 * appointments, records their dates in EntryDates and publishes the in-window appointments through
 * TelerikHack. EvaluateCellStyle reads EntryDates to bold those days, and CalCellTapped navigates
 * back with the tapped date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Navigation;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Favorite.BeldeRix.ViewModels
{
    /// <summary>
    /// The month view of the calendar list: shifts and availability as appointments, days with
    /// entries in bold. Tapping a date goes back to the list focused on that date.
    /// </summary>
    public class TraditionalCalendarPageViewModel : BaseViewModel
    {
        private DateTime _CalMinDate;
        private DateTime _CalMaxDate;
        /// <summary>
        /// Starts at the current time, so the calendar first shows the period containing today.
        /// </summary>
        private DateTime? _CalDisplayDate = DateTime.Now;
        private DateTime? _CalSelectedDate;
        private ObservableCollection<Appointment> _TelerikHack = new ObservableCollection<Appointment>();
        /// <summary>
        /// EvaluateCellStyle returns null for today's date, leaving today's cell to this light blue
        /// border rather than the bold style.
        /// </summary>
        private CalendarCellStyle _CalTodayStyle = new CalendarCellStyle { BorderColor = Color.LightBlue };

        private INavigationService NavigationService { get; }
        private IScheduleRepository ScheduleRepository { get; }
        private IErrorService ErrorService { get; }
        /// <summary>
        /// Set only on a new navigation; arriving back keeps the delegate from the first visit.
        /// </summary>
        private AvailabilityDelegate GetAvailabilityFunc { get; set; }

        public ICommand CellTappedCommand { get; }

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

        public DateTime? CalDisplayDate
        {
            get => _CalDisplayDate;
            set => SetProperty(ref _CalDisplayDate, value);
        }

        public DateTime? CalSelectedDate
        {
            get => _CalSelectedDate;
            set => SetProperty(ref _CalSelectedDate, value);
        }

        /// <summary>
        /// The calendar's appointments: each shift and each availability on its start day.
        /// </summary>
        public ObservableCollection<Appointment> TelerikHack
        {
            get => _TelerikHack;
            set => SetProperty(ref _TelerikHack, value);
        }

        public CalendarCellStyle CalTodayStyle
        {
            get => _CalTodayStyle;
            set => SetProperty(ref _CalTodayStyle, value);
        }

        /// <summary>
        /// The per-cell style callback is handed to the view as a delegate that points at
        /// EvaluateCellStyle.
        /// </summary>
        public Func<CalendarCell, CalendarCellStyle> SetStyleForCellFunc => EvaluateCellStyle;

        /// <summary>
        /// Distinct dates, time dropped, with at least one shift or availability; rebuilt on each
        /// load and read by EvaluateCellStyle. Unlike TelerikHack, it is not limited to the window.
        /// </summary>
        private List<DateTime> EntryDates { get; } = new List<DateTime>();

        public TraditionalCalendarPageViewModel(IUserInstanceService userInstance, IScheduleRepository scheduleRepository, IErrorService errorService,
            IDialogService dialogService, INavigationService navigationService) : base(dialogService)
        {
            NavigationService = navigationService;
            ScheduleRepository = scheduleRepository;
            ErrorService = errorService;
            CellTappedCommand = new Command<DateTime?>(CalCellTapped);

            // The same window the calendar list covers.
            var applicationSettings = userInstance.GetUserInfo()?.ApplicationSettings;
            // With no user info or settings both sides default to 42 days: today minus 42 to today
            // plus 42, both at midnight, an 85-day span counting both ends.
            CalMinDate = DateTime.Now.Date.AddDays(-(applicationSettings?.ScheduleSearchWindowDaysBack ?? 42));
            CalMaxDate = DateTime.Now.Date.AddDays(applicationSettings?.ScheduleSearchWindowDaysForward ?? 42);
        }

        public override async Task OnNavigatedTo(INavigationParameters parameters)
        {
            // Only a new navigation reads the delegate, but the load runs on every arrival,
            // including going back, so the calendar is rebuilt each time.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                GetAvailabilityFunc = parameters.GetValue<AvailabilityDelegate>("AvailabilityFunc");
            }

            // On failure, the title and message that LoadPage put in the result are shown in an
            // alert.
            var result = await RunTaskWithProgressDialog(LoadPage, Resource.LoadCalendar);
            if (!result.Success)
            {
                await DialogService.AlertAsync(result.Message, result.Title, Resource.OK);
            }
        }

        private async Task<ProgressResult> LoadPage()
        {
            try
            {
                var scheduleResult = await ScheduleRepository.GetSchedulesAsync(false);
                // A failed request ends the load before availability is read; a blank error
                // message is replaced by a generic one.
                if (scheduleResult.Status == RepositoryResultStatus.Failure)
                {
                    return new ProgressResult(false, Resource.Error, string.IsNullOrWhiteSpace(scheduleResult.ErrorMsg) ? "Request for schedule data failed." : scheduleResult.ErrorMsg);
                }

                // The calendar list hands over its own availability, so no second request is made.
                List<Availability> availabilities = GetAvailabilityFunc == null ? null : await GetAvailabilityFunc(true);

                var appointments = new List<Appointment>();
                // A null Data or Schedules gives no shift appointments instead of throwing.
                foreach (var s in scheduleResult.Data?.Schedules ?? new List<Schedule>())
                {
                    // Start and end are both the shift's start, so each shift is an all-day mark
                    // on the day it begins, even if it runs past midnight.
                    appointments.Add(new Appointment
                    {
                        StartDate = s.StartDateTime,
                        EndDate = s.StartDateTime,
                        Title = "Shift",
                        Color = Color.FromHex("#00AD9D"),
                        IsAllDay = true,
                        Detail = s.ClientName
                    });
                }

                // An availability with IsNegative becomes a grey Not Available entry, otherwise a
                // red Available entry.
                foreach (var a in availabilities ?? new List<Availability>())
                {
                    appointments.Add(new Appointment
                    {
                        StartDate = a.StartDateTime,
                        EndDate = a.StartDateTime,
                        Title = a.IsNegative ? "Not Available" : "Available",
                        Color = a.IsNegative ? Color.FromHex("#7F7F7F") : Color.Red,
                        IsAllDay = true,
                        Detail = ""
                    });
                }

                EntryDates.Clear();
                // Only the date part is kept, so a shift at 07:30 and an availability at 00:00 on
                // the same day give one entry.
                EntryDates.AddRange(appointments.Select(a => a.StartDate.Date).Distinct());
                // Appointments outside CalMinDate to CalMaxDate are dropped from the calendar but
                // still count in EntryDates. A new collection is assigned, so SetProperty raises
                // the change.
                TelerikHack = new ObservableCollection<Appointment>(appointments.Where(a => a.StartDate.Date >= CalMinDate && a.StartDate.Date <= CalMaxDate));

                return new ProgressResult(true);
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a failed result, which OnNavigatedTo
                // shows in its alert.
                return new ProgressResult(false, Resource.Error, ErrorService.BuildAndLogError(ex, nameof(TraditionalCalendarPageViewModel) + ".LoadPage"));
            }
        }

        /// <summary>
        /// Goes back to the calendar list, which scrolls to the tapped date ("tradcal").
        /// </summary>
        private async void CalCellTapped(DateTime? cellDate)
        {
            // A null date does nothing.
            if (!cellDate.HasValue)
            {
                return;
            }

            // Only the date part is passed back, under the key tradcal.
            await NavigationService.GoBackAsync(new NavigationParameters { { "tradcal", cellDate.Value.Date } });
        }

        /// <summary>
        /// Days with a shift or availability are drawn bold; today keeps its own style.
        /// </summary>
        public CalendarCellStyle EvaluateCellStyle(CalendarCell cell)
        {
            // Null for a cell that is not a date cell, for today, and for a day without entries;
            // only the remaining days get the bold style.
            if (!(cell is CalendarDateCell dateCell) || dateCell.Date.Date == DateTime.Now.Date || !EntryDates.Contains(dateCell.Date.Date))
            {
                return null;
            }

            return new CalendarCellStyle { FontAttributes = FontAttributes.Bold };
        }
    }
}
