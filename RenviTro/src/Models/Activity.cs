/*
 * Describes one work activity: its area and type, start and end times stored as invariant-culture
 * strings with parsed DateTime views, meal, overtime, holiday and authorization details, and
 * clock-in data. It can be built empty, copied from another activity, or derived from a schedule.
 * The schedule path fills only the area, times, cost center, customer number, clock-in and a
 * computed meal length, and leaves the other properties at their defaults.
 */
using System;
using System.Globalization;

namespace RenviTro.Models
{
    public class Activity
    {
        public int ActivityId { get; set; }
        public string Area { get; set; }
        public string Type { get; set; }
        public string StartDateTime { get; set; }
        /// <summary>
        /// Returns null for a null or blank string, otherwise parses with the invariant culture and
        /// takes the DateTimeOffset's DateTime, which keeps the written clock time and drops the
        /// offset without converting it. Text that cannot be parsed throws on every read.
        /// </summary>
        public DateTime? StartDateTimeDisplay => string.IsNullOrWhiteSpace(StartDateTime) ? (DateTime?)null : DateTimeOffset.Parse(StartDateTime, CultureInfo.InvariantCulture).DateTime;
        public string EndDateTime { get; set; }
        public DateTime? EndDateTimeDisplay => string.IsNullOrWhiteSpace(EndDateTime) ? (DateTime?)null : DateTimeOffset.Parse(EndDateTime, CultureInfo.InvariantCulture).DateTime;
        public DateTime? MealStartDateTime { get; set; }
        public DateTime? MealEndDateTime { get; set; }
        public int? MealOptionDecodeValueID { get; set; }
        public string MealOptionValueName { get; set; }
        public int MealLength { get; set; }
        public string CostCenter { get; set; }
        public string SubmittedBySource { get; set; }
        public string SubmittedByInternalId { get; set; }
        public int CustomerNumber { get; set; }
        public string CustomerName { get; set; }
        public int Shift { get; set; }
        public string MealAuthorization { get; set; }
        public bool WorkedCharge { get; set; }
        public string ChargeAuthorization { get; set; }
        public int OvertimeHours { get; set; }
        public int OvertimeMinutes { get; set; }
        public int HolidayHours { get; set; }
        public int HolidayMinutes { get; set; }
        public string OvertimeAuthorization { get; set; }
        public bool IsPriorityPay { get; set; }
        public DateTime? ClockIn { get; set; }
        public decimal? ClockInDistance { get; set; }

        /// <summary>
        /// Needs a schedule with at least one Area entry, because the first entry's code is read by
        /// index.
        /// </summary>
        public Activity(ISchedule schedule)
        {
            Area = schedule.Area[0].AreaCode;
            // Uses the invariant culture so that the Display properties, which also parse with the
            // invariant culture, can read the text back.
            StartDateTime = Convert.ToString(schedule.StartDateTime, CultureInfo.InvariantCulture);
            EndDateTime = Convert.ToString(schedule.EndDateTime, CultureInfo.InvariantCulture);
            CostCenter = schedule.CostCenterCd;
            // A missing main account number becomes customer number 0.
            CustomerNumber = schedule.MainAccountNumber.HasValue ? (int)schedule.MainAccountNumber.Value : 0;
            // Must run after StartDateTime and EndDateTime are set, because the Display properties
            // read them. A span of 4 hours or more gets the default meal length, and anything
            // shorter or missing gets 0. For example, 08:00 to 12:00 gives the default, while
            // 08:00 to 11:59 gives 0.
            MealLength = ((StartDateTimeDisplay.HasValue 
                          && EndDateTimeDisplay.HasValue
                          && EndDateTimeDisplay.Value - StartDateTimeDisplay.Value >= TimeSpan.FromHours(4))
                          ? Constants.DefaultMealLength : 0);
            ClockIn = schedule.ClockIn;
            ClockInDistance = schedule.ClockInDistance;
        }

        public Activity()
        {

        }

        /// <summary>
        /// Copies every settable property one by one. The Display properties are derived from the
        /// copied strings, so they need no copying.
        /// </summary>
        public Activity(Activity activity)
        {
            ActivityId = activity.ActivityId;
            Area = activity.Area;
            Type = activity.Type;
            StartDateTime = activity.StartDateTime;
            EndDateTime = activity.EndDateTime;
            MealStartDateTime = activity.MealStartDateTime;
            MealEndDateTime = activity.MealEndDateTime;
            MealOptionDecodeValueID = activity.MealOptionDecodeValueID;
            MealOptionValueName = activity.MealOptionValueName;
            MealLength = activity.MealLength;
            CostCenter = activity.CostCenter;
            SubmittedBySource = activity.SubmittedBySource;
            SubmittedByInternalId = activity.SubmittedByInternalId;
            CustomerNumber = activity.CustomerNumber;
            CustomerName = activity.CustomerName;
            Shift = activity.Shift;
            MealAuthorization = activity.MealAuthorization;
            WorkedCharge = activity.WorkedCharge;
            ChargeAuthorization = activity.ChargeAuthorization;
            OvertimeHours = activity.OvertimeHours;
            OvertimeMinutes = activity.OvertimeMinutes;
            HolidayHours = activity.HolidayHours;
            HolidayMinutes = activity.HolidayMinutes;
            OvertimeAuthorization = activity.OvertimeAuthorization;
            IsPriorityPay = activity.IsPriorityPay;
            ClockIn = activity.ClockIn;
            ClockInDistance = activity.ClockInDistance;
        }
    }
}
