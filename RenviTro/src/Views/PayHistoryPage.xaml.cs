/*
 * Xamarin.Forms page code-behind whose XAML is compiled at build time; it only loads that markup.
 */
using RenviTro.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayHistoryPage
    {
        public PayHistoryPage()
        {
            // Builds the controls declared in the XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
