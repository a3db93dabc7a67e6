using System;
using System.Globalization;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Binds an enum to an index (a picker's SelectedIndex): the enum's number one way, the enum
	/// member of that number back.
	/// </summary>
	public class IntToEnumConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Enum)
			{
				return System.Convert.ToInt32(value, culture);
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
			if (value is int index && enumType.IsEnum)
			{
				return Enum.ToObject(enumType, index);
			}

			return value;
		}
	}
}
