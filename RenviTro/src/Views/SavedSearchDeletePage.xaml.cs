/*
 * Code-behind for a XAML page compiled at build time; its constructor only loads the layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedSearchDeletePage : ContentPage
    {
        public SavedSearchDeletePage()
        {
            InitializeComponent();
        }
    }
}
