using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTimecardPage : ContentPage
    {
        public EditTimecardPage()
        {
            // Builds the controls declared in XAML; named elements are null before this.
            InitializeComponent();
        }
    }
}
