/*
 * Defines a Xamarin.Forms page whose content is declared in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttributionsPage : ContentPage
    {
        public AttributionsPage()
        {
            // Loads the XAML-defined content; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
