/*
 * Contract for looking up cities that match a search term, returning a CityResultDto.
 */
using System.Threading.Tasks;
using Favorite.Platform.Dtos;
using RenviTro.Dtos;

namespace RenviTro.Services
{
    public interface ICityService
    {
        Task<ApiReturnData<CityResultDto>> GetCityList(string searchTerm);
    }
}
