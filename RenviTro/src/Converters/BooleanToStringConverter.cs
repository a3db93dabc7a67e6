using System;
using System.Globalization;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Shows a bool as one of two texts given as the parameter "TrueText;FalseText", for example
	/// 'Yes;No'. Without a parameter the bool's own text is shown; null shows nothing.
	/// </summary>
	public class BooleanToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is bool b))
			{
				return string.Empty;
			}

			var texts = (parameter as string)?.Split(';');
			if (texts == null || texts.Length < 2)
			{
				return b.ToString();
			}

			return b ? texts[0] : texts[1];
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var texts = (parameter as string)?.Split(';');
			if (texts == null || texts.Length < 2)
			{
				return bool.TryParse(value as string, out var result) && result;
			}

			return string.Equals(value as string, texts[0], StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
