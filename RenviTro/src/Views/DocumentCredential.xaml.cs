/*
 * Xamarin.Forms page that builds its compiled XAML layout and keeps the navigation bar visible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentCredential : ContentPage
    {
        public DocumentCredential()
        {
            InitializeComponent();
            // Only has an effect when this page is inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
