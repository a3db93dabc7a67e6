/*
 * Shows a signature view and sets screen orientation by mode: portrait for text-to-signature,
 * landscape otherwise. When a view model is bound, the page gives it two delegates, one reading
 * the drawn image bytes from the signature view and one switching mode. The mode lives in the
 * layout persistence service and is reapplied on each appearance.
 */
using System;
using System.Threading.Tasks;
using Favorite.Platform.Controls;
using Favorite.BeldeRix.ViewModels;
using RenviTro.Services;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileSignaturePage : OrientationPage
    {
        private ProfileSignaturePageViewModel ViewModel => (ProfileSignaturePageViewModel)BindingContext;

        private ILayoutPersistence SettingService { get; }

        public ProfileSignaturePage(ILayoutPersistence settingService)
        {
            InitializeComponent();
            SettingService = settingService;
        }

        protected override void OnAppearing()
        {
            if (ViewModel is null)
            {
                return;
            }

            // The stored setting, not the view model's current value, decides the mode and
            // orientation each time the page appears.
            if (SettingService.ProfileSignatureUI.IsTextToSignatureMode)
            {
                ViewModel.IsTextToSignatureMode = true;
                SetPortraitOrientation();
            }
            else
            {
                ViewModel.IsTextToSignatureMode = false;
                SetLandscapeOrientation();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel is null)
            {
                return;
            }

            // These are set again on every binding context change, so a newly bound view model
            // gets delegates tied to this page.
            ViewModel.GetSignatureImageBytes = GetImageData;
            ViewModel.ToggleViewFunc = ToggleView;
        }

        private async Task<byte[]> GetImageData()
        {
            return await SignView.GetImageData();
        }

        private void ToggleView(bool isSignatureNameMode)
        {
            // The setting is written and persisted only when the mode actually changes, but
            // orientation is applied on every call.
            if (SettingService.ProfileSignatureUI.IsTextToSignatureMode != isSignatureNameMode)
            {
                SettingService.ProfileSignatureUI.IsTextToSignatureMode = isSignatureNameMode;
                SettingService.PersistMe();
            }

            if (isSignatureNameMode)
            {
                SetPortraitOrientation();
            }
            else
            {
                SetLandscapeOrientation();
            }
        }
    }
}
