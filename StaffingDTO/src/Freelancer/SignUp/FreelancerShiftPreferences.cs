/*
 * The set of shift ids chosen as a freelancer's preferences.
 */
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.SignUp
{
    public class FreelancerShiftPreferences
    {
        public IEnumerable<int> ShiftIds { get; set; }
    }
}
