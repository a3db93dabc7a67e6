/*
 * Provides a cache-first way for derived repositories to fetch data, taking the service call and a
 * mapping function as delegates. GetInformationAsync picks the route. With refreshData it tries
 * GetFromApi first and writes a successful result to the cache. Otherwise, or when that refresh
 * does not succeed, it reads through GetFromCache and goes to the API only when the cache yields
 * nothing. GetFromApi and GetFromCache catch every exception, log it through ErrorService and turn
 * it into a Failure result with null Data. The three injected services are get-only properties
 * that subclasses use directly.
 */
using System;
using RenviTro.Models;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public abstract class BaseRepository : IRepository
    {
        public ICachedDataService CachedDataService { get; }

        public IErrorService ErrorService { get; }

        public IConnectivityService ConnectivityService { get; }

        protected BaseRepository(ICachedDataService cachedDataService, IErrorService errorService, IConnectivityService connectivityService)
        {
            CachedDataService = cachedDataService;
            ErrorService = errorService;
            ConnectivityService = connectivityService;
        }

        /// <summary>
        /// Calls getServiceData only when ConnectivityService reports a connection; when offline it
        /// returns Failure with the localized network message. The mapping delegate runs only on
        /// non-null service data, so a call that returns neither an error nor data leaves Status as
        /// RepositoryResult initializes it and Data unset.
        /// </summary>
        protected async Task<RepositoryResult<TResult>> GetFromApi<TResult, TServiceResult>(
            Func<Task<ApiReturnData<TServiceResult>>> getServiceData,
            Func<TServiceResult, TResult> getResultDataFromServiceData)
            where TResult : class
        {
            var results = new RepositoryResult<TResult>();

            try
            {
                if (this.ConnectivityService.CheckForConnection())
                {
                    var serviceResult = await getServiceData();

                    // A non-blank service ErrorMsg takes precedence over any Data the service
                    // sent: it is logged with the service's reference number, and the string
                    // BuildAndLogError returns becomes the caller's ErrorMsg.
                    if (!string.IsNullOrWhiteSpace(serviceResult.ErrorMsg))
                    {
                        results.ErrorMsg = this.ErrorService.BuildAndLogError(
                            serviceResult.ErrorMsg,
                            "BaseRepository:GetFromApi",
                            serviceResult.ErrorReferenceNumber,
                            ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    if (serviceResult.Data != null)
                    {
                        results.Data = getResultDataFromServiceData(serviceResult.Data);
                        results.Status = RepositoryResultStatus.Success;
                    }
                }
                else
                {
                    results.ErrorMsg = Properties.Resource.NetworkErrorMessage;
                    results.Status = RepositoryResultStatus.Failure;
                    results.Data = null;
                }
            }
            catch (Exception e)
            {
                results.ErrorMsg = this.ErrorService.BuildAndLogError(e, "ProfileRepository.GetNurseInformationAsync", null, 0, ErrorType.Error);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Reads the TCacheWrapper entry for TResult. A hit is marked Cached, which is distinct
        /// from Success. A null read is reported as Failure with no ErrorMsg, which
        /// GetInformationAsync treats as the cue to call the API.
        /// </summary>
        protected async Task<RepositoryResult<TResult>> GetFromCache<TResult, TCacheWrapper>()
            where TResult : class
            where TCacheWrapper : class, ICacheWrapper<TResult>, new()
        {
            var stackTrace = Environment.StackTrace;
            var results = new RepositoryResult<TResult>();

            try
            {
                var nurseProfile = await this.CachedDataService.GetInformationFromCacheAsync<TResult, TCacheWrapper>();

                if (nurseProfile != null)
                {
                    results.Data = nurseProfile;
                    results.Status = RepositoryResultStatus.Cached;
                }
                else
                {
                    results.Data = null;
                    results.Status = RepositoryResultStatus.Failure;
                }
            }
            catch (Exception e)
            {
                results.ErrorMsg = this.ErrorService.BuildAndLogError(e, "ScheduleRepository.GetSchedulesFromCache", null, 0, ErrorType.Error);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// refreshData defaults to false, so the normal route reads the cache first.
        /// </summary>
        public async Task<RepositoryResult<TResult>> GetInformationAsync<TResult, TServiceResult, TCacheWrapper>(
            Func<Task<ApiReturnData<TServiceResult>>> getServiceData,
            Func<TServiceResult, TResult> getResultDataFromServiceData,
            bool refreshData = false)
            where TResult : class
            where TCacheWrapper : class, ICacheWrapper<TResult>, new()
        {
            if (refreshData)
            {
                var refreshDataResult = await this.GetFromApi(getServiceData, getResultDataFromServiceData);

                // Only an exact Success status is cached and returned here; any other refresh
                // outcome falls through to the cache read, so a failed refresh can still return
                // previously cached data.
                if (refreshDataResult != null && refreshDataResult.Status == RepositoryResultStatus.Success)
                {
                    var information = await this.CachedDataService.UpdateCachedInformation<TResult, TCacheWrapper>(refreshDataResult.Data);

                    // UpdateCachedInformation signals a failed write with -1; the fetched Data is
                    // still returned but marked Failure, while any other return value keeps
                    // Success.
                    if (information == -1)
                    {
                        refreshDataResult.Status = RepositoryResultStatus.Failure;
                    }
                    else
                    {
                        refreshDataResult.Status = RepositoryResultStatus.Success;
                    }

                    return refreshDataResult;
                }
            }

            var cacheResults = await this.GetFromCache<TResult, TCacheWrapper>();

            // Only a cache miss or a cache exception reaches the API; a Cached hit is returned
            // unchanged.
            if (cacheResults.Status == RepositoryResultStatus.Failure)
            {
                var serviceResult = await this.GetFromApi(getServiceData, getResultDataFromServiceData);

                if (serviceResult != null && serviceResult.Status == RepositoryResultStatus.Failure)
                {
                    return serviceResult;
                }

                // Unlike the refresh branch, any status other than Failure is written to the cache
                // here.
                if (serviceResult.Status != RepositoryResultStatus.Failure)
                {
                    var information = await this.CachedDataService.UpdateCachedInformation<TResult, TCacheWrapper>(serviceResult.Data);

                    if (information == -1)
                    {
                        serviceResult.Status = RepositoryResultStatus.Failure;
                    }
                    else
                    {
                        serviceResult.Status = RepositoryResultStatus.Success;
                    }
                }

                return serviceResult;
            }

            return cacheResults;
        }
    }
}
