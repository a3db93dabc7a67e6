using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class MatchingResultsPage : ContentPage
        {
                public MatchingResultsPage()
                {
                        // Must run first: fields for XAML-named elements stay null until this
                        // returns.
                        InitializeComponent();
                }
        }
}
