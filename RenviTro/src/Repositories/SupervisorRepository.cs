/*
 * Supervisor repository that takes connectivity, login, cache and error services through its
 * constructor and exposes a save operation for SupervisorInfo that returns a task of
 * RepositoryResult.
 */
using System.Threading.Tasks;
using RenviTro.Models;
using RenviTro.Repositories.Interfaces;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public class SupervisorRepository : ISupervisorRepository
    {
        IConnectivityService ConnectivityService { get; }
        ILoginService LoginService { get; }
        ICachedDataService CachedDataService { get; }
        protected IErrorService ErrorService { get; }
        private readonly object syncLock = new object();
        /// <summary>
        /// Stores each dependency exactly as passed; no argument is checked for null.
        /// </summary>
        public SupervisorRepository(IConnectivityService connectivityService, ILoginService loginService, ICachedDataService cachedDataService, IErrorService errorService)
        {
            ConnectivityService = connectivityService;
            LoginService = loginService;
            CachedDataService = cachedDataService;
            ErrorService = errorService;
        }
                                                            
        public Task<RepositoryResult<SupervisorInfo>> SaveSupervisorInfoAsync(SupervisorInfo supervisorInfo)
        {
            return null;
        }
    }

  

}
