using StaffingDTO.Common;
using System;

namespace RenviTro.Services
{
    /// <summary>
    /// The signed-in user's token, identity and token time, kept in the app settings so they
    /// outlast a restart.
    /// </summary>
    public class LocalProfileService : ILocalProfileService
    {
        private ISettingsService SettingsService { get; }

        public LocalProfileService(ISettingsService settingsService)
        {
            SettingsService = settingsService;
        }

        public void SetAuthToken(string token) => SettingsService.LoginToken = token;

        public string GetAuthToken() => SettingsService.LoginToken;

        public void SetApiIdentity(ApiIdentity apiIdentity) => SettingsService.LogonUserApiIdentity = apiIdentity;

        public ApiIdentity GetApiIdentity() => SettingsService.LogonUserApiIdentity;

        public void SetTokenCreatedOnDateTime(DateTime? createdDateTime) => SettingsService.TokenCreatedOnDateTime = createdDateTime;

        public DateTime? GetTokenCreatedOnDateTime() => SettingsService.TokenCreatedOnDateTime;
    }
}
