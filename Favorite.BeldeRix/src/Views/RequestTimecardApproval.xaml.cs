/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML compiled at build time; its
 * only code builds that layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Favorite.BeldeRix.ViewModels;
using RenviTro.Converters;
using RenviTro.Behaviors;
using RenviTro.Themes;
using Telerik.XamarinForms.Input;
using Prism.Behaviors;
using Rg.Plugins.Popup.Pages;
using RenviTro.Models;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestTimecardApproval : ContentPage
    {
        public RequestTimecardApproval()
        {
            // Without this generated call the page stays empty and any x:Name fields from the XAML
            // remain null.
            InitializeComponent();
        }
    }
}
