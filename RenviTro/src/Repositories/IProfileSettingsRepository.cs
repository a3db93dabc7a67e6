/*
 * Contract for reading all profile settings and saving a single IProfileSetting at a time,
 * reporting success as a bool.
 */
using RenviTro.Models;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public interface IProfileSettingsRepository
    {
        Task<RepositoryResult<ProfileSettings>> GetProfileSettingsAsync();
        Task<RepositoryResult<bool>> SaveProfileSettingAsync(IProfileSetting setting);
    }
}
