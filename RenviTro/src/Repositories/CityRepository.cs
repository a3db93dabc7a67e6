/*
 * Looks up city predictions for a search term through ICityService and wraps them in a
 * RepositoryResult, with no connectivity check, caching or exception handling.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Favorite.Platform.Dtos;
using Favorite.Platform.Dtos.Enums;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public class CityRepository : ICityRepository
    {
        public ICityService CityService { get; }

        public CityRepository(ICityService cityService)
        {
            CityService = cityService;
        }

        public async Task<RepositoryResult<List<CityPredictionDto>>> GetCityListAsync(string searchTerm)
        {
            var repoResult = new RepositoryResult<List<CityPredictionDto>>();

            var svcResult = await CityService.GetCityList(searchTerm);

            // A non-blank service error is passed through unchanged, without logging, and Data
            // stays unset.
            if (!string.IsNullOrWhiteSpace(svcResult.ErrorMsg))
            {
                repoResult.Status = RepositoryResultStatus.Failure;
                repoResult.ErrorMsg = svcResult.ErrorMsg;
                return repoResult;
            }

            // On success the Predictions sequence is copied into a new List.
            repoResult.Data = svcResult.Data.Predictions.ToList();
            repoResult.Status = RepositoryResultStatus.Success;

            return repoResult;
        }
    }
}
