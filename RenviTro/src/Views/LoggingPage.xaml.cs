/*
 * Declares a Xamarin.Forms content page whose XAML markup is compiled at build time.
 */
namespace RenviTro.Views {
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class LoggingPage : global::Xamarin.Forms.ContentPage {
        public LoggingPage() {
            // Builds the XAML-declared controls; named elements stay unset until this runs.
            this.InitializeComponent();
        }
    }
}
