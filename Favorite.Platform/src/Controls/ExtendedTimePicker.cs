/*
 * A time picker that attaches a TimePickerQuaterHourEffect when it is built, and carries a
 * settable OpenDialog callback and a nullable flag.
 */
using System;
using Favorite.Platform.Effects;
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    public class ExtendedTimePicker : TimePicker
    {
        public ExtendedTimePicker()
        {
            Effects.Add(new TimePickerQuaterHourEffect());
        }

        public Action OpenDialog { get; set; }

        public bool IsNullableControl { get; set; }
    }
}
