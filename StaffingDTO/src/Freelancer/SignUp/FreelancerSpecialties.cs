/*
 * Specialty ids chosen for a freelancer, with an optional profession id.
 */
using System.Collections.Generic;

namespace StaffingDTO.Freelancer.SignUp
{
    public class FreelancerSpecialties
    {
        public IEnumerable<int> SpecialtyIds { get; set; }

        public int? ProfessionId { get; set; }
    }
}
