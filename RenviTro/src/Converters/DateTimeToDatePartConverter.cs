using System;
using System.Globalization;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Shows one part of a date, chosen by the format string given as the parameter (for example
	/// "ddd" for the week day or "d MMM"); without a parameter the short date. Null shows nothing.
	/// </summary>
	public class DateTimeToDatePartConverter : IValueConverter
	{
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is DateTime date))
			{
				return string.Empty;
			}

			var format = parameter as string;
			return string.IsNullOrEmpty(format) ? date.ToString("d", culture) : date.ToString(format, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// The same date part, in upper case ("MON", "3 JAN").
	/// </summary>
	public class DateTimeToDatePartConverterToUpper : DateTimeToDatePartConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ((string)base.Convert(value, targetType, parameter, culture)).ToUpper(culture);
		}
	}
}
