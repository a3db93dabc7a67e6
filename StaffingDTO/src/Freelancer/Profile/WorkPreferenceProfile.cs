/*
 * A profile's work preferences, with completion given both as a decimal ratio and as a string.
 */
using StaffingDTO.Common;

namespace StaffingDTO.Freelancer.Profile
{
    public class WorkPreferenceProfile
    {
        public int ProfileId { get; set; }
        public decimal RatioCompleted { get; set; }
        public string PercentageCompleted { get; set; }
        public WorkPreferences WorkPreferences { get; set; }
    }
}
