using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;


namespace RenviTro.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderTemplates : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent must run first so the markup's templates exist before lookup.
        /// </summary>
        public OrderTemplates()
        {
            InitializeComponent();
        }
    }
}
