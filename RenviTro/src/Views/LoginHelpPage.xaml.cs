/*
 * A Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using global::Xamarin.Forms;
using global::Xamarin.Forms.Xaml;

namespace RenviTro.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoginHelpPage : global::Xamarin.Forms.ContentPage {
        public LoginHelpPage() {
            // Builds the controls declared in the page's XAML, so this must run before using them.
            InitializeComponent();
        }
    }
}
