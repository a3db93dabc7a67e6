/*
 * Contract for fetching the list of disclosure DTOs from the API.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Dtos;

namespace RenviTro.Services
{
    public interface IDisclosureService
    {
        Task<ApiReturnData<List<DisclosureDto>>> GetDiscloures();
    }
}
