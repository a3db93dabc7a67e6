/*
 * Contract for order data: a contract search optionally narrowed by an order id, plus client
 * worksite and worksite cost center lookups.
 */
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;

namespace RenviTro.Repositories
{
    public interface IOrderRepository
    {
        Task<RepositoryResult<ContractSearch>> ContractSearchAsync(int? orderId = null);
        Task<RepositoryResult<Client>> GetClientWorksiteAsync(int clientId, int branchId);
        Task<RepositoryResult<Worksite>> GetWorksiteCostcenterAsync(int worksiteId);
    }
}
