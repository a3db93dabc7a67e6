/*
 * Contract for sending a pending clock-out to the API, reporting success as a bool.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface IClockOutService
    {
        Task<ApiReturnData<bool>> AddClockOut(PendingClockOut ClockOut);
    }
}
