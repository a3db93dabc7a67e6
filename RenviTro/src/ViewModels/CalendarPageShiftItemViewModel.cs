/*
 * Builds a calendar entry from a schedule and an optional worksite. The constructor copies times,
 * client name, clock state and worksite permissions once. It also joins the winning classification
 * and area into display strings. The status flags are recomputed from the current time on every
 * read, so one object can move from future to past while it is shown.
 */
using System;
using RenviTro.Dtos;
using RenviTro.Models;
using System.Linq;
using System.Collections.Generic;

namespace RenviTro.ViewModels
{
    public class CalendarPageShiftItemViewModel : CalendarPageItemViewModel
    {
        private bool isPriorityPay;

        public int Id { get; set; }
        public DateTime? TimecardReceivedDateTime { get; set; }

        /// <summary>
        /// At the exact start instant, neither future nor past holds.
        /// </summary>
        public override bool IsFutureSchedule => TimecardReceivedDateTime == null && DateTime.Now < StartDateTime.Value;

        private bool IsPastSchedule => DateTime.Now > StartDateTime.Value;

        /// <summary>
        /// Past schedules split into unsigned and signed depending on whether a timecard was
        /// received. Both are false for an unsubmitted timecard, so the states never overlap.
        /// </summary>
        public override bool IsPastUnsignedSchedule => IsPastSchedule && TimecardReceivedDateTime == null && IsUnsubmittedTimecard == false;

        public override bool IsPastSignedSchedule => IsPastSchedule && TimecardReceivedDateTime != null && IsUnsubmittedTimecard == false;

        public override bool IsUnsubmittedTimecard { get; }

        /// <summary>
        /// The constructor flag alone is not enough; priority pay shows only once the schedule is
        /// past and signed.
        /// </summary>
        public override bool IsPriorityPay => isPriorityPay && IsPastSignedSchedule;

        public ISchedule Schedule { get; set; }

        public int WorksiteId { get; set; }

        /// <summary>
        /// Both permissions stay false when no worksite is passed.
        /// </summary>
        bool WorksiteAllowsTimecard { get; set; }
        bool WorksiteAllowsClockInOut { get; set; }

        bool isClockedIn;
        public override bool IsClockedIn => isClockedIn;

        public override bool CanClockIn
        {
            get
            {
                // Clock-in opens 60 minutes before the start and closes at the end. For a 9:00 to
                // 17:00 shift, it is allowed from 8:00 up to, but not at, 17:00.
                var isTimeToAllow = DateTime.Now >= StartDateTime.Value.AddMinutes(-60);
                var notPastEndTime = DateTime.Now < EndDateTime.Value;
                return WorksiteAllowsClockInOut && WorksiteAllowsTimecard && IsClockedIn == false && isTimeToAllow && notPastEndTime;
            }
        }

        bool isClockedOut;
        public override bool IsClockedOut => isClockedOut;

        /// <summary>
        /// Clock-out requires a prior clock-in and checks neither the time window nor timecard
        /// permission. It is refused once clocked out, once a timecard is received, or for an
        /// unsubmitted timecard.
        /// </summary>
        public override bool CanClockOut => WorksiteAllowsClockInOut && IsClockedIn && IsClockedOut == false && !TimecardReceivedDateTime.HasValue && !IsUnsubmittedTimecard;

        public CalendarPageShiftItemViewModel(ISchedule schedule, bool isUnsubmittedTimecard = false, Worksite worksite = null, bool isPriorityPay = false)
        {
            Id = schedule.ScheduleId;
            StartDateTime = schedule.StartDateTime;
            EndDateTime = schedule.EndDateTime;
            Day = schedule.StartDateTime.Date;
            // A blank or missing worksite name falls back to the schedule's client name.
            ClientName = string.IsNullOrWhiteSpace(worksite?.WorksiteName) ? schedule.ClientName : worksite.WorksiteName;
            IsToday = DateTime.Now.Date.Equals(Day);
            // A worksite with AltTimecardFlag set disables timecards, which CanClockIn requires.
            WorksiteAllowsTimecard = worksite != null && !worksite.AltTimecardFlag;
            WorksiteAllowsClockInOut = worksite?.EnableClockInOut == true;
            // Clock state is set only here; nothing in this class updates it afterwards.
            isClockedIn = schedule.ClockIn.HasValue;
            isClockedOut = schedule.ClockOut.HasValue;
            TimecardReceivedDateTime = schedule.TimecardReceivedDateTime;
            WorksiteId = schedule.WorksiteId;
            IsUnsubmittedTimecard = isUnsubmittedTimecard;
            ShowDetails = true;
            this.isPriorityPay = isPriorityPay;

            var winnerAreaClassNames = new List<string>();
            var winnerAreaClassCodes = new List<string>();
            

            // The classification is added before the area, so with both found the text reads
            // "ClassName | AreaName". A missing id, a null list or no match drops that part, and
            // with neither the strings stay empty.
            if (schedule.WinningClassID.HasValue)
            {
                var winnerClass = schedule.Classifications?.FirstOrDefault(c => c.ProfessionalClassificationId == schedule.WinningClassID);
                if (winnerClass != null)
                {
                    winnerAreaClassNames.Add(winnerClass.ProfessionalClassificationName);
                    winnerAreaClassCodes.Add(winnerClass.ProfessionalClassificationCode);
                }
            }

            if (schedule.WinningAreaID.HasValue)
            {
                var winnerArea = schedule.Area?.FirstOrDefault(c => c.AreaId == schedule.WinningAreaID);
                if (winnerArea != null)
                {
                    winnerAreaClassNames.Add(winnerArea.AreaName);
                    winnerAreaClassCodes.Add(winnerArea.AreaCode);
                }
            }

            WinnerAreaClassName = string.Join(" | ", winnerAreaClassNames);
            WinnerAreaClassCode = string.Join(" | ", winnerAreaClassCodes);
            Schedule = schedule;
        }
            
    }
}
