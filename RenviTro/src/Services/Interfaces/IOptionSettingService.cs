/*
 * Fetches OptionSettings asynchronously, wrapped in ApiReturnData.
 */
using System.Threading.Tasks;
using RenviTro.Dtos;

namespace RenviTro.Services.Interfaces
{
    public interface IOptionSettingService
    {
        Task<ApiReturnData<OptionSettings>> GetOptionSettings();
    }
}
