/*
 * View model for a change-password page: it holds three validated text fields, keeps a
 * password-match flag current while the page is shown, and on save checks the fields locally
 * before calling the login service. Save validates the fields, then compares the old password with
 * the one in secure settings, and only then runs SavePasswordChange under a progress dialog. A
 * successful change stores the new password, logs out and signs in again with it. The page then
 * closes with a toast; on failure it stays open and shows an alert.
 */
using RenviTro.Extensions;
using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Models.Validation;
using RenviTro.Repositories;
using RenviTro.Services;
using RenviTro.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;

namespace RenviTro.Views
{
    public class PasswordChangeViewModel : BaseViewModel
    {
        private readonly IErrorService ErrorService;
        private readonly IProfileRepository ProfileRepository;
        private readonly INavigationService NavigationService;
        private readonly ILoginService LoginService;
        private readonly ISettingsService SettingsService;
        private readonly ISecureSettingsService SecureSettingsService;

        #region Properties

        public string PageTitle => "Change Password";

        public bool OldPasswordMatches
        {
            get => _oldPasswordMatches;
            set => SetProperty(ref _oldPasswordMatches, value);
        }
        private bool _oldPasswordMatches = true;

        public bool HasMatchingPasswords
        {
            get => _hasMatchingPasswords;
            set => SetProperty(ref _hasMatchingPasswords, value);
        }
        private bool _hasMatchingPasswords = true;

        public ValidatableObject<string> OldPassword
        {
            get => _oldPassword;
            set => SetProperty(ref _oldPassword, value);
        }
        /// <summary>
        /// Only emptiness is checked here; whether the old password is correct is decided in Save,
        /// against the password kept in secure settings.
        /// </summary>
        private ValidatableObject<string> _oldPassword = new ValidatableObject<string>(
            new System.Collections.Generic.List<IValidationRule<string>>
            {
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "Old password is required."
                }
            }, false, false);

        public ValidatableObject<string> NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }
        /// <summary>
        /// Each rule carries its own message. Whether NewPassword counts as valid after Validate
        /// comes from the rules listed here, such as the minimum length and one each of a digit,
        /// upper case, lower case and special character.
        /// </summary>
        private ValidatableObject<string> _newPassword = new ValidatableObject<string>(
            new System.Collections.Generic.List<IValidationRule<string>>
            {
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "New password is required."
                },
                new HasMinimumCharactersLength<string>
                {
                    ValidationMessage = "Password must have a minimum of eight characters."
                },
                new HasNumericValue<string>
                {
                    ValidationMessage = "Password must contain one numeric value."
                },
                new HasUpperCaseValue<string>
                {
                    ValidationMessage = "Password must contain one upper case value."
                },
                new HasLowerCaseValue<string>
                {
                    ValidationMessage = "Password must contain one lower case value."
                },
                new HasSpecialCharacterValue<string>
                {
                    ValidationMessage = "Password must contain one special character."
                }
            }, false, true);

        public ValidatableObject<string> ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }
        private ValidatableObject<string> _confirmPassword = new ValidatableObject<string>(
            new System.Collections.Generic.List<IValidationRule<string>>
            {
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "Confirm new password is required."
                }
            }, false, false);

        #endregion

        #region Commands

        /// <summary>
        /// These expression-bodied properties build a new DelegateCommand each time they are read,
        /// bound to Cancel and Save.
        /// </summary>
        public DelegateCommand CancelCommand => new DelegateCommand(Cancel);
        public DelegateCommand SavePasswordChangeCommand => new DelegateCommand(Save);

        #endregion

        #region Constructor

        public PasswordChangeViewModel(
            IErrorService errorService,
            IProfileRepository profileRepository,
            INavigationService navigationService,
            ILoginService loginService,
            ISettingsService settingsService,
            ISecureSettingsService secureSettingsService,
            IDialogService dialogService,
            IConnectivityService connectivityService = null) : base(dialogService, connectivityService)
        {
            ErrorService = errorService;
            ProfileRepository = profileRepository;
            NavigationService = navigationService;
            LoginService = loginService;
            SettingsService = settingsService;
            SecureSettingsService = secureSettingsService;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The handler is attached here and detached in OnNavigatedFrom, so it runs only while this
        /// page is current. Changing one side without the other would leave it attached after
        /// leaving, or add it a second time on the next visit.
        /// </summary>
        public async override Task OnNavigatedTo(INavigationParameters parameters)
        {
            await Task.Delay(100);
            ConfirmPassword.OnValueChanged += ConfirmPassword_OnValueChanged;
        }

        public async override Task OnNavigatedFrom(INavigationParameters parameters)
        {
            await Task.Delay(100);
            ConfirmPassword.OnValueChanged -= ConfirmPassword_OnValueChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The handler fires only when the confirm field changes, so it compares the incoming
        /// confirm value with the current new password. For example, with "Abc12345!" as the new
        /// password, typing "Abc1234" into the confirm field sets false, and the flag becomes true
        /// once the full value is typed.
        /// </summary>
        private void ConfirmPassword_OnValueChanged(object sender, string value)
        {
            if (NewPassword.Value == value)
            {
                HasMatchingPasswords = true;
            }
            else
            {
                HasMatchingPasswords = false;
            }
        }

        /// <summary>
        /// All three Validate calls are separate statements, so every field gets its messages set
        /// even when an earlier field fails. They are not short-circuited inside the return
        /// expression.
        /// </summary>
        private bool PasswordChangeIsValid()
        {
            OldPassword.Validate();
            NewPassword.Validate();
            ConfirmPassword.Validate();

            // HasMatchingPasswords is recomputed here from both fields, so later edits to the new
            // password are taken into account.
            HasMatchingPasswords = NewPassword.Value == ConfirmPassword.Value;
            // Save can go on only when all three fields pass their rules and the new and confirm
            // values are equal.
            return OldPassword.IsValid && NewPassword.IsValid && ConfirmPassword.IsValid && HasMatchingPasswords;
        }

        private async void Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Local validation and the stored-password check both return early with an alert, before
        /// any network call or progress dialog.
        /// </summary>
        private async void Save()
        {
            if (!PasswordChangeIsValid())
            {
                await DialogService.AlertAsync("Please check that all required fields have been completed.", "Update Password");
                return;
            }
            // This is a plain string comparison with the password saved in secure settings, so no
            // network call is made to verify the current password.
            if (SecureSettingsService.Password != OldPassword.Value)
            {
                await DialogService.AlertAsync("Current password is not correct.", "Update Password");
                return;
            }

            // SavePasswordChange catches its own exceptions and reports failure as a
            // ProgressResult built with false.
            var result = await RunTaskWithProgressDialog(SavePasswordChange, "Updating Password...");
            if (result.Success)
            {
                // The page is popped first, and the toast is shown after navigation.
                await NavigationService.GoBackAsync();
                DialogService.Toast("Changes Saved", System.TimeSpan.FromMilliseconds(1500));
            }
            else
            {
                await DialogService.AlertAsync("A problem was encountered while updating your password, please try again.");
            }
        }

        private async Task<ProgressResult> SavePasswordChange()
        {
            try
            {
                // Only an HTTP 200 response counts as success. Any other status is turned into an
                // exception, so the single catch below handles the logging and the failed result.
                var postResult = await LoginService.ChangePassword(SettingsService.LoginUserName, NewPassword.Value);
                if (postResult.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The stored password is replaced before logout and re-authentication. If
                    // either of those later calls throws, the catch still returns failure, even
                    // though the server change has already been made and the new password stored.
                    SecureSettingsService.Password = NewPassword.Value;

                    await LoginService.LogoutAsync("");
                    await LoginService.AuthenticateUser(SettingsService.LoginUserName, NewPassword.Value, false);
                }
                else
                {
                    // When the response has no usable error message, the exception is created with
                    // an empty message.
                    throw new System.Exception(string.IsNullOrWhiteSpace(postResult?.ErrorMsg) ? "" : postResult.ErrorMsg);
                }
            }
            catch (System.Exception ex)
            {
                ErrorService.BuildAndLogError(ex, "PasswordChangePageViewModel.SavePasswordChange()", null, 0, ErrorType.Error);
                return new ProgressResult(false);
            }
            
            return new ProgressResult(true);
        }
        #endregion
    }
}
