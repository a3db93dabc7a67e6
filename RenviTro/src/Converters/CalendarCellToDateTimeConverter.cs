using System;
using System.Globalization;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Turns a tapped calendar cell into its date; a cell that is not a date gives null.
	/// </summary>
	public class CalendarCellToDateTimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value as CalendarDateCell)?.Date;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
