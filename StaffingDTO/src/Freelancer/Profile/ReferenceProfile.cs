/*
 * A profile's reference records together with a completion ratio for that section.
 */
using StaffingDTO.Common;
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.Profile
{
    public class ReferenceProfile
    {
        public int ProfileId { get; set; }
        public decimal RatioCompleted { get; set; }
        public IEnumerable<ReferenceRecord> ReferenceRecords { get; set; }
    }
}
