using RenviTro.ViewModels;
using RenviTro.ViewModels.Base;
using Prism.Navigation;
using Menu = RenviTro.Models.Menu;
using Favorite.Platform.Services.Model;
using RenviTro.Helper;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Favorite.Platform;
using Rg.Plugins.Popup.Extensions;

namespace RenviTro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentCredential : ContentPage
	{

		/// <summary>
		/// Code-behind for the documents and credentials page; holds no logic of its own beyond
		/// building the XAML-defined view.
		/// </summary>
		public DocumentCredential()
		{
			// Must run first so the XAML-declared controls exist before any code touches them.
			InitializeComponent();


		}


	}
}
