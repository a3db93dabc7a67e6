using System;

namespace RenviTro.Helpers
{
    public static class TimeExtensions
    {
        /// <summary>
        /// Duration from this time of day to the end time, for the duration picker. An end at or
        /// before the start is taken to be on the next day: 22:00 to 06:00 gives 8 hours.
        /// </summary>
        public static TimeSpan GetDifferenceBetweenTimeSpansForDurationPicker(this TimeSpan start, TimeSpan end)
        {
            var difference = end - start;
            return difference > TimeSpan.Zero ? difference : difference + TimeSpan.FromDays(1);
        }

        /// <summary>
        /// The time of day as a number of the form HHmm: 07:30 gives 730, 15:05 gives 1505.
        /// </summary>
        public static int ConvertToIntTime(this TimeSpan time)
        {
            return time.Hours * 100 + time.Minutes;
        }
    }
}
