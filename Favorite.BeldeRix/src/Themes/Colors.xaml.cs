/*
 * Backs a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            // Fills this dictionary with the entries declared in its paired XAML.
            InitializeComponent();
        }
    }
}
