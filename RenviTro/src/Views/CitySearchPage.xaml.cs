/*
 * Code-behind for the city search page; it only loads the XAML layout.
 */
using Xamarin.Forms;

namespace RenviTro.Views
{
    public partial class CitySearchPage : ContentPage
    {
        public CitySearchPage()
        {
            InitializeComponent();
        }
    }
}
