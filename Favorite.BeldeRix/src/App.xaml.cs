/*
 * Bootstraps the app on Prism with a Unity container: it registers the services, repositories and
 * pages, then picks the first screen from stored login state or from a push notification.
 * RegisterTypes fills the container, and OnInitialized then shows the splash page. OnStart starts
 * App Center crash and analytics reporting, subscribes to login-expiry and reset events, and
 * either routes to login or calendar or leaves routing to HandleNotificationOnStartup when the app
 * was launched from a notification. OnLoginExpired and OnAppInstanceReset share the
 * IgnoreLoginExpired flag, so only one forced logout runs until a reset arrives. Notifications
 * that arrive while the app is open go through HandleNotificationWithAppInForeground, which may
 * pass them to the open message pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Iconize;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using Xamarin.Forms;
using Favorite.Platform.Dtos;
using RenviTro;
using RenviTro.Document;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.Services.Interfaces;
using RenviTro.ViewModels;
using RenviTro.Views;
using Favorite.BeldeRix.Extensions;
using Favorite.BeldeRix.ViewModels;
using Favorite.BeldeRix.Views;
using IErrorService = RenviTro.Services.IErrorService;

namespace Favorite.BeldeRix
{
	public partial class App : PrismApplication
	{
		#region Fields

		/// <summary>
		/// Blocks repeated login-expiry handling. OnLoginExpired sets it, OnAppInstanceReset clears
		/// it, and HandleNotificationOnStartup holds it true only while it checks the token.
		/// </summary>
		private bool IgnoreLoginExpired = false;
		/// <summary>
		/// Each lock guards one stage of OnLoginExpired: the expiry flag, the static
		/// dialog-rejection flag, and the navigation check.
		/// </summary>
		private readonly object loginExpiredLock = new object();
		private readonly object acrDialogLock = new object();
		private readonly object navigationLock = new object();
		/// <summary>
		/// Set for the length of one HandleNotificationOnStartup call, so a second notification
		/// that arrives meanwhile is logged and dropped.
		/// </summary>
		private bool _isProcessingNotification = false;
		/// <summary>
		/// AddNotificationDataToLog writes nothing unless this flag is true. It is readonly and
		/// starts false.
		/// </summary>
		private readonly bool _enableNotificationLogging = false;
		/// <summary>
		/// Static, so the subscription state is kept across App instances. It stops OnStart and
		/// OnResume from subscribing the same handlers twice.
		/// </summary>
		private static bool _isSubscribedToEvents = false;

		#endregion

		#region Properties

		/// <summary>
		/// True after OnStart or OnResume and false after OnSleep.
		/// </summary>
		public static bool IsRunningInForeground { get; set; }

		/// <summary>
		/// When true, OnStart does no navigation of its own, and the page is chosen from the
		/// notification data.
		/// </summary>
		public bool StartupWithNotification { get; set; }

		/// <summary>
		/// Resolved from the container on every access rather than stored.
		/// </summary>
		private IErrorService ErrorService => Container.Resolve<IErrorService>();

		/// <summary>
		/// Set once in the constructor. RegisterAppConfiguration and GetNotificationTopic read it.
		/// </summary>
		private IAppConfigurationSettings AppConfigurationSettings { get; set; }

		#endregion

		#region Constructor

		public App(
			IPlatformInitializer initializer = null,
			bool startupWithNotification = false)
			: base(initializer)
		{
			// The Container is usable here because the base constructor has already run. Both
			// types are registered as singletons, so these calls create the shared instances now.
			// The document container is resolved only for that side effect.
			this.AppConfigurationSettings = Container.Resolve<IAppConfigurationSettings>();
			Container.Resolve<IDocumentContainer>();

			this.StartupWithNotification = startupWithNotification;

			// Sets the root URI and root path that the navigation helpers build their routes on.
			NavigationService.SetRootUri(new Uri("http://fsb/", UriKind.Absolute));
			NavigationService.SetRootPath("RootNavigationPage/");
		}

		#endregion

		#region Methods

		/// <summary>
		/// Passes the call to the error service and returns whatever message it builds.
		/// </summary>
		public string BuildAndLogError(Exception ex, string source)
		{
			return ErrorService.BuildAndLogError(ex, source);
		}

		/// <summary>
		/// Chooses the first page from the notification data. Service setup and any login happen
		/// first, and errors are logged instead of thrown.
		/// </summary>
		public async Task HandleNotificationOnStartup(NotificationData data)
		{
			// This check and the set below are a plain flag test with no lock.
			if (_isProcessingNotification)
			{
				ErrorService.ForceAddMessageToLog("Multiple notifications being processed simultaneously. Only the first notification received will be processed.", "App:HandleNotificationOnStartup", ErrorType.Info);
				return;
			}

			_isProcessingNotification = true;

			try
			{
				// Logs only when _enableNotificationLogging is true.
				AddNotificationDataToLog("HandleNotificationOnStartup method starting with data:", data.HasData, data.SavedSearchId, data.OrderIds, data.Message);

				var loginService = Container.Resolve<ILoginService>();
				var settingsService = Container.Resolve<ISettingsService>();
				var secureSettingService = Container.Resolve<ISecureSettingsService>();
				var connectivityService = Container.Resolve<IConnectivityService>();

				// Starts App Center and sets the API endpoints before any login or API call is
				// made.
				RegisterAppConfiguration();

				// With no connection the method returns without navigating.
				if (!connectivityService.CheckForConnection())
				{
					return;
				}

				// While this flag is true, any LoginExpiredEvent handled during the token check
				// returns at once, so the check cannot trigger a forced logout.
				IgnoreLoginExpired = true;

				var requireLogin = settingsService.UserAuthTokenIsExpired();

				IgnoreLoginExpired = false;

				// An expired token needs a login screen unless RememberMe is on and a silent
				// sign-in with the stored user name and password succeeds.
				if (requireLogin)
				{
					requireLogin = await new Func<Task<bool>>(async () =>
					{
						if (!settingsService.RememberMe)
						{
							return true;
						}

						var userName = settingsService.LoginUserName;
						var password = secureSettingService.Password;

						var loginResult = await loginService.AuthenticateUser(userName, password);

						return !loginResult.isSuccess();
					})();
				}

				// A notification without data only picks between login and calendar. The
				// navigation is posted to the UI thread and not awaited.
				if (!data.HasData)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						if (requireLogin)
						{
							NavigationService.NavigateToLogin(isRootPage: false);
						}
						else
						{
							NavigationService.NavigateToCalendarPage(isRootPage: true);
						}
					});

					return;
				}

				if (data.NotificationType == NotificationType.NewShiftAdded)
				{
					// Per Diem is the default. The comparison is on the lowercased value, so
					// "Contract" and "CONTRACT" both map to Contract, and any other value stays
					// Per Diem.
					var orderType = OrderTypeEnum.PerDiem;
					var orderTypeString = "Per Diem";

					switch (data.SearchType.ToLower())
					{
						case "contract":
							orderType = OrderTypeEnum.Contract;
							orderTypeString = "Contract";
							break;

						case "directhire":
							orderType = OrderTypeEnum.DirectHire;
							orderTypeString = "Direct Hire";
							break;
					}

					var savedSearchId = 0;
					int? resolvedSavedSearchId = null;
					// "42" gives a saved search id of 42. A non-numeric or null value leaves the
					// id null, and saving the search is then turned off below.
					if (int.TryParse(data.SavedSearchId, out savedSearchId))
					{
						resolvedSavedSearchId = savedSearchId;
					}

					var searchData = new SearchFilter((int)orderType, orderTypeString, resolvedSavedSearchId, data.SubText)
					{
						OrderIds = data.OrderIds
					};

					// DeepLink marks the search as coming from a notification. When login is
					// needed, these same parameters go to the login page.
					var searchOptions = new NavigationParameters
					{
						{ "SearchOptions", searchData },
						{ "DeepLink", true }
					};

					if (!resolvedSavedSearchId.HasValue)
					{
						searchOptions.Add("EnableSaveSearch", false);
					}

					AddNotificationDataToLog("Search options created from notification data:", data.HasData, searchData.SavedSearchID.ToString(), searchData.OrderIds, null);

					if (requireLogin)
					{
						await NavigationService.NavigateToLogin(isRootPage: false, parameters: searchOptions);
					}
					else
					{
						await NavigationService.NavigateToSearchResultPage(isRootPage: true, parameters: searchOptions);
					}
				}
				else if (data.NotificationType == NotificationType.NewMessage)
				{
					// Opens the conversation with the sender as the root page.
					await NavigationService.NavigateToMessageThreadPage(new NavigationParameters
					{
						{ "ContactIdKey", data.SenderId }
					}, isRootPage: true);
				}
				else if (data.NotificationType == NotificationType.NewDocumentCredentialRequest)
				{
					await NavigationService.NavigateToDocumentCredentialPage(isRootPage: true, highlightMessage: true);
				}
			}
			catch (Exception ex)
			{
				ErrorService.BuildAndLogError(ex, "App:HandleNotificationOnStartup");
			}
			finally
			{
				// Cleared in finally, so the next notification is accepted even after an error or
				// an early return.
				_isProcessingNotification = false;
			}
		}

		/// <summary>
		/// Returns false only when the open page is the message thread for the notification's
		/// sender, after that page has taken the message. Every other case returns true, including
		/// errors and a refreshed messaging list.
		/// </summary>
		public bool HandleNotificationWithAppInForeground(NotificationData notificationData)
		{
			// if user is on the thread page for the message sender
			// if user is on the Messages page
			//		-- pass to messages page to update status

			bool isMobilizeNotification = true;

			try
			{
				var currentPage = GetCurrentPage();

				if (currentPage != null && notificationData.NotificationType == NotificationType.NewMessage)
				{
					// Exact type match, so a subclass of MessageThreadPage does not count.
					if (currentPage.GetType() == typeof(MessageThreadPage))
					{
						var currentPageBindingContext = currentPage.BindingContext as MessageThreadViewModel;

						if (currentPageBindingContext != null && currentPageBindingContext.ContactId == notificationData.SenderId)
						{
							currentPageBindingContext.HandleNewMessageReceived(notificationData);

							isMobilizeNotification = false;
						}
					}


					// The messaging list is told about the message, but the result stays true.
					if (currentPage.GetType() == typeof(MessagingPage))
					{
						var currentPageBindingContext = currentPage.BindingContext as MessagingViewModel;

						currentPageBindingContext?.HandleMessageNotification(notificationData);

					}
				}


			}
			catch (Exception ex)
			{
				isMobilizeNotification = true;

				ErrorService.BuildAndLogError(ex, "App.OnReceivedNewMessageEvent");
			}

			return isMobilizeNotification;
		}

		/// <summary>
		/// Builds a multi-line summary of the notification and writes it to the log, swallowing any
		/// exception so that logging cannot break notification handling.
		/// </summary>
		private void AddNotificationDataToLog(string logMessageTitle, bool notificationHasData, string savedSearchId, string[] orderIds, string notificationMessage)
		{
			try
			{
				if (!_enableNotificationLogging)
				{
					return;
				}

				var messageBuilder = new StringBuilder();

				messageBuilder.AppendLine(logMessageTitle);

				messageBuilder.AppendLine($"Notification Has Data: {(notificationHasData ? "True" : "False")}");

				if (notificationHasData)
				{
					var resolvedOrderId = string.Empty;

					// Order ids are joined with ", ", so ["1","2"] gives "1, 2", and an empty
					// array gives "null". A null array throws and is swallowed by the catch.
					if (orderIds.Length <= 0)
					{
						resolvedOrderId = "null";
					}
					else
					{
						foreach (var orderId in orderIds)
						{
							resolvedOrderId += resolvedOrderId.Length > 0 ? ", " + orderId : orderId;
						}
					}

					messageBuilder.AppendLine("Saved Search ID: " + (string.IsNullOrWhiteSpace(savedSearchId) ? "null" : savedSearchId));

					messageBuilder.AppendLine("Order IDs: " + resolvedOrderId);

					if (!string.IsNullOrWhiteSpace(notificationMessage))
					{
						messageBuilder.AppendLine($"Notification Message: " + notificationMessage);
					}
				}

				ErrorService.ForceAddMessageToLog(messageBuilder.ToString(), "App:HandleNotificationOnStartup", ErrorType.Info);
			}
			catch
			{
				// ignore any errors
			}
		}

		#endregion

		#region Registrations

		/// <summary>
		/// Singletons give the whole app one shared instance of each service and repository.
		/// ICommonNavigation is registered with Register, so the container builds a new instance on
		/// each resolve.
		/// </summary>
		protected override void RegisterTypes(IContainerRegistry containerRegistry)
		{
			// Configuration and the services the app keeps one of.
			containerRegistry.RegisterSingleton<IAppConfigurationSettings, AppConfigurationSettings>();
			// Resolved eagerly in the constructor.
			containerRegistry.RegisterSingleton<IDocumentContainer, DocumentManagementContainer>();
			containerRegistry.RegisterSingleton<IErrorService, ErrorService>();
			containerRegistry.RegisterSingleton<ICachedDataService, CachedDataService>();
			containerRegistry.RegisterSingleton<IUserInstanceService, UserInstanceService>();
			containerRegistry.RegisterSingleton<ILayoutPersistence, LayoutPersistence>();
			containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
			containerRegistry.RegisterSingleton<ISecureSettingsService, SecureSettingsService>();
			containerRegistry.RegisterSingleton<ILocalProfileService, LocalProfileService>();
			containerRegistry.RegisterSingleton<IConnectivityService, ConnectivityService>();
			containerRegistry.RegisterSingleton<IDeviceInfoService, DeviceInfoService>();
			// OnLoginExpired uses the static RejectDialog flag of this implementation.
			containerRegistry.RegisterSingleton<IDialogService, AcrDialogService>();
			containerRegistry.RegisterSingleton<IMetadataBuilderService, MetadataBuilderService>();
			containerRegistry.RegisterSingleton<IActivitiesService, ActivitiesService>();
			containerRegistry.RegisterSingleton<ITimecardLogoImageGetter, TimecardLogoImageGetter>();
			containerRegistry.Register<ICommonNavigation, BeldeRixCommonNavigation>();

			// API services.
			containerRegistry.RegisterSingleton<ILoginService, LoginService>();
			containerRegistry.RegisterSingleton<IApplicationSettingService, ApplicationSettingService>();
			containerRegistry.RegisterSingleton<IAvailabilityService, AvailabilityService>();
			containerRegistry.RegisterSingleton<IDisclosureService, DisclosureService>();
			containerRegistry.RegisterSingleton<ILookupService, LookupService>();
			containerRegistry.RegisterSingleton<IMessagingService, MessagingService>();
			containerRegistry.RegisterSingleton<IOptionSettingService, OptionSettingService>();
			containerRegistry.RegisterSingleton<IOrderService, OrderService>();
			containerRegistry.RegisterSingleton<IProfileService, ProfileService>();
			containerRegistry.RegisterSingleton<IScheduleService, ScheduleService>();
			containerRegistry.RegisterSingleton<ITimecardService, TimecardService>();
			containerRegistry.RegisterSingleton<ICityService, CityService>();
			// ScheduleRepository takes the concrete clock-in and clock-out services.
			containerRegistry.RegisterSingleton<ClockInService>();
			containerRegistry.RegisterSingleton<ClockOutService>();

			// Repositories.
			containerRegistry.RegisterSingleton<IAvailabilityRepository, AvailabilityRepository>();
			containerRegistry.RegisterSingleton<IScheduleRepository, ScheduleRepository>();
			containerRegistry.RegisterSingleton<ITimecardRepository, TimecardRepository>();
			containerRegistry.RegisterSingleton<IDisclosureRepository, DisclosureRepository>();
			containerRegistry.RegisterSingleton<ILookupRepository, LookupRepository>();
			containerRegistry.RegisterSingleton<IMessagingRepository, MessagingRepository>();
			containerRegistry.RegisterSingleton<IOptionSettingRepository, OptionSettingRepository>();
			containerRegistry.RegisterSingleton<IOrderRepository, OrderRepository>();
			containerRegistry.RegisterSingleton<IProfileRepository, ProfileRepository>();
			containerRegistry.RegisterSingleton<IProfileSettingsRepository, ProfileSettingsRepository>();
			containerRegistry.RegisterSingleton<IUserRepository, UserRepository>();
			containerRegistry.RegisterSingleton<ISearchResultRepository, SearchResultRepository>();
			containerRegistry.RegisterSingleton<ICityRepository, CityRepository>();

			// Pages, under the names the code navigates by.
			containerRegistry.RegisterForNavigation<RootNavigationPage>();
			// The splash page is the first target of OnInitialized.
			containerRegistry.RegisterForNavigation<SplashPage, SplashPageViewModel>();
			containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
			containerRegistry.RegisterForNavigation<LoginHelpPage, LoginHelpPageViewModel>();
			containerRegistry.RegisterForNavigation<PasswordResetPopupPage, PasswordResetPopupPageViewModel>();
			containerRegistry.RegisterForNavigation<PasswordChange, PasswordChangeViewModel>();
			containerRegistry.RegisterForNavigation<LoggingPage, LoggingPageViewModel>();
			containerRegistry.RegisterForNavigation<HomeTabbedPage, HomeTabbedPageViewModel>();
			// The preference page is bound to MainPageViewModel, not to a view model named after
			// the page.
			containerRegistry.RegisterForNavigation<PreferencePage, MainPageViewModel>();
			containerRegistry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
			containerRegistry.RegisterForNavigation<AttributionsPage, AttributionsPageViewModel>();

			// Pages of the other screens (calendar, timecards, messages, documents, pay, jobs).
			// Calendar, availability, shifts
			containerRegistry.RegisterForNavigation<CalendarPage, CalendarPageViewModel>();
			containerRegistry.RegisterForNavigation<TraditionalCalendarPage, TraditionalCalendarPageViewModel>();
			containerRegistry.RegisterForNavigation<AddAvailabilityPage, AddAvailabilityPageViewModel>();
			containerRegistry.RegisterForNavigation<AddShiftPage, AddShiftPageViewModel>();
			containerRegistry.RegisterForNavigation<ContractSchedulesPage, ContractSchedulesPageViewModel>();
			// Timecards
			containerRegistry.RegisterForNavigation<EditTimecardPage, EditTimecardPageViewModel>();
			containerRegistry.RegisterForNavigation<MealBreakPage, MealBreakPageViewModel>();
			containerRegistry.RegisterForNavigation<TimecardReviewPage, TimecardReviewPageViewModel>();
			containerRegistry.RegisterForNavigation<DisclosurePage, DisclosurePageViewModel>();
			containerRegistry.RegisterForNavigation<ProfileSignaturePage, ProfileSignaturePageViewModel>();
			containerRegistry.RegisterForNavigation<RequestTimecardApproval, RequestTimecardApprovalViewModel>();
			containerRegistry.RegisterForNavigation<SignaturePage, SignaturePageViewModel>();
			// Pay history, W-4, direct deposit
			containerRegistry.RegisterForNavigation<PayHistoryPage, PayHistoryPageViewModel>();
			containerRegistry.RegisterForNavigation<PayHistoryDetailPage, PayHistoryDetailPageViewModel>();
			containerRegistry.RegisterForNavigation<FederalW4InformationPage, FederalW4InformationPageViewModel>();
			containerRegistry.RegisterForNavigation<FederalW4InformationEditPage, FederalW4InformationEditPageViewModel>();
			containerRegistry.RegisterForNavigation<PaymentBankingElectionPage, PaymentBankingElectionPageViewModel>();
			containerRegistry.RegisterForNavigation<PaymentBankingElectionEditPage, PaymentBankingElectionEditPageViewModel>();
			// Documents and credentials
			containerRegistry.RegisterForNavigation<DocumentCredential, DocumentCredentialViewModel>();
			containerRegistry.RegisterForNavigation<DocumentDetailPage, DocumentDetailPageViewModel>();
			containerRegistry.RegisterForNavigation<DocumentRecognitionPage, DocumentRecognitionPageViewModel>();
			// Jobs search, matching and saved searches
			containerRegistry.RegisterForNavigation<AssignmentsPage, AssignmentsPageViewModel>();
			containerRegistry.RegisterForNavigation<SearchCriteriaPage, SearchCriteriaPageViewModel>();
			containerRegistry.RegisterForNavigation<SearchResultPage, SearchResultPageViewModel>();
			containerRegistry.RegisterForNavigation<SortMenuPopupPage, SortMenuPopupPageViewModel>();
			containerRegistry.RegisterForNavigation<ConfirmMatchesPage, ConfirmMatchesPageViewModel>();
			containerRegistry.RegisterForNavigation<MatchingResultsPage, MatchingResultsPageViewModel>();
			containerRegistry.RegisterForNavigation<SavedSearchDeletePage, SavedSearchDeletePageViewModel>();
			containerRegistry.RegisterForNavigation<SelectionListPage, SelectionListPageViewModel>();
			containerRegistry.RegisterForNavigation<CitySearchPage, CitySearchPageViewModel>();
			containerRegistry.RegisterForNavigation<ClientDetailsPopupPage, ClientDetailsPopupViewModel>();
			// Messages and contacts
			containerRegistry.RegisterForNavigation<MessagingPage, MessagingViewModel>();
			containerRegistry.RegisterForNavigation<MessageThreadPage, MessageThreadViewModel>();
			containerRegistry.RegisterForNavigation<ContactsPage, ContactsViewModel>();
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// async void, as the Prism override requires. The container is already filled by
		/// RegisterTypes when this runs, and fonts and icons are set up before the first page is
		/// drawn.
		/// </summary>
		protected override async void OnInitialized()
		{
			InitializeComponent();

			FontAssembly.Initialize();

			Iconize.With(new Plugin.Iconize.Fonts.MaterialModule());

			await NavigationService.NavigateAsync("SplashPage");
		}

		/// <summary>
		/// Subscribed to AppInstanceResetEvent. It lets the next LoginExpiredEvent be handled
		/// again.
		/// </summary>
		private void OnAppInstanceReset()
		{
			this.IgnoreLoginExpired = false;
		}

		/// <summary>
		/// Runs one forced logout per expiry. Each stage checks and sets its flag under its own
		/// lock, and any stage may return early.
		/// </summary>
		private void OnLoginExpired()
		{
			lock (loginExpiredLock)
			{
				if (this.IgnoreLoginExpired == true)
				{
					return;
				}

				this.IgnoreLoginExpired = true;
			}

			lock (acrDialogLock)
			{
				// A second caller that gets past the first stage stops here. The dialog service is
				// left refusing dialogs.
				if (AcrDialogService.RejectDialog == true)
				{
					return;
				}

				AcrDialogService.RejectDialog = true;
			}

			lock (navigationLock)
			{
				// When navigation is not allowed, the method returns and both flags stay set.
				if (!NavigationService.CanNavigate())
				{
					return;
				}

				// When the login page is already the root, dialogs are allowed again, and
				// IgnoreLoginExpired stays true until a reset event.
				if (NavigationService.GetRootPage().Equals("LoginPage"))
				{
					lock (acrDialogLock)
					{
						AcrDialogService.RejectDialog = false;
					}

					return;
				}

				// Halts other navigation until the move to login below.
				NavigationService.StopNavigate();
			}

			// pass this parameter to the login page indicating that the current instance needs to be reset
			var navPara = new NavigationParameters();
			// Logout tells the login page to reset the current instance. SupportContinuous is
			// passed along with it.
			navPara.Add("Logout", true);
			navPara.Add("SupportContinuous", true);

			// Page and view-model cleanup must run on the UI thread.
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					// Find nav stack page's viewmodel and destroy it.
					var viewModelCurrent = GetCurrentPage()?.BindingContext as BaseViewModel;
					viewModelCurrent?.Destroy();
					// Popups are cleared before the login page is shown so that none stay on top
					// of it.
					await NavigationService.ClearPopupStackAsync();
				}
				finally
				{
					// Allow navigation after clean up, otherwise navigation will be canceled unexpectly.
					await NavigationService.NavigateToLogin(isRootPage: true, parameters: navPara);
				}
			});
		}

		/// <summary>
		/// Called from OnStart and OnResume. OnSleep undoes it, so handlers do not fire while the
		/// app is in the background.
		/// </summary>
		private void SubscribeToEvents()
		{
			if (_isSubscribedToEvents)
			{
				return;
			}

			var eventAggregator = Container.Resolve<IEventAggregator>();
			eventAggregator.GetEvent<LoginExpiredEvent>().Subscribe(OnLoginExpired);
			eventAggregator.GetEvent<AppInstanceResetEvent>().Subscribe(OnAppInstanceReset);

			_isSubscribedToEvents = true;
		}

		/// <summary>
		/// Clears the static flag so that the next OnResume subscribes again.
		/// </summary>
		private void UnsubscribeToEvents()
		{
			var eventAggregator = Container.Resolve<IEventAggregator>();
			eventAggregator.GetEvent<LoginExpiredEvent>().Unsubscribe(OnLoginExpired);
			eventAggregator.GetEvent<AppInstanceResetEvent>().Unsubscribe(OnAppInstanceReset);

			_isSubscribedToEvents = false;
		}

		/// <summary>
		/// Sets up crash reporting and logging, then does first-run cleanup, then navigates. The
		/// order matters, because RegisterAppConfiguration must start App Center before anything is
		/// logged or sent.
		/// </summary>
		protected override async void OnStart()
		{
			base.OnStart();

			AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;

			// Each crash report gets the attachment built by GetErrorAttachments.
			Crashes.GetErrorAttachments = GetErrorAttachments;
			
			AppDomain.CurrentDomain.UnhandledException += LogUnhandledException;

			RegisterAppConfiguration();

			IsRunningInForeground = true;

			SubscribeToEvents();

			var settingsService = Container.Resolve<ISettingsService>();

			// On the first run the secure settings are wiped, so stored credentials from an
			// earlier install are not reused, and the flag is then cleared.
			if (settingsService != null && settingsService.IsFirstTimeRunningApp)
			{
				var secureSettingsService = Container.Resolve<ISecureSettingsService>();

				secureSettingsService?.DeleteAllSecureSettings();

				settingsService.IsFirstTimeRunningApp = false;
			}

			if (!StartupWithNotification)
			{
				// An empty or whitespace login token opens the login page. Otherwise the calendar
				// becomes the root page.
				if (string.IsNullOrWhiteSpace(settingsService?.LoginToken))
				{
					await NavigationService.NavigateToLogin(isRootPage: false);
				}
				else
				{
					await NavigationService.NavigateToCalendarPage(isRootPage: true);
				}
			}
		}

		/// <summary>
		/// Going to the background stops event handling. OnResume restores it.
		/// </summary>
		protected override void OnSleep()
		{
			base.OnSleep();

			IsRunningInForeground = false;

			UnsubscribeToEvents();
		}

		protected override void OnResume()
		{
			base.OnResume();

			IsRunningInForeground = true;

			SubscribeToEvents();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Called from both OnStart and HandleNotificationOnStartup. It passes App Center one
		/// string that holds both platform keys, then points the API endpoint definitions at the
		/// configured servers.
		/// </summary>
		private void RegisterAppConfiguration()
		{
			var appSettings = this.AppConfigurationSettings;
			AppCenter.Start(
				"ios=" + appSettings.iOSAppCenterToken + ";" +
				"android=" + appSettings.AndroidAppCenterToken,
				typeof(Analytics), typeof(Crashes));

			// update URIs with new config settings
			ApiEndpointInfo.Init(appSettings);
		}

		/// <summary>
		/// An ExceptionObject that is not an Exception is not logged. A failure while logging is
		/// itself logged under a separate source.
		/// </summary>
		private void LogUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				var exception = e.ExceptionObject as Exception;
				if (exception != null)
				{
					ErrorService.BuildAndLogError(exception, "UnhandledException");
				}
			}
			catch (Exception ex)
			{
				ErrorService.BuildAndLogError(ex, "App.LogUnhandledException");
			}
		}


		/// <summary>
		/// Builds one text attachment with four sections: device, app, signed-in user, and the log.
		/// If any step throws, the whole text is replaced by a single line holding the exception.
		/// </summary>
		private IEnumerable<ErrorAttachmentLog> GetErrorAttachments(ErrorReport errorReport)
		{
			string attachmentText;
			var attachmentBuilder = new StringBuilder();

			try
			{
				attachmentBuilder.AppendLine("Device Info");
				attachmentBuilder.AppendLine();

				attachmentBuilder.AppendLine($"Platform: {Container.Resolve<IDeviceInfoService>().Platform}");
				attachmentBuilder.AppendLine($"Operating System Version: {Container.Resolve<IDeviceInfoService>().OSVersion}");
				attachmentBuilder.AppendLine($"Device Model: {Container.Resolve<IDeviceInfoService>().DeviceModel}");
				attachmentBuilder.AppendLine($"Device Type: {Container.Resolve<IDeviceInfoService>().DeviceIdiom}");

				attachmentBuilder.AppendLine();

				attachmentBuilder.AppendLine("Application Info");
				attachmentBuilder.AppendLine();

				attachmentBuilder.AppendLine($"Package Name: {Container.Resolve<Favorite.Platform.Services.Interfaces.IAppInfoService>().PackageName}");
				attachmentBuilder.AppendLine($"Application Name: {Container.Resolve<Favorite.Platform.Services.Interfaces.IAppInfoService>().ApplicationName}");
				attachmentBuilder.AppendLine($"Application Version: {Container.Resolve<Favorite.Platform.Services.Interfaces.IAppInfoService>().Version}");

				attachmentBuilder.AppendLine();

				attachmentBuilder.AppendLine("Logged In User Info");
				attachmentBuilder.AppendLine();

				// Blocks on the cached user lookup because this callback is synchronous.
				var currentUser = Container.Resolve<ICachedDataService>().GetNurseInformationAsync().Result;

				// The name and profile id are written only when the profile id is positive.
				// Otherwise a placeholder line is written.
				if (currentUser != null && currentUser.ProfileId > 0)
				{
					attachmentBuilder.AppendLine($"User Name: {currentUser.Name.Last}, {currentUser.Name.First}");
					attachmentBuilder.AppendLine($"Profile ID: {currentUser.ProfileId}");
				}
				else
				{
					attachmentBuilder.AppendLine("No user data found.");
				}

				attachmentBuilder.AppendLine();

				attachmentBuilder.AppendLine("Application Log");
				attachmentBuilder.AppendLine();

				// The log is attached only when log files are enabled on the device, and a null
				// log becomes "Log is empty.".
				if (Container.Resolve<IErrorService>().LogFileIsEnabled())
				{
					attachmentBuilder.Append(Container.Resolve<IErrorService>().GetLog() ?? "Log is empty.");
				}
				else
				{
					attachmentBuilder.Append("Logging is disabled on the device, unable to attach log data.");
				}

				attachmentText = attachmentBuilder.ToString();
			}
			catch (Exception ex)
			{
				attachmentBuilder.Clear();
				attachmentBuilder.Append("Error while reading text from the application log, unable to attach log data. Exception: " + ex);

				attachmentText = attachmentBuilder.ToString();
			}

			// Always returns exactly one attachment, named Log.txt.
			return new[] { ErrorAttachmentLog.AttachmentWithText(attachmentText, "Log.txt")};
		}

        public void ShowDeviceToken()
        {
        }

        public string GetNotificationTopic()
        {
            try
            {
                var serverName = this.AppConfigurationSettings.StaffingApiServer;

                // get substring of server name before first period
                var environmentName = serverName.Split('.')[0];

                // get substring of environmentName after last dash
                var socketBranch = environmentName.Substring(environmentName.LastIndexOf('-') + 1);

                // remove http:// or https:// from server name
                socketBranch = socketBranch.Replace("https://", "").Replace("http://", "").Replace("www.", "");

                return socketBranch;
            }
            catch
            {
                return "Mobilize";
            }
        }

		/// <summary>
		/// Returns the top page of the current navigation stack. For a TabbedPage root, the stack
		/// is the tabbed page's own. Returns null when there is no application, main page or stack.
		/// </summary>
		private Page GetCurrentPage()
		{
			if (Application.Current?.MainPage is TabbedPage tabbedPage)
			{
				return tabbedPage.Navigation?.NavigationStack?.LastOrDefault();
			}
            else
            {
                return Application.Current?.MainPage?.Navigation?.NavigationStack?.LastOrDefault();
			}
		}

		#endregion
	}
}
