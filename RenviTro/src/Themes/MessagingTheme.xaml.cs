/*
 * Xamarin.Forms resource dictionary whose entries come from its paired XAML, compiled at build
 * time.
 */
namespace RenviTro.Themes
{
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class MessagingTheme : global::Xamarin.Forms.ResourceDictionary
	{
		public MessagingTheme()
		{
			// Loads the entries declared in the XAML, without which this dictionary adds none.
			InitializeComponent();
		}
	}
}
