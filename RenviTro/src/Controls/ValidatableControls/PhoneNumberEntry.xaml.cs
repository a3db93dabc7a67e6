/*
 * Code-behind for a XAML-defined view deriving from ValidatableContentView, whose markup is
 * compiled at build time.
 */
using RenviTro.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Controls.ValidatableControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneNumberEntry : ValidatableContentView
    {
        public PhoneNumberEntry()
        {
            // Builds the child controls from the paired XAML markup.
            InitializeComponent();
        }
    }
}
