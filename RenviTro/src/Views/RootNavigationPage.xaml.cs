/*
 * A navigation page that wraps a root page and starts with its own empty resource dictionary.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace RenviTro.Views
{
    public class RootNavigationPage : NavigationPage
    {
        public RootNavigationPage(Page root) : base(root)
        {
            Resources = new ResourceDictionary();
        }
    }
}
