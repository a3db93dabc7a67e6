/*
 * Contract for reference lists, returned in several item shapes (LookupItem, LookupItemAlpha,
 * LookupItemClass, LookupItemDocument and LookupMealOption), each list wrapped in a
 * RepositoryResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Models;

namespace RenviTro.Repositories
{
    public interface ILookupRepository
    {
        Task<RepositoryResult<List<LookupItem>>> GetAreas();
        Task<RepositoryResult<List<LookupItemAlpha>>> GetDegreeTypes();
        Task<RepositoryResult<List<LookupItemAlpha>>> GetEducationLevelTypes();
        Task<RepositoryResult<List<LookupItemAlpha>>> GetEthnicityTypes();
        Task<RepositoryResult<List<LookupItemAlpha>>> GetLocations();
        Task<RepositoryResult<List<LookupItemClass>>> GetProfessionalClassifications();
        /// <summary>
        /// Unlike the other lookups, the document lookup is scoped by a category id, so each
        /// category yields its own list.
        /// </summary>
        Task<RepositoryResult<List<LookupItemDocument>>> GetDocumentLookup(int categoryId);
        Task<RepositoryResult<List<LookupMealOption>>> GetMealOptionsLookup();
    }
}
