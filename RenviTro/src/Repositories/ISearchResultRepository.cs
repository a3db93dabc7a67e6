/*
 * Contract for running an order search from a SearchFilter and returning an OrderSearchResult.
 */
using System.Threading.Tasks;
using RenviTro.Models;

namespace RenviTro.Repositories
{
    public interface ISearchResultRepository
    {
        Task<RepositoryResult<OrderSearchResult>> OrderSearch(SearchFilter Parameters);
    }
}
