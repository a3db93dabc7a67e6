/*
 * Holds the display data for one calendar entry: its day, optional start and end times, client
 * name and display toggles. Every status flag returns false here, so a plain entry shows no
 * schedule state until a subclass, such as the shift item, overrides the flags.
 */
using System;
using RenviTro.Dtos;
using RenviTro.Models;
using Xamarin.Forms.Xaml;

namespace RenviTro.ViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CalendarPageItemViewModel
    {
        public DateTime Day { get; set; }
        public DateTime? StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public bool IsToday { get; set; }

        public string ClientName { get; set; }

        public bool IsFirstEntryForDay { get; set; }

        public bool ShowDetails { get; set; }

        public bool ShowAvailable { get; set; }

        /// <summary>
        /// The "t" format gives the culture's short time. A null start or end adds nothing, so a
        /// missing end still shows the dash, for example "9:00 AM - ".
        /// </summary>
        public string FormattedStartEndDateText =>
            StartDateTime?.ToString("t") + " - " + EndDateTime?.ToString("t");

        public string PriorityPayText => "Priority Pay";
        public virtual bool IsPriorityPay => false;

        public virtual bool IsFutureSchedule => false;

        public virtual bool IsPastUnsignedSchedule => false;

        public virtual bool IsPastSignedSchedule => false;

        public virtual bool IsUnsubmittedTimecard => false;

        public virtual bool IsClockedIn => false;

        public virtual bool CanClockIn => false;

        public virtual bool IsClockedOut => false;

        public virtual bool CanClockOut => false;

        public string WinnerAreaClassName { get; set; } = string.Empty;
        
        public string WinnerAreaClassCode { get; set; } = string.Empty;
    }
}
