/*
 * Code-behind for a XAML view compiled at build time and derived from ValidatableContentView.
 */
using Xamarin.Forms.Xaml;

namespace RenviTro.Controls.ValidatableControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZipCodeEntry : ValidatableContentView
    {
        public ZipCodeEntry()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
