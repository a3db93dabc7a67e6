/*
 * Reads the option settings with one GET through the inherited GetApiData and returns the
 * ApiReturnData unchanged. The constructor only forwards its five dependencies and no state is
 * kept here, so the call can be repeated freely.
 */
using Prism.Events;
using RenviTro.Dtos;
using RenviTro.Services.Interfaces;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public class OptionSettingService : ApiServiceBase, IOptionSettingService
    {
        public OptionSettingService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        public async Task<ApiReturnData<OptionSettings>> GetOptionSettings()
        {
            return await GetApiData<OptionSettings>(ApiEndpointInfo.OptionSettingsUri(), string.Empty, true);
        }
    }
}
