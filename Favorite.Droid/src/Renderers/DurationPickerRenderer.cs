/*
 * Shows a DurationPicker on Android as a non-focusable EditText holding a time span as hours
 * and/or minutes. Tapping the field, or the element raising OnShowPicker, opens a 24-hour
 * TimePickerDialog. The chosen hour and minute are written back to element.Time. That property
 * change then refreshes the element's Format string and the displayed text, and the same refresh
 * runs whenever the field's layout changes. Handlers are attached in OnElementChanged and removed
 * when the element is swapped out or the renderer is disposed.
 */
using System;

using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using App = Android.App.Application;
using DatePicker = Xamarin.Forms.DatePicker;
using EventArgs = System.EventArgs;

namespace Favorite.Droid.Renderers
{
    public class DurationPickerRenderer : Xamarin.Forms.Platform.Android.TimePickerRenderer
    {
        public DurationPickerRenderer(Context context)
            : base(context)
        {

        }

        /// <summary>
        /// Replacement native control. It is created once and kept across element changes, so a
        /// later element reuses the handlers already attached to it.
        /// </summary>
        EditText _TextField { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TimePicker> e)
        {
            base.OnElementChanged(e);

            // Unhooks the outgoing element so it can no longer open a dialog through this
            // renderer.
            if (e.OldElement is DurationPicker oldElement)
                oldElement.OnShowPicker -= TextField_Click;

            // Elements that are not a DurationPicker keep the base TimePicker behaviour.
            if (!(Element is DurationPicker element))
                return;

            if (_TextField == null)
            {
                // Not focusable, so no keyboard opens; taps reach TextField_Click through the
                // Click handler attached below.
                _TextField = new EditText(Context)
                {
                    Focusable = false,
                    Clickable = false,
                    Tag = this
                };

                if (element.TextColor != Color.Default)
                    _TextField.SetTextColor(element.TextColor.ToAndroid());

                _TextField.LayoutChange += OnLayoutChanged;
                _TextField.Click += TextField_Click;

                // Format and text are both derived from the same Time, so they always agree.
                element.Format = GetFormat(element.Time);
                _TextField.Text = GetDurationText(element.Time);

                // Installs the EditText in place of the base renderer's native control.
                SetNativeControl(_TextField);
            }

            // Runs on every element change, including when the text field already existed.
            element.OnShowPicker += TextField_Click;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (!(Element is DurationPicker element))
                return;

            // Only Time changes rebuild the text; every other property is left to the base
            // renderer.
            if (e.PropertyName.Equals(nameof(element.Time)))
            {
                element.Format = GetFormat(element.Time);
                _TextField.Text = GetDurationText(element.Time);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_TextField != null)
                {
                    _TextField.Click -= TextField_Click;
                    _TextField.LayoutChange -= OnLayoutChanged;
                }

                if (Element is DurationPicker element)
                    element.OnShowPicker -= TextField_Click;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reapplies the format and text after every layout change of the field, so the shown
        /// string keeps following element.Time.
        /// </summary>
        void OnLayoutChanged(object sender, EventArgs e)
        {
            if (!(Element is DurationPicker element))
                return;

            element.Format = GetFormat(element.Time);
            _TextField.Text = GetDurationText(element.Time);
        }

        /// <summary>
        /// Zero minutes is tested first. Examples: 2:00 gives "2h", 0:45 gives "45m", 1:30 gives
        /// "1h 30m", and TimeSpan.Zero gives "0h".
        /// </summary>
        string GetDurationText(TimeSpan time)
        {
            if (time.Minutes == 0)
                return time.ToString("h\\h");

            if (time < TimeSpan.FromHours(1))
                return time.ToString("m\\m");

            return time.ToString("h\\h\\ m\\m");
        }

        /// <summary>
        /// Same three cases as GetDurationText, but the minutes-only case is chosen by Hours == 0
        /// rather than by comparing against one hour.
        /// </summary>
        string GetFormat(TimeSpan time)
        {
            if (time.Minutes == 0)
                return "h\\h";

            if (time.Hours == 0)
                return "m\\m";

            return "h\\h\\ m\\m";
        }

        void TextField_Click(object sender, EventArgs e)
        {
            if (!(Element is DurationPicker element))
                return;

            // A new dialog is built on each tap, preset to the current hour and minute; the final
            // true selects 24-hour mode.
            var popUp = new TimePickerDialog(Context, OnTimeSet, element.Time.Hours, element.Time.Minutes, true);
            popUp.Show();
        }

        void OnTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            if (!(Element is DurationPicker element))
                return;

            // Seconds are always zero. Assigning Time raises the property change that refreshes
            // the text.
            element.Time = new TimeSpan(e.HourOfDay, e.Minute, 0);
        }
    }
}
