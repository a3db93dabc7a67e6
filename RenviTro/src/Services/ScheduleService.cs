/*
 * Wraps schedule API calls on the inherited request helpers: each method builds its endpoint from
 * ApiEndpointInfo and issues a GET or POST, passing true and the FavoriteServices response format.
 * Searches return a ScheduleSearchDto, while the two add calls post a body and get back a result
 * DTO. AddCompletedShift also attaches call metadata to the shift before posting.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using Prism.Events;

namespace RenviTro.Services
{
    public class ScheduleService : ApiServiceBase, IScheduleService
    {
        public ScheduleService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator) : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        public async Task<ApiReturnData<ScheduleSearchDto>> GetSchedules()
        {
            return await GetApiData<ScheduleSearchDto>(ApiEndpointInfo.ScheduleSearchUri(), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<ScheduleSearchDto>> GetSchedulesByIds(List<int> scheduleIds)
        {
            // The id list is handed to the URI builder, since this GET sends no request body.
            return await GetApiData<ScheduleSearchDto>(ApiEndpointInfo.ScheduleSearchByIdsUri(scheduleIds), string.Empty, true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<ContractSchedulesAddResultDto>> AddContractSchedules(ContractSchedulesAddOptions options)
        {
            return await PostApiData<ContractSchedulesAddResultDto>(ApiEndpointInfo.ContractSchedulesAddUri(), options, true, ApiResponseFormat.FavoriteServices);
        }

        public async Task<ApiReturnData<AddShiftResultDto>> AddCompletedShift(AddShift shift)
        {
            var uri = ApiEndpointInfo.AddShiftUri();
            // Metadata is built from the call name derived from this endpoint's URI, then posted
            // inside AddShiftDto together with the shift.
            var metadata = MetadataBuilderService.CreateMetadata(GetCallName(uri));
            var addShiftDto = new AddShiftDto(shift, metadata);
            return await PostApiData<AddShiftResultDto>(ApiEndpointInfo.AddShiftUri(), addShiftDto, true, ApiResponseFormat.FavoriteServices);
        }
    }
}
