/*
 * Code-behind for a Xamarin.Forms page whose controls come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageThreadPage : ContentPage
    {
        public MessageThreadPage()
        {
            // Builds the controls declared in XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
