/*
 * Turns profile-settings calls on the profile service into RepositoryResult objects, so callers
 * get a status instead of an exception. It can read the settings, but only when the connectivity
 * service reports a connection, and it can save one setting at a time. Each method handles failure
 * in two ways. An error message from the API is logged together with its reference number. Any
 * exception is caught and logged. Either way the result reports Failure, and Data is left null or
 * set to false, so callers should check Status before using Data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using RenviTro.Models;
using RenviTro.Dtos;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public class ProfileSettingsRepository : IProfileSettingsRepository
    {
        private IConnectivityService ConnectivityService { get; set; }
        private IProfileService ProfileService { get; set; }
        private ICachedDataService CachedDataService { get; set; }

        protected IErrorService ErrorService { get; private set; }

        private readonly object syncLock = new object();


        public ProfileSettingsRepository(IConnectivityService connectivityService, IProfileService profileService, ICachedDataService cachedDataService,
                                    IErrorService errorService)
        {
            ConnectivityService = connectivityService;
            ProfileService = profileService;
            CachedDataService = cachedDataService;
            ErrorService = errorService;
        }


        /// <summary>
        /// Only the API-error path and the exception path set ErrorMsg. A Failure can also come
        /// back with no message, which happens when the device is offline or when the service
        /// returns neither an error nor data.
        /// </summary>
        public async Task<RepositoryResult<ProfileSettings>> GetProfileSettingsAsync()
        {
            RepositoryResult<ProfileSettings> results = new RepositoryResult<ProfileSettings>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    ApiReturnData<ProfileSettingsDto> profileSettingsDto = await ProfileService.GetSettings();
                    // An error message takes precedence over any data in the same response, so a
                    // reply carrying both is treated as a failure.
                    if (!string.IsNullOrWhiteSpace(profileSettingsDto.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(profileSettingsDto.ErrorMsg, "ProfileSettingsRepository:GetProfileSettingsAsync",
                                                                        profileSettingsDto.ErrorReferenceNumber, ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    if (profileSettingsDto.Data!=null)
                    {
                        results.Data = new ProfileSettings(profileSettingsDto.Data);
                        results.Status = RepositoryResultStatus.Success;
                        return results;
                    }
                }

                // Reached when there is no connection or when Data came back null. In both cases
                // Data stays at its default of null and ErrorMsg stays unset.
                results.Status = RepositoryResultStatus.Failure;
                
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "ProfileSettingsRepository.GetProfileSettingsAsync");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }


        /// <summary>
        /// Unlike the read, this method does not consult the connectivity service before calling
        /// out.
        /// </summary>
        public async Task<RepositoryResult<bool>> SaveProfileSettingAsync(IProfileSetting setting)
        {
            RepositoryResult<bool> results = new RepositoryResult<bool>();

            try
            {
                ProfileSettingUpdateDto updateSettingsModel = new ProfileSettingUpdateDto();
                updateSettingsModel.SettingId = setting.SettingId;
                // Each selected value is sent as its ToString text, so values 3 and 7 become "3"
                // and "7". A null setting or a null Values makes this line throw, and the catch
                // below reports that as a Failure.
                updateSettingsModel.SelectedValues = setting.Values.Select(v=>v.ToString()).ToList();

                ApiReturnData<ProfileSettingsUpdateResult> profileSettingsDto =  await ProfileService.SaveSetting(updateSettingsModel);
                if (!string.IsNullOrWhiteSpace(profileSettingsDto.ErrorMsg))
                {
                    results.ErrorMsg = ErrorService.BuildAndLogError(profileSettingsDto.ErrorMsg, "ProfileSettingsRepository:SaveProfileSettingAsync",
                                                                    profileSettingsDto.ErrorReferenceNumber, ErrorType.Error);
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = false;
                    return results;
                }
                
                // Success here means only that no error message came back. The
                // ProfileSettingsUpdateResult data in the reply is not inspected.
                results.Status = RepositoryResultStatus.Success;
                results.Data = true;
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "ProfileSettingsRepository.SaveProfileSettingsAsync");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = false;
            }
            
            return results;
        }
    }
}
