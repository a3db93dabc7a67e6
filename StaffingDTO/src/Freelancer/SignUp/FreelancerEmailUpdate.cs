/*
 * Carries a new email address for a freelancer.
 */
namespace StaffingDTO.Freelancer.SignUp
{
    public class FreelancerEmailUpdate
    {
        public string Email { get; set; }
    }
}
