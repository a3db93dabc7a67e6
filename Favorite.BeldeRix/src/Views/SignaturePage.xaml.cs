/*
 * Keeps a signature page's layout in step with a persisted setting that chooses between typed-name
 * mode and drawn-signature mode. On appearing it copies that setting into the view model, then
 * sets the meal list's direction and the screen orientation to match. Binding a view model hands
 * it two delegates: one that reads the signature image bytes and one that switches mode. Switching
 * saves the setting only when it changes, then applies the same layout.
 */
using Favorite.BeldeRix.ViewModels;
using RenviTro.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage
    {
        private SignaturePageViewModel ViewModel => (SignaturePageViewModel)BindingContext;
        private ILayoutPersistence SettingService { get; }
        public SignaturePage(ILayoutPersistence settingService)
        {
            InitializeComponent();
            this.SettingService = settingService;
        }
        protected override void OnAppearing()
        {
            if (ViewModel is null)
            {
                return;
            }
            // The signature view spans 1 row when meal breaks are enabled and 2 otherwise.
            var rowIndex = (ViewModel.IsMealBreaksEnabled ? 1 : 2);
            Grid.SetRowSpan(this.SignView, rowIndex);
            if (SettingService.SupervisorSignatureUI.IsTextToSignatureMode)
            {
                ViewModel.IsTextToSignatureMode = true;
                SetMealCollection(true);
                base.SetPortraitOrientation();
            }
            else
            {
                ViewModel.IsTextToSignatureMode = false;
                SetMealCollection(false);
                base.SetLandscapeOrientation();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel is null)
            {
                return;
            }
            // These delegates are reassigned on each new binding context, so the view model can
            // capture the image or switch modes without holding the page.
            ViewModel.GetSignatureImageBytes = GetImageData;
            ViewModel.ToggleViewFunc = ToggleView;
        }

        private async Task<byte[]> GetImageData()
        {
            return await SignView.GetImageData();
        }

        private void ToggleView(bool isSignatureNameMode)
        {
            // The setting is written and persisted only on an actual change; layout and
            // orientation are still reapplied every time.
            if (SettingService.SupervisorSignatureUI.IsTextToSignatureMode != isSignatureNameMode)
            {
                SettingService.SupervisorSignatureUI.IsTextToSignatureMode = isSignatureNameMode;
                SettingService.PersistMe();
            }
            SetMealCollection(isSignatureNameMode);
            if (isSignatureNameMode)
            {
                base.SetPortraitOrientation();
            }
            else
            {
                base.SetLandscapeOrientation();
            }
        }
        /// <summary>
        /// Callers pass the typed-name mode flag: true stacks meals vertically for portrait, false
        /// lays them out horizontally for landscape.
        /// </summary>
        private void SetMealCollection(bool isPortrait)
        {
            var mealCollection = this.mealCollectionView;
            if (mealCollection is null)
            {
                return;
            }
            if (isPortrait)
            {
                mealCollection.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 5 };
            }
            else
            {
                mealCollection.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 5 };
            }

        }
    }
}
