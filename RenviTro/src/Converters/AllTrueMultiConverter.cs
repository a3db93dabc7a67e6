using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// True only when every bound value is the bool true.
	/// </summary>
	public class AllTrueMultiConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return values != null && values.All(v => v is bool b && b);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
