/*
 * Sign-up fields for a new freelancer account, including the password as a string.
 */
namespace StaffingDTO.Freelancer.SignUp
{
    public class FreelancerSignUp
    {
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
