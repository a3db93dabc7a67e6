/*
 * Fetches the disclosures with the same cache-and-API routing as BaseRepository, written out for
 * this one type rather than inherited. GetDisclosuresAsync chooses the order.
 * GetDisclosuresFromApi wraps the service data in a Disclosures model, and GetDisclosuresFromCache
 * reads the cached copy. Both helpers log any exception and report it as Failure with null Data.
 * API results that are not Failure are written back through UpdateDisclosureCachAsync.
 */
using System;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public class DisclosureRepository : IDisclosureRepository
    {
        private IConnectivityService ConnectivityService { get; }

        private IDisclosureService DisclosureService { get; }

        private ICachedDataService CachedDataService { get; }

        protected IErrorService ErrorService { get; }

        public DisclosureRepository(
            IConnectivityService connectivityService,
            IDisclosureService disclosureService,
            ICachedDataService cachedDataService,
            IErrorService errorService)
        {
            this.ConnectivityService = connectivityService;
            this.DisclosureService = disclosureService;
            this.CachedDataService = cachedDataService;
            this.ErrorService = errorService;
        }

        public async Task<RepositoryResult<Disclosures>> GetDisclosuresAsync(bool refreshData = false)
        {
            // Stays null unless a refresh is requested, which is what sends the next check
            // straight to the cache read.
            RepositoryResult<Disclosures> disclosureResult = null;

            if (refreshData)
            {
                disclosureResult = await GetDisclosuresFromApi();
            }

            // Any refresh result other than Failure is cached and returned; the outcome of the
            // cache write is not checked and does not change the returned status.
            if (disclosureResult != null && disclosureResult.Status != RepositoryResultStatus.Failure)
            {
                await this.CachedDataService.UpdateDisclosureCachAsync(disclosureResult.Data);
                return disclosureResult;
            }

            disclosureResult = await this.GetDisclosuresFromCache();

            // Only a cache miss or a cache exception triggers an API call; a Cached result is
            // returned unchanged.
            if (disclosureResult.Status == RepositoryResultStatus.Failure)
            {
                disclosureResult = await this.GetDisclosuresFromApi();

                if (disclosureResult.Status != RepositoryResultStatus.Failure)
                {
                    await this.CachedDataService.UpdateDisclosureCachAsync(disclosureResult.Data);
                }
            }

            return disclosureResult;
        }

        public async Task<RepositoryResult<Disclosures>> GetDisclosuresFromApi()
        {
            var results = new RepositoryResult<Disclosures>();

            try
            {
                // When offline the service is not called and Data stays null, so the status line
                // below yields Failure with no ErrorMsg set.
                if (this.ConnectivityService.CheckForConnection())
                {
                    var serviceResult = await this.DisclosureService.GetDiscloures();

                    if (!string.IsNullOrWhiteSpace(serviceResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(
                            serviceResult.ErrorMsg,
                            "DisclosureRepository:GetDisclosuresFromApi",
                            serviceResult.ErrorReferenceNumber,
                            ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = new Disclosures(serviceResult.Data);
                }

                // Status depends only on whether Data was set: connected with no service error
                // gives Success, and offline gives Failure.
                results.Status = results.Data == null ? RepositoryResultStatus.Failure : RepositoryResultStatus.Success;
            }
            catch (Exception e)
            {
                results.ErrorMsg = this.ErrorService.BuildAndLogError(e, "DisclosureRepository:GetDisclosureFromApi");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        private async Task<RepositoryResult<Disclosures>> GetDisclosuresFromCache()
        {
            var results = new RepositoryResult<Disclosures>();

            try
            {
                var disclosures = await this.CachedDataService.GetDisclosureCachAsync();

                // A non-null cache read is marked Cached rather than Success, and a null read is
                // reported as Failure without an error message.
                if (disclosures != null)
                {
                    results.Data = disclosures;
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
                results.ErrorMsg = this.ErrorService.BuildAndLogError(e, "DisclosureRepository.GetDisclosuresFromCache", null, 0, ErrorType.Error);
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }
    }
}
