/*
 * Contract for loading option settings; refreshData defaults to false, so the plain call does not
 * ask for a refresh.
 */
using RenviTro.Dtos;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public interface IOptionSettingRepository
    {
        Task<RepositoryResult<OptionSettings>> GetOptionSettings(bool refreshData = false);
    }
}
