/*
 * A profile's employment records together with a completion ratio for that section.
 */
using StaffingDTO.Common;
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.Profile
{
    public class EmploymentProfile
    {
        public int ProfileId { get; set; }
        public IEnumerable<EmploymentRecord> EmploymentRecords { get; set; }
        public decimal RatioCompleted { get; set; }
    }
}
