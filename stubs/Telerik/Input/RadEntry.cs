// Stand-in for Telerik's RadEntry and BorderStyle (Telerik.XamarinForms.Input), written from the
// app's XAML (ContactsPage: Text, WatermarkText, BorderStyle, FontSize, VerticalTextAlignment, Style):
// a Xamarin.Forms Entry whose watermark is its placeholder.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadEntry : Entry
    {
        public static readonly BindableProperty WatermarkTextProperty =
            BindableProperty.Create(nameof(WatermarkText), typeof(string), typeof(RadEntry), null,
                propertyChanged: (b, o, n) => ((RadEntry)b).Placeholder = (string)n);

        public static readonly BindableProperty BorderStyleProperty =
            BindableProperty.Create(nameof(BorderStyle), typeof(BorderStyle), typeof(RadEntry), null);

        /// <summary>Text shown while the entry is empty.</summary>
        public string WatermarkText
        {
            get => (string)GetValue(WatermarkTextProperty);
            set => SetValue(WatermarkTextProperty, value);
        }

        public BorderStyle BorderStyle
        {
            get => (BorderStyle)GetValue(BorderStyleProperty);
            set => SetValue(BorderStyleProperty, value);
        }
    }

    /// <summary>Border of an input control (a resource such as a transparent border).</summary>
    public class BorderStyle
    {
        public Color BorderColor { get; set; } = Color.Default;
        public Thickness BorderThickness { get; set; }
    }
}
