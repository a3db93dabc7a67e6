/*
 * Code-behind page that loads its compiled XAML layout, then makes the iOS WorksitePicker commit
 * its selection only when the user finishes picking.
 */
using Favorite.BeldeRix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddShiftPage : ContentPage
    {
        public AddShiftPage()
        {
            // Must run before the next line, because WorksitePicker is assigned by the XAML load.
            InitializeComponent();

            // Fix setting picker selections on iOS
            WorksitePicker.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUpdateMode(UpdateMode.WhenFinished);
        }
    }
}
