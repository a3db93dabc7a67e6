using System;
using System.Globalization;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Turns the selection event of an autocomplete suggestion list into the chosen data item:
	/// the selected item of an ItemSelected event, or the tapped item of an ItemTapped event.
	/// </summary>
	public class AutocompleteItemSelectedToDataItemConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is SelectedItemChangedEventArgs selected)
			{
				return selected.SelectedItem;
			}

			return (value as ItemTappedEventArgs)?.Item;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
