using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace RenviTro.Converters
{
	/// <summary>
	/// Shows image bytes (for example a contact photo) as an image; no bytes give no image.
	/// </summary>
	public class ByteArrayImageSourceConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is byte[] bytes) || bytes.Length == 0)
			{
				return null;
			}

			return ImageSource.FromStream(() => new MemoryStream(bytes));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
