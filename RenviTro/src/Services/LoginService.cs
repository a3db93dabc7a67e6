using Newtonsoft.Json;
using Prism.Events;
using RenviTro.Dtos;
using StaffingDTO.Common;
using StaffingDTO.Freelancer.SignUp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    /// <summary>
    /// Signs the user in with the OAuth password grant and keeps the token, the identity read
    /// from it and its expiry through ILocalProfileService; also the account calls around login
    /// (password reset and change, sign-up, logout, user info, push registration).
    /// </summary>
    public class LoginService : ApiServiceBase, ILoginService
    {
        public LoginService(
            IHttpMessageHandlerFactory messageHandlerFactory,
            ILocalProfileService localProfileService,
            IErrorService errorService,
            IMetadataBuilderService metadataBuilderService,
            IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        /// <summary>
        /// Posts the password grant. On success the token is stored with its expiry (now plus
        /// expires_in, the moment SettingsService.UserAuthTokenIsExpired compares with) and the
        /// identity claims of its payload. A failure comes back as the server's error fields, or
        /// as a connection error when no OAuth reply could be read.
        /// </summary>
        public async Task<AuthReturnData> AuthenticateUser(string user, string password, bool NeedUserVerification = false)
        {
            var form = new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", user ?? string.Empty },
                { "password", password ?? string.Empty }
            };
            if (NeedUserVerification)
            {
                form.Add("NeedUserVerification", "true");
            }

            AuthReturnData authReturnData;
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, ApiEndpointInfo.GetLoginUri()) { Content = new FormUrlEncodedContent(form) })
                using (var cancellation = new CancellationTokenSource(DefaultTimeout))
                using (var response = await HttpClient.SendAsync(request, cancellation.Token).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    authReturnData = JsonConvert.DeserializeObject<AuthReturnData>(body)
                        ?? new AuthReturnData(false, null, null, null, "invalid_response", ErrorService.BuildStatusError(response.StatusCode));
                }
            }
            catch (Exception e)
            {
                var message = ErrorService.BuildAndLogError(e, $"{nameof(LoginService)}:{nameof(AuthenticateUser)}", ApiEndpointInfo.GetLoginUri()?.ToString());
                authReturnData = new AuthReturnData(false, null, null, null, "connection_error",
                    e is HttpRequestException ? Constants.APIErrorMessage.ServerNotFound : message);
            }

            if (authReturnData.isSuccess())
            {
                var token = authReturnData.getAuthToken();
                LocalProfileService.SetAuthToken(token);
                LocalProfileService.SetApiIdentity(ReadIdentity(token));
                double.TryParse(authReturnData.GetExpiresIn(), NumberStyles.Any, CultureInfo.InvariantCulture, out var expiresIn);
                LocalProfileService.SetTokenCreatedOnDateTime(DateTime.Now.AddSeconds(expiresIn));
            }

            return authReturnData;
        }

        public async Task<ApiReturnData<bool>> PasswordReset(string email)
        {
            // An envelope: its ErrorMsg is the server's answer, shown on success too.
            return await PostApiData<bool>(ApiEndpointInfo.GetPasswordResetUri(), new { Email = email }, false, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<AuthReturnData>> RegisterUser(FreelancerSignUp signupObj)
        {
            return await PostApiData<AuthReturnData>(ApiEndpointInfo.FreelancerSignupUri(), signupObj, false);
        }

        public async Task<ApiReturnData<bool>> CheckUserNameAvailability(string username)
        {
            return await GetApiData<bool>(ApiEndpointInfo.FreelancerCheckUserNameAvailability(username), string.Empty, false);
        }

        public async Task<ApiReturnData<string>> ChangePassword(string username, string password)
        {
            return await PutApiData<string>(ApiEndpointInfo.ChangePasswordUri(username), new { Password = password }, true);
        }

        /// <summary>
        /// Tells the server to stop pushing to this device for the user.
        /// </summary>
        public async Task<ApiReturnData<bool>> LogoutAsync(string deviceToken)
        {
            var uri = ApiEndpointInfo.LogoutUri();
            return await PostApiData<bool>(uri, new { DeviceToken = deviceToken, Metadata = MetadataBuilderService.CreateMetadata(GetCallName(uri)) }, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// Fire and forget: the call runs on while the caller clears the session.
        /// </summary>
        public void Logout(string deviceToken)
        {
            Task.Run(() => LogoutAsync(deviceToken));
        }

        public async Task<ApiReturnData<ThpAuthentication>> GetUserInfo()
        {
            return await GetApiData<ThpAuthentication>(ApiEndpointInfo.GetAccountInfoUri(), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<DeviceAuthentication>> RegisterForPushNotifications(string deviceToken, string fcmToken)
        {
            var uri = ApiEndpointInfo.GetDeviceAuthenticationUri();
            var metadata = MetadataBuilderService.CreateMetadata(GetCallName(uri));
            return await PostApiData<DeviceAuthentication>(uri, new { DeviceToken = deviceToken, PushToken = fcmToken, Platform = metadata.OperatingSystem, Metadata = metadata }, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// The claims of a JWT's payload (its middle, base64url-encoded part); null when the
        /// token is not a JWT.
        /// </summary>
        private ApiIdentity ReadIdentity(string token)
        {
            try
            {
                var parts = token?.Split('.');
                if (parts == null || parts.Length < 2)
                {
                    return null;
                }
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return JsonConvert.DeserializeObject<ApiIdentity>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, $"{nameof(LoginService)}:{nameof(ReadIdentity)}");
                return null;
            }
        }
    }
}
