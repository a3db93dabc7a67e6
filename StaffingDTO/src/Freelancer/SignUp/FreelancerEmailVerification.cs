/*
 * Carries the single string Id for an email verification.
 */
namespace StaffingDTO.Freelancer.SignUp
{
    public class FreelancerEmailVerification
    {
        public string Id { get; set; }
    }
}
