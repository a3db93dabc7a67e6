/*
 * Contract for fetching employee settings from the API as ApiReturnData<EmployeeSettings>.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface IApplicationSettingService
    {
        Task<ApiReturnData<EmployeeSettings>> GetEmployeeSettingAsync();
    }
}
