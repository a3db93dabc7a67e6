/*
 * Contract for loading user info; allowCached and refreshData both default to true.
 */
using RenviTro.Models;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public interface IUserRepository
    {
        Task<RepositoryResult<UserInfo>> GetUserInfoAsync(bool allowCached = true, bool refreshData = true);
    }
}
