/*
 * A Xamarin.Forms page whose layout is compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MealBreakPage : ContentPage
    {
        public MealBreakPage()
        {
            // Builds the XAML-defined controls before they are used.
            InitializeComponent();
        }
    }
}
