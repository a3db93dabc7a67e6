/*
 * Gathers the app's shared constants in one static class: keys under which values are stored or
 * passed, date and time format strings, file names, display texts, and server or exception message
 * texts, with some grouped into nested classes by area. Being const, each value is copied into
 * calling code at compile time, so code that matches on a value depends on the exact string, not
 * the member name. APIErrorMessage also builds two lists from these message texts; the comments
 * inside those lists tie them to logging.
 */
using Favorite.Platform;
using System;
using System.Collections.Generic;

namespace RenviTro
{
	public static class Constants
	{
		public const string SelectionKey = "selection";

		public const string SelectionOptionsKey = "selectionOptions";
		public const string ItemAny = "Any";
		public const string SelectedMatches = "SelectedMatches";
		public const string PageIsModalKey = "PageIsModal";
		public const string PageTitleKey = "PageTitle";

		public const string DeepLinkKey = "DeepLink";

		public const string SearchOptionsKey = "SearchOptions";
		public const string SearchOptionsDescpKey = "SearchOptionsDescp";

		public const string EnableSaveSearchKey = "EnableSaveSearch";

		/// <summary>
		/// The value keeps the Key suffix while neighbours such as AvailabilityKey drop it, so
		/// renaming the member is harmless but editing the text changes the key itself.
		/// </summary>
		public const string CityStateKey = "CityStateKey";
		public const string AvailabilityKey = "Availability";
		public const string RematchKey = "Rematch";

		/// <summary>
		/// In a .NET custom date format "/" is the culture's date separator, not a literal slash,
		/// so the output can change with the current culture unless an invariant culture is passed.
		/// </summary>
		public const string DateFormat = "MM/dd/yyyy";
		/// <summary>
		/// HH is the 24-hour clock, so five past two in the afternoon formats as "14:05".
		/// </summary>
		public const string HourFormat = "HH:mm";
		/// <summary>
		/// TimeSpan custom format, where a literal colon has to be quoted; hh is only the hours
		/// component, so 1 h 30 min gives "01:30" and 25 h gives "01:00" because whole days are
		/// dropped.
		/// </summary>
		public const string TimeSpanFormat = "hh':'mm";

		public const string TradCalKey = "tradcal";

		public const string TimecardKey = "Timecard";
		public const string CalendarItemKey = "CalendarItem";
		public const string NurseInformationKey = "NurseInformation";
		public const string WorksitesKey = "Worksites";
		public const string MatchesToAddKey = "MatchesToAdd";

		public const string Model = "Model";
		public const string AvailabiltiesKey = "Availabilties";

		public const string MatchesKey = "MatchesKey";

		public const string FailedMatchesKey = "FailedMatchesKey";

		public const string ForceRefresh = "ForceRefresh";
		public const string NavigationBarIsVisible = "NavigationBarIsVisible";
		public const string TabbedPageIndex = "TabbedPageIndex";

		#region [Constants for Availability Page]

		public const string NoRefresh = "NoRefresh";
		public const string EditMode = "Edit";
		public const int DefaultMealLength = 30;

		#endregion [Constants for Availability Page]

		public const string ShowAsAssignedShift = "ShowAsAssignedShift";
		public const string WinnerAreaClassCode = "WinnerAreaClassCode";
		public const string FocusDate = "FocusDate";
		public const string MatchesAddedKey = "MatchesAddedKey";

		public const string ProfileIdKey = "ProfileId";
		public const string ProfileRefenceIdKey = "ProfileRefenceId";
		public const string ReferenceRecordKey = "ReferenceRecord";

		public const string EducationIdKey = "EducationId";
		public const string EducationRecordKey = "EducationRecord";

		public const string EmploymentIdKey = "EmploymentId";
		public const string EmploymentRecordKey = "EmploymentRecord";
		public const string UsersFullNameKey = "UsersFullNameKey";

		/// <summary>
		/// File name used for the SQLite database file.
		/// </summary>
		public const string DatabaseFileName = "FavoriteSQLite.db3";

		public const string ContactId = "ContactId";
		public const string CategoryId = "CategoryId";
		public const string LastMsgId = "LastMsgId";

		public const string LogFileName = "ApplicationLog.txt";
		public const string LastCompletedProfileStepKey = "LastCompletedProfileStepKey";

		public const string SelectionListPageConfigKey = "SelectionListPageConfigKey";
		public const string SelectionListPageResultsKey = "SelectionListPageResultsKey";
		/// <summary>
		/// Unlike the two keys above it, the value has no Key suffix.
		/// </summary>
		public const string SelectionListPageClosedKey = "SelectionListPageClosed";

		public const string ContactsListKey = "ContactsListKey";
		public const string MessageContactKey = "MessageContactKey";
		public const string ContactIdKey = "ContactIdKey";
		public const string RecognizeMoonData = "RecognizeMoonData";
		public const string DocManagers = "DocManagers";
		public const string FileData = "FileData";

		public class DocumentConstant
		{
			/// <summary>
			/// Equals int.MaxValue, 2147483647, the largest value an int can hold.
			/// </summary>
			public const int ReloadExpiringCountInfo = 0x7FFFFFFF;
			public const string License = "License";
		}

		public class ProfileConstant
		{
			public const string ALT_TYPE_CODE = "Alt1";
			public const string Required = "Required";
			public const string Optional = "Optional";
			public const string SelectState = "Select State";
			public const string ChoseArea = "Choose your work area";
		}

		public class LoginConstant
		{
			public const string SupportContinuous = "SupportContinuous";
			public const string LogoutKey = "Logout";
			public const string LogoutMessageKey = "Logging out";
		}

		public class PayrollInformation
		{
			public const string BankingElection = "BankingElection";
			public const string BankNamePlaceHolder = "Bank Name";
			public const string BankingElectionTitle = "Payment Election";

			public const string FederalW4Information = "FederalW4Information";
			public const string PayHistory = "PayHistory";
		}

		/// <summary>
		/// The two ignore lists mix references to the constants below with literal copies of the
		/// same texts, so editing TaskCanceled, NoSavedSearchDataRecieved, ServerNotFound,
		/// UnexpectedCharacter or DisposedObect1 does not change either list. Both lists are public
		/// mutable static fields filled once when the class is first used; they can refer to consts
		/// declared later because consts need no runtime initialisation.
		/// </summary>
		public class APIErrorMessage
		{
			/// <summary>
			/// It is list for AppCenter
			/// </summary>
			public static List<string> IgnoreAppCenter = new List<string>() {
				// SessionExpired
				SessionExpired,
				// NetworkSubnetIsDown
				NetworkSubnetIsDown,
				// There are operations that are running
				"A task was canceled.",
				// Cannot retrieve saved search
				"No saved search data received.",
				// We do not need to log it if server is inaccessible
				"Unexpected character encountered while parsing value: <. Path '', line 0, position 0.",
				// Server is not reachable
				"Unable to connect to server",
				// Exception to ignore due to 'after logout scenario'
				"Cannot access a disposed object.\nObject name: 'MobileAuthenticatedStream'.",
				// Bad password because of different servers
				UserNamePasswordFailed,
				// Don't log. To notice user that the disclosure data failed to be retrieved
				RequestDisclosureMessage,
				// Don't log. To notice user that meal option failed to be retrieved
				RequestMealOptionMessage,
				// Location is not enabled then we need to prohibit popup to appear
				FeatureNotEnabledException
			};
			/// <summary>
			/// It is list for Error File Logging
			/// </summary>
			public static List<string> IgnoreErrorFile = new List<string>() {
				// SessionExpired
				SessionExpired,
				// We do not need to log it if server is inaccessible
				"Unexpected character encountered while parsing value: <. Path '', line 0, position 0.",
				// Exception to ignore
				"Cannot access a disposed object.\nObject name: 'MobileAuthenticatedStream'."
			};

			/// <summary>
			/// One of three texts present in both IgnoreAppCenter and IgnoreErrorFile.
			/// </summary>
			public const string SessionExpired = "Session has expired.";

			public const string NetworkSubnetIsDown = "Network subsystem is down";

			public const string RequestNotFound = "Request was not found.";

			public const string ServerNotFound = "Unable to connect to server";

			public const string DefaultError = "Server error has occurred.";

			public const string TaskCanceled = "A task was canceled.";

			public const string NoSavedSearchDataRecieved = "No saved search data received.";

			public const string UserNamePasswordFailed = "The username or password you entered is incorrect.";

			public const string UnexpectedCharacter = "Unexpected character encountered while parsing value: <. Path '', line 0, position 0.";

			/// <summary>
			/// The embedded \n makes this a two-line text, with the object name on the second line.
			/// </summary>
			public const string DisposedObect1 = "Cannot access a disposed object.\nObject name: 'MobileAuthenticatedStream'.";

			public const string DataLoadError = "Some data were not loaded properly. Please, refresh the page.";

			public const string UserInfoLoadMessage = "User info loaded.";
			public const string RequestDisclosureMessage = "Request for disclosure data failed.";
			public const string RequestMealOptionMessage = "Request for meal option failed.";

			/// <summary>
			/// Appears in IgnoreAppCenter but not in IgnoreErrorFile.
			/// </summary>
			public const string FeatureNotEnabledException = "Location services are not enabled on device.";
		}

		public class MenuOptions
		{
			public const string PerDiemAvailability = "Per Diem Availability";
			public const string ContractSchedules = "Contract Schedules";
			public const string CompletedShift = "Completed Shift";
		}
	}
}
