/*
 * Page code-behind whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PasswordChange : ContentPage
	{
		public PasswordChange ()
		{
			// Builds the controls declared in XAML before the page is used.
			InitializeComponent ();
		}
	}
}
