/*
 * Fetches the employee settings with one GET to the employee-setting endpoint and returns the
 * inherited GetApiData result unchanged; the constructor only forwards its five dependencies to
 * ApiServiceBase.
 */
using Prism.Events;
using RenviTro.Dtos;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public class ApplicationSettingService : ApiServiceBase, IApplicationSettingService
    {
        public ApplicationSettingService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        public async Task<ApiReturnData<EmployeeSettings>> GetEmployeeSettingAsync()
        {
            // The empty string and true are the same second and third arguments that every
            // GetApiData call shown here passes.
            return await GetApiData<EmployeeSettings>(ApiEndpointInfo.EmployeeSettingUrl(), string.Empty, true);
        }
    }
}
