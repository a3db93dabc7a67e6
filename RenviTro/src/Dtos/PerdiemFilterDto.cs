/*
 * Wraps per diem search filters in a parent object and adds days, distance and shift lookups to
 * the base filter.
 */
using StaffingDTO;

namespace RenviTro.Dtos
{
    public class PerDiemFilterParent
    {
        public PerDiemFilterDto PerDiemFilter { get; set; }
    }

    /// <summary>
    /// Inherits the fields of BaseFilterDto and adds three LookupDto properties.
    /// </summary>
    public class PerDiemFilterDto : BaseFilterDto
    {
        public LookupDto DaysOfTheWeek { get; set; }

        public LookupDto DistanceInMiles { get; set; }

        public LookupDto Shifts { get; set; }
    }
}
