/*
 * Issues the timecard API calls through the shared ApiServiceBase helpers, passing the same flag
 * and the FavoriteServices response format on every call. The two reads send an empty string as
 * their request argument; GetTimecard selects its timecard by schedule id through the endpoint
 * info. Creation builds metadata from the add-timecard endpoint's call name, then wraps the
 * pending timecard and that metadata in a DTO before posting it.
 */
using RenviTro.Dtos;
using RenviTro.Helpers;
using RenviTro.Models;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public class TimecardService : ApiServiceBase, ITimecardService
    {
        #region Constructors
        public TimecardService(
            IHttpMessageHandlerFactory messageHandlerFactory,
            ILocalProfileService localProfileService,
            IErrorService errorService,
            IMetadataBuilderService metadataBuilderService,
            IEventAggregator eventAggregator)
            : base(
                messageHandlerFactory,
                localProfileService,
                errorService,
                metadataBuilderService,
                eventAggregator)
        {
        }
        #endregion Constructors

        #region Methods
        public async Task<ApiReturnData<GetTimecardsResponse>> GetTimecards()
        {
            return await GetApiData<GetTimecardsResponse>(ApiEndpointInfo.GetTimecardEndpointInfo(), "", true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<Timecard>> GetTimecard(int scheduleId)
        {
            return await GetApiData<Timecard>(ApiEndpointInfo.GetTimecardEndpointInfo(scheduleId), "", true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<AddTimecardResultDto>> CreateTimecard(PendingTimecard timecard)
        {
            var endpoint = ApiEndpointInfo.AddTimecardEndpointInfo();
            // The metadata must exist before the DTO, because the DTO is constructed with it; its
            // call name is taken from this endpoint info.
            var metadata = MetadataBuilderService.CreateMetadata(GetCallName(endpoint));
            var addTimecardDto = new AddTimecardDto(timecard, metadata);
            return await PostApiData<AddTimecardResultDto>(ApiEndpointInfo.AddTimecardEndpointInfo(), addTimecardDto, true, ApiResponseFormat.FavoriteServices);
        }

        #endregion
    }
}
