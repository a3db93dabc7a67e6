/*
 * Loads the user's UserInfo, preferring a fresh copy from the login service and falling back to
 * the device cache. A fresh copy combines the login service's user data, the LoginType of the
 * logon identity from the settings service, and the employee settings. It is written to the cache
 * before being returned. refreshData allows the network call. allowCached allows the cache
 * fallback and decides whether a server error is returned as a failure.
 */
using System;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public class UserRepository : IUserRepository
    {
    
        private IConnectivityService ConnectivityService { get; }
        private ILoginService LoginService { get; }
        private ICachedDataService CachedDataService { get; }
        private ISettingsService SettingsService { get; }
        private IApplicationSettingService ApplicationSettingService { get; }

        protected IErrorService ErrorService { get; }
        private readonly object syncLock = new object();
        public UserRepository(IConnectivityService connectivityService, ILoginService loginService, ICachedDataService cachedDataService, ISettingsService settingsService, IApplicationSettingService applicationSettingService, IErrorService errorService)
        {
            ConnectivityService = connectivityService;
            LoginService = loginService;
            CachedDataService = cachedDataService;
            SettingsService = settingsService;
            ErrorService = errorService;
            ApplicationSettingService = applicationSettingService;
        }
        #region UserInfo
        public async Task<RepositoryResult<UserInfo>> GetUserInfoAsync(bool allowCached = true, bool refreshData = true)
        {
            var results = new RepositoryResult<UserInfo>();

            try
            {
                // The single & still evaluates CheckForConnection when refreshData is false, but
                // the network is tried only when both are true. Example: refreshData false with
                // allowCached true goes straight to the cache.
                if (ConnectivityService.CheckForConnection() & refreshData)
                {
                    var userResults = await LoginService.GetUserInfo();
                    // Employee settings are requested before the user reply is checked, so both
                    // calls run on every online refresh, even when the user call fails.
                    var employeeSettings = await ApplicationSettingService.GetEmployeeSettingAsync();

                    if (userResults.Data != null && userResults.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // A missing LoginType throws, and the catch turns that into a logged
                        // Failure with null Data instead of caching a partial UserInfo.
                        if(SettingsService?.LogonUserApiIdentity?.LoginType == null)
                        {
                            throw new ArgumentNullException("LoginType");
                        }
                        results.Data = new UserInfo(userResults.Data, SettingsService.LogonUserApiIdentity.LoginType, employeeSettings.Data);

                        results.Status = RepositoryResultStatus.Success;
                        await CachedDataService.UpdateUserInfoCachAsync(results.Data);

                        return results;
                    }

                    // With allowCached true, a server error is not returned and the code falls
                    // through to the cache. A failed reply without an ErrorMsg and with
                    // allowCached false reaches the no-connection failure below.
                    if (string.IsNullOrWhiteSpace(userResults.ErrorMsg) == false && allowCached == false)
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(userResults.ErrorMsg, "UserRepository:GetUserInfoAsync", userResults.ErrorReferenceNumber, ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }
                }

                if (allowCached)
                {
                    // Status is set to Cached without checking the value the cache returns.
                    results.Data = await CachedDataService.GetUserInfoAsync();
                    results.Status = RepositoryResultStatus.Cached;
                }
                else
                {
                    results.ErrorMsg = "No Connection and cached data not allowed";
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
             
                return results;
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "UserRepository.GetUserInfoAsync");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }
        #endregion


    }

  

}
