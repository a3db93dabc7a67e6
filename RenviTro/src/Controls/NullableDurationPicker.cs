/*
 * Shows durations from a nullable picker as short hour-and-minute text, such as "2h", "45m" or "2h
 * 30m".
 */
using System;
using Favorite.Platform.Controls;
using RenviTro.Controls;

namespace RenviTro.Controls
{
    public class NullableDurationPicker : NullablePicker<DurationPicker>
    {
        public NullableDurationPicker() : base(TimeSpan.Zero)
        {
        }

        public override string ConvertTimeSpanToString(TimeSpan time)
        {
            // Whole hours, including zero, show as "0h".
            if (time.Minutes == 0)
            {
                return time.ToString("h\\h");
            }
            else if (time < TimeSpan.FromHours(1))
            {
                return time.ToString("m\\m");
            }

            // For example, 75 minutes gives "1h 15m".
            return time.ToString("h\\h\\ m\\m");
        }
    }
}
