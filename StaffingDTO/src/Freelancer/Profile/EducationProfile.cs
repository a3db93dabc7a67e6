/*
 * A profile's education records together with a completion ratio for that section.
 */
using StaffingDTO.Common;
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.Profile
{
    public class EducationProfile
    {
        public int ProfileId { get; set; }
        public IEnumerable<EducationRecord> EducationRecords { get; set; }
        public decimal RatioCompleted { get; set; }
    }
}
