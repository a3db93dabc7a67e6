using Xamarin.Forms;

namespace Favorite.Platform.Effects
{
    /// <summary>
    /// Asks the platform to offer minutes in quarter-hour steps in a time picker's dialog. It is
    /// resolved as "Favorite.TimePickerQuaterHourEffect"; without a platform effect of that name
    /// the picker keeps its usual minutes.
    /// </summary>
    public class TimePickerQuaterHourEffect : RoutingEffect
    {
        public TimePickerQuaterHourEffect() : base("Favorite.TimePickerQuaterHourEffect")
        {
        }
    }
}
