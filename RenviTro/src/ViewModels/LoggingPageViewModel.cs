/*
 * Backs a page that shows the application's error log, turns file logging on or off, clears the
 * log after a confirmation, and lists the configured API servers. Logging state lives in
 * IErrorService, and the view model mirrors it in a field. Navigation parameters read on first
 * arrival decide whether the page is modal and which title it shows.
 */
using RenviTro.Services;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using System;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace RenviTro.ViewModels {

	public class LoggingPageViewModel : BaseViewModel {
		private INavigationService NavigationService;
		private readonly IAppConfigurationSettings appConfigurationSettings;
		private bool _loggingIsEnabled;
		private bool _pageIsModal;
		private string _pageTitle;
		private IPageDialogService PageDialogService {
			get;
		}
		private IErrorService ErrorService {
			get;
		}

		public DelegateCommand ClearLogCommand {
			get {
				return new DelegateCommand(ClearLog);
			}
		}

		public DelegateCommand CloseModalCommand {
			get {
				return new DelegateCommand(() => NavigationService.GoBackAsync());
			}
		}

		public DelegateCommand ShowServersCommand {
			get {
				return new DelegateCommand(ShowServers);
			}
		}

		public string LogText {
			get {
				return ErrorService.GetLog() ?? "No Log Data Found";
			}
		}

		public string LogIsDisabledMessage {
			get {
				return "Logging is Disabled." + Environment.NewLine
					+ "Enable logging to view the error logs.";
			}
		}

		public bool LoggingIsEnabled {
			get {
				return _loggingIsEnabled;
			}

			set {
				// ToggleEnableLogging flips the state rather than setting it, so it is called only
				// when the service differs from the requested value; an unconditional call would
				// invert a value that already matches.
				if ( ErrorService.LogFileIsEnabled() != value ) {
					ErrorService.ToggleEnableLogging();
				}

				SetProperty(ref _loggingIsEnabled, value);
			}
		}

		public bool PageIsModal {
			get {
				return _pageIsModal;
			}

			set {
				SetProperty(ref _pageIsModal, value);
			}
		}

		public string PageTitle {
			get {
				return _pageTitle;
			}

			set {
				SetProperty(ref _pageTitle, value);
			}
		}

		public LoggingPageViewModel(IPageDialogService pageDialogService, IErrorService errorService, INavigationService navigationService,
			IDialogService dialogService, IAppConfigurationSettings appConfigurationSettings) : base(dialogService, null ) {
			NavigationService = navigationService;
			this.appConfigurationSettings = appConfigurationSettings;
			PageDialogService = pageDialogService;
			ErrorService = errorService;

			// Seeds the toggle from the service, so the setter finds no difference and leaves
			// logging as it is.
			LoggingIsEnabled = ErrorService.LogFileIsEnabled();
		}

		public override Task OnNavigatedTo(INavigationParameters parameters) {

			// Parameters are read only on a new navigation, so returning to this page keeps the
			// earlier title and modal flag; missing keys mean non-modal and the title "Logging".
			if ( parameters.GetNavigationMode() == NavigationMode.New ) {
				PageIsModal = parameters.ContainsKey("PageIsModal") && parameters.GetValue<bool>("PageIsModal");
				PageTitle = parameters.ContainsKey("PageTitle") ? parameters.GetValue<string>("PageTitle") : "Logging";
			}
			return null;
		}

		private async void ClearLog() {
			bool delete = await DialogService.ConfirmAsync("This will remove all log data for the application, are you sure you want to clear the log?", "Confirm Clear Log");

			if ( !delete ) {
				return;
			}

			// LogText asks the service again on each read, so raising its change after a
			// successful clear makes the view fetch the emptied log.
			if ( ErrorService.ClearLog() ) {
				RaisePropertyChanged("LogText");
			} else {
				await PageDialogService.DisplayAlertAsync("Clear Log Error", "Unable to remove the log.", "Ok");
			}
		}

		private async void ShowServers() {
			await DialogService.AlertAsync(
				appConfigurationSettings.StaffingApiServer + Environment.NewLine + appConfigurationSettings.EmployeeApiServer + Environment.NewLine + appConfigurationSettings.AgencyFunctionApiServer
				, "Servers");
		}
	}
}
