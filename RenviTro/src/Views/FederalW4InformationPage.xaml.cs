/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FederalW4InformationPage : ContentPage
	{
		public FederalW4InformationPage()
		{
			// Loads the XAML layout; must run before any named element is used.
			InitializeComponent();
		}
	}
}
