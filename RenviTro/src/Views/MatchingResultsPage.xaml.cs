using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class MatchingResultsPage : ContentPage
        {
                // The code-built InitializeComponent (.2) asks for these group headers by name;
                // they are built in .3 and .9.
                private object LoadMatchesGroupHeaderTemplate() => MatchesGroupHeaderTemplate.CreateContent();
                private object LoadListGroupHeaderTemplate() => CreateMatchHeaderTemplate().CreateContent();
        }
}
