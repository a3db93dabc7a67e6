/*
 * Sends one pending clock-out to the server, mirroring the clock-in service. AddClockOut builds
 * metadata named after the endpoint, wraps the clock-out in a DTO and posts it through the API
 * base, returning the base class's bool result.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public class ClockOutService : ApiServiceBase, IClockOutService
    {
        public ClockOutService(
        IHttpMessageHandlerFactory messageHandlerFactory,
        ILocalProfileService localProfileService,
        IErrorService errorService,
        IMetadataBuilderService metadataBuilderService,
        IEventAggregator eventAggregator)
        : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        { }

        public async Task<ApiReturnData<bool>> AddClockOut(PendingClockOut ClockOut)
        {
            var url = ApiEndpointInfo.AddClockOutUri();
            // The metadata call name comes from the endpoint URL, as with clock-ins.
            var metaData = MetadataBuilderService.CreateMetadata(GetCallName(url));
            var dto = new AddClockOutDto(ClockOut, metaData);
            return await PostApiData<bool>(url, dto, true, ApiResponseFormat.FavoriteServices);
        }
    }
}
