/*
 * Pads this popup page by a share of the main screen's size in device-independent units, using
 * larger shares on tablets, and lets the back button close it.
 */
using System.CodeDom.Compiler;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientDetailsPopupPage : PopupPage
    {
        /// <summary>
        /// Fraction of screen width used as horizontal padding in total, split equally between left
        /// and right.
        /// </summary>
        private double _leftRightScale = .08;
        private double _topBottomScale = .15;

        public ClientDetailsPopupPage()
        {
            InitializeComponent();

            // Adjust padding scale for tablets
            if (DeviceInfo.Idiom.Equals(DeviceIdiom.Tablet))
            {
                _leftRightScale = .15;
                _topBottomScale = .25;
            }

            // Get device screen dimensions
            var displayInfo = DeviceDisplay.MainDisplayInfo;

            // Calculate popup padding
            var topbottomPadding = displayInfo.Height / displayInfo.Density * _topBottomScale / 2;
            // For example, a 1080-pixel-wide screen at density 3 is 360 units, so 360 × .08 / 2
            // gives 14.4 units per side.
            var leftrightPadding = displayInfo.Width / displayInfo.Density * _leftRightScale / 2;

            Padding = new Thickness(leftrightPadding, topbottomPadding);
        }

        #region Back Button Override

        /// <summary>
        /// Method lets the device back button close the popup
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the press unhandled, so the default back handling goes ahead.
            return false;
        }

        #endregion
    }
}
