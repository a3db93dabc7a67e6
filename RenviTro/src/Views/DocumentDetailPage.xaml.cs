/*
 * Code-behind for a compiled XAML page that only builds its markup-defined layout.
 */
using Favorite.Platform.Controls;
using RenviTro.Controls;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentDetailPage : ContentPage
    {
        public DocumentDetailPage()
        {
            // Creates the XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
