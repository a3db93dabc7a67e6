/*
 * Code-behind for a page compiled from XAML at build time; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactsPage : ContentPage {

		public ContactsPage ()
		{
			// Builds the elements declared in the XAML.
			this.InitializeComponent ();
		}
	}
}
