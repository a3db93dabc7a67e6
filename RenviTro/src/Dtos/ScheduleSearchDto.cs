using System.Collections.Generic;

namespace RenviTro.Dtos
{
    /// <summary>
    /// Reply of a schedule search: the shifts and the worksites they are at.
    /// </summary>
    public class ScheduleSearchDto
    {
        public List<ScheduleDto> Schedules { get; set; }
        public List<WorksiteDto> Worksites { get; set; }
    }
}
