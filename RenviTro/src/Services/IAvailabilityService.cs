/*
 * Contract for a user's availability: listing all of it or selected ids, adding, updating and
 * cancelling entries, and posting matches. Each call returns ApiReturnData, and cancelling reports
 * only a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Dtos;

namespace RenviTro.Services
{
    public interface IAvailabilityService
    {
        Task<ApiReturnData<AvailabilitySearchDto>> GetAvailabilities();
        Task<ApiReturnData<AvailabilitySearchDto>> GetAvailabilitiesByIds(List<int> availabilityIds);
        Task<ApiReturnData<AvailabilityAddResultsDto>> AvailabilityAddAsync(AvailabilityAddDto options);
        Task<ApiReturnData<AvailabilityUpdateResultsDto>> AvailabilityUpdateAsync(AvailabilityUpdateParentDto availabilityUpdate);
        Task<ApiReturnData<bool>> AvailabilityCancelAsync(AvailabilityCancelDto availabilityCancel);
        Task<ApiReturnData<MatchAddResultDto>> PostMatchesAsync(MatchAddDto options); 
    }
}
