/*
 * Contract for fetching disclosures wrapped in a RepositoryResult; forceRefresh defaults to false.
 */
using System.Threading.Tasks;
using RenviTro.Models;

namespace RenviTro.Repositories
{
    public interface IDisclosureRepository
    {
        Task<RepositoryResult<Disclosures>> GetDisclosuresAsync(bool forceRefresh = false);
    }
}
