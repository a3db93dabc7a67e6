/*
 * Runs a city search through the native search service and wraps the result in an ApiReturnData
 * with an HTTP-style status. Data is set only when the provider reports OK. A non-OK status
 * becomes ServiceUnavailable with the provider's message or a default one, and an exception
 * becomes BadRequest with the logged error text.
 */
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;
using RenviTro.Dtos;
using RenviTro.Models;
using System;
using System.Net;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public class CityService : ICityService
    {
        private IErrorService ErrorService { get; }
        /// <summary>
        /// Stored, but the city search below does not use it.
        /// </summary>
        private IHttpMessageHandlerFactory MessageHandlerFactory { get; }
        public INativeCitySearchService CitySearchService { get; }

        public CityService(IErrorService errorService, IHttpMessageHandlerFactory messageHandlerFactory, INativeCitySearchService citySearchService)
        {
            ErrorService = errorService;
            MessageHandlerFactory = messageHandlerFactory;
            CitySearchService = citySearchService;
        }

        public async Task<ApiReturnData<CityResultDto>> GetCityList(string searchTerm)
        {
            var results = new ApiReturnData<CityResultDto>();
            try
            {
                var cityResults = await CitySearchService.GetPredictions(searchTerm);

                // The provider's status string is compared to "OK" ignoring case. Anything else
                // counts as a failed search, even if no exception was thrown.
                if (!cityResults.Status.Equals("OK", StringComparison.CurrentCultureIgnoreCase))
                {
                    results.StatusCode = HttpStatusCode.ServiceUnavailable;
                    // Uses the provider's own error text when it has one, so the user sees the
                    // reason. Data stays null.
                    results.ErrorMsg = string.IsNullOrWhiteSpace(cityResults.Error_message) ? "Can't load search results" : cityResults.Error_message;
                    return results;
                }
                results.Data = cityResults;
                results.StatusCode = HttpStatusCode.OK;
                return results;
            }
            catch (Exception e)
            {
                return new ApiReturnData<CityResultDto>()
                {
                    Data = null,
                    ErrorMsg = ErrorService.BuildAndLogError(e, "CityService.GetCityList"),
                    StatusCode = HttpStatusCode.BadRequest
                };
            }
        }


    }
}
