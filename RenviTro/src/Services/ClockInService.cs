/*
 * Sends one pending clock-in to the server. AddClockIn gets the endpoint, builds request metadata
 * named after that endpoint, wraps the clock-in and metadata in a DTO, and posts it through the
 * shared API base. The base class returns the bool result and its status.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public class ClockInService : ApiServiceBase, IClockInService
    {
        public ClockInService(
        IHttpMessageHandlerFactory messageHandlerFactory,
        ILocalProfileService localProfileService,
        IErrorService errorService,
        IMetadataBuilderService metadataBuilderService,
        IEventAggregator eventAggregator)
        : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        { }

        public async Task<ApiReturnData<bool>> AddClockIn(PendingClockIn clockIn)
        {
            var url = ApiEndpointInfo.AddClockInUri();
            // GetCallName turns the URL into the name recorded in the request metadata.
            var metaData = MetadataBuilderService.CreateMetadata(GetCallName(url));
            var dto = new AddClockInDto(clockIn, metaData);
            return await PostApiData<bool>(url, dto, true, ApiResponseFormat.FavoriteServices);
        }

    }
}
