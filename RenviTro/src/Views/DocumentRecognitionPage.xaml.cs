/*
 * Code-behind for a Xamarin.Forms content page whose layout is compiled from XAML; the constructor
 * holds no logic of its own.
 */
using Acr.UserDialogs;
using RenviTro.Helpers;
using RenviTro.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentRecognitionPage : ContentPage
    {
        public DocumentRecognitionPage()
        {
            // Builds the controls declared in XAML; any code that uses them must come after this
            // call.
            InitializeComponent();
        }
    }
}
