using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchCriteriaPage : ContentPage
    {
        public SearchCriteriaPage()
        {
            // Builds the markup-defined layout; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
