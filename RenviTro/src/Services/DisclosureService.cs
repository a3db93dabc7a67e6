/*
 * Loads the list of disclosures with a single GET through the inherited GetApiData and returns its
 * ApiReturnData wrapper holding the parsed list; the constructor only passes its dependencies on
 * to ApiServiceBase.
 */
using Prism.Events;
using RenviTro.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public class DisclosureService : ApiServiceBase, IDisclosureService
    {
        public DisclosureService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        public async Task<ApiReturnData<List<DisclosureDto>>> GetDiscloures()
        {
            return await GetApiData<List<DisclosureDto>>(ApiEndpointInfo.GetDisclosureUri(), string.Empty, true);
        }
    }
}
