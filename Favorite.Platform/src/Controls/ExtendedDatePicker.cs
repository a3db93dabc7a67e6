using System;
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    /// <summary>
    /// A bordered entry used as a date field: the renderer opens a date dialog limited by
    /// MinimumDate and MaximumDate, starting at SelectedDate or, before any choice, InitialDate.
    /// </summary>
    public class ExtendedDatePicker : ExtendedEntry, IExtendedDatePickerController
    {
        public static readonly BindableProperty InitialDateProperty =
            BindableProperty.Create(nameof(InitialDate), typeof(DateTime), typeof(ExtendedDatePicker), default(DateTime),
                defaultValueCreator: bindable => DateTime.Today);

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(ExtendedDatePicker), null, BindingMode.TwoWay);

        public static readonly BindableProperty MinimumDateProperty =
            BindableProperty.Create(nameof(MinimumDate), typeof(DateTime?), typeof(ExtendedDatePicker), null);

        public static readonly BindableProperty MaximumDateProperty =
            BindableProperty.Create(nameof(MaximumDate), typeof(DateTime?), typeof(ExtendedDatePicker), null);

        /// <summary>
        /// Raised after the user confirms a date; SelectedDate already holds it.
        /// </summary>
        public event EventHandler DateSelected;

        public DateTime InitialDate
        {
            get { return (DateTime)GetValue(InitialDateProperty); }
            set { SetValue(InitialDateProperty, value); }
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public DateTime? MinimumDate
        {
            get { return (DateTime?)GetValue(MinimumDateProperty); }
            set { SetValue(MinimumDateProperty, value); }
        }

        public DateTime? MaximumDate
        {
            get { return (DateTime?)GetValue(MaximumDateProperty); }
            set { SetValue(MaximumDateProperty, value); }
        }

        public void SendDateSelected()
        {
            DateSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
