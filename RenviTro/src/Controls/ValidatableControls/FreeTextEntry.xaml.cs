/*
 * An entry for free text: InitializeComponent builds the compiled XAML layout, and IsPassword is
 * one more bindable flag beside the validatable entry properties inherited from the base class.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Controls.ValidatableControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FreeTextEntry : ValidatableContentView
	{
		/// <summary>
		/// Hides the typed characters, for passwords.
		/// </summary>
		public static readonly BindableProperty IsPasswordProperty =
			BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(FreeTextEntry), false);

		public bool IsPassword
		{
			get { return (bool)GetValue(IsPasswordProperty); }
			set { SetValue(IsPasswordProperty, value); }
		}

		public FreeTextEntry()
		{
			InitializeComponent();
		}
	}
}
