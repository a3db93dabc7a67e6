/*
 * Returns the outcome of adding matches: failed availability IDs plus resulting worksites and
 * schedules.
 */
namespace RenviTro.Dtos
{
    using System.Collections.Generic;
    public class MatchAddResultDto
    {
        public List<int> FailedAvailabilityIDs { get; set; }
        public List<WorksiteDto> Worksites { get; set; }
        public List<ScheduleDto> Schedules { get; set; }
    }
}
