/*
 * Drives a popup that requests a password reset for an entered email. Submit is enabled only while
 * Email holds non-whitespace text. It checks connectivity, runs the reset call behind a progress
 * dialog and shows the resulting message. The popup closes by back navigation only when the call
 * reported success.
 */
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;

namespace Favorite.BeldeRix.ViewModels
{
	public class PasswordResetPopupPageViewModel : BaseViewModel
	{
		#region Fields

		private string email;

		#endregion

		#region Constructor

		public PasswordResetPopupPageViewModel(IDialogService dialogService,
											   INavigationService navigationService,
											   ILoginService loginService,
											   IConnectivityService connectivityService)
			: base(dialogService, connectivityService)
		{
			NavigationService = navigationService;
			LoginService = loginService;
		}

		#endregion

		#region Parameters

		private INavigationService NavigationService { get; }
		protected internal ILoginService LoginService { get; }

		#endregion

		#region Commands

		/// <summary>
		/// ObservesProperty re-queries CanSubmit whenever Email raises a change, so typing into the
		/// field enables or disables Submit.
		/// </summary>
		public DelegateCommand SubmitCommand =>
			new DelegateCommand(SubmitPasswordReset, CanSubmit)
				.ObservesProperty(() => Email);

		public DelegateCommand CloseModalCommand =>
			new DelegateCommand(CloseModal);

		#endregion

		#region Accessors

		public string Email
		{
			get => email;
			set => SetProperty(ref email, value);
		}

		#endregion

		#region Function

		private void CloseModal()
		{
			NavigationService.GoBackAsync();
		}

		private bool CanSubmit()
		{
			return !string.IsNullOrWhiteSpace(Email);
		}

		private async void SubmitPasswordReset()
		{
			if (ConnectivityService.CheckForConnection())
			{
				var result = await RunTaskWithProgressDialog(PasswordResetAsync, "Requesting password reset.....");

				// The alert is shown for both outcomes, so a failed request leaves the user on the
				// popup after reading the message.
				await DialogService.AlertAsync(result.Message, result.Title, "Ok");

				if (result.Success)
				{
					this.CloseModal();
				}
			}
			else
			{
				await DialogService.AlertAsync("No network connection. Please connect and try again..", "Login Failed", "Ok");
			}
		}

		private async Task<ProgressResult> PasswordResetAsync()
		{
			ApiReturnData<bool> apiResult = await LoginService.PasswordReset(this.Email);

			// The API's Data flag becomes the success flag that SubmitPasswordReset checks, so a
			// false Data keeps the popup open.
			ProgressResult result = new ProgressResult(apiResult.Data, "", apiResult.ErrorMsg);

			return result;
		}

		#endregion
	}
}
