/*
 * Wraps one timecard Activity for editing, turning picker values such as times of day, meal
 * length, areas and cost centers into the string, code and number fields the Activity stores.
 * Start and end times are rebuilt on the start date, and an end earlier than the start is moved to
 * the next day. Each time change raises notifications for the derived hours and may reset the meal
 * length when the meal options appear or vanish. Overtime and holiday are kept both as TimeSpans
 * here and as hour and minute fields on the Activity. Callers listen through EndTimeUpdated,
 * ActivityPropertyChanged and ActivityChildrenChanged.
 */
using RenviTro.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using RenviTro.ViewModels;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Favorite.BeldeRix.ViewModels
{
    public class EditTimecardActivityViewModel: ExtendedBindableBase
    {
        public delegate void EndTimeUpdatedEventHandler(
            EditTimecardActivityViewModel sender,
            EventArgs args);
        /// <summary>
        /// Raised only from the EndTime setter, after the new end time is stored and its
        /// notifications are raised.
        /// </summary>
        public event EndTimeUpdatedEventHandler EndTimeUpdated;

        public Action ActivityChildrenChanged;
        public Action ActivityPropertyChanged;

        public bool IsPlaceholderItem { get; set; }
        public int Order { get; set; }
        public bool IsFloat { get; set; }
        public bool IsPriorityPayEnabled { get; }

        public string SelectedFacility { get; set; }

        public DateTime? StartDate => Activity.StartDateTimeDisplay;
        public DateTime? EndDate => Activity.EndDateTimeDisplay;

        public TimeSpan StartTime
        {
            get => Activity?.StartDateTimeDisplay?.TimeOfDay ?? TimeSpan.Zero;
            set
            {
                if (StartTime.Equals(value))
                    return;
                var previousMealOptionsVisibility = ShowMealOptions;
                // The new time of day replaces the old one on the current start date, or on today
                // if there is none; the stored end time is left as it was.
                var date = Activity.StartDateTimeDisplay ?? DateTime.Now;
                Activity.StartDateTime = new DateTime(date.Year, date.Month, date.Day).AddTicks(value.Ticks).ToString();
                RaisePropertyChanged(nameof(StartTime));
                RaisePropertyChanged(nameof(FormattedHours));
                RaisePropertyChanged(nameof(FormattedStartTime));
                UpdateMealOptionsVisibility(previousMealOptionsVisibility);
                ActivityPropertyChanged?.Invoke();
            }
        }

        public string FormattedStartTime => StartDate == null ? "Error" : StartDate.Value.ToString("h:mm tt");

        public TimeSpan EndTime
        {
            get => Activity?.EndDateTimeDisplay?.TimeOfDay ?? TimeSpan.Zero;
            set
            {
                if (EndTime.Equals(value))
                    return;
                var previousMealOptionsVisibility = ShowMealOptions;
                var date = Activity.StartDateTimeDisplay ?? DateTime.Now;
                var EndDateTime = new DateTime(date.Year, date.Month, date.Day).AddTicks(value.Ticks);
                // An end earlier than the start is taken to cross midnight: a start of 22:00 and a
                // picked end of 06:00 gives 06:00 the next day, so GrossHours is 8 hours.
                if (EndDateTime < date)
                    EndDateTime = EndDateTime.AddDays(1);
                Activity.EndDateTime = EndDateTime.ToString();
                RaisePropertyChanged(nameof(EndTime));
                RaisePropertyChanged(nameof(FormattedHours));
                RaisePropertyChanged(nameof(FormattedStartTime));
                UpdateMealOptionsVisibility(previousMealOptionsVisibility);
                EndTimeUpdated?.Invoke(this, EventArgs.Empty);
                ActivityPropertyChanged?.Invoke();
            }
        }

        /// <summary>
        /// Only acts when ShowMealOptions has flipped: showing the options fills in the default
        /// meal length, and hiding them sets the meal to 0m.
        /// </summary>
        private void UpdateMealOptionsVisibility(bool previousMealOptionsVisibility)
        {
            if (ShowMealOptions == previousMealOptionsVisibility)
                return;
            MealDuration = ShowMealOptions ? $"{RenviTro.Constants.DefaultMealLength}m" : "0m";
            RaisePropertyChanged(nameof(ShowMealOptions));
        }

        public string FormattedHours => Hours.TotalHours.ToString("#.## h");

        public TimeSpan Hours
        {
            get
            {
                // MealDuration reads the stored length back as text, so the first run of digits is
                // parsed; a length of 0 formats as "m" with no digits, which leaves the meal at 0
                // minutes.
                if(string.IsNullOrWhiteSpace(MealDuration) || !int.TryParse(Regex.Match(MealDuration, @"\d+").Value, out int mealLengthMinutes))
                    mealLengthMinutes = 0;
                
                if (Activity.EndDateTimeDisplay == null || Activity.StartDateTimeDisplay == null)
                    return TimeSpan.Zero;
                // Net hours: with 8 gross hours and a "30m" meal this is 7.5 hours, which
                // FormattedHours shows as "7.5 h".
                return GrossHours.Subtract(TimeSpan.FromMinutes(mealLengthMinutes));
            }
        }

        public TimeSpan GrossHours
        {
            get
            {
                if (Activity.EndDateTimeDisplay == null || Activity.StartDateTimeDisplay == null)
                    return TimeSpan.Zero;
                return (Activity.EndDateTimeDisplay.Value - Activity.StartDateTimeDisplay.Value);
            }
        }

        public Area Area
        {
            get
            {
                return Areas.FirstOrDefault(a => (a.Code == Activity.Area));
            }
            set
            {
                if (value == null)
                    return;
                Activity.Area = value.Code;
                RaisePropertyChanged(nameof(Area));
            }
        }

        public string MealDuration
        {
            get => $"{Activity.MealLength:#m}";
            set
            {
                if (value == null)
                    return;
                var match = Regex.Match(value, @"\d+");
                if (!match.Success)
                    return;

                // While the meal page is visible, the meal length stored here is always 0,
                // whatever number was given.
                Activity.MealLength = IsMealPageVisible 
                    ? 0 
                    : int.Parse(match.Value);

                RaisePropertyChanged(nameof(FormattedHours));
            }
        }

        /// <summary>
        /// Meal options appear only for shifts of at least 4 gross hours, and never while the meal
        /// page is visible.
        /// </summary>
        public bool ShowMealOptions => !IsMealPageVisible && GrossHours >= TimeSpan.FromHours(4);

        public CostCenter CostCenter
        {
            get
            {
                return CostCenters.FirstOrDefault(c => (c.Code == Activity.CostCenter));
            }
            set
            {
                if (value == null)
                    return;
                Activity.CostCenter = value.Code;
                RaisePropertyChanged(nameof(CostCenter));
            }
        }

        public bool IsInCharge
        {
            get => Activity.WorkedCharge;
            set
            {
                Activity.WorkedCharge = value;
                // Turning charge off also clears the charge authorization name, so no approver
                // stays on a non-charge activity.
                if (!value)
                {
                    ApprovalName = String.Empty;
                    RaisePropertyChanged(nameof(ApprovalName));
                }
                RaisePropertyChanged(nameof(IsInCharge));
                ActivityChildrenChanged?.Invoke();
            }
        }

        public string ApprovalName
        {
            get => Activity.ChargeAuthorization;
            set => SetPropertyValue(Activity, a => a.ChargeAuthorization, value);
        }

        private bool _isSpecialCircumstances;
        public bool IsSpecialCircumstances
        {
            get => _isSpecialCircumstances;
            set
            {
                SetProperty(ref _isSpecialCircumstances, value);
                // Turning special circumstances off resets overtime and holiday to zero, which
                // also zeroes their hour and minute fields on the Activity.
                if (!value)
                {
                    Overtime = TimeSpan.Zero;
                    Holiday = TimeSpan.Zero;
                }
                ActivityChildrenChanged?.Invoke();
            }
        }

        private TimeSpan _overtime = TimeSpan.Zero;
        public TimeSpan Overtime
        {
            get => _overtime;
            set
            {
                // Only the Hours and Minutes components are written, so seconds and any whole days
                // are not kept on the Activity.
                Activity.OvertimeHours = value.Hours;
                Activity.OvertimeMinutes = value.Minutes;
                SetProperty(ref _overtime, value);
            }
        }

        private TimeSpan _holiday = TimeSpan.Zero;
        public TimeSpan Holiday
        {
            get => _holiday;
            set
            {
                Activity.HolidayHours = value.Hours;
                Activity.HolidayMinutes = value.Minutes;
                SetProperty(ref _holiday, value);
            }
        }

        public int WorksiteId
        {
            get => Activity.CustomerNumber;
            set => SetPropertyValue(Activity, s => s.CustomerNumber, value);
        }

        public string WorksiteName
        {
            get => Activity.CustomerName;
            set => SetPropertyValue(Activity, s => s.CustomerName, value);
        }

        public bool IsPriorityPay
        {
            get => Activity.IsPriorityPay;
            set => SetPropertyValue(Activity, s => s.IsPriorityPay, value);
        }

        public Activity Activity { get; set; }

        private List<Area> Areas { get; set; }
        private List<CostCenter> CostCenters { get; set; }
        private bool IsMealPageVisible { get; }

        /// <summary>
        /// Areas and CostCenters are the lists that the Area and CostCenter getters search by code;
        /// a code with no match gives null.
        /// </summary>
        public EditTimecardActivityViewModel(Activity activity, List<Area> areas, List<CostCenter> costCenters, bool isPriorityPayEnabled, bool isMealPageVisible)
        {
            IsMealPageVisible = isMealPageVisible;
            Activity = activity;
            Areas = areas;
            CostCenters = costCenters;

            IsPriorityPayEnabled = isPriorityPayEnabled;

            // bring the old converted values in, to reduce errors.
            Overtime = new TimeSpan(activity.OvertimeHours, activity.OvertimeMinutes, 0);
            // Both values must be loaded before the special-circumstances flag is computed from
            // them in the next step.
            Holiday = new TimeSpan(activity.HolidayHours, activity.HolidayMinutes, 0);

            // turn on Special Circumstances display if required
            IsSpecialCircumstances = Overtime > TimeSpan.Zero || Holiday > TimeSpan.Zero;
        }

        /// <summary>
        /// Activity, Areas and CostCenters stay null here, while IsPlaceholderItem marks the row as
        /// a placeholder.
        /// </summary>
        public EditTimecardActivityViewModel(bool isPlaceholder, bool isPriorityPayEnabled)
        {
            IsPlaceholderItem = isPlaceholder;
            IsPriorityPayEnabled = isPriorityPayEnabled;
        }
    }
}
