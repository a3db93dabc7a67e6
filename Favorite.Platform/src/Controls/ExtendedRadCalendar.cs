/*
 * Subclasses the Telerik RadCalendar and adds three bindable switches: hiding the title, showing
 * month-change buttons and disabling swipe-to-change-month. All three default to false. The class
 * only stores these values and never reads them, so any effect on the calendar depends on code
 * that inspects these properties.
 */
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    public class ExtendedRadCalendar : RadCalendar
    {
        public static readonly BindableProperty HideCalendarTitleProperty =
            BindableProperty.Create(nameof(HideCalendarTitle), typeof(bool), typeof(ExtendedRadCalendar), false);

        public static readonly BindableProperty ShowChangeMonthButtonsProperty =
            BindableProperty.Create(nameof(ShowChangeMonthButtons), typeof(bool), typeof(ExtendedRadCalendar), false);

        public static readonly BindableProperty DisableSwipeToChangeMonthProperty =
            BindableProperty.Create(nameof(DisableSwipeToChangeMonth), typeof(bool), typeof(ExtendedRadCalendar), false);

        public bool HideCalendarTitle
        {
            get { return (bool)GetValue(HideCalendarTitleProperty); }
            set { SetValue(HideCalendarTitleProperty, value); }
        }

        public bool ShowChangeMonthButtons
        {
            get { return (bool)GetValue(ShowChangeMonthButtonsProperty); }
            set { SetValue(ShowChangeMonthButtonsProperty, value); }
        }

        public bool DisableSwipeToChangeMonth
        {
            get { return (bool)GetValue(DisableSwipeToChangeMonthProperty); }
            set { SetValue(DisableSwipeToChangeMonthProperty, value); }
        }
    }
}
