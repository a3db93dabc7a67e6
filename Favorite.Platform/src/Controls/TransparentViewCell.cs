/*
 * A view cell with two bindable settings: RippleOnTap, which defaults to false, and
 * iOSRippleColor, which defaults to Color.Default. The class only stores them and applies no tap
 * or color behavior itself.
 */
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    public class TransparentViewCell : ViewCell
    {
        public static readonly BindableProperty iOSRippleColorProperty =
            BindableProperty.Create(nameof(iOSRippleColor), typeof(Color), typeof(ExtendedListView), Color.Default);

        public static readonly BindableProperty RippleOnTapProperty =
            BindableProperty.Create(nameof(RippleOnTap), typeof(bool), typeof(TransparentViewCell), false);

        public bool RippleOnTap
        {
            get { return (bool)GetValue(RippleOnTapProperty); }
            set { SetValue(RippleOnTapProperty, value); }
        }

        public Color iOSRippleColor
        {
            get { return (Color)GetValue(iOSRippleColorProperty); }
            set { SetValue(iOSRippleColorProperty, value); }
        }
    }
}
