/*
 * Drives the login screen: it collects user name and password, stores them through the settings
 * services, authenticates, and then routes to the main screen, a search result page or an email
 * re-send page. Arriving with a Logout parameter signs the user out and resets the app, or, for an
 * expired session, clears data and logs a remembered user in again. A saved login token together
 * with a stored password triggers an automatic login on navigation. After a successful login, push
 * notification tokens are registered on a background task.
 */
using Favorite.Platform.Services.Interfaces;

using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Properties;
using RenviTro.Repositories;
using RenviTro.Services;

using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

using System;
using System.Net;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace RenviTro.ViewModels {

	public class LoginPageViewModel : BaseViewModel {
		#region Service Declarations

		protected internal IErrorService ErrorService {
			get;
		}

		protected internal ILoginService LoginService {
			get;
		}

		protected internal ICommonNavigation NavigationService {
			get;
		}

		protected internal ISettingsService SettingsService {
			get; set;
		}

		private ILocalProfileService LocalProfileService {
			get;
		}

		private IUserRepository UserRepository {
			get;
		}

		public IProfileSettingsRepository ProfileSettingsRepository {
			get;
		}

		public ISecureSettingsService SecureSettingsService {
			get;
		}

		public IPushNotificationService PushNotificationService {
			get;
		}

		public IOptionSettingRepository OptionSettingRepository {
			get;
		}

		private ICachedDataService CachedDataService {
			get;
		}

		public IAppConfigurationSettings AppConfigurationSettings {
			get;
		}

		private IEventAggregator EventAggregator {
			get;
		}
		#endregion

		#region Props
		private string userName;

		public string UserName {
			get {
				return userName;
			}
			set {
				SetProperty(ref userName, value);
			}
		}

		public bool LoggingIsEnabled {
			get {
				return ErrorService.LogFileIsEnabled();
			}
		}

		public bool NeedUserVerification {
			get;
			protected internal set;
		}

		private string password;

		public string Password {
			get {
				return password;
			}
			set {
				SetProperty(ref password, value);
			}
		}

		private bool rememberMe;

		public bool RememberMe {
			get {
				return rememberMe;
			}
			set {
				SetProperty(ref rememberMe, value);
				// Each change is written straight to SettingsService, so the constructor's
				// assignment from SettingsService saves the same value back.
				SettingsService.RememberMe = value;
			}
		}

		private bool showLogin;

		public bool ShowLogin {
			get {
				return showLogin;
			}
			set {
				SetProperty(ref showLogin, value);
			}
		}

		private bool showHelp;

		public bool ShowHelp {
			get {
				return showHelp;
			}
			set {
				SetProperty(ref showHelp, value);
			}
		}

		public bool ShowDemoVideoLink {
			get {
				// Each link is shown only when its configured URL has non-whitespace text.
				return !string.IsNullOrWhiteSpace(AppConfigurationSettings.DemoUrl);
			}
		}

		public bool ShowPrivacyPolicyLink {
			get {
				return !string.IsNullOrWhiteSpace(AppConfigurationSettings.PrivacyPolicyUrl);
			}
		}

		public string LoginTag {
			get {
				// The configured tag is always shown with an ellipsis appended.
				return $"{AppConfigurationSettings.LoginTag}...";
			}
		}

		public string CustomerServiceNumber {
			get {
				return "\uD83D\uDCDE      Call " + AppConfigurationSettings.CustomerServiceNumber;
			}
		}
		#endregion

		#region Commands
		public DelegateCommand ViewPrivacyPolicyCommand {
			get; private set;
		}

		public DelegateCommand ViewEulaCommand {
			get; private set;
		}

		public DelegateCommand ViewDemoCommand {
			get; private set;
		}

		public DelegateCommand LoginCommand {
			get; private set;
		}

		public DelegateCommand EnableLoggingCommand {
			get; private set;
		}

		public DelegateCommand HelpCommand {
			get; private set;
		}

		public DelegateCommand CloseHelpCommand {
			get; private set;
		}

		private SearchFilter searchOptions {
			get; set;
		}

		/// <summary>
		/// Unlike the commands assigned in the constructor, this one is rebuilt on every read.
		/// </summary>
		public DelegateCommand CallSupportCommand {
			get {
				return new DelegateCommand(CallSupport);
			}
		}

		public DelegateCommand OpenLogCommand {
			get {
				return new DelegateCommand(async () => {
					await NavigationService.NavigateToLogging(null, true, true);
				});
			}
		}

		public DelegateCommand ForgotpasswordCommand {
			get {
				return new DelegateCommand(async () => await NavigationService.NavigateToPasswordResetPage(new NavigationParameters { { "UsersFullNameKey", UserName } },
						null,
						true
						));
			}
		}
		#endregion

		#region Constructor
		public LoginPageViewModel(ICommonNavigation navigationService1,
			IDialogService dialogService,
			ILoginService loginService,
			ISettingsService settingsService,
			ILocalProfileService localProfileService,
			IUserRepository userRepository,
			IProfileSettingsRepository profileSettingsRepository,
			IErrorService errorService,
			ISecureSettingsService secureSettingsService,
			IConnectivityService connectivityService,
			IEventAggregator eventAggregator,
			IPushNotificationService pushNotificationService,
			IOptionSettingRepository optionSettingRepository,
			ICachedDataService cachedDataService,
			IAppConfigurationSettings appConfigurationSettings
			) : base(dialogService, connectivityService) {
			NavigationService = navigationService1;
			LoginService = loginService;
			SettingsService = settingsService;
			LocalProfileService = localProfileService;
			UserRepository = userRepository;
			ProfileSettingsRepository = profileSettingsRepository;
			ErrorService = errorService;
			SecureSettingsService = secureSettingsService;
			PushNotificationService = pushNotificationService;
			OptionSettingRepository = optionSettingRepository;
			CachedDataService = cachedDataService;
			AppConfigurationSettings = appConfigurationSettings;
			this.EventAggregator = eventAggregator;

			// ObservesProperty re-evaluates CanLogin whenever UserName or Password raises a
			// change, so the command is enabled only while both hold non-whitespace text.
			LoginCommand = new DelegateCommand(Login, CanLogin).ObservesProperty(() => UserName).ObservesProperty(() => Password);
			// new Uri throws for a blank or relative value, so each of these commands needs an
			// absolute URL in configuration.
			ViewPrivacyPolicyCommand = new DelegateCommand(() => Launcher.OpenAsync(new Uri(AppConfigurationSettings.PrivacyPolicyUrl)));
			ViewEulaCommand = new DelegateCommand(() => Launcher.OpenAsync(new Uri(AppConfigurationSettings.EulaUrl)));
			ViewDemoCommand = new DelegateCommand(() => Launcher.OpenAsync(new Uri(AppConfigurationSettings.DemoUrl)));
			EnableLoggingCommand = new DelegateCommand(EnableLogging);

			HelpCommand = new DelegateCommand(OpenHelpModal);
			CloseHelpCommand = new DelegateCommand(CloseHelp);

			// RememberMe is restored before the check below, because the stored password is loaded
			// only when it is true.
			RememberMe = SettingsService.RememberMe;
			// Login help is hidden only when the application token equals "BeldeRix".
			IsLoginHelpVisible = AppConfigurationSettings.ApplicationToken != "BeldeRix" ;
			// A saved user name prefills the field; a blank one leaves UserName unset.
			if ( !string.IsNullOrWhiteSpace(SettingsService.LoginUserName) ) {
				UserName = SettingsService.LoginUserName;
			}

			if ( RememberMe ) {
				Password = SecureSettingsService.Password;
			}
		}

		private bool CanLogin() {
			return !string.IsNullOrWhiteSpace(UserName)
				&& !string.IsNullOrWhiteSpace(Password);
		}

		private async void Login() {

			// ValidateLoginForm is virtual; the base version always passes.
			if ( !ValidateLoginForm().Item1 ) {
				return;
			}

			// Without a connection no login is attempted. Both failure paths set ShowLogin, so the
			// form is visible again after an automatic login has hidden it.
			if ( ConnectivityService.CheckForConnection() == true ) {
				var result = await RunTaskWithProgressDialog(LoginAsync, "Logging in as " + Environment.NewLine + UserName);
				if ( !result.Success ) {
					await DialogService.AlertAsync(result.Message, result.Title, Properties.Resource.OK);
					ShowLogin = true;
				}
			} else {
				await DialogService.AlertAsync(Properties.Resource.NetworkErrorMessage, "Login Failed", Properties.Resource.OK);
				ShowLogin = true;
			}
		}

		private bool isLoginHelpVisible;
		public bool IsLoginHelpVisible 
		{
			get {
				return isLoginHelpVisible;
			}
			set {
				SetProperty( ref isLoginHelpVisible , value);
			}
		}

		private async Task<ProgressResult> LoginAsync() {
			try {

				// Credentials are saved only when a password was entered. If a different user logs
				// in while logging is off, logging is switched on first.
				if ( !string.IsNullOrWhiteSpace(Password) ) {
					if ( UserName != SettingsService.LoginUserName && !LoggingIsEnabled ) {
						ErrorService.ToggleEnableLogging();
					}

					SettingsService.LoginUserName = UserName;
					SecureSettingsService.Password = Password;
				}
				// LoginAndGetUserData returns null on success and a failure result otherwise.
				var result = await LoginAndGetUserData();
				if ( result != null ) {
					// If verification is required and the failure message equals
					// Resource.Error36245, the failure becomes a success and the user goes to the
					// main screen with a GoToPage parameter naming EmailReSendPage.
					if ( NeedUserVerification
						&& result.Message == Resource.Error36245 ) {
						result = new ProgressResult(true);
						NavigationParameters valuePairs = new NavigationParameters() {
						{ "GoToPage", "EmailReSendPage" }
					};

						NavigateMainScreen(valuePairs);
					}
					return result;
				}

				// Option settings are loaded before any navigation; push registration is started
				// but not awaited.
				await OptionSettingRepository.GetOptionSettings(true);
				RegisterPushNotifications();

				// A search filter received through navigation takes priority over the main screen.
				// It is cleared after use, so a later login goes to the main screen.
				if ( searchOptions != null ) {
					var parameters = new NavigationParameters {
						{ "SearchOptions", searchOptions },
						{ "DeepLink", true }
					};

					await NavigationService.NavigateToSearchResultPage(parameters, null, true, true);
					searchOptions = null;
				} else {
					NavigateMainScreen();
				}

				return new ProgressResult(true);
			} catch ( Exception ex ) {
				// Any exception becomes a failed result carrying the logged error text, which
				// Login then shows in an alert.
				return new ProgressResult(false, Resource.Error, ErrorService.BuildAndLogError(ex, "LoginPageViewModel.LoginAsync"));
			}
		}

		/// <summary>
		/// The password argument is always overwritten: the bound Password is used when it is
		/// non-empty, otherwise the stored secure password.
		/// </summary>
		private async Task<ProgressResult> LoginAndGetUserData(string password = null) {
			if ( string.IsNullOrEmpty(Password) ) {
				password = SecureSettingsService.Password;
			} else {
				password = Password;
			}

			if ( string.IsNullOrEmpty(password) ) {
				return new ProgressResult(false, "Authentication", "Enter your password.");
			}

			AuthReturnData result = await LoginService.AuthenticateUser(UserName, password, NeedUserVerification);

			if ( !result.isSuccess() ) {
				ErrorService.BuildAndLogError(result.getErrorDescription(), nameof(LoginPageViewModel) + ":" + nameof(LoginAndGetUserData), 0, Models.ErrorType.Warning);
				return new ProgressResult(false, "Authentication Error", result.getErrorDescription());
			}

			// Success is published as LoginSuccessedEvent, and the method then returns null, which
			// LoginAsync treats as success.
			EventAggregator.GetEvent<LoginSuccessedEvent>().Publish(true);

			return null;
		}

		#region Logout Call
		private async Task<ProgressResult> ContinuousLoginAsync() {

			// Waits 1.5 seconds, then clears settings, log and cache with all three flags true;
			// LogoutCallAsync passes none of them.
			await Task.Delay(1500);
			await CachedDataService.ClearSettingLogAndCache(SettingsService, true, true, true);

			ErrorService.BuildAndLogError("Session has expired.", nameof(LoginPageViewModel) + ":" + nameof(ContinuousLoginAsync), 0, Models.ErrorType.Warning);

			ResetAction(NavigationService.NavigationService, EventAggregator);

			NavigationService.NavigationService.StartNavigate();

			// After the reset, a remembered user is logged in again through LoginCommand.
			if ( RememberMe ) {
				LoginCommand.Execute();
			}

			return new ProgressResult(true);
		}

		/// <summary>
		/// Held as a field so that ContinuousLoginAsync and LogoutCallAsync run the same reset; the
		/// services are passed in as arguments rather than read from this instance.
		/// </summary>
		Action<INavigationService, IEventAggregator> ResetAction = (NavigationService, EventAggregator) => {
			NavigationService.StartNavigate();
			EventAggregator.GetEvent<AppInstanceResetEvent>().Publish();
			AcrDialogService.RejectDialog = false;
		};
		#endregion


		#region Logout Call
		private async Task<ProgressResult> LogoutCallAsync() {

			await CachedDataService.ClearSettingLogAndCache(SettingsService);


			ResetAction(NavigationService.NavigationService, EventAggregator);

			MessagingCenter.Send<Favorite.Platform.Events.ApplicationDataEvent>( Favorite.Platform.Events.ApplicationDataEvent.Instance , "DeleteCache");
			return new ProgressResult(true);
		}
		#endregion


		public override async Task OnNavigatedTo(INavigationParameters parameters) {
			try {
				// ShowLogin starts true, and only the automatic login below hides it.
				// LoggingIsEnabled reads the service on each access, so raising it refreshes the
				// view with the current state.
				ShowLogin = true;
				RaisePropertyChanged("LoggingIsEnabled");

				// A Logout parameter first signs out with the push token. Then either the
				// expired-session flow runs (when SupportContinuous is true) or a plain logout
				// runs, each behind a progress dialog.
				if ( parameters.ContainsKey("Logout") && parameters.GetValue<bool>("Logout") ) {
					LoginService.Logout(PushNotificationService.GetFCMToken());

					if ( parameters.ContainsKey("SupportContinuous") && parameters.GetValue<bool>("SupportContinuous") ) {
						await RunTaskWithProgressDialog(ContinuousLoginAsync, "Session has expired.");
					} else {
						await RunTaskWithProgressDialog(LogoutCallAsync, "Logging out");
					}

				} else {

					if ( parameters.ContainsKey("SearchOptions") ) {
						searchOptions = parameters.GetValue<SearchFilter>("SearchOptions");
					}
					// An automatic login needs both a saved login token and a stored password;
					// without a password it stops here and the form stays visible.
					if ( !string.IsNullOrWhiteSpace(SettingsService.LoginToken) ) {
						// proceed to loging inn if has saved username
						if ( string.IsNullOrEmpty(SecureSettingsService.Password) ) return;
						LoginCommand.Execute();
						ShowLogin = false;
					}
				}
			} catch ( Exception ex ) {
				// Any error in this handler is logged and shown in an alert instead of
				// propagating.
				var error = ErrorService.BuildAndLogError(ex, nameof(LoginPageViewModel) + "." + nameof(OnNavigatedTo));
				await DialogService.AlertAsync(error, Resource.Error, Resource.OK);
			}
		}

		public async void NavigateMainScreen(NavigationParameters parameters = null) {

			await NavigationService.NavigateMainScreen(true, parameters);
		}
		#endregion

		/// <summary>
		/// Subclasses can override this to block a login; Login reads only Item1.
		/// </summary>
		public virtual Tuple<bool, string> ValidateLoginForm() {
			return Tuple.Create(true, "");
		}

		public virtual void RegisterPushNotifications() {
			// Runs on a task that is not awaited, so the login continues at once; a non-OK
			// registration response is only logged as a warning.
			Task.Run(async () => {
				var fcmToken = PushNotificationService.GetFCMToken();
				var nativeToken = PushNotificationService.GetNativeToken();

				// The stored push token is updated even when it is empty, but server registration
				// needs both the FCM token and the native token.
				if ( SettingsService.PushToken != fcmToken ) {
					SettingsService.PushToken = fcmToken;
				}

				if ( !string.IsNullOrEmpty(fcmToken) && !string.IsNullOrEmpty(nativeToken) ) {
					var result = await LoginService.RegisterForPushNotifications(nativeToken, fcmToken);
					if ( result.StatusCode != HttpStatusCode.OK ) {
						var msg = "Push notifications token IS NOT registered." +
						System.Environment.NewLine +
						 "Error message: " + result.ErrorMsg;
						ErrorService.BuildAndLogError(msg, "LoginPageViewModel:RegisterPushNotifications", 0, Models.ErrorType.Warning);
					}
				}
			});
		}

		private void EnableLogging() {
			ErrorService.ToggleEnableLogging();
			// Reports the state read back from the service after the toggle.
			DialogService.Alert(ErrorService.LogFileIsEnabled() ? "Logging Enabled" : "Logging Disabled");
			RaisePropertyChanged("LoggingIsEnabled");
		}

		private void OpenHelpModal() {
			ShowHelp = true;
		}

		private void CloseHelp() {
			ShowHelp = false;
		}

		private void CallSupport() {
			// Dials the configured number with a leading "+"; e.g. a configured 123 opens
			// tel:+123.
			global::Xamarin.Essentials.Launcher.OpenAsync(new Uri(string.Format("tel:{0}", "+" + AppConfigurationSettings.CustomerServiceNumber)));
		}
	}
}
