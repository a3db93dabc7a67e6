using System;

namespace RenviTro.Models
{
    /// <summary>
    /// The start and end of a meal once its times of day are placed on a shift's dates.
    /// </summary>
    public class MealDateTime
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    /// <summary>
    /// One worked period of a timecard (the name's spelling is the callers'). A meal entered as
    /// times of day is placed on this period's dates and checked against it.
    /// </summary>
    public class ShifDateTime
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        /// <summary>
        /// Places the meal in this period. A time of day before the period's start falls on the
        /// next day, so 01:00 belongs to a 19:00-07:00 shift; an end before the start also falls
        /// on the next day. A meal without duration (hasMealTime false) is a single point.
        /// Returns the meal when it lies within the period, otherwise null with the reason, and a
        /// score that is higher the nearer the meal came to fitting (1 an end not after the start,
        /// 2 a start outside the period, 3 an end outside it), so the caller can keep the best
        /// reason over all periods.
        /// </summary>
        public (MealDateTime, string, int) GetMealDateTime(TimeSpan startMealTime, TimeSpan endMealTime, bool hasMealTime)
        {
            var mealStart = Start.Date + startMealTime;
            if (mealStart < Start)
            {
                mealStart = mealStart.AddDays(1);
            }

            var mealEnd = mealStart.Date + endMealTime;
            if (!hasMealTime)
            {
                mealEnd = mealStart;
            }
            else if (mealEnd < mealStart)
            {
                mealEnd = mealEnd.AddDays(1);
            }

            var shift = $"{Start:h:mm tt} - {End:h:mm tt}";

            if (hasMealTime && mealEnd <= mealStart)
            {
                return (null, "The meal must end after it starts.", 1);
            }

            if (mealStart > End)
            {
                return (null, $"The meal must start within the shift ({shift}).", 2);
            }

            if (mealEnd > End)
            {
                return (null, $"The meal must end within the shift ({shift}).", 3);
            }

            return (new MealDateTime { Start = mealStart, End = mealEnd }, string.Empty, 0);
        }
    }
}
