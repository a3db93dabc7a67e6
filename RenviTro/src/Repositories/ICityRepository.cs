/*
 * Fetches city predictions for a search term, returned asynchronously as a RepositoryResult list.
 */
using Favorite.Platform.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Repositories
{
    public interface ICityRepository
    {
        Task<RepositoryResult<List<CityPredictionDto>>> GetCityListAsync(string searchTerm);
    }
}
