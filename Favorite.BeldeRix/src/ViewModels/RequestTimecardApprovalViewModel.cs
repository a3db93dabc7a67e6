/*
 * Collects a supervisor's first name, last name, title and optional receipt email for a pending
 * timecard, suggesting matches from the worksite's cached supervisor list as the user types. On
 * forward navigation it takes the timecard from the parameters and loads the user and supervisors
 * behind a progress dialog. Sign requires the inherited CanTimecardSubmitExecute flag, three
 * non-blank name fields and, when a receipt is requested, valid addresses. Signing either submits
 * directly when supervisor approval may be bypassed or stores the entered supervisor on the
 * timecard and opens the signature page.
 */
using Favorite.BeldeRix.Extensions;
using RenviTro.Helpers;
using RenviTro.Helpers.Extensions;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Favorite.BeldeRix.ViewModels
{
	public class RequestTimecardApprovalViewModel : TimecardProcessingViewModel
	{
		#region Fields

		/// <summary>
		/// Starts as an empty list so the ShowAutoComplete checks can read Count before any
		/// filtering has run.
		/// </summary>
		private List<SupervisorInfo> availableSupervisors = new List<SupervisorInfo>();
		private string firstName;
		private string lastName;
		private string title;
		private string emailAddress;
		private SupervisorInfo selectedSupervisor;
		private bool emailReceipt;
		private bool showAutoComplete;
		private int numberOfAutocompleteMatches;
		private SupervisorInfoAutocompleteField currentField;

		#endregion

		#region Constructor

		public RequestTimecardApprovalViewModel(
			IErrorService errorService,
			IUserInstanceService userInstanceService,
			ITimecardRepository timecardRepo,
			INavigationService navigationService,
			ICachedDataService cachedDataService,
			ITimecardLogoImageGetter timecardLogoGetter,
			IDialogService dialogService,
			IAppConfigurationSettings appConfiguration,
			IEventAggregator eventAggregator,
			IScheduleRepository scheduleRepository)
			: base(
				timecardRepo,
				cachedDataService,
				userInstanceService,
				appConfiguration,
				timecardLogoGetter,
				errorService,
				navigationService,
				dialogService,
				eventAggregator,
				scheduleRepository)
		{
			// Set true here so that, initially, the form fields alone decide whether Sign is
			// enabled.
			this.CanTimecardSubmitExecute = true;

			// Each observed property re-queries CanSign when it changes, including EmailReceipt
			// and EmailAddress for the optional receipt check.
			this.SignCommand =
				new DelegateCommand(this.NextSteps, this.CanSign)
				.ObservesProperty(() => this.FirstName)
				.ObservesProperty(() => this.LastName)
				.ObservesProperty(() => this.Title)
				.ObservesProperty(() => this.EmailReceipt)
				.ObservesProperty(() => this.EmailAddress)
				.ObservesProperty(() => this.CanTimecardSubmitExecute);

			this.ClearCommand = new DelegateCommand(this.ClearForm);

			// Only hides the suggestion list when a field loses focus; the filtered matches are
			// kept.
			this.FieldLostFocusCommand = new DelegateCommand(() => this.ShowAutoComplete = false);

			this.SupervisorSelectedCommand = new DelegateCommand<SupervisorInfo>(this.SupervisorSelected);
		}

		#endregion

		#region Parameters

		private List<SupervisorInfo> AllSupervisors { get; set; }
		/// <summary>
		/// Set while SupervisorSelected fills the fields, so those assignments neither refilter nor
		/// reopen the suggestions.
		/// </summary>
		private bool IgnoreTextChanges { get; set; }
		private UserInfo UserInfo { get; set; }
		public ICommand ClearCommand { get; set; }
		public ICommand SignCommand { get; set; }
		public ICommand FieldLostFocusCommand { get; set; }
		public ICommand SupervisorSelectedCommand { get; set; }
		public bool IsBypassSupervisorApproval
		{
			get
			{
				// Bypass needs both the user's application setting and the timecard's nullable
				// indicator, with null counting as false; e.g. setting on and indicator null
				// yields false.
				UserInfo userInfo = UserInstance.GetUserInfo();

				if (!userInfo.ApplicationSettings.IsBypassSupervisorApprovalEnabled || CurrentTimecard == null)
				{
					return false;
				}

				return CurrentTimecard?.BypassSupervisorSignatureInd != null && (bool)CurrentTimecard.BypassSupervisorSignatureInd;
			}
		}

		#endregion

		#region Accessors

		public string FirstName
		{
			get => this.firstName;

			set
			{
				// SetProperty returns true only when the value changed, so suggestions are
				// recomputed only on a real edit that is not a programmatic fill.
				if (this.SetProperty(ref this.firstName, value) && !this.IgnoreTextChanges)
				{
					this.CurrentField = SupervisorInfoAutocompleteField.FirstName;
					
					this.CalculateAutoCompleteOptions();
					
					// Suggestions show only when this field has text and at least one supervisor
					// still matches; blanking this field hides them even if other fields still
					// filter.
					this.ShowAutoComplete = !string.IsNullOrWhiteSpace(value) && this.AvailableSupervisors.Count > 0;
				}
			}
		}

		public string LastName
		{
			get => this.lastName;

			set
			{
				if (this.SetProperty(ref this.lastName, value) && !this.IgnoreTextChanges)
				{
					this.CurrentField = SupervisorInfoAutocompleteField.LastName;
					
					this.CalculateAutoCompleteOptions();
					
					this.ShowAutoComplete = !string.IsNullOrWhiteSpace(value) && this.AvailableSupervisors.Count > 0;
				}
			}
		}

		public string Title
		{
			get => this.title;
			
			set
			{
				if (this.SetProperty(ref this.title, value) && !this.IgnoreTextChanges)
				{
					this.CurrentField = SupervisorInfoAutocompleteField.Title;

					this.CalculateAutoCompleteOptions();

					this.ShowAutoComplete = !string.IsNullOrWhiteSpace(value) && this.AvailableSupervisors.Count > 0;
				}
			}
		}

		public bool EmailReceipt
		{
			get => this.emailReceipt;
			set => this.SetProperty(ref this.emailReceipt, value);
		}

		public string EmailAddress
		{
			get => this.emailAddress;
			set => this.SetProperty(ref this.emailAddress, value);
		}

		public List<SupervisorInfo> AvailableSupervisors
		{
			get => this.availableSupervisors;
			set => this.SetProperty(ref this.availableSupervisors, value);
		}

		public SupervisorInfo SelectedSupervisor
		{
			get => this.selectedSupervisor;
			set => this.SetProperty(ref this.selectedSupervisor, value);
		}

		public bool ShowAutoComplete
		{
			get => this.showAutoComplete;
			set => this.SetProperty(ref this.showAutoComplete, value);
		}

		public int NumberOfAutocompleteMatches
		{
			get => this.numberOfAutocompleteMatches;
			set => this.SetProperty(ref this.numberOfAutocompleteMatches, value);
		}

		public SupervisorInfoAutocompleteField CurrentField
		{
			get => this.currentField;
			set => this.SetProperty(ref this.currentField, value);
		}

		#endregion

		#region Functions

		private void NextSteps()
		{
			// A bypass submits immediately through the inherited RunSubmitTimecard; otherwise the
			// supervisor data goes to the signature page.
			if (IsBypassSupervisorApproval)
				RunSubmitTimecard();
			else
				SignTimecard();
		}

		private void SupervisorSelected(SupervisorInfo supervisor)
		{
			this.ShowAutoComplete = false;
			// A null selection only closes the list and leaves the fields untouched.
			if (supervisor == null) return;

			// While set, the setters below store the chosen supervisor's values without
			// recomputing suggestions; it is cleared afterward so later typing filters again.
			this.IgnoreTextChanges = true;

			this.FirstName = supervisor.FirstName;
			this.LastName = supervisor.LastName;
			this.Title = supervisor.Title;
			this.EmailAddress = supervisor.EmailAddress;

			this.AvailableSupervisors = new List<SupervisorInfo>();
			this.SelectedSupervisor = null;

			this.IgnoreTextChanges = false;
		}

		/// <summary>
		/// Filters are cumulative prefix matches, case-insensitive: first name "jo" and last name
		/// "sm" keep only supervisors matching both. Blank fields do not filter. Requires
		/// AllSupervisors to be loaded; until then nothing is suggested.
		/// </summary>
		private void CalculateAutoCompleteOptions()
		{
			// Filtering works on a copy, so the loaded AllSupervisors list itself is never
			// narrowed.
			var displayedSupervisors = new List<SupervisorInfo>(AllSupervisors ?? new List<SupervisorInfo>());

			if (!string.IsNullOrWhiteSpace(this.FirstName))
			{
				displayedSupervisors = displayedSupervisors.Where(s => s.FirstName.StartsWith(this.FirstName, StringComparison.CurrentCultureIgnoreCase)).ToList();
			}

			if (!string.IsNullOrWhiteSpace(this.LastName))
			{
				displayedSupervisors = displayedSupervisors.Where(s => s.LastName.StartsWith(this.LastName, StringComparison.CurrentCultureIgnoreCase)).ToList();
			}

			if (!string.IsNullOrWhiteSpace(this.Title))
			{
				displayedSupervisors = displayedSupervisors.Where(s => s.Title.StartsWith(this.Title, StringComparison.CurrentCultureIgnoreCase)).ToList();
			}

			// A fresh list gives SetProperty a new reference, so a change is raised even when the
			// matches are the same as before.
			this.AvailableSupervisors = new List<SupervisorInfo>(displayedSupervisors);
			this.NumberOfAutocompleteMatches = this.AvailableSupervisors.Count;
		}

		private void ClearForm()
		{
			// Each setter runs its own autocomplete step when the value changes; with blank values
			// ShowAutoComplete ends false.
			this.FirstName = string.Empty;
			this.LastName = string.Empty;
			this.Title = string.Empty;
			this.EmailAddress = string.Empty;

			this.EmailReceipt = false;
		}

		public async Task<ProgressResult> LoadItems()
		{
			try
			{
				this.UserInfo = await this.UserInstance.GetUserInfoAsync();
				// Supervisors are fetched for the timecard's worksite, so CurrentTimecard must be
				// assigned first, as OnNavigatedTo does.
				this.AllSupervisors = await this.CachedDataService.GetWorksiteSupervisorInfoAsync(this.CurrentTimecard.WorksiteId, this.UserInstance.ProfileId);

				// AvailableSupervisors is not filled here; matches appear only once the user types
				// into a field.
				this.NumberOfAutocompleteMatches = 0;
				return new ProgressResult(true);
			}
			catch (Exception ex)
			{
				// The exception is logged and turned into a failed result, so OnNavigatedTo shows
				// an alert instead of the exception escaping.
				return new ProgressResult(false, "Error", this.ErrorService.BuildAndLogError(ex, nameof(RequestTimecardApprovalViewModel) + "." + nameof(LoadItems)));
			}
		}

		public override async Task OnNavigatedTo(INavigationParameters parameters)
		{
			if (parameters.GetNavigationMode() == NavigationMode.Back)
			{
				return;
			}

			if (!parameters.ContainsKey(RenviTro.Constants.TimecardKey))
			{
				await DialogService.AlertAsync("A timecard must be selected before approval.", "Missing Timecard", "Ok");
				await NavigationService.NavigateToCalendarPage();
				return;
			}

			CurrentTimecard = parameters[RenviTro.Constants.TimecardKey] as PendingTimecard;
			// IsBypassSupervisorApproval is computed from CurrentTimecard, so its change must be
			// raised by hand once the timecard is assigned.
			RaisePropertyChanged(nameof(IsBypassSupervisorApproval));

			var loadItemsResult = await RunTaskWithProgressDialog(LoadItems, "Loading Supervisors");

			if (!loadItemsResult.Success)
			{
				await DialogService.AlertAsync(loadItemsResult.Message, loadItemsResult.Title, "Ok");
			}
		}

		public override async Task<byte[]> GetSupervisorSignature()
		{
			byte[] signatureBytes;

			using (Stream iStream = TimecardLogoImageGetter.GetSignNotCapturedStream())
			{
				// The buffer is sized to the whole stream, and the position is reset to zero so
				// the read starts at the beginning.
				signatureBytes = new byte[iStream.Length];
				iStream.Position = 0;
				await iStream.ReadAsync(signatureBytes, 0, signatureBytes.Length);
			}

			return signatureBytes;
		}

		private async void SignTimecard()
		{
			try
			{
				// The supervisor is stored on the timecard before navigating, so the signature
				// page receives it together with the timecard.
				SetSupervisorInfo();
				await NavigationService.NavigateToSignaturePage(CurrentTimecard);
			}
			catch (Exception ex)
			{
				await DialogService.AlertAsync(ErrorService.BuildAndLogError(ex, nameof(RequestTimecardApprovalViewModel) + "." + nameof(SignTimecard)), "Error", "Ok");
			}
		}

		public override void SetSupervisorInfo()
		{
			// The email is kept only when a receipt was requested and is otherwise empty;
			// ProfileId stays null if LoadItems has not set UserInfo, and LastUsed records the
			// local time of this call.
			SupervisorInfo supervisorInfo = new SupervisorInfo
			{
				ProfileId = this.UserInfo?.ProfileId,
				FirstName = this.FirstName,
				LastName = this.LastName,
				Title = this.Title,
				EmailAddress = this.EmailReceipt ? this.EmailAddress : string.Empty,
				WorksiteId = CurrentTimecard.WorksiteId,
				LastUsed = DateTime.Now
			};
			CurrentTimecard.Supervisor = supervisorInfo;
		}

		public bool CanSign()
		{
			// Example: with all three names filled and EmailReceipt false the result is true
			// without looking at the address; with EmailReceipt true an invalid address makes it
			// false.
			return this.CanTimecardSubmitExecute
				   && !this.FirstName.IsNullOrWhiteSpace()
				   && !this.LastName.IsNullOrWhiteSpace()
				   && !this.Title.IsNullOrWhiteSpace()
				   && (!this.EmailReceipt || this.ValidateEmailAddresses());
		}

		private bool ValidateEmailAddresses()
		{
			// Addresses may be separated by semicolons or commas and each is trimmed before
			// checking, so two addresses joined by "; " pass only if both pass; a trailing
			// separator yields an empty entry that is checked like any other.
			return !this.EmailAddress.IsNullOrWhiteSpace()
				   && this.EmailAddress.Split(';', ',').All(email => email.Trim().IsEmailAddress());
		}

		#endregion
	}
}
