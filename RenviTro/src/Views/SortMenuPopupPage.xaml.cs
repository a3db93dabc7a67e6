/*
 * Sizes a sort-menu popup's padding from the device screen, so its content is inset from the top
 * and bottom while spanning the full width.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortMenuPopupPage : PopupPage
    {

        /// <summary>
        /// Fractions of screen width or height. Each is halved before use, so 0.20 leaves a bottom
        /// inset of one tenth of the screen height, and zero sides give no horizontal inset.
        /// </summary>
        double _leftScale = 0.0;
        double _rightScale = 0.0;
        double _bottomScale = 0.20;
        double _topScale = 0.068;

        public SortMenuPopupPage()
        {
            InitializeComponent();

            // Height and Width come in physical pixels and are divided by Density, so a 1920-pixel-high
            // screen at density 1 gives 192 bottom and 65.28 top padding.
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            var bottomSize = (mainDisplayInfo.Height * _bottomScale) / 2 / mainDisplayInfo.Density;
            var topSize = (mainDisplayInfo.Height * _topScale) / 2 / mainDisplayInfo.Density;
            var leftSize = (mainDisplayInfo.Width * _leftScale) / 2 / mainDisplayInfo.Density;
            var rightSize = (mainDisplayInfo.Width * _rightScale) / 2 / mainDisplayInfo.Density;

            Padding = new Thickness(leftSize, topSize, rightSize, bottomSize);
        }

        /// <summary>
        /// Returning false leaves the back press unhandled by this page, so default back handling
        /// proceeds.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
