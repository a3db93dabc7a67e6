/*
 * Reuses the common LocationPreferences shape unchanged under the sign-up namespace.
 */
using StaffingDTO.Common;

namespace StaffingDTO.Freelancer.SignUp
{
    public class FreelancerLocationPreferences : LocationPreferences
    {
    }
}
