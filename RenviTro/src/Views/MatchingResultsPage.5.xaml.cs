using Xamarin.Forms;

namespace RenviTro.Views
{
    public partial class MatchingResultsPage : ContentPage
    {
    }
}
