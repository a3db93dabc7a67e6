/*
 * Each method fetches one reference list with a GET through the inherited GetApiData and returns
 * the parsed list in the ApiReturnData wrapper, untouched. The methods share no state and need no
 * call order. They differ only in the endpoint and in the item type the reply is read into:
 * LookupItem for areas, LookupItemAlpha for degree, education, ethnicity and location lists,
 * LookupItemClass for classifications, LookupItemDocument for documents and LookupMealOption for
 * meals.
 */
using Prism.Events;
using RenviTro.Dtos;
using RenviTro.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    /// <summary>
    /// The lookup lists; the meal options come from the agency functions API.
    /// </summary>
    public class LookupService : ApiServiceBase, ILookupService
    {
        public LookupService(IHttpMessageHandlerFactory messageHandlerFactory, ILocalProfileService localProfileService, IErrorService errorService, IMetadataBuilderService metadataBuilderService, IEventAggregator eventAggregator)
            : base(messageHandlerFactory, localProfileService, errorService, metadataBuilderService, eventAggregator)
        {
        }

        public async Task<ApiReturnData<List<LookupItem>>> GetAreas()
        {
            return await GetApiData<List<LookupItem>>(ApiEndpointInfo.GetAreasUri(), string.Empty, true);
        }

        public async Task<ApiReturnData<List<LookupItemAlpha>>> GetDegreeTypes()
        {
            return await GetApiData<List<LookupItemAlpha>>(ApiEndpointInfo.GetDegreeTypesUri(), string.Empty, true);
        }

        public async Task<ApiReturnData<List<LookupItemAlpha>>> GetEducationLevelTypes()
        {
            return await GetApiData<List<LookupItemAlpha>>(ApiEndpointInfo.GetEducationLevelTypesUri(), string.Empty, true);
        }

        public async Task<ApiReturnData<List<LookupItemAlpha>>> GetEthnicityTypes()
        {
            return await GetApiData<List<LookupItemAlpha>>(ApiEndpointInfo.GetEthnicityUri(), string.Empty, true);
        }

        public async Task<ApiReturnData<List<LookupItemAlpha>>> GetLocations()
        {
            return await GetApiData<List<LookupItemAlpha>>(ApiEndpointInfo.GetLocationsUri(), string.Empty, true);
        }

        public async Task<ApiReturnData<List<LookupItemClass>>> GetProfessionalClassifications()
        {
            return await GetApiData<List<LookupItemClass>>(ApiEndpointInfo.GetProfessionalClassificationsUri(), string.Empty, true);
        }

        /// <summary>
        /// This is the only lookup here that takes an argument; categoryId goes to the URI builder
        /// as it is given, without a check.
        /// </summary>
        public async Task<ApiReturnData<List<LookupItemDocument>>> GetDocumentLookup(int categoryId)
        {
            return await GetApiData<List<LookupItemDocument>>(ApiEndpointInfo.GetDocumentLookupUri(categoryId), string.Empty, true);
        }

        /// <summary>
        /// No ApiResponseFormat is passed, so GetApiData's default format for its optional fourth
        /// parameter applies, as it does for every lookup in this class.
        /// </summary>
        public async Task<ApiReturnData<List<LookupMealOption>>> GetMealOptionsLookup()
        {
            return await GetApiData<List<LookupMealOption>>(ApiEndpointInfo.GetMealOptionLookupUri(), string.Empty, true);
        }
    }
}
