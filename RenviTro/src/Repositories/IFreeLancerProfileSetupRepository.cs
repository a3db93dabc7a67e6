/*
 * Contract for saving a freelancer's setup choices one step at a time: work types, specialties,
 * locations, shifts and start date. Work types go as a plain list of ids, each other step takes
 * its own DTO, and each save returns a RepositoryResult<bool>.
 */
using StaffingDTO.Freelancer.SignUp;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public interface IFreeLancerProfileSetupRepository
    {
        Task<RepositoryResult<bool>> SavePreferredWorkTypes(List<int> workTypeIds);
        Task<RepositoryResult<bool>> SaveSpecialties(FreelancerSpecialties freelancerSpecialties);
        Task<RepositoryResult<bool>> SavePreferredLocations(FreelancerLocationPreferences locationPreferences);
        Task<RepositoryResult<bool>> SavePreferredShifts(FreelancerShiftPreferences shiftPreferences);
        Task<RepositoryResult<bool>> SavePreferredStartDate(FreelancerAvailability availabilityPreferences);
    }
}
