/*
 * Declares the schedule calls: load all or selected schedules, add contract schedules, and record
 * a completed shift.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface IScheduleService
    {
        Task<ApiReturnData<ScheduleSearchDto>> GetSchedules();
        /// <summary>
        /// Returns the same ScheduleSearchDto type as GetSchedules, requested for the listed ids.
        /// </summary>
        Task<ApiReturnData<ScheduleSearchDto>> GetSchedulesByIds(List<int> scheduleIds);
        Task<ApiReturnData<ContractSchedulesAddResultDto>> AddContractSchedules(ContractSchedulesAddOptions options);
        Task<ApiReturnData<AddShiftResultDto>> AddCompletedShift(AddShift shiftDto);
    }
}
