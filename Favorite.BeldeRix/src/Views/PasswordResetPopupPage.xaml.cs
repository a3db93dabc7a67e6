using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordResetPopupPage : PopupPage
    {
        private double _leftRightScale = 0.07;
        private double _BottomScale = 0.18;
        private double _topScale = 0.10;

        public PasswordResetPopupPage()
        {
            InitializeComponent();

            if (DeviceInfo.Idiom.Equals(DeviceIdiom.Tablet))
            {
                // Tablet scales must be set before the padding below reads them.
                _leftRightScale = 0.15;
                _BottomScale = 0.25;
                _topScale = 0.17;
            }

            var main = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
            // Each margin is half the scaled display size in device-independent units; for
            // example, a height of 800 at density 1 with a scale of 0.18 gives a bottom padding of 72.
            var bottomPadding = (main.Height / main.Density * _BottomScale) / 2;
            var topPadding = (main.Height / main.Density * _topScale) / 2;
            var sidePadding = (main.Width / main.Density * _leftRightScale) / 2;
            this.Padding = new Thickness(sidePadding, topPadding, sidePadding, bottomPadding);
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }

    }
}
