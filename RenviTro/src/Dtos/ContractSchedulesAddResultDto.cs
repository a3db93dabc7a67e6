/*
 * Result of adding contract schedules: the schedules created plus the add requests that failed.
 */
using System.Collections.Generic;

namespace RenviTro.Dtos
{
    public class ContractSchedulesAddResultDto
    {
        public List<ScheduleDto> Schedules { get; set; }
        public List<AddScheduleResultDto> FailedAddSchedules { get; set; }
    }
}
