using Android.Content;
using Favorite.Droid.Renderers;
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedTimePicker), typeof(ExtendedTimePickerRenderer))]

namespace Favorite.Droid.Renderers
{
    /// <summary>
    /// The time picker's own field and dialog, opened from shared code through OpenDialog: the
    /// nullable time picker keeps this picker hidden and opens its dialog when its label is tapped.
    /// </summary>
    public class ExtendedTimePickerRenderer : TimePickerRenderer
    {
        public ExtendedTimePickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TimePicker> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement is ExtendedTimePicker oldPicker)
            {
                oldPicker.OpenDialog = null;
            }

            if (e.NewElement is ExtendedTimePicker picker)
            {
                picker.OpenDialog = () => Control?.PerformClick();
            }
        }
    }
}
