/*
 * Saves each setup step of a freelancer profile through IProfileService: work types, specialties,
 * locations, shift preferences and start date. Each save method follows one pattern. A missing
 * connection and a non-blank API ErrorMsg are both raised as exceptions, so one catch block logs
 * every failure through ErrorService and returns Failure with Data false; otherwise the result is
 * Success with Data true. Connectivity and error handling come from BaseRepository's properties,
 * and nothing here reads or writes the cache. The message built by BuildAndLogError is not stored,
 * so results carry no ErrorMsg and callers see only Status and Data.
 */
using Microsoft.AppCenter.Crashes;
using StaffingDTO.Freelancer.SignUp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public class FreeLancerProfileSetupRepository : BaseRepository, IFreeLancerProfileSetupRepository
    {
        private readonly IProfileService _profileService;

        /// <summary>
        /// Parameters arrive in a different order from BaseRepository's constructor and are
        /// rearranged in the base call.
        /// </summary>
        public FreeLancerProfileSetupRepository(
            IProfileService profileService,
            IConnectivityService connectivityService,
            IErrorService errorService,
            ICachedDataService cachedDataService)
            : base(cachedDataService, errorService, connectivityService)
        {
            this._profileService = profileService;            
        }                 

        /// <summary>
        /// Wraps the plain id list in a FreelancerWorkTypePreferences request; an empty or null
        /// list is forwarded as given, since nothing validates it before the API call.
        /// </summary>
        public async Task<RepositoryResult<bool>> SavePreferredWorkTypes(List<int> workTypeIds)
        {
            var result = new RepositoryResult<bool>();

            try
            {
                // Throwing here rather than returning sends the network message through the same
                // logging and Failure path as API errors.
                if (!this.ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                var apiResult = await _profileService.SavePreferredWorkTypesAsync(new FreelancerWorkTypePreferences() { WorkTypeIDs = workTypeIds});
                if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                {
                    // The API's error text becomes the exception message, so it reaches the log
                    // through the catch block.
                    throw new Exception(apiResult.ErrorMsg);
                }

                result.Data = true;
                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                // The returned message is discarded; Data is set to false so a failed save also
                // shows through Data.
                ErrorService.BuildAndLogError(e, "ProfileSetupRepository.SavePreferredWorkTypes");
                result.Status = RepositoryResultStatus.Failure;
                result.Data = false;
            }

            return result;
        }

        /// <summary>
        /// Forwards the specialties object to the service unchanged, with the same connectivity
        /// check and error conversion as SavePreferredWorkTypes.
        /// </summary>
        public async Task<RepositoryResult<bool>> SaveSpecialties(FreelancerSpecialties freelancerSpecialties)
        {
            var result = new RepositoryResult<bool>();

            try
            {
                if (!this.ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                var apiResult = await this._profileService.SaveSpecialtiesAsync(freelancerSpecialties);
                if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                {
                    throw new Exception(apiResult.ErrorMsg);
                }

                result.Data = true;
                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "ProfileSetupRepository.SaveSpecialties");
                result.Status = RepositoryResultStatus.Failure;
                result.Data = false;
            }

            return result;
        }

        /// <summary>
        /// Sends the location preferences as given, with the same connection check, exception
        /// conversion and logging as the other save methods.
        /// </summary>
        public async Task<RepositoryResult<bool>> SavePreferredLocations(FreelancerLocationPreferences locationPreferences)
        {
            var result = new RepositoryResult<bool>();

            try
            {
                if (!this.ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                var apiResult = await _profileService.SavePreferredLocationsAsync(locationPreferences);
                if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                {
                    throw new Exception(apiResult.ErrorMsg);
                }

                result.Data = true;
                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "ProfileSetupRepository.SavePreferredLocations");
                result.Status = RepositoryResultStatus.Failure;
                result.Data = false;
            }

            return result;
        }

        /// <summary>
        /// Saves shift preferences through SaveShiftPreferencesAsync using the shared failure
        /// handling, so an offline device or an API error ends as Failure with Data false.
        /// </summary>
        public async Task<RepositoryResult<bool>> SavePreferredShifts(FreelancerShiftPreferences shiftPreferences)
        {
            var result = new RepositoryResult<bool>();

            try
            {
                if (!this.ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                var apiResult = await _profileService.SaveShiftPreferencesAsync(shiftPreferences);
                if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                {
                    throw new Exception(apiResult.ErrorMsg);
                }

                result.Data = true;
                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "ProfileSetupRepository.SaveAvailabilityPreferences");
                result.Status = RepositoryResultStatus.Failure;
                result.Data = false;
            }

            return result;
        }

        /// <summary>
        /// Saves the FreelancerAvailability object through SavePreferredStartDateAsync; as in the
        /// other methods, only Status and Data tell the caller whether the save worked.
        /// </summary>
        public async Task<RepositoryResult<bool>> SavePreferredStartDate(FreelancerAvailability availabilityPreferences)
        {
            var result = new RepositoryResult<bool>();

            try
            {
                if (!this.ConnectivityService.CheckForConnection())
                {
                    throw new Exception(Properties.Resource.NetworkErrorMessage);
                }

                var apiResult = await _profileService.SavePreferredStartDateAsync(availabilityPreferences);
                if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                {
                    throw new Exception(apiResult.ErrorMsg);
                }

                // Reached only when connected and when the API returned no error text.
                result.Data = true;
                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "ProfileSetupRepository.SaveAvailabilityPreferences");
                result.Status = RepositoryResultStatus.Failure;
                result.Data = false;
            }

            return result;
        }
    }
}
