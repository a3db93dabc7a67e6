/*
 * Backs a Xamarin.Forms resource dictionary whose XAML is compiled at build time.
 */
namespace RenviTro.Themes
{
	using global::Xamarin.Forms;
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ProfileCreationTheme : ResourceDictionary
	{
		public ProfileCreationTheme ()
		{
			// Fills this dictionary with the resources declared in its XAML.
			this.InitializeComponent();
		}
	}
}
