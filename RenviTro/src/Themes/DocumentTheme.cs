/*
 * Defines a Xamarin.Forms resource dictionary whose XAML is compiled at build time.
 */
namespace RenviTro.Themes {
    /// <summary>
    /// DocumentTheme
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DocumentTheme : global::Xamarin.Forms.ResourceDictionary {
        
        /// <summary>
        /// DocumentTheme Constructor
        /// </summary>
        public DocumentTheme() {
            // Loads the paired XAML's resources into this dictionary when it is constructed.
            this.InitializeComponent();
        }
    }
}
