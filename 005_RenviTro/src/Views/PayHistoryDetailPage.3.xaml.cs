using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayHistoryDetailPage : ContentPage
    {
    }
}
