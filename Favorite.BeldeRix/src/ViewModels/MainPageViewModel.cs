/*
 * Backs the home tab. On each tab activation it resets a time-of-day greeting and hands four
 * update methods to the user instance service, and those methods fill the bindable profile,
 * contact, badge and feature-flag properties. Contact phones are stored as given and paired with
 * validity flags derived from their digits. The commands navigate through the Prism navigation
 * service, ask the dialog service before logging out, open a web page or dial a number through the
 * Xamarin.Essentials launcher, or raise HomeCardFliped so the view can react. The bindable
 * properties go through SetProperty, so bindings are notified only when a value actually changes.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Favorite.Platform.Services.Interfaces;
using Favorite.BeldeRix.Extensions;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;

namespace Favorite.BeldeRix.ViewModels
{
    public class MainPageViewModel : ToolbarBaseViewModel
    {
        private string title;
        /// <summary>
        /// Starts empty rather than null; UpdateNurseInfo can later set it to null when no name is
        /// supplied.
        /// </summary>
        private string firstName = string.Empty;
        private string lastWorkedBranch;
        private string lastWorkedBranchPhone;
        private string customerSupportPhone;
        private string nurseEmailAddress;
        /// <summary>
        /// This and the next field hold badge text rather than numbers: empty for none, the count
        /// itself up to 99, otherwise "99+".
        /// </summary>
        private string unreadCount;
        private string totalExpiringDocuments;
        /// <summary>
        /// The card begins on its front face.
        /// </summary>
        private bool isFrontFace = true;
        private bool isMessagingFeatureEnabled;
        private bool isDocumentCredentialFeatureEnabled;
        /// <summary>
        /// Validity flags for the two contact phones, recomputed together in UpdateUserInfo.
        /// </summary>
        private bool isValidPhoneNumber;
        private bool isValidLastWorkedBranchPhoneNumber;
        private bool isPayrollInformationAvailable;

        public MainPageViewModel(
            INavigationService navigationService,
            IAppInfoService appInfoService,
            IUserInstanceService userInstance,
            IDialogService dialogService)
            : base(dialogService, null)
        {
            AppInfoService = appInfoService;
            NavigationService = navigationService;
            UserInstance = userInstance;

            // Does no navigation itself; it only raises HomeCardFliped, so any flip behaviour
            // lives in whatever subscribes.
            HomeCommand = new DelegateCommand(() =>
            {
                HomeCardFliped?.Invoke(this, EventArgs.Empty);
            });

            LogoutCommand = new DelegateCommand(Logout);

            CallLastBranchCommand = new DelegateCommand(CallLastBranch);

            CallCustomerSupportCommand = new DelegateCommand(CallSupport);

            AboutCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateToAboutPage();
            });

            LoggingCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateToLogging();
            });

            FederalW4InformationCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateToFederalW4InformationPage();
            });

            PaymentElectionCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateToPaymentBankingElectionPage();
            });
            SettingsCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateToSettings();
            });

            ChangePasswordCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateToThisPage("PasswordChange", false);
            });

            FavoriteBlogCommand = new DelegateCommand(OpenFavoriteBlog);

            ShowAttributionsCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateToAttributionsPage();
            });
        }

        public event EventHandler HomeCardFliped;

        public string Title
        {
            get { return this.title; }
            set { SetProperty(ref this.title, value); }
        }

        public string FirstName
        {
            get { return this.firstName; }
            set { SetProperty(ref this.firstName, value); }
        }

        public string LastWorkedBranch
        {
            get { return lastWorkedBranch; }
            set { SetProperty(ref lastWorkedBranch, value); }
        }

        public string LastWorkedBranchPhone
        {
            get { return lastWorkedBranchPhone; }
            set { SetProperty(ref lastWorkedBranchPhone, value); }
        }

        public string CustomerSupportPhone
        {
            get { return customerSupportPhone; }
            set { SetProperty(ref customerSupportPhone, value); }
        }

        public string NurseEmailAddress
        {
            get { return this.nurseEmailAddress; }
            set { SetProperty(ref this.nurseEmailAddress, value); }
        }

        public string UnreadCount
        {
            get { return unreadCount; }
            set { SetProperty(ref unreadCount, value); }
        }

        public string TotalExpiringDocuments
        {
            get { return totalExpiringDocuments; }
            set { SetProperty(ref totalExpiringDocuments, value); }
        }

        public ICommand HomeCommand { get; set; }

        public ICommand CallLastBranchCommand { get; set; }

        public ICommand CallCustomerSupportCommand { get; set; }

        public ICommand AboutCommand { get; set; }

        public ICommand LogoutCommand { get; set; }

        public ICommand LoggingCommand { get; set; }

        public ICommand FederalW4InformationCommand { get; set; }

        public ICommand PaymentElectionCommand { get; set; }

        public ICommand ShowAttributionsCommand { get; set; }

        public ICommand SettingsCommand { get; set; }

        public ICommand ChangePasswordCommand { get; set; }

        public ICommand FavoriteBlogCommand { get; set; }

        public bool IsMessagingFeatureEnabled
        {
            get { return this.isMessagingFeatureEnabled; }
            set { this.SetProperty(ref this.isMessagingFeatureEnabled, value); }
        }

        public bool IsDocumentCredentialFeatureEnabled
        {
            get { return this.isDocumentCredentialFeatureEnabled; }
            set { this.SetProperty(ref this.isDocumentCredentialFeatureEnabled, value); }
        }

        public bool IsValidPhoneNumber
        {
            get { return isValidPhoneNumber; }
            set { SetProperty(ref isValidPhoneNumber, value); }
        }

        public bool IsValidLastWorkedBranchPhoneNumber
        {
            get { return isValidLastWorkedBranchPhoneNumber; }
            set { SetProperty(ref isValidLastWorkedBranchPhoneNumber, value); }
        }

        public bool IsPayrollInformationAvailable
        {
            get { return isPayrollInformationAvailable; }
            set { SetProperty(ref isPayrollInformationAvailable, value); }
        }

        public IAppInfoService AppInfoService { get; }

        public INavigationService NavigationService { get; }

        public bool IsFrontFace
        {
            get { return this.isFrontFace; }
            set { this.SetProperty(ref this.isFrontFace, value); }
        }

        /// <summary>
        /// Private, and used only by OnTabActivated to register the update methods.
        /// </summary>
        private IUserInstanceService UserInstance { get; }

        public string AppName
        {
            get { return this.AppInfoService.ApplicationName; }
        }

        /// <summary>
        /// Version and BuildNumber prefix the raw app info values with a label so the view can bind
        /// them directly.
        /// </summary>
        public string Version
        {
            get { return $"Version {this.AppInfoService.Version}"; }
        }

        public string BuildNumber
        {
            get { return $"Build {this.AppInfoService.Build}"; }
        }

        /// <summary>
        /// Runs on every activation of the tab, so the greeting reflects the current hour and the
        /// update methods are registered again each time before the base activation runs.
        /// </summary>
        public override async System.Threading.Tasks.Task OnTabActivated(NavigationParameters parameters)
        {
            // Called without a name, so the title is the bare greeting, such as "Good morning".
            Title = GetGreetingText();

            // The methods are passed by position: nurse info, user info, unread count, expiring
            // document count. The last two both take an int, so swapping them would still compile
            // but put each count in the other badge.
            UserInstance.CallBackFunc(
                                UpdateNurseInfo,
                                UpdateUserInfo,
                                UpdateUnreadCount,
                                GetExpiringDocumentCount);

            await base.OnTabActivated(parameters);
        }

        /// <summary>
        /// Turns a count into badge text. Zero or negative gives an empty string, 1 to 99 show as
        /// digits, and anything higher caps at "99+", so 7 gives "7" and 150 gives "99+".
        /// </summary>
        private void GetExpiringDocumentCount(int expiringDocumentCount)
        {
            if (expiringDocumentCount <= 0)
            {
                TotalExpiringDocuments = string.Empty;
                return;
            }

            if (expiringDocumentCount > 99)
            {
                TotalExpiringDocuments = "99+";
                return;
            }

            TotalExpiringDocuments = expiringDocumentCount.ToString();
        }

        /// <summary>
        /// Same capping as GetExpiringDocumentCount, applied to unread messages: 0 gives "", 42
        /// gives "42", 100 gives "99+".
        /// </summary>
        private void UpdateUnreadCount(int unreadCount)
        {
            if (unreadCount <= 0)
            {
                UnreadCount = string.Empty;
                return;
            }

            if (unreadCount > 99)
            {
                UnreadCount = "99+";
                return;
            }

            UnreadCount = unreadCount.ToString();
        }

        /// <summary>
        /// A null record shows "Unknown" as the email and clears FirstName; a record without a name
        /// keeps its email but still leaves FirstName null.
        /// </summary>
        private void UpdateNurseInfo(NurseInformation nurseInfo)
        {
            this.NurseEmailAddress = nurseInfo == null ? "Unknown" : nurseInfo.EmailAddress;
            this.FirstName = nurseInfo?.Name?.First;
        }

        /// <summary>
        /// A null record changes nothing, so the previous values stay bound.
        /// </summary>
        private void UpdateUserInfo(UserInfo userInfo)
        {
            if (userInfo != null)
            {
                // The shown text is the branch name prefixed with "Contact ".
                this.LastWorkedBranch = "Contact " + userInfo.UserSettings.LastWorkedBranchName;
                this.LastWorkedBranchPhone = userInfo.UserSettings.LastWorkedBranchPhone;
                this.CustomerSupportPhone = userInfo.ApplicationSettings.CustomerServicePhone;
                this.IsMessagingFeatureEnabled = userInfo.UserSettings.CanReceiveClientMessage;
                this.IsDocumentCredentialFeatureEnabled = userInfo.UserSettings.CanMobileCredUpload;
                this.IsPayrollInformationAvailable = userInfo.EmployeeSettings.ProfileEmployeeManagementFlag;

                // These two checks read the phone properties just assigned above, so they must
                // stay after those assignments. A number counts as valid when it is not blank and
                // its digits, with punctuation stripped, don't contain ten zeros in a row: "(000)
                // 000-0000" reduces to "0000000000" and is invalid, while "(123) 456-7890" is
                // valid.
                this.IsValidPhoneNumber = !string.IsNullOrWhiteSpace(CustomerSupportPhone) && !string.Join("", CustomerSupportPhone.Where(char.IsDigit).ToArray()).Contains("0000000000");
                this.IsValidLastWorkedBranchPhoneNumber = !string.IsNullOrWhiteSpace(LastWorkedBranchPhone) && !string.Join("", LastWorkedBranchPhone.Where(char.IsDigit).ToArray()).Contains("0000000000");
            }
        }

        /// <summary>
        /// Navigates to login only when the user confirms the dialog, whose text warns that
        /// unsubmitted timecards are erased; cancelling leaves the page as it is.
        /// </summary>
        private async void Logout()
        {
            if (await DialogService.ConfirmAsync($"Are you sure you want to Logout?{Environment.NewLine}Logging out will erase any timecards that have not been submitted.", "Exit"))
            {
                await NavigationService.NavigateToLogin(true);
            }
        }

        /// <summary>
        /// Opens a fixed web address through the platform launcher.
        /// </summary>
        private void OpenFavoriteBlog()
        {
            Launcher.OpenAsync(new Uri("https://www.staffingagency.example/blog"));
        }

        /// <summary>
        /// Builds a tel: URI from the stored phone string without stripping its formatting.
        /// </summary>
        private void CallSupport()
        {
            Launcher.OpenAsync(new Uri($"tel:{CustomerSupportPhone}"));
        }

        /// <summary>
        /// Same as CallSupport, but for the last-worked branch number.
        /// </summary>
        private void CallLastBranch()
        {
            Launcher.OpenAsync(new Uri($"tel:{LastWorkedBranchPhone}"));
        }

        /// <summary>
        /// Picks the greeting from the local clock hour: 5 to 11 is morning, 12 to 16 afternoon, 17
        /// to 21 evening, and 22 through 4 night. So 16:59 gives "Good afternoon" and 04:30 gives
        /// "Good night". A non-blank name is appended after a comma and a space.
        /// </summary>
        private string GetGreetingText(string firstName = null)
        {
            if (!string.IsNullOrWhiteSpace(firstName))
            {
                firstName = $", {firstName}";
            }

            var dt = DateTime.Now;

            if (dt.Hour >= 5 && dt.Hour < 12)
            {
                return $"Good morning{firstName}";
            }
            else if (dt.Hour >= 12 && dt.Hour < 17)
            {
                return $"Good afternoon{firstName}";
            }
            else if (dt.Hour >= 17 && dt.Hour < 22)
            {
                return $"Good evening{firstName}";
            }
            else
            {
                return $"Good night{firstName}";
            }
        }
    }
}
