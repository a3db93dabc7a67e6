/*
 * Backs a page where the user signs a pending timecard's attestation. On forward navigation it
 * takes the timecard from the navigation parameters and shows its attestation statement, leaving
 * the page with an alert if either is missing. Continue is enabled only when the signature pad
 * reports a signature and the attestation toggle is on; IsSigned's setter and the agree command
 * both recompute CanContinueExecute. The view supplies GetSignatureImageBytes and ToggleViewFunc.
 * The captured bytes are stored on the timecard's attestation before navigating to the approval
 * request.
 */
using Favorite.BeldeRix.Extensions;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Favorite.BeldeRix.ViewModels
{
	public class ProfileSignaturePageViewModel : BaseViewModel
	{
		#region Fields

		private bool isSigned;
		private bool isAttestationAgreed;
		private string attestationStatement;
		private bool isTextToSignatureMode;
		private bool canContinueExecute;

		#endregion

		#region Constructor

		public ProfileSignaturePageViewModel(INavigationService navigationService, IDialogService dialogService) : base(dialogService)
		{
			NavigationService = navigationService;

			// ObservesCanExecute ties enablement directly to CanContinueExecute, so assigning that
			// property is what enables or disables Continue.
			ContinueCommand = new DelegateCommand(ContinueCommandExecute).ObservesCanExecute(() => CanContinueExecute);
			BackCommand = new DelegateCommand(GoBackExecute);
			IAgreeCommand = new Command(AttestationAgreed);
		}

		#endregion

		#region Parameters

		private INavigationService NavigationService { get; }

		/// <summary>
		/// Assigned by the view and awaited without a null check in ContinueCommandExecute, so it
		/// must be set before Continue can run.
		/// </summary>
		public Func<Task<byte[]>> GetSignatureImageBytes { get; set; }
		public Action<bool> ToggleViewFunc { get; internal set; }
		private PendingTimecard CurrentTimecard { get; set; }

		#endregion

		#region Commands

		public ICommand ContinueCommand { get; set; }
		public ICommand BackCommand { get; set; }
		public ICommand IAgreeCommand { get; set; }

		#endregion

		#region Accessors

		public bool IsSigned
		{
			get => isSigned;
			set
			{
				// Returning early on an unchanged value avoids recomputing Continue's state on
				// redundant pad notifications.
				if (isSigned == value)
				{
					return;
				}

				SetProperty(ref isSigned, value);

				ValidateSignaturePad(value);
			}
		}

		public bool IsAttestationAgreed
		{ 
			get => isAttestationAgreed;
			set => SetProperty(ref isAttestationAgreed, value);
		}

		public string AttestationStatement
		{
			get => attestationStatement;
			set => SetProperty(ref attestationStatement, value);
		}

		public bool IsTextToSignatureMode
		{
			get => isTextToSignatureMode;
			set
			{
				if (isTextToSignatureMode == value)
				{
					return;
				}

				SetProperty(ref isTextToSignatureMode, value);
				// The view callback runs after the field changes, so the view can switch its
				// layout to the new mode; it must be assigned before the mode is changed.
				ToggleViewFunc.Invoke(value);
			}
		}

		public bool CanContinueExecute
		{
			get => canContinueExecute;
			set => SetProperty(ref canContinueExecute, value);
		}

		#endregion

		#region Functions

		public override async Task OnNavigatedTo(INavigationParameters parameters)
		{
			// Returning from a later page keeps the already loaded timecard and statement
			// untouched.
			if (parameters.GetNavigationMode() == NavigationMode.Back)
			{
				return;
			}

			if (!parameters.ContainsKey(RenviTro.Constants.TimecardKey))
			{
				await DialogService.AlertAsync("A timecard must be selected for signing.", "Missing Timecard", "Ok");
				await NavigationService.NavigateToCalendarPage();
				return;
			}

			CurrentTimecard = parameters[RenviTro.Constants.TimecardKey] as PendingTimecard;
			AttestationStatement = CurrentTimecard.Attestation?.AttestationStatement;

			if (string.IsNullOrWhiteSpace(AttestationStatement))
			{
				await DialogService.AlertAsync("Missing Attestation Statement." + Environment.NewLine + "Call Customer Service.", "Error Attestation", "Ok");
				// Leaves the page, because a timecard without a statement cannot be attested here.
				BackCommand.Execute(null);
			}
		}

		private void GoBackExecute()
		{
			_ = NavigationService.GoBackAsync();
		}

		private async void ContinueCommandExecute()
		{
			byte[] bytes = await GetSignatureImageBytes();

			// A null or empty array means no image was extracted; the user stays on the page and
			// can try again.
			if (bytes == null || (bytes != null && bytes.Length == 0))
			{
				await DialogService.AlertAsync("Signature could not be extracted this time." + Environment.NewLine + "Please try it later.", "Error Signature", "Ok");
				return;
			}
			
			CurrentTimecard.Attestation.SetProfileSignature(bytes);
			await NavigationService.NavigateToRequestTimecardApproval(CurrentTimecard);
		}

		private void ValidateSignaturePad(bool isSigned)
		{
			// Continue needs both conditions, e.g. signed true with agreement false yields false.
			CanContinueExecute = isSigned && IsAttestationAgreed;
		}

		private void AttestationAgreed()
		{
			// The command toggles agreement, so a second tap withdraws it; Continue's state is
			// then recomputed with the current signature flag.
			IsAttestationAgreed = !IsAttestationAgreed;
			ValidateSignaturePad(IsSigned);
		}

		#endregion
	}
}
