/*
 * Code-behind for a compiled-XAML calendar page whose only runtime behavior restyles today's cell
 * once the native calendar control has loaded.
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TraditionalCalendarPage : ContentPage
	{
		public TraditionalCalendarPage()
		{
			InitializeComponent();
		}

		void Calendar_OnNativeControlLoaded(object sender, EventArgs e)
		{
			// The pattern match leaves any sender that is not a RadCalendar untouched.
			if(sender is RadCalendar cal)
			{
				// This gives today's cell a light blue background with no border.
				cal.TodayCellStyle= new CalendarCellStyle {
					BackgroundColor = Color.LightBlue,
					BorderThickness = 0
				};
			}
		}
	}
}
