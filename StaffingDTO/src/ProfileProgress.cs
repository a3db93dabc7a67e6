/*
 * Collects a freelancer's sign-up progress: name, email and its verification, availability, three
 * ranked location choices, professional classification, and chosen area, shift and work type ids.
 */
using System;
using System.Collections.Generic;

namespace StaffingDTO
{
    public class ProfileProgress
    {
        public IEnumerable<int> AreaIds { get; set; }
        public bool? CanStartImmediately { get; set; }
        public string Email { get; set; }
        public bool EmailVerified { get; set; }
        public DateTime? FirstAvailableDate { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Three fixed slots rank locations first to third rather than an ordered list.
        /// </summary>
        public string LocationFirstChoice { get; set; }
        public string LocationSecondChoice { get; set; }
        public string LocationThirdChoice { get; set; }
        public int? ProfessionalClassificationId { get; set; }
        public IEnumerable<int> ShiftIds { get; set; }
        public IEnumerable<int> WorkTypeIds { get; set; }
    }
}
