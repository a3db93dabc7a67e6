/*
 * Code-behind that only loads the splash page's XAML layout.
 */
using Xamarin.Forms;

namespace Favorite.BeldeRix.Views
{
	public partial class SplashPage : ContentPage
	{
		public SplashPage()
		{
			InitializeComponent();
		}
	}
}
