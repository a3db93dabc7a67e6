/*
 * Declares the border settings of a text entry as bindable properties with defaults: a shown
 * border, grey, one unit wide, with square corners. ExtendedDatePicker derives from this class, so
 * the date field carries the same border settings.
 */
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    /// <summary>
    /// Entry with an optional drawn border in place of the platform's underline. The renderer
    /// reads the border settings once when attached; only BorderColor follows later changes.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty DisplayBorderProperty =
            BindableProperty.Create(nameof(DisplayBorder), typeof(bool), typeof(ExtendedEntry), true);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedEntry), Color.Gray);

        /// <summary>
        /// DrawableHelpers.GetBorderShape returns null for a width of 0 or less, so such a value
        /// leaves no outline once it reaches that helper.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(ExtendedEntry), 1);

        /// <summary>
        /// One radius serves every corner: GetBorderShape copies it into all eight corner radii,
        /// and 0 gives sharp corners.
        /// </summary>
        public static readonly BindableProperty BorderCornerRadiusProperty =
            BindableProperty.Create(nameof(BorderCornerRadius), typeof(int), typeof(ExtendedEntry), 0);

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
    }
}
