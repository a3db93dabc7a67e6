/*
 * A single async SynchronizeAsync call, returning a SyncResult inside a RepositoryResult.
 */
using RenviTro.Models;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public interface ICachingRepository
    {
        Task<RepositoryResult<SyncResult>> SynchronizeAsync();
    }
}
