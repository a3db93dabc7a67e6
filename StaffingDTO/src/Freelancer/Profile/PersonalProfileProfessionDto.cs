/*
 * One profession on a personal profile, with its state, expiry, verification, viewer permissions
 * and the number of attached files.
 */
using System;

namespace StaffingDTO.Freelancer.Profile
{
    public class PersonalProfileProfessionDto
    {
        public int Id { get; set; }
        public int ProfessionId { get; set; }
        public string State { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public bool IsVerified { get; set; }
        public bool CanViewDetail { get; set; }
        public bool CanDelete { get; set; }
        public int FileCount { get; set; }
    }
}
