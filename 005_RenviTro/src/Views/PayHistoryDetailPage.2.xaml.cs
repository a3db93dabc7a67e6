using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RenviTro.Dtos;
using RenviTro.Controls;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayHistoryDetailPage : ContentPage
    {
        public PayHistoryDetailPage ()
        {
            // Loads the XAML layout; the view model bound as x:DataType is not set here.
            InitializeComponent ();
        }
    }
}
