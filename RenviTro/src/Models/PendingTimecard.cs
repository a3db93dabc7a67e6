/*
 * Timecard not yet synced: both constructors set SyncedState to New, and the schedule-based one
 * also records whether to clock out.
 */
using System.Collections.Generic;

namespace RenviTro.Models
{
    public class PendingTimecard : Timecard
    {
        /// <summary>
        /// Starts empty so activity can be added without a null check; SelectedMealOptions has no
        /// default and stays null until set.
        /// </summary>
        public List<Activity> PendingActivity { get; set; } = new List<Activity>();

        public PendingTimecard(ISchedule schedule, bool shouldClockOut = false) : base(schedule)
        {
            SyncedState = SyncedState.New;
            ShouldClockOut = shouldClockOut;
        }

        public PendingTimecard()
        {
            SyncedState = SyncedState.New;
        }

        public bool IsComplete { get; set; }

        public TimecardVerification Verification { get; set; }

        public List<MealOptionItem> SelectedMealOptions { get; set; }

        public bool ShouldClockOut { get; set; }
    }
}
