/*
 * Routes an order search to one of three per-type searches, chosen by the filter's OrderTypeId,
 * and turns the order service's reply into an OrderSearchResult inside a RepositoryResult. Each
 * per-type search follows the same steps. It starts with an empty result and calls the service
 * only when a connection exists. It turns a reported error message into a logged Failure and
 * copies the returned items into Matches, and also into Availabilities for per diem. Any exception
 * becomes a logged Failure with null Data. Being offline is not an error: it yields Success with
 * an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenviTro;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public class SearchResultRepository : BaseRepository, ISearchResultRepository
    {
        private IOrderService orderService { get; }
        private IAvailabilityService _availabilityService { get; }

        /// <summary>
        /// The base class receives the cache, error and connectivity services, and the searches
        /// below use its ConnectivityService and ErrorService; the order and availability services
        /// are kept here.
        /// </summary>
        public SearchResultRepository(
            IOrderService _orderService,
            IConnectivityService connectivityService,
            IErrorService errorService,
            ICachedDataService cachedDataService,
            IAvailabilityService availabilityService
            ) : base(cachedDataService, errorService, connectivityService)
        {
            orderService = _orderService;
            _availabilityService = availabilityService;
        }    
       
        public async Task<RepositoryResult<OrderSearchResult>> OrderSearch(SearchFilter Parameters)
        {
            // An OrderTypeId that matches none of the three cases falls through to the null
            // return, so callers get null rather than a RepositoryResult.
            switch(Parameters.OrderTypeId)
            {
                case (int)OrderTypeEnum.PerDiem:
                    return await PerDiemOrderSearch(Parameters);
                case (int)OrderTypeEnum.Contract:
                    return await ContractOrderSearch(Parameters);
                case (int)OrderTypeEnum.DirectHire:
                    return await DirectHireOrderSearch(Parameters);
            }
            return null;
        }
        private async Task<RepositoryResult<OrderSearchResult>> PerDiemOrderSearch(SearchFilter Parameters)
        {
            // Data starts as an empty OrderSearchResult so the offline and error paths still
            // return a non-null result; only the catch block clears it.
            var results = new RepositoryResult<OrderSearchResult>
            {
                Data = new OrderSearchResult()
            };
            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResults = await orderService.PerDiemOrderSearch(Parameters);
                    // A non-blank ErrorMsg from the service takes precedence over any data it
                    // returned: the message is logged with its reference number and Failure is
                    // returned with Data still empty.
                    if (!string.IsNullOrWhiteSpace(apiResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResults.ErrorMsg, "SearchResultRepository:PerDiemOrderSearch", apiResults.ErrorReferenceNumber, ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        return results;
                    }


                    if (apiResults.Data != null)
                    {
                        // Each API item may add one Availability and always adds its matches.
                        // Example: item A (AvailabilityId 5, three matches) and item B (no
                        // AvailabilityId, two matches) give one Availability and five Matches,
                        // three tagged with 5 and two with null. A null Matches list on an item
                        // throws inside Select, and the catch turns that into Failure with null
                        // Data.
                        apiResults.Data.ForEach(a =>
                        {
                            if (a.AvailabilityId != null)
                            {
                                // A missing AllDayInd becomes false; the Availability starts with
                                // an empty match list, while the matches go to the flat Matches
                                // list.
                                results.Data.Availabilities.Add(new Availability(id: a.AvailabilityId, startDateTime: a.StartDateTime, endDateTime: a.EndDateTime, isNegative: a.NegativeInd, note: a.Note,isAllDay: a.AllDayInd.GetValueOrDefault(), matches: new List<Match>()));
                            }
                            results.Data.Matches.AddRange(a.Matches.Select(m => new Match(m, a.AvailabilityId)));
                        });
                    }
                }
                results.Status = RepositoryResultStatus.Success;
                return results;
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "SearchResultRepository.PerDiemOrderSearch");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }
        private async Task<RepositoryResult<OrderSearchResult>> ContractOrderSearch(SearchFilter Parameters)
        {
            var results = new RepositoryResult<OrderSearchResult>
            {
                Data = new OrderSearchResult()
            };
            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResults = await orderService.ContractSearchOrderSearch(Parameters);
                    if (!string.IsNullOrWhiteSpace(apiResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResults.ErrorMsg, "SearchResultRepository:ContractOrderSearch", apiResults.ErrorReferenceNumber, ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        return results;
                    }


                    if (apiResults.Data != null)
                    {
                        // Contract results carry no availability, so each item is wrapped directly
                        // as a Match.
                        foreach (var match in apiResults.Data)
                        {
                            results.Data.Matches.Add(new Match(match));
                        }
                    }
                }
                results.Status = RepositoryResultStatus.Success;
                return results;
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "SearchResultRepository.ContractOrderSearch");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }
        private async Task<RepositoryResult<OrderSearchResult>> DirectHireOrderSearch(SearchFilter Parameters)
        {
            var results = new RepositoryResult<OrderSearchResult>
            {
                Data = new OrderSearchResult()
            };
            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResults = await orderService.DirectHireOrderSearch(Parameters);
                    if (!string.IsNullOrWhiteSpace(apiResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResults.ErrorMsg, "SearchResultRepository:DirectHireOrderSearch", apiResults.ErrorReferenceNumber, ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        return results;
                    }


                    if (apiResults.Data != null)
                    {
                        // Same conversion as the contract search, applied to the direct-hire
                        // reply.
                        foreach (var match in apiResults.Data)
                        {
                            results.Data.Matches.Add(new Match(match));
                        }
                    }
                }
                results.Status = RepositoryResultStatus.Success;
                return results;
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "SearchResultRepository.DirectHireOrderSearch");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }
    }
}
