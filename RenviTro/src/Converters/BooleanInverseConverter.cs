using System;
using System.Globalization;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Inverts a bool in both directions; a value that is not a bool counts as false.
	/// </summary>
	public class BooleanInverseConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool b && b);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool b && b);
		}
	}
}
