/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentBankingElectionPage : ContentPage
    {
        public PaymentBankingElectionPage()
        {
            // Builds the XAML-declared controls, which must happen before any named element is
            // used.
            InitializeComponent();
        }
    }
}
