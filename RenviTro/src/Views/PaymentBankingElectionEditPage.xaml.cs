/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentBankingElectionEditPage : ContentPage
    {
        public PaymentBankingElectionEditPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
