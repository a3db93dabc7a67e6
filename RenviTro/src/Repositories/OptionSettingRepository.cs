/*
 * Exposes the app's option settings through BaseRepository's GetInformationAsync helper, giving it
 * a fetch from IOptionSettingService, a conversion and OptionSettingsCacheWrapper as the cache
 * wrapper type.
 */
using RenviTro.Dtos;
using RenviTro.Services;
using RenviTro.Services.Interfaces;
using System;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public class OptionSettingRepository : BaseRepository, IOptionSettingRepository
    {
        public IOptionSettingService OptionSettingService { get; }

        private readonly Object syncLock = new Object();

        public OptionSettingRepository(IOptionSettingService optionSettingService, ICachedDataService cachedDataService, IConnectivityService connectivityService, IErrorService errorService)
            : base(cachedDataService, errorService, connectivityService)
        {
            OptionSettingService = optionSettingService;
        }

        /// <summary>
        /// Retrieves the application flags.
        /// </summary>
        public async Task<RepositoryResult<OptionSettings>> GetOptionSettings(bool refreshData = false)
        {
            // The identity lambda means the service's OptionSettings object is used as the model
            // unchanged, and refreshData is forwarded to the base helper untouched.
            return await GetInformationAsync<OptionSettings, OptionSettings, Models.OptionSettingsCacheWrapper>(
                async () => { return await OptionSettingService.GetOptionSettings(); },
                (OptionSettings dto) => { return dto; },
                refreshData);
        }
    }
}
