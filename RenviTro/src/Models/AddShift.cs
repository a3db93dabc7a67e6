/*
 * Request data for adding a shift for a profile at a branch and worksite, with class, area, cost
 * center, hours, work date, start time and notification flags.
 */
using System;

namespace RenviTro.Models
{
    public class AddShift
    {
        public int ProfileId { get; set; }
        public int BranchId { get; set; }
        public decimal Hours { get; set; }
        public DateTime WorkDate { get; set; }
        public int StartTime { get; set; }
        public int WorksiteId { get; set; }
        public int AvailabilityId { get; set; }
        public int BranchNumber { get; set; }
        public int ClassId { get; set; }
        public int AreaId { get; set; }
        public int? CostCenterId { get; set; }
        /// <summary>
        /// Computed from ProfileId rather than stored, so it always matches ProfileId and cannot be
        /// set separately.
        /// </summary>
        public int GivenBy => ProfileId;
        public bool ClientNeedsToKnow { get; set; }
        public bool EmployeeNeedsToKnow { get; set; }
        public bool ErrorOnOTInd { get; set; }
    }
}
