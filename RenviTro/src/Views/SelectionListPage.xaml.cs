/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionListPage : ContentPage
    {
        public SelectionListPage()
		{
            // Builds the XAML-defined content; named elements are unset before this call.
            InitializeComponent();
        }
    }
}
