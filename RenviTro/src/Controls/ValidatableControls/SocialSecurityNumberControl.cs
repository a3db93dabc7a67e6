using System.Windows.Input;
using Prism.Mvvm;
using RenviTro.Models.Validation;
using Xamarin.Forms;

namespace RenviTro.Models.Controls
{
	/// <summary>
	/// What SSNEntry shows: the number to check, and whether it is locked. A locked number shows an
	/// edit link (EditButtonText); tapping it unlocks the entry.
	/// </summary>
	public class SocialSecurityNumberControl : BindableBase
	{
		bool _disableSSN;
		string _editButtonText = "Edit";

		public SocialSecurityNumberControl()
		{
			EditTappedCommand = new Command(() => DisableSSN = false);
		}

		public ValidatableObject<string> SocialSecurityNumber { get; set; } = new ValidatableObject<string>();

		public bool DisableSSN
		{
			get => _disableSSN;
			set => SetProperty(ref _disableSSN, value);
		}

		public string EditButtonText
		{
			get => _editButtonText;
			set => SetProperty(ref _editButtonText, value);
		}

		public ICommand EditTappedCommand { get; }
	}
}
