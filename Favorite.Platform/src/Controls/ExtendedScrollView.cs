/*
 * Adds one bindable flag, EnableiOSBounceEffect, to the Forms scroll view. It defaults to true,
 * and this class only stores it without reading it.
 */
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    public class ExtendedScrollView : ScrollView
    {
        public static readonly BindableProperty EnableiOSBounceEffectProperty =
            BindableProperty.Create(nameof(EnableiOSBounceEffect), typeof(bool), typeof(ExtendedScrollView), true);

        public bool EnableiOSBounceEffect
        {
            get { return (bool)GetValue(EnableiOSBounceEffectProperty); }
            set { SetValue(EnableiOSBounceEffectProperty, value); }
        }
    }
}
