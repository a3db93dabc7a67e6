/*
 * Request to add schedules for one profile on one contract order, given as a list of
 * AddScheduleDto entries.
 */
using System.Collections.Generic;

namespace RenviTro.Dtos
{
    public class ContractSchedulesAddOptions
    {
        public int ProfileId { get; set; }
        public int OrderId { get; set; }
        public List<AddScheduleDto> AddSchedules { get; set; }
    }
}
