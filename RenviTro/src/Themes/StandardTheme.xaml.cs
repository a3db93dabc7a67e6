/*
 * Backs a XAML-defined resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardTheme : ResourceDictionary
    {
        public StandardTheme()
        {
            // Loads the markup's resources into this dictionary.
            InitializeComponent();
        }
    }
}
