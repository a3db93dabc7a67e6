/*
 * Turns an ExtendedEntry-style text field into a date selector. The field is made non-focusable,
 * and a tap opens a DatePickerDialog preset to SelectedDate or InitialDate and limited by
 * MinimumDate and MaximumDate. A chosen date is stored in SelectedDate, and SendDateSelected is
 * then called on the element. The datePickerIsDisplayed flag is set when the dialog is shown and
 * cleared by its dismiss event; while it is set, further taps are ignored. The dialog is built
 * when the element is first attached and released when the element is removed.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Views;
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Favorite.Droid.Renderers
{
    public class ExtendedDatePickerRenderer : ExtendedEntryRenderer
    {
        /// <summary>
        /// Built by CreateDatePicker and set to null by DisposeDatePicker.
        /// </summary>
        DatePickerDialog datePicker;
        bool datePickerIsDisplayed;

        public ExtendedDatePickerRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Only a first attach sets things up; replacing one element with another takes neither
            // branch.
            if (e.NewElement != null && e.OldElement == null)
            {
                // Keeps the keyboard from opening, so a tap only shows the dialog.
                Control.Focusable = false;
                CreateDatePicker();
                Control.Click += DisplayDatePicker;
            }

            if (e.NewElement == null && e.OldElement != null)
            {
                DisposeDatePicker();
                Control.Click -= DisplayDatePicker;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName.Equals(nameof(ExtendedDatePicker.MinimumDate)))
            {
                SetMinimumDate();
            }

            if (e.PropertyName.Equals(nameof(ExtendedDatePicker.MaximumDate)))
            {
                SetMaximumDate();
            }
        }

        /// <summary>
        /// Unhooks the dialog's callbacks before dropping the reference, so a released dialog can
        /// no longer write to the element.
        /// </summary>
        private void DisposeDatePicker()
        {
            datePicker.DateSet -= HandleDateSelected;
            datePicker.DismissEvent -= HandleDatePickerDismissed;
            datePicker = null;
        }

        private void DisplayDatePicker(object sender, EventArgs e)
        {
            if (!datePickerIsDisplayed)
            {
                var elementController = Element as ExtendedDatePicker;
                if (elementController != null)
                {
                    datePickerIsDisplayed = true;
                    // Rebuilds the dialog if it was released earlier.
                    if (datePicker == null)
                    {
                        CreateDatePicker();
                    }

                    // SelectedDate is nullable; until a date has been chosen, the dialog opens on
                    // InitialDate.
                    UpdateSelectedDateForPicker(elementController.SelectedDate ?? elementController.InitialDate);

                    datePicker.Show();
                }
            }
        }

        private void HandleDateSelected(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            var formsElement = Element as ExtendedDatePicker;
            if (formsElement != null)
            {
                // The dialog's date becomes the element's value before the element is notified.
                formsElement.SelectedDate = e.Date;
                ((IExtendedDatePickerController)Element)?.SendDateSelected();
            }

        }

        private void HandleDatePickerDismissed(object sender, EventArgs e)
        {
            // Fires whenever the dialog closes, whether a date was picked or not, so the next tap
            // can open it again.
            datePickerIsDisplayed = false;
        }

        private void UpdateSelectedDateForPicker(DateTime date)
        {
            if (datePicker != null)
                datePicker.DatePicker.DateTime = date;
        }

        private void CreateDatePicker()
        {
            var element = Element as ExtendedDatePicker;
            if (element != null)
            {
                // Android months are zero-based, so 15 March is passed as (year, 2, 15).
                datePicker = new DatePickerDialog(Context, HandleDateSelected, element.InitialDate.Year, element.InitialDate.Month - 1, element.InitialDate.Day);
                datePicker.DatePicker.HapticFeedbackEnabled = false;
                datePicker.DismissEvent += HandleDatePickerDismissed;

                // Limits are applied right after creation because the property-change path skips
                // them while datePicker is null.
                SetMinimumDate();
                SetMaximumDate();
            }
        }

        /// <summary>
        /// The picker takes milliseconds since the Unix epoch in UTC; for example, 2 January 1970
        /// 00:00 UTC becomes 86,400,000. A null MinimumDate leaves the current limit unchanged.
        /// </summary>
        private void SetMinimumDate()
        {
            if (datePicker != null)
            {
                var element = Element as ExtendedDatePicker;
                if (element != null)
                {
                    if (element.MinimumDate.HasValue)
                        datePicker.DatePicker.MinDate = (long)(element.MinimumDate.Value.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
                }
            }
        }

        /// <summary>
        /// Same conversion as SetMinimumDate, applied to the upper limit.
        /// </summary>
        private void SetMaximumDate()
        {
            if (datePicker != null)
            {
                var element = Element as ExtendedDatePicker;
                if (element != null)
                {
                    if (element.MaximumDate.HasValue)
                        datePicker.DatePicker.MaxDate = (long)(element.MaximumDate.Value.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
                }
            }
        }
    }
}
