/*
 * Resource dictionary of list item templates, filled from compiled XAML when it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionListItemTemplates : ResourceDictionary
    {
        public SelectionListItemTemplates()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
