/*
 * Styles a Telerik calendar on this Xamarin.Forms page once its native control has loaded.
 * Appointments show all-day items below timed ones, with shapes at the top and the all-day
 * indicator on the left. Today's cell gets a light blue, borderless style.
 */
using RenviTro.Controls;
using Favorite.BeldeRix.ViewModels;
using Prism.Mvvm;
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAvailabilityPage : ContentPage
    {
        private AddAvailabilityPageViewModel ViewModel { get; set; }

        /// <summary>
        /// Static, so every page instance assigns this same style object to its calendar.
        /// </summary>
        private static readonly CalendarAppointmentsStyle AppointmentsCellStyle = new CalendarAppointmentsStyle()
        {
            DisplayMode = AppointmentDisplayMode.AllDayBelowTime,
            ShapesVerticalLocation = VerticalLocation.Top,
            AllDayIndicatorLocation = Telerik.XamarinForms.Common.Location.Left,
            AllDayIndicatorPadding = 2,
        };

        public AddAvailabilityPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A sender that is not a RadCalendar is ignored, and nothing gets styled.
        /// </summary>
        private void Calendar_OnNativeControlLoaded(object sender, EventArgs e)
        {
            if (sender is RadCalendar calendar)
            {
                SetAppointmentsStyle(calendar);

                // A new today style is built on each load, so calendars do not share it.
                calendar.TodayCellStyle = new CalendarCellStyle()
                {
                    BackgroundColor = Color.LightBlue,
                    BorderThickness = 0d
                };
            }
        }

        private static void SetAppointmentsStyle(RadCalendar radCalendar1)
        {
            radCalendar1.AppointmentsStyle = AppointmentsCellStyle;
        }
    }
}
