/*
 * Persists login, profile and app-state values in Xamarin.Essentials Preferences, one key per
 * value, so they outlive the running app. Every property reads or writes storage directly, with no
 * in-memory copy. The API identity and the profile-creation step are stored as JSON strings, and
 * the token time as a string parsed back on read. ClearSettings blanks and then removes the
 * session keys but keeps the user name, remember-me flag, first-run flag and layout.
 * ClearLoginUserName also removes the user name.
 */
using System;
using System.Linq;
using RenviTro.Models;
using Newtonsoft.Json;
using StaffingDTO.Constants;
using Xamarin.Essentials;
using StaffingDTO.DocAndCred;
using StaffingDTO.Common;

namespace RenviTro.Services
{
    public class SettingsService : ISettingsService
    {
        #region Consts
        /// <summary>
        /// Public, unlike the other keys, so code outside this class can refer to the login-token
        /// key.
        /// </summary>
        public const string LoginTokenSettingKey = "LoginToken";
        private const string RefreshTokenSettingKey = "RefreshToken";
        private const string LogonUserApiIdentityKey = "LogonUserApiIdentity";
        private const string LoginUserSettingKey = "LoginUserName";
        private const string FirstNameSettingKey = "LoginUserFirstName";
        private const string LastNameSettingKey = "LoginUserLastName";
        private const string RememberMeSettingKey = "LoginRememberMe";
        private const string PushTokenSettingKey = "PushToken";
        private const string IsFirstTimeRunningAppKey = "IsFirstRun";
        private const string ProfileCreationStatusKey = "ProfileCreationStatus";
        private const string IsEmailVerifiedKey = "IsEmailVerified";
        private const string TokenCreatedOnDateTimeStringKey = "TokenCreatedOnDateTimeString";
        private const string LayoutPersistKey = "LayoutPersistKey";
        #endregion

        #region Propertys

        public string LoginToken
        {
            get => Preferences.Get(LoginTokenSettingKey, string.Empty);
            set => Preferences.Set(LoginTokenSettingKey, value);
        }

        public string RefreshToken
        {
            get => Preferences.Get(RefreshTokenSettingKey, string.Empty);
            set => Preferences.Set(RefreshTokenSettingKey, value);
        }

        public string LoginUserName
        {
            get => Preferences.Get(LoginUserSettingKey, string.Empty);
            set => Preferences.Set(LoginUserSettingKey, value);
        }

        public string FirstName
        {
            get => Preferences.Get(FirstNameSettingKey, string.Empty);
            set => Preferences.Set(FirstNameSettingKey, value);
        }

        public string LastName
        {
            get => Preferences.Get(LastNameSettingKey, string.Empty);
            set => Preferences.Set(LastNameSettingKey, value);
        }

        /// <summary>
        /// Defaults to true until a value has been stored.
        /// </summary>
        public bool RememberMe
        {
            get => Preferences.Get(RememberMeSettingKey, true);
            set => Preferences.Set(RememberMeSettingKey, value);
        }

        public string PushToken
        {
            get => Preferences.Get(PushTokenSettingKey, string.Empty);
            set => Preferences.Set(PushTokenSettingKey, value);
        }

        /// <summary>
        /// Reads true until something stores false, so a fresh install counts as a first run.
        /// </summary>
        public bool IsFirstTimeRunningApp
        {
            get => Preferences.Get(IsFirstTimeRunningAppKey, true);
            set => Preferences.Set(IsFirstTimeRunningAppKey, value);
        }
        public bool IsEmailVerified
        {
            get => Preferences.Get(IsEmailVerifiedKey, false);
            set => Preferences.Set(IsEmailVerifiedKey, value);
        }

        private string LogonUserApiIdentityJson
        {
            get => Preferences.Get(LogonUserApiIdentityKey, string.Empty);
            set => Preferences.Set(LogonUserApiIdentityKey, value);
        }

        /// <summary>
        /// Empty or absent storage reads back as null; anything else is deserialized on every get,
        /// so each read returns a new object.
        /// </summary>
        public ApiIdentity LogonUserApiIdentity
        {
            get => (string.IsNullOrWhiteSpace(LogonUserApiIdentityJson)) ? null : JsonConvert.DeserializeObject<ApiIdentity>(LogonUserApiIdentityJson);
            set
            {
                if (value is null)
                    LogonUserApiIdentityJson = null;
                else
                    LogonUserApiIdentityJson = JsonConvert.SerializeObject(value);
            }
        }


        private string TokenCreatedOnDateTimeString
        {
            get => Preferences.Get(TokenCreatedOnDateTimeStringKey, string.Empty);
            set => Preferences.Set(TokenCreatedOnDateTimeStringKey, value);
        }

        /// <summary>
        /// The value is written with DateTime.ToString and read back with DateTime.TryParse, so an
        /// empty or unparseable string reads as null. Both null and DateTime.MinValue are stored as
        /// null rather than as a date.
        /// </summary>
        public DateTime? TokenCreatedOnDateTime
        {
            get => (DateTime.TryParse(TokenCreatedOnDateTimeString, out var outValue)) ? outValue : default (DateTime?);
            set
            {
                if (!value.HasValue || (value.HasValue && value.Value == DateTime.MinValue))
                    TokenCreatedOnDateTimeString = null;
                else
                    TokenCreatedOnDateTimeString = value.ToString();
            }
        }

        public string LayoutPersistJson
        {
            get => Preferences.Get(LayoutPersistKey, string.Empty);
            set => Preferences.Set(LayoutPersistKey, value);
        }
        #endregion

        #region Methods
        /// <summary>
        /// With no stored time the token counts as expired. Otherwise it is expired once
        /// DateTime.Now passes the stored time. Example: stored 10:00, now 10:05, so expired; now
        /// 09:55, so not expired.
        /// </summary>
        public bool UserAuthTokenIsExpired()
        {
            if (!TokenCreatedOnDateTime.HasValue || (TokenCreatedOnDateTime.HasValue && TokenCreatedOnDateTime == DateTime.MinValue))
                return true;

            return (TokenCreatedOnDateTime.Value) < DateTime.Now;
        }


        /// <summary>
        /// Leaves the user name, remember-me, first-run and layout keys in place, so a later
        /// sign-in can still use them.
        /// </summary>
        public void ClearSettings()
        {
            //these properties have special handling
            LoginToken = string.Empty;
            RefreshToken = string.Empty;
            LogonUserApiIdentityJson = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;

            //these properties can be removed from settings entirely
            Preferences.Remove(LoginTokenSettingKey);
            Preferences.Remove(RefreshTokenSettingKey);
            Preferences.Remove(LogonUserApiIdentityKey);
            Preferences.Remove(FirstNameSettingKey);
            Preferences.Remove(LastNameSettingKey);
            Preferences.Remove(PushTokenSettingKey);
            Preferences.Remove(ProfileCreationStatusKey);
            Preferences.Remove(IsEmailVerifiedKey);
            Preferences.Remove(TokenCreatedOnDateTimeStringKey);
        }

        /// <summary>
        /// Runs the full session clear first, then drops the remembered user name as well.
        /// </summary>
        public void ClearLoginUserName()
        {
            ClearSettings();
            Preferences.Remove(LoginUserSettingKey);
        }

        /// <summary>
        /// Setting null does nothing, so the stored step can only be cleared through
        /// RemoveLastCompletedProfileStep or one of the clear methods. The getter returns null when
        /// nothing is stored.
        /// </summary>
        public ProfileCreationStepStatus LastCompletedProfileCreationStep
        {
            get
            {
                var completedStepJson = Preferences.Get(ProfileCreationStatusKey, string.Empty);
                return (string.IsNullOrWhiteSpace(completedStepJson))
                    ? null
                    : JsonConvert.DeserializeObject<ProfileCreationStepStatus>(completedStepJson);
            }
            set
            {
                if (value != null)
                {
                    var updatedLocalProfileJson = JsonConvert.SerializeObject(value);
                    Preferences.Set(ProfileCreationStatusKey, updatedLocalProfileJson);
                }
            }
        }

        public void RemoveLastCompletedProfileStep()
        {
            Preferences.Remove(ProfileCreationStatusKey);
        }
        #endregion
    }
}
