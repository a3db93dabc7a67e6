/*
 * A XAML-backed view that holds a SocialSecurityNumberControl model in a bindable property, so
 * pages can bind it.
 */
using RenviTro.Models.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Controls.ValidatableControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SSNEntry : ValidatableContentView
    {
        /// <summary>
        /// The default is null until a binding or setter supplies a model, and the TwoWay default
        /// pushes assignments back to the bound source.
        /// </summary>
        public static readonly BindableProperty SocialSecurityNumberControlProperty =
            BindableProperty.Create(
                "SocialSecurityNumberControl", typeof(SocialSecurityNumberControl), typeof(SSNEntry), null, BindingMode.TwoWay);

        public SocialSecurityNumberControl SocialSecurityNumberControl
        {
            get => (SocialSecurityNumberControl)GetValue(SocialSecurityNumberControlProperty);
            set => SetValue(SocialSecurityNumberControlProperty, value);
        }

        public SSNEntry()
        {
            // Builds the compiled XAML children, which must exist before they are used.
            InitializeComponent();
        }
    }
}
