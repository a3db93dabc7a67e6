/*
 * Repeats the border settings of ExtendedEntry, with the same defaults, on a Picker, which cannot
 * inherit them, and adds the name of an image. These BindableProperty objects belong to
 * ExtendedPicker, so a style setter or binding that names the properties of ExtendedEntry does not
 * apply here.
 */
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    /// <summary>
    /// Picker with the same optional border as ExtendedEntry, plus an optional image (a drawable
    /// name) drawn over it.
    /// </summary>
    public class ExtendedPicker : Picker
    {
        public static readonly BindableProperty DisplayBorderProperty =
            BindableProperty.Create(nameof(DisplayBorder), typeof(bool), typeof(ExtendedPicker), true);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedPicker), Color.Gray);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(ExtendedPicker), 1);

        public static readonly BindableProperty BorderCornerRadiusProperty =
            BindableProperty.Create(nameof(BorderCornerRadius), typeof(int), typeof(ExtendedPicker), 0);

        /// <summary>
        /// Null by default, meaning no image. DrawableHelpers.GetDrawableForImage drops any
        /// extension, so "arrow.png" looks up the drawable "arrow", and it returns null when the
        /// app has no drawable of that name.
        /// </summary>
        public static readonly BindableProperty PickerImageProperty =
            BindableProperty.Create(nameof(PickerImage), typeof(string), typeof(ExtendedPicker), null);

        public bool DisplayBorder
        {
            get { return (bool)GetValue(DisplayBorderProperty); }
            set { SetValue(DisplayBorderProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public int BorderCornerRadius
        {
            get { return (int)GetValue(BorderCornerRadiusProperty); }
            set { SetValue(BorderCornerRadiusProperty, value); }
        }

        public string PickerImage
        {
            get { return (string)GetValue(PickerImageProperty); }
            set { SetValue(PickerImageProperty, value); }
        }
    }
}
