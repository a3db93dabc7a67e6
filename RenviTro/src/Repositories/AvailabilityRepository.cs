/*
 * Wraps the availability service in result objects that carry a status, data and an error message
 * built through the error service. Each public method catches its own exceptions and reports them
 * as Failure. Reads can go to the remote service and refresh the local cache, or fall back to the
 * cache when no remote read was made or the service reported an error. The add, update, cancel and
 * match calls each check connectivity first and send a DTO built from the caller's models. A
 * non-blank service error becomes Failure, and returned data is wrapped as Success.
 */
using System;
using System.Collections.Generic;
using RenviTro.Services;
using RenviTro.Models;
using System.Threading.Tasks;
using System.Net.Http;
using RenviTro.Dtos;
using System.Linq;

namespace RenviTro.Repositories
{
    /// <summary>
    /// The service, connectivity, error and cache dependencies are set once in the constructor and
    /// never replaced; every method below shares them.
    /// </summary>
    public class AvailabilityRepository : IAvailabilityRepository
    {
        #region properties
        private IAvailabilityService AvailabilityService { get; }
        private IConnectivityService ConnectivityService { get; }
        protected IErrorService ErrorService { get; }
        public ICachedDataService CachedDataService { get; }
        #endregion properties

        #region constructor
        public AvailabilityRepository(
            IAvailabilityService availabilityService,
            IConnectivityService connectivityService,
            IErrorService errorService, 
            ICachedDataService cachedDataService)
        {
            AvailabilityService = availabilityService;
            ConnectivityService = connectivityService;
            ErrorService = errorService;
            CachedDataService = cachedDataService;
        }
        #endregion constructor
        #region methods
        /// <summary>
        /// When refreshData is false no remote call is made and the result comes straight from the
        /// cache. When it is true, a response with data becomes Success and is written to the
        /// cache. A response with a non-blank ErrorMsg sends the method to the cache instead, even
        /// if data also came back. Example: refreshData true, the service returns an ErrorMsg, and
        /// the cache holds items, so the result is Cached with the cached items.
        /// </summary>
        public async Task<RepositoryResult<Availabilites>> GetAvailabilityAsync(bool refreshData = false)
        {
            var results = new RepositoryResult<Availabilites>();
            try
            {
                ApiReturnData<AvailabilitySearchDto> availabilityResults = null;
                if (refreshData)
                {
                    availabilityResults = await AvailabilityService.GetAvailabilities();
                    if (availabilityResults.Data != null)
                    {
                        results.Status = RepositoryResultStatus.Success;
                        results.Data = new Availabilites(availabilityResults.Data.Availabilities);
                        // The cache is written only after results.Data is set, so the converted
                        // object that is stored is the same one that is returned.
                        await CachedDataService.UpdateAvailabilityCacheAsync(results.Data);
                    }
                }
                // availabilityResults is null here when no refresh was requested. A refresh whose
                // response has neither data nor an error message skips both branches and returns
                // the result as constructed, with no status set by this method.
                if (availabilityResults == null || !string.IsNullOrWhiteSpace(availabilityResults.ErrorMsg))
                {
                    results = await GetAvailabilityFromCache();
                    if (results.Status == RepositoryResultStatus.Failure)
                    {
                        results.Data = null;
                        results.Status = RepositoryResultStatus.Failure;
                        // The cache result's own message is replaced here. A cache miss with no
                        // remote call gives a generic Info-level message with reference -1; a
                        // cache miss after a service error reports the service's message and
                        // reference number.
                        results.ErrorMsg = availabilityResults == null
                            ? ErrorService.BuildAndLogError("Some data were not loaded properly. Please, refresh the page.", "AvailabilityRepository:GetAvailabilityAsync", -1, ErrorType.Info)
                            : ErrorService.BuildAndLogError(availabilityResults.ErrorMsg, "AvailabilityRepository:GetAvailabilityAsync", availabilityResults.ErrorReferenceNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the remote call or the cache update discards partial data and
                // reports Failure.
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "AvailabilityRepository.GetAvailabilityAsync"); ;
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }

        /// <summary>
        /// Returns Cached when the cache yields an object and Failure otherwise. A plain miss sets
        /// no ErrorMsg. An exception is turned into a message here, but GetAvailabilityAsync
        /// overwrites that message whenever it sees Failure.
        /// </summary>
        private async Task<RepositoryResult<Availabilites>> GetAvailabilityFromCache()
        {
            var results = new RepositoryResult<Availabilites>();

            try
            {
                var availabilityResult = await CachedDataService.GetCachedAvailabilitiesAsync();
                if (availabilityResult != null)
                {
                    results.Data = availabilityResult;
                    results.Status = RepositoryResultStatus.Cached;
                    return results;
                }
                results.Data = null;
                results.Status = RepositoryResultStatus.Failure;
            }
            catch (Exception ex)
            {
                results.Data = null;
                results.Status = RepositoryResultStatus.Failure;
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "ScheduleRepository.GetSchedulesFromCache");
            }
            return results;
        }

        /// <summary>
        /// Sends every item of the given collection in one add request. With no connection nothing
        /// is sent and the result is returned as constructed, with no status set here. The same
        /// happens when the service returns neither an error nor data.
        /// </summary>
        public async Task<RepositoryResult<AvailabilityAddResults>> AddAvailabilityAsync(Availabilites availabilities)
        {
            var results = new RepositoryResult<AvailabilityAddResults>();

            try
            {
                if(ConnectivityService.CheckForConnection())
                {
                    var availabilityAddRequest = new AvailabilityAddDto(availabilities.Items);
                    var availabilityAddResults = await AvailabilityService.AvailabilityAddAsync(availabilityAddRequest);
                    // A non-blank service error takes priority over any returned data and ends the
                    // call early with Failure.
                    if (!string.IsNullOrWhiteSpace(availabilityAddResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(availabilityAddResults.ErrorMsg, "AvailabilityRepository:AddAvailabilityAsync", availabilityAddResults.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }
                    if (availabilityAddResults.Data != null)
                    {
                        results.Status = RepositoryResultStatus.Success;
                        results.Data = new AvailabilityAddResults(availabilityAddResults.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "AvailabilityRepository.GetAvailabilityMatchesAsync"); ;
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Follows the same connectivity, error and data rules as AddAvailabilityAsync, wrapping
        /// the single availability in a parent update DTO.
        /// </summary>
        public async Task<RepositoryResult<AvailabilityUpdateResults>> UpdateAvailabilityAsync(Availability availability)
        {
            var results = new RepositoryResult<AvailabilityUpdateResults>();

            try
            {
                if(ConnectivityService.CheckForConnection()) 
                {
                    var availabilityUpdateRequest = new AvailabilityUpdateParentDto(availability);
                    var availabilityUpdateResults = await AvailabilityService.AvailabilityUpdateAsync(availabilityUpdateRequest);
                    if (!string.IsNullOrWhiteSpace(availabilityUpdateResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(availabilityUpdateResults.ErrorMsg, "AvailabilityRepository:UpdateAvailabilityAsync", availabilityUpdateResults.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }
                    if (availabilityUpdateResults.Data != null)
                    {
                        results.Status = RepositoryResultStatus.Success;
                        results.Data = new AvailabilityUpdateResults(availabilityUpdateResults.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "AvailabilityRepository.UpdateAvailabilityAsync"); ;
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Success requires the service to report Data == true. A false with no error message
        /// leaves the result as constructed. Failures set Data to false rather than null because
        /// the payload is a bool.
        /// </summary>
        public async Task<RepositoryResult<bool>> CancelAvailabilityAsync(int availabilityId)
        {
            var results = new RepositoryResult<bool>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var availabilityCancelRequest = new AvailabilityCancelDto(availabilityId);
                    var availabilityCancelResults = await AvailabilityService.AvailabilityCancelAsync(availabilityCancelRequest);
                    if (!string.IsNullOrWhiteSpace(availabilityCancelResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(availabilityCancelResults.ErrorMsg, "AvailabilityRepository:CancelAvailabilityAsync", availabilityCancelResults.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = false;
                        return results;
                    }
                    if (availabilityCancelResults.Data == true)
                    {
                        results.Status = RepositoryResultStatus.Success;
                        results.Data = true;
                    }
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "AvailabilityRepository.CancelAvailabilityAsync"); ;
                results.Status = RepositoryResultStatus.Failure;
                results.Data = false;
            }

            return results;
        }

        /// <summary>
        /// Posts the whole match list in one request and follows the same connectivity rules as the
        /// other write calls.
        /// </summary>
        public async Task<RepositoryResult<MatchAddResult>> AddMatchesAsync(List<MatchToAdd> matches)
        {
            var results = new RepositoryResult<MatchAddResult>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var matchAddRequest = new MatchAddDto(matches);
                    var matchAddResults = await AvailabilityService.PostMatchesAsync(matchAddRequest);
                    if (!string.IsNullOrWhiteSpace(matchAddResults.ErrorMsg) && !matchAddResults.ErrorMsg.Contains("The availability #")) // ignore not found errors. This occurs after the repo is updated in a previous call.
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(matchAddResults.ErrorMsg, "AvailabilityRepository:AddMatchesAsync", matchAddResults.ErrorReferenceNumber);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }
                    // Because not-found errors are let through, a response carrying only that
                    // error and no data returns with no status set, while one that also carries
                    // data still counts as Success.
                    if (matchAddResults.Data != null)
                    {
                        results.Status = RepositoryResultStatus.Success;
                        results.Data = new MatchAddResult(matchAddResults.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "AvailabilityRepository.AddMatchesAsync"); ;
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }
        #endregion methods
    }
}
