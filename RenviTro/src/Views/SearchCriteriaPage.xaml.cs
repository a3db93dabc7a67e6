/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchCriteriaPage : ContentPage
    {
        public SearchCriteriaPage()
        {
            // Creates the XAML-declared controls; they must exist before any access.
            InitializeComponent();
        }
    }
}
