using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderTemplates : ResourceDictionary
    {
        public OrderTemplates()
        {
            // Loads the XAML entries; without it, lookups of OrderItemTemplate find nothing.
            InitializeComponent();
        }
    }
}
