/*
 * Backs a contacts screen that lists contacts, narrows them by name as the user types, and opens a
 * message thread when a contact is tapped. On navigation it either builds the list from a contact
 * list passed in the parameters or fetches contacts from the messaging repository behind a
 * progress dialog. The full list lives in _allContacts and the shown subset in DisplayedContacts.
 * After either changes, UpdateDisplayProperties re-raises the three computed visibility flags.
 * _loadingContacts stops overlapping fetches and hides both the empty state and the list while a
 * fetch runs.
 */
using RenviTro.Helpers;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using StaffingDTO.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace RenviTro.Views
{
	public class ContactsViewModel : BaseViewModel
	{
		#region Fields
		private IErrorService _errorService;
		private ICommonNavigation _commonNavigationService;
		private Repositories.IMessagingRepository _messagingRepository;

		/// <summary>
		/// Set only while GetContacts runs and cleared in its finally block.
		/// </summary>
		private bool _loadingContacts;

		/// <summary>
		/// Lower-cased, trimmed copy of the filter used for matching, e.g. "  Ann " becomes "ann";
		/// a null filter stays null.
		/// </summary>
		private string _formattedFilterText;
		private string _filterContactsText;

		private List<ContactViewModel> _allContacts;
		private ObservableCollection<ContactViewModel> _displayedContacts;
		#endregion Fields


		#region Properties

		#region Binding Propeties
		#region Source
		/// <summary>
		/// At most one of these three flags is true: empty state when nothing is loaded, no-matches
		/// when contacts exist but the filter kept none, and the list otherwise.
		/// </summary>
		public bool ShowEmptyState => !_loadingContacts && (_allContacts == null || _allContacts.Count == 0);
		public bool ShowNoMatchesMessage => !ShowEmptyState && (DisplayedContacts == null || DisplayedContacts.Count == 0);
		public bool ShowContactsList => !_loadingContacts && !ShowEmptyState && !ShowNoMatchesMessage;
		#endregion


		#region Two Way
		public string FilterContactsText
		{
			get { return _filterContactsText; }
			set
			{
				SetProperty(ref _filterContactsText, value);
				_formattedFilterText = value?.ToLowerInvariant().Trim();

				// Filters on every keystroke; the setter stores the text before filtering, so
				// FilterContacts reads the new value.
				FilterContacts();
			}
		}

		public ObservableCollection<ContactViewModel> DisplayedContacts
		{
			get
			{
				return _displayedContacts;
			}
			set
			{
				SetProperty(ref _displayedContacts, value);
			}
		}
		#endregion


		#region Command
		/// <summary>
		/// Each read of either command property builds a new command instance.
		/// </summary>
		public DelegateCommand<object> ContactTappedCommand => new DelegateCommand<object>(StartNewConversation);
		public DelegateCommand RefreshContactsCommand => new DelegateCommand(LoadContactsWithProgressDialog);
		#endregion
		#endregion

		#endregion Properties

		#region Constructor
		public ContactsViewModel(IErrorService errorService, ICommonNavigation commonNavigationService, IDialogService dialogService, Repositories.IMessagingRepository messagingRepository, IConnectivityService connectivityService = null) : base(dialogService, connectivityService)
		{
			_errorService = errorService;
			_messagingRepository = messagingRepository;
			_commonNavigationService = commonNavigationService;
		}
		#endregion Constructor

		#region Methods
		public async override System.Threading.Tasks.Task OnNavigatedTo(INavigationParameters parameters)
		{
			if (parameters.ContainsKey("ContactsListKey"))
			{
				var contactsList = parameters["ContactsListKey"];
				if (contactsList is List<ContactDetailsDto> list)
				{
					// Forces the rest of the method to run as a continuation instead of
					// synchronously inside the navigation call.
					await System.Threading.Tasks.Task.Yield();

					//use the passed in contacts to avoid hitting web
					_allContacts = new List<ContactViewModel>(list.Select(c => new ContactViewModel(c)));
					DisplayedContacts = new ObservableCollection<ContactViewModel>(_allContacts);
					UpdateDisplayProperties();
					return;
				}
			}

			LoadContactsWithProgressDialog();
		}

		private void FilterContacts()
		{
			// Before contacts are loaded there is nothing to filter, so DisplayedContacts is left
			// as it is.
			if (_allContacts == null || _allContacts.Count == 0)
				return;

			if (string.IsNullOrWhiteSpace(FilterContactsText))
			{
				DisplayedContacts = new ObservableCollection<ContactViewModel>(_allContacts);
			}
			else
			{
				// Case-insensitive substring match on FullName, e.g. the filter "an" keeps "Dana
				// Lee".
				DisplayedContacts = new ObservableCollection<ContactViewModel>(_allContacts.Where(c => c.FullName.ToLowerInvariant().Contains(_formattedFilterText)));
			}

			UpdateDisplayProperties();
		}

		private async void StartNewConversation(object contact)
		{
			if (!(contact is ContactViewModel contactViewModel))
				return;

			try
			{
				var parameters = new NavigationParameters();
				parameters.Add("MessageContactKey", contactViewModel);

				//have to replace the page on the nav stack as back button after creating the thread will cause it to go back to this page, not the thread list
				await _commonNavigationService.NavigateToMessageThreadPage(parameters, null, true, true);
			}
			catch (Exception ex)
			{
				_errorService.BuildAndLogError(ex, nameof(ContactsViewModel) + "." + nameof(StartNewConversation), null);
				await DialogService.AlertAsync("A problem was encountered while starting the new conversation. Please try again.", "Start Conversation");
			}
		}

		private async void LoadContactsWithProgressDialog()
		{
			// The alert shows only when GetContacts returns a failed ProgressResult; its
			// exceptions are caught and logged there.
			var tResult = await RunTaskWithProgressDialog(GetContacts, "Loading Contacts");
			if (!tResult.Success)
			{
				await DialogService.AlertAsync("A problem was encountered while loading your contacts. Please try again.", "Contacts");
			}
		}

		private async System.Threading.Tasks.Task<ProgressResult> GetContacts()
		{
			try
			{
				//would only happen if trying to load contacts when already loading
				if (_loadingContacts)
					return new ProgressResult(true);

				// A second call made during a fetch returns success at once without fetching.
				_loadingContacts = true;

				var response = await _messagingRepository.GetContactsAsync(0);
				// Any error message counts as failure, even when the status is not Failure.
				if (response == null || response.Status == Repositories.RepositoryResultStatus.Failure || !string.IsNullOrWhiteSpace(response.ErrorMsg))
				{
					throw new Exception("GetContacts request failed. " + response?.ErrorMsg);
				}

				// Sorted by FullName. The current filter text is not reapplied, so all contacts
				// show after a refresh.
				_allContacts = new List<ContactViewModel>(response.Data.Contacts.Select(c => new ContactViewModel(c)).OrderBy(c => c.FullName));
				DisplayedContacts = new ObservableCollection<ContactViewModel>(_allContacts);

				return new ProgressResult(true);
			}
			catch (Exception ex)
			{
				_errorService.BuildAndLogError(ex, nameof(ContactsViewModel) + ".LoadContacts", null);

				return new ProgressResult(false);
			}
			finally
			{
				// Runs on success and failure alike, so the flag never stays set and the
				// visibility flags reflect the final state.
				_loadingContacts = false;
				UpdateDisplayProperties();
			}
		}

		/// <summary>
		/// The visibility flags are computed, so they must be raised by hand whenever their inputs
		/// change.
		/// </summary>
		private void UpdateDisplayProperties()
		{
			RaisePropertyChanged(nameof(ShowEmptyState));
			RaisePropertyChanged(nameof(ShowContactsList));
			RaisePropertyChanged(nameof(ShowNoMatchesMessage));
		}
		#endregion Methods
	}
}
