/*
 * An asynchronous contract that returns city predictions for a query string.
 */
using System.Threading.Tasks;

namespace Favorite.Platform.Services.Interfaces
{
    public interface INativeCitySearchService
    {
        Task<Dtos.CityResultDto> GetPredictions(string query);
    }
}
