using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RenviTro.ViewModels;
using RenviTro.Models;
using Anonymous = StaffingAPIConsumer.Anonymous;
using RenviTro.Services;
using Favorite.Platform;
using Favorite.Platform.UI;
using Favorite.Platform.Manager;
using RenviTro.Helpers;
using Plugin.Iconize;
using RenviTro.Controls;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentDetailPage : ContentPage
    {
        /// <summary>
        /// Code-behind only loads the compiled XAML; row commands bind through docsView's
        /// BindingContext because each row's own context is a ProfileDocumentDOM.
        /// </summary>
        public DocumentDetailPage()
        {
            InitializeComponent();
        }
    }
}
