/*
 * Declares the fetches for pick-list data: areas, degree, education-level and ethnicity types,
 * locations, classifications, documents and meal options, each a list wrapped in ApiReturnData.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface ILookupService
    {
        Task<ApiReturnData<List<LookupItem>>> GetAreas();
        Task<ApiReturnData<List<LookupItemAlpha>>> GetDegreeTypes();
        Task<ApiReturnData<List<LookupItemAlpha>>> GetEducationLevelTypes();
        Task<ApiReturnData<List<LookupItemAlpha>>> GetEthnicityTypes();
        Task<ApiReturnData<List<LookupItemAlpha>>> GetLocations();
        Task<ApiReturnData<List<LookupItemClass>>> GetProfessionalClassifications();
        /// <summary>
        /// The only lookup narrowed by an argument, a document category id.
        /// </summary>
        Task<ApiReturnData<List<LookupItemDocument>>> GetDocumentLookup(int categoryId);
        Task<ApiReturnData<List<LookupMealOption>>> GetMealOptionsLookup();
    }
}
