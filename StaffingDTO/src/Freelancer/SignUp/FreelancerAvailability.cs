/*
 * A freelancer's immediate-start flag and first available date, both optional.
 */
using System;

namespace StaffingDTO.Freelancer.SignUp
{
    public class FreelancerAvailability
    {
        public bool? CanStartImmediately { get; set; }
        public DateTime? FirstAvailableDate { get; set; }
    }
}
