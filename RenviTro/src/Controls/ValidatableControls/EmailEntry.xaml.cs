/*
 * Code-behind for a validatable content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace RenviTro.Controls.ValidatableControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailEntry : ValidatableContentView
    {
        public EmailEntry()
        {
            // Builds the XAML-declared children; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
