using System;
using System.Globalization;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Shows a payment election's type number as text. Type 1 is direct deposit, the one type the
	/// edit page offers; another number is shown as it is.
	/// </summary>
	public class BankingPaymentTypeToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int type)
			{
				return type == 1 ? "Direct Deposit" : type.ToString(culture);
			}

			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
