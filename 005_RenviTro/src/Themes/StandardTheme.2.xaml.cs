using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardTheme : ResourceDictionary
    {
   
    }
}
