/*
 * Contract for schedules: reading them, adding contract schedules to an order, adding completed
 * shifts and submitting clock-ins and clock-outs, on top of the members inherited from
 * ICachingRepository.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public interface IScheduleRepository : ICachingRepository
    {
        Task<RepositoryResult<ProfileSchedules>> GetSchedulesAsync(bool refreshData = false);
        /// <summary>
        /// Overloads the bool version: GetSchedulesAsync() binds to the refreshData overload, while
        /// GetSchedulesAsync(null) binds here because null cannot convert to bool.
        /// </summary>
        Task<RepositoryResult<ProfileSchedules>> GetSchedulesAsync(List<int> scheduleIds);
        Task<RepositoryResult<ContractSchedulesAddResult>> ContractSchedulesAddAsync(int orderId, List<AddScheduleDto> schedules);
        Task<RepositoryResult<AddShiftResultDto>> AddCompletedShiftAsync(AddShift shift);
        Task<RepositoryResult<PendingClockIn>> SubmitClockInAsync(PendingClockIn clockIn);
        Task<RepositoryResult<PendingClockOut>> SubmitClockOutAsync(PendingClockOut ClockOut);
    }
}
