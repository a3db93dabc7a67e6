/*
 * Work type ids a freelancer prefers.
 */
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.SignUp
{
    public class FreelancerWorkTypePreferences
    {
        public IEnumerable<int> WorkTypeIDs { get; set; }

        /// <summary>
        /// Starts WorkTypeIDs as an empty list so a fresh instance has an empty collection, not
        /// null.
        /// </summary>
        public FreelancerWorkTypePreferences()
        {
            WorkTypeIDs = new List<int>();
        }
    }
}
