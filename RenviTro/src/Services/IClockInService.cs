/*
 * Contract for sending a pending clock-in to the API, reporting success as a bool.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface IClockInService
    {
        Task<ApiReturnData<bool>> AddClockIn(PendingClockIn clockIn);
    }
}
