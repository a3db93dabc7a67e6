/*
 * Every lookup getter returns a RepositoryResult whose Status tells callers whether Data is
 * usable. The six cached getters (areas, degree, education level, ethnicity, location and
 * classification lists) check their own list and, on a miss, call one of three typed helpers with
 * a service method as a delegate. Each helper checks connectivity, then the service's ErrorMsg,
 * then rejects null or empty data by throwing. Each getter catches any exception, returns Failure
 * with a fixed message and null Data, and logs the exception; only the document and meal-option
 * getters skip the log.
 */
using RenviTro.Properties;
using RenviTro.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;

namespace RenviTro.Repositories
{
    /// <summary>
    /// Serves lookup lists from the web service and keeps each list in memory for the life of this
    /// instance. An empty or missing list is fetched again on the next call. There is no refresh
    /// path, so a non-empty list is never reloaded.
    /// </summary>
    public class LookupRepository : BaseRepository, ILookupRepository
    {
        /// <summary>
        /// Supplies every list; the cached getters hand its methods to the helpers as delegates
        /// rather than calling them directly.
        /// </summary>
        private readonly ILookupService _lookupService;
        /// <summary>
        /// Each cached list is handed out by reference, so callers that change the returned list
        /// also change the cache.
        /// </summary>
        private List<LookupItem> CachedAreas { get; set; }
        /// <summary>
        /// Same rule as CachedAreas for each list below: null until the first successful fetch,
        /// then set only from a non-empty list.
        /// </summary>
        private List<LookupItemAlpha> CachedDegreeTypes { get; set; }
        private List<LookupItemAlpha> CachedEducationLevelTypes { get; set; }
        private List<LookupItemAlpha> CachedEthnicityTypes { get; set; }
        private List<LookupItemAlpha> CachedLocations { get; set; }
        private List<LookupItemClass> CachedProfessionalClassifications { get; set; }
        private List<LookupMealOption> CachedMealOptions { get; set; }

        /// <summary>
        /// The base class receives the cached-data, error and connectivity services; the
        /// ConnectivityService and ErrorService members used throughout come from it.
        /// </summary>
        public LookupRepository(
            ICachedDataService cachedDataService,
            IErrorService errorService,
            IConnectivityService connectivityService,
            ILookupService lookupService)
            : base(cachedDataService, errorService, connectivityService)
        {
            this._lookupService = lookupService;
        }

        /// <summary>
        /// Example: the first call fetches and caches, say, 12 areas; later calls return that same
        /// list at once, without calling the service or checking connectivity, so they still
        /// succeed offline.
        /// </summary>
        public async Task<RepositoryResult<List<LookupItem>>> GetAreas()
        {
            var result = new RepositoryResult<List<LookupItem>>();

            try
            {
                // Only null or empty triggers a fetch. An empty list from the service throws
                // before it is cached, so a successful call always leaves a non-empty list.
                if (CachedAreas == null || CachedAreas.Count == 0)
                {
                    // A null Data from the service also throws in the helper, so it is never
                    // cached and Success is never reported with null data.
                    var areas = await GetLookupItems(this._lookupService.GetAreas);
                    // Reached only when the await returns without throwing, so a failed fetch
                    // leaves the cache as it was and the next call tries again.
                    CachedAreas = areas;
                }

                // Hands out the cached reference itself, not a copy.
                result.Data = CachedAreas;

                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "LookupRepository.GetAreas");
                // The caller gets a fixed message; the underlying exception text is only logged.
                result.ErrorMsg = "Error loading areas.";
                result.Status = RepositoryResultStatus.Failure;
                // Failure always comes with null Data, so callers must check Status before using
                // the list.
                result.Data = null;
            }

            return result;
        }

        /// <summary>
        /// Same cache-then-fetch steps as GetAreas, through the alpha-keyed helper; failures are
        /// logged under this method's name.
        /// </summary>
        public async Task<RepositoryResult<List<LookupItemAlpha>>> GetDegreeTypes()
        {
            var result = new RepositoryResult<List<LookupItemAlpha>>();

            try
            {
                if (CachedDegreeTypes == null || CachedDegreeTypes.Count == 0)
                {
                    var degreeTypes = await GetLookupItemAlphas(this._lookupService.GetDegreeTypes);
                    CachedDegreeTypes = degreeTypes;
                }

                result.Data = CachedDegreeTypes;

                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "LookupRepository.GetDegreeTypes");
                result.ErrorMsg = "Error loading degree types.";
                result.Status = RepositoryResultStatus.Failure;
                result.Data = null;
            }

            return result;
        }

        /// <summary>
        /// Same pattern as GetDegreeTypes, with its own cache and its own logged name.
        /// </summary>
        public async Task<RepositoryResult<List<LookupItemAlpha>>> GetEducationLevelTypes()
        {
            var result = new RepositoryResult<List<LookupItemAlpha>>();

            try
            {
                if (CachedEducationLevelTypes == null || CachedEducationLevelTypes.Count == 0)
                {
                    var educationLevelTypes = await GetLookupItemAlphas(this._lookupService.GetEducationLevelTypes);
                    CachedEducationLevelTypes = educationLevelTypes;
                }

                result.Data = CachedEducationLevelTypes;

                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "LookupRepository.GetEducationLevelTypes");
                result.ErrorMsg = "Error loading education level types.";
                result.Status = RepositoryResultStatus.Failure;
                result.Data = null;
            }

            return result;
        }

        /// <summary>
        /// Same pattern as GetDegreeTypes, with its own cache and its own logged name.
        /// </summary>
        public async Task<RepositoryResult<List<LookupItemAlpha>>> GetEthnicityTypes()
        {
            var result = new RepositoryResult<List<LookupItemAlpha>>();

            try
            {
                if (CachedEthnicityTypes == null || CachedEthnicityTypes.Count == 0)
                {
                    var ethnicityTypes = await GetLookupItemAlphas(this._lookupService.GetEthnicityTypes);
                    CachedEthnicityTypes = ethnicityTypes;
                }

                result.Data = CachedEthnicityTypes;

                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "LookupRepository.GetEthnicityTypes");
                result.ErrorMsg = "Error loading ethnicity types.";
                result.Status = RepositoryResultStatus.Failure;
                result.Data = null;
            }

            return result;
        }

        /// <summary>
        /// Same pattern as GetDegreeTypes; the locations list has its own cache, separate from the
        /// areas list.
        /// </summary>
        public async Task<RepositoryResult<List<LookupItemAlpha>>> GetLocations()
        {
            var result = new RepositoryResult<List<LookupItemAlpha>>();

            try
            {
                if (CachedLocations == null || CachedLocations.Count == 0)
                {
                    var locations = await GetLookupItemAlphas(this._lookupService.GetLocations);
                    CachedLocations = locations;
                }

                result.Data = CachedLocations;

                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "LookupRepository.GetLocations");
                result.ErrorMsg = "Error loading locations.";
                result.Status = RepositoryResultStatus.Failure;
                result.Data = null;
            }

            return result;
        }

        /// <summary>
        /// Same pattern as GetAreas, but through the classification helper, which has identical
        /// checks.
        /// </summary>
        public async Task<RepositoryResult<List<LookupItemClass>>> GetProfessionalClassifications()
        {
            var result = new RepositoryResult<List<LookupItemClass>>();

            try
            {
                if (CachedProfessionalClassifications == null || CachedProfessionalClassifications.Count == 0)
                {
                    var professionalClassifications = await GetLookupItemClass(this._lookupService.GetProfessionalClassifications);
                    CachedProfessionalClassifications = professionalClassifications;
                }

                result.Data = CachedProfessionalClassifications;

                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "LookupRepository.GetProfessionalClassifications");
                result.ErrorMsg = "Error loading professional classifications.";
                result.Status = RepositoryResultStatus.Failure;
                result.Data = null;
            }

            return result;
        }


        /// <summary>
        /// Document lookups are not cached because they depend on categoryId. This method does not
        /// check connectivity itself. Exceptions are not logged; they only set a fixed message.
        /// </summary>
        public async Task<RepositoryResult<List<LookupItemDocument>>> GetDocumentLookup(int categoryId)
        {
            var result = new RepositoryResult<List<LookupItemDocument>>();

            try
            {

                // Nothing is stored, so asking twice for the same categoryId makes two service
                // requests.
                var apiResults = await _lookupService.GetDocumentLookup(categoryId);
                if (!string.IsNullOrWhiteSpace(apiResults.ErrorMsg))
                {
                    // A service error is turned into an exception only so that the catch below
                    // builds the failure result; its text is not returned.
                    throw new Exception(apiResults.ErrorMsg);
                }

                // Null and empty are both treated as errors here, as in the shared helpers.
                if (apiResults.Data == null || apiResults.Data?.Count == 0)
                {
                    throw new Exception("Lookup data was null or empty.");
                }

                result.Data = apiResults.Data;
                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception)
            {
                // The fixed message is all the caller sees, whatever the cause.
                result.ErrorMsg = "Error loading document lookup.";
                result.Status = RepositoryResultStatus.Failure;
                result.Data = null;
            }

            return result;
        }

        /// <summary>
        /// Cached like the other lists, but fetched directly without a connectivity check. Null or
        /// empty data throws and is not cached.
        /// </summary>
        public async Task<RepositoryResult<List<LookupMealOption>>> GetMealOptionsLookup()
        {
            var result = new RepositoryResult<List<LookupMealOption>>();

            try
            {
                if (CachedMealOptions == null || CachedMealOptions.Count == 0)
                {
                    // Called only on a cache miss, so once meal options are loaded, later calls
                    // never reach the service.
                    var apiResults = await _lookupService.GetMealOptionsLookup();
                    if (!string.IsNullOrWhiteSpace(apiResults.ErrorMsg))
                    {
                        throw new Exception(apiResults.ErrorMsg);
                    }

                    if (apiResults.Data == null || apiResults.Data?.Count == 0)
                    {
                        throw new Exception("Lookup mealoptions was null or empty.");
                    }

                    // Set only after both checks pass, so the cache never holds a null or empty
                    // list.
                    CachedMealOptions = apiResults.Data;
                }
                result.Data = CachedMealOptions;
                result.Status = RepositoryResultStatus.Success;
            }
            catch (Exception)
            {
                // The caught exception is discarded, so a service message, a network failure and
                // an empty list all give this same text.
                result.ErrorMsg = "Error loading mealoptions lookup.";
                result.Status = RepositoryResultStatus.Failure;
                result.Data = null;
            }

            return result;
        }

        /// <summary>
        /// Throws on no connection, a service error or a null or empty list.
        /// </summary>
        private async Task<List<LookupItem>> GetLookupItems(Func<Task<ApiReturnData<List<LookupItem>>>> lookupFunc)
        {
            // Runs only on a cache miss, because the getters skip this helper when their list is
            // already loaded.
            if (!ConnectivityService.CheckForConnection())
            {
                throw new Exception(Resource.NetworkErrorMessage);
            }

            // lookupFunc is the service method passed in by a getter, such as
            // _lookupService.GetAreas; it is invoked once per call, with no retry.
            var serviceResult = await lookupFunc();

            // ErrorMsg is checked before Data, so a response carrying both an error and a list
            // still fails and nothing gets cached.
            if (!string.IsNullOrWhiteSpace(serviceResult.ErrorMsg))
            {
                throw new Exception(serviceResult.ErrorMsg);
            }

            // Null and empty Data are both treated as errors.
            if (serviceResult?.Data == null || serviceResult.Data.Count == 0)
            {
                throw new Exception("Lookup data was null or empty.");
            }

            // Returns the service's own list object, which the calling getter then keeps as its
            // cache.
            return serviceResult.Data;
        }

        /// <summary>
        /// Same rules as GetLookupItems, for alpha-keyed lookup lists.
        /// </summary>
        private async Task<List<LookupItemAlpha>> GetLookupItemAlphas(Func<Task<ApiReturnData<List<LookupItemAlpha>>>> lookupFunc)
        {
            // Like GetLookupItems, the connection check comes before the call, so no request is
            // made offline.
            if (!this.ConnectivityService.CheckForConnection())
            {
                throw new Exception(Resource.NetworkErrorMessage);
            }

            var serviceResult = await lookupFunc();

            // As in GetLookupItems, any non-blank error text fails the fetch even if data came
            // back.
            if (!string.IsNullOrWhiteSpace(serviceResult.ErrorMsg))
            {
                throw new Exception(serviceResult.ErrorMsg);
            }

            if (serviceResult?.Data == null || serviceResult.Data.Count == 0)
            {
                throw new Exception("Lookup data was null or empty.");
            }

            return serviceResult.Data;
        }

        /// <summary>
        /// Same rules as GetLookupItems, for classification lookup lists.
        /// </summary>
        private async Task<List<LookupItemClass>> GetLookupItemClass(Func<Task<ApiReturnData<List<LookupItemClass>>>> lookupFunc)
        {
            // Like the other two helpers, the connection check comes before the call, so no
            // request is made offline.
            if (!this.ConnectivityService.CheckForConnection())
            {
                throw new Exception(Resource.NetworkErrorMessage);
            }

            var serviceResult = await lookupFunc();

            if (!string.IsNullOrWhiteSpace(serviceResult.ErrorMsg))
            {
                throw new Exception(serviceResult.ErrorMsg);
            }

            // An empty classification list counts as an error, so it is never cached and the next
            // call tries again.
            if (serviceResult?.Data == null || serviceResult.Data.Count == 0)
            {
                throw new Exception("Lookup data was null or empty.");
            }

            return serviceResult.Data;
        }


    }
}
