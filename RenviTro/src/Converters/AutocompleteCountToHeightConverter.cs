using System;
using System.Globalization;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Height of an autocomplete list: ItemHeight for each match, at most MaxNumberOfItems rows.
	/// </summary>
	public class AutocompleteCountToHeightConverter : IValueConverter
	{
		public double ItemHeight { get; set; }

		public int MaxNumberOfItems { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var count = value is int n ? n : 0;
			return Math.Min(count, MaxNumberOfItems) * ItemHeight;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
