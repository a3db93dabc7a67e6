/*
 * Contract for saving supervisor info, returning a SupervisorInfo wrapped in a RepositoryResult.
 */
using RenviTro.Models;
using System.Threading.Tasks;

namespace RenviTro.Repositories.Interfaces
{
    public interface ISupervisorRepository
    {
        Task<RepositoryResult<SupervisorInfo>> SaveSupervisorInfoAsync(SupervisorInfo supervisorInfo);
    }
}
