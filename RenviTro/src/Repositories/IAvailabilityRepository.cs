/*
 * Async availability contract: fetch, optionally forcing a refresh; add a set; update one; cancel
 * by id; and add matches. Every call wraps its payload in a RepositoryResult.
 */
using RenviTro.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public interface IAvailabilityRepository
    {
        Task<RepositoryResult<Availabilites>> GetAvailabilityAsync(bool refreshData = false);
        Task<RepositoryResult<AvailabilityAddResults>> AddAvailabilityAsync(Availabilites availabilities);
        Task<RepositoryResult<AvailabilityUpdateResults>> UpdateAvailabilityAsync(Availability availability);
        Task<RepositoryResult<bool>> CancelAvailabilityAsync(int availabilityId);
        Task<RepositoryResult<MatchAddResult>> AddMatchesAsync(List<MatchToAdd> matches);
    }
}
