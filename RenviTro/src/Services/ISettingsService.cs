/*
 * Declares the app settings: login fields, names, flags, the push token, profile creation
 * progress, a layout JSON string, and the token's identity and age.
 */
using RenviTro.Models;
using StaffingDTO.Common;
using System;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    /// <summary>
    /// Plain app settings. LoginToken and LogonUserApiIdentity sit here beside the secure store
    /// (ISecureSettingsService, in InternalPreferencesService.cs).
    /// </summary>
    public interface ISettingsService
    {
        string LoginToken { get; set; }
        string LoginUserName { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        bool RememberMe { get; set; }
        bool IsEmailVerified { get; set; }
        string PushToken { get; set; }
        void ClearSettings();
        /// <summary>
        /// The user name has its own clear call apart from ClearSettings.
        /// </summary>
        void ClearLoginUserName();
        bool IsFirstTimeRunningApp { get; set; }
        ProfileCreationStepStatus LastCompletedProfileCreationStep { get; set; }
        /// <summary>
        /// Pairs with the LastCompletedProfileCreationStep property above.
        /// </summary>
        void RemoveLastCompletedProfileStep();
        /// <summary>
        /// A plain string, so any layout state kept here must be serialized by the caller.
        /// </summary>
        string LayoutPersistJson { get; set; }
        ApiIdentity LogonUserApiIdentity { get; set; }
        DateTime? TokenCreatedOnDateTime { get; set; }
        /// <summary>
        /// Expiry is asked through a method rather than stored as a flag, beside the nullable
        /// TokenCreatedOnDateTime.
        /// </summary>
        bool UserAuthTokenIsExpired();
    }
}
