/*
 * Wraps the availability and match calls in thin methods. Each one builds an endpoint URI, hands
 * it and an optional body to the inherited GetApiData or PostApiData, and returns that call's
 * ApiReturnData unchanged. Nothing is kept here beyond what the base class holds, so the methods
 * can be called in any order.
 */
using Prism.Events;
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    /// <summary>
    /// Availability calls, all on the FavoriteServices API. Update and cancel carry metadata
    /// named after their call.
    /// </summary>
    public class AvailabilityService : ApiServiceBase, IAvailabilityService
    {
        public AvailabilityService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        public async Task<ApiReturnData<AvailabilitySearchDto>> GetAvailabilities()
        {
            return await GetApiData<AvailabilitySearchDto>(ApiEndpointInfo.AvailabilitySearchUri(), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// The URI builder empties the list it is given, so it gets a copy.
        /// </summary>
        public async Task<ApiReturnData<AvailabilitySearchDto>> GetAvailabilitiesByIds(List<int> availabilityIds)
        {
            // A null list is turned into an empty one, so the builder always gets a fresh list and
            // the caller's list is never handed over.
            return await GetApiData<AvailabilitySearchDto>(ApiEndpointInfo.AvailabilitySearchUri(new List<int>(availabilityIds ?? new List<int>())), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// The caller's DTO is posted as it is; unlike update and cancel, no metadata is filled in
        /// here.
        /// </summary>
        public async Task<ApiReturnData<AvailabilityAddResultsDto>> AvailabilityAddAsync(AvailabilityAddDto options)
        {
            return await PostApiData<AvailabilityAddResultsDto>(ApiEndpointInfo.AvailabilityAddUri(), options, true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<AvailabilityUpdateResultsDto>> AvailabilityUpdateAsync(AvailabilityUpdateParentDto availabilityUpdate)
        {
            var uri = ApiEndpointInfo.AvailabilityUpdateUri();
            // ??= keeps metadata the caller already set and only fills a missing one. GetCallName
            // derives the description from the same uri that is posted to, so the uri has to be
            // built first.
            availabilityUpdate.Metadata ??= MetadataBuilderService.CreateMetadata(GetCallName(uri));
            return await PostApiData<AvailabilityUpdateResultsDto>(uri, availabilityUpdate, true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<bool>> AvailabilityCancelAsync(AvailabilityCancelDto availabilityCancel)
        {
            var uri = ApiEndpointInfo.AvailabilityCancelUri();
            // The same rule as update applies: metadata supplied by the caller wins. The reply is
            // read as a bare bool.
            availabilityCancel.Metadata ??= MetadataBuilderService.CreateMetadata(GetCallName(uri));
            return await PostApiData<bool>(uri, availabilityCancel, true, ApiResponseFormat.FavoriteServices);
        }

        /// <summary>
        /// The match body is posted as it is, without any metadata added here.
        /// </summary>
        public async Task<ApiReturnData<MatchAddResultDto>> PostMatchesAsync(MatchAddDto options)
        {
            return await PostApiData<MatchAddResultDto>(ApiEndpointInfo.MatchAddUri(), options, true, ApiResponseFormat.FavoriteServices);
        }
    }
}
