using RenviTro.Helpers.Common;
using RenviTro.Models;
using RenviTro.Models.Validation;
using RenviTro.Resources;
using Prism.Navigation;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentDetailPage : ContentPage
	{
        public DocumentDetailPage()
        {
            // Builds the compiled XAML tree; bindings are checked against
            // DocumentDetailPageViewModel, and no binding context is set here.
            InitializeComponent();
        }
    }
}
