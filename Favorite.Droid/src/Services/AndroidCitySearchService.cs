/*
 * Looks up cities through Google Places autocomplete and returns them as a CityResultDto.
 * GetPredictions builds a client and a cities-only request, registers a new AutoCompleteHandler as
 * both success and failure listener, and polls until the handler has set Status. The handler fills
 * in Predictions with "OK", or an error message with "Error".
 */
using Android.Gms.Tasks;
using Android.Runtime;
using Favorite.Platform.Dtos;
using Favorite.Platform.Services.Interfaces;
using Google.Places;
using System.Linq;
using System.Threading.Tasks;

namespace Favorite.Droid.Services
{
    public class AndroidCitySearchService : INativeCitySearchService
    {
        public async Task<CityResultDto> GetPredictions(string query)
        {
            // A new Places client is created from the application context on every call.
            var placesClient = PlacesApi.CreateClient(Android.App.Application.Context);
            var request = FindAutocompletePredictionsRequest.InvokeBuilder()
                                                                                            .SetTypeFilter(TypeFilter.Cities)
                                                                                            .SetQuery(query)
                                                                                            .Build();
            // A fresh handler per call keeps concurrent searches from sharing one response.
            var handler = new AutoCompleteHandler();
            
            var runningTask = placesClient.FindAutocompletePredictions(request).AddOnSuccessListener(handler).AddOnFailureListener(handler);

            // Polls every millisecond until a listener has filled in the response (the task reports
            // complete before its listeners run), so the handler's answer is what is returned.
            while(!runningTask.IsComplete || handler.AutoCompleteResponse.Status == null)
            {
                await Task.Delay(1);
            }
            
            return handler.AutoCompleteResponse;
        }
    }

    /// <summary>
    /// Listener for a single request; Status stays null until one of its callbacks runs, and
    /// GetPredictions waits on exactly that.
    /// </summary>
    public class AutoCompleteHandler : Android.App.Activity, IOnSuccessListener, IOnFailureListener
    {
        public CityResultDto AutoCompleteResponse { get; set; } = new CityResultDto();

        public void OnFailure(Java.Lang.Exception e)
        {
            // The Java exception's message is appended to a fixed prefix.
            AutoCompleteResponse.Error_message = "Could not retrieve city list: " + e.Message;
            AutoCompleteResponse.Status = "Error";
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            FindAutocompletePredictionsResponse r = (FindAutocompletePredictionsResponse)result;

            // A null style argument returns plain text without span styling. No predictions gives
            // an empty array, still with status "OK".
            var city_list = r.AutocompletePredictions.Select(i => new CityPredictionDto { PrimaryText = i.GetPrimaryText(null).ToString(), SecondaryText = i.GetSecondaryText(null).ToString() }).ToArray();

            AutoCompleteResponse.Predictions = city_list;
            AutoCompleteResponse.Status = "OK";
            
        }
    }
}
