using System;
using System.Globalization;
using RenviTro.ViewModels;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Colours a calendar entry by its kind: an availability, an unavailability (negative
	/// availability), or anything else on the calendar (a scheduled shift).
	/// </summary>
	public class CalendarEntryTypeToColorConverter : IValueConverter
	{
		public Color AvailabilityItemColor { get; set; }

		public Color NegativeAvailabilityItemColor { get; set; }

		public Color ScheduleItemColor { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is CalendarPageAvailableItemViewModel availability)
			{
				return availability.NegativeAvailability ? NegativeAvailabilityItemColor : AvailabilityItemColor;
			}

			return ScheduleItemColor;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
