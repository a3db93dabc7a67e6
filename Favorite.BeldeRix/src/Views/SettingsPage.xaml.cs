/*
 * Code-behind for a settings page whose XAML is compiled ahead of time.
 */
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : Xamarin.Forms.ContentPage {
        
        public SettingsPage() {
            // Builds the XAML-declared controls.
            this.InitializeComponent();
        }
    }
}
