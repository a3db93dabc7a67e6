using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayHistoryDetailPage : ContentPage
    {
        public PayHistoryDetailPage()
        {
            // Builds the layout from markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
