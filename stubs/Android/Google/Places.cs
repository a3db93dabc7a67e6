// Stands in for the Android platform (Google Places SDK, Google.Places), written from the app's
// calls: autocomplete predictions answered on a worker thread through a Play Services task. The
// answers come from PlacesApi.PredictionSource, which the device program may replace; by default a
// table of US cities matched by name prefix.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Tasks;
using Android.StandIn;
using Android.Text;
using Android.Text.Style;

namespace Google.Places
{
    public enum TypeFilter
    {
        Address,
        Cities,
        Establishment,
        Geocode,
        Regions,
    }

    public static class PlacesApi
    {
        static readonly string[] cities =
        {
            "New York|NY", "Los Angeles|CA", "Chicago|IL", "Houston|TX", "Phoenix|AZ", "Philadelphia|PA",
            "San Antonio|TX", "San Diego|CA", "Dallas|TX", "San Jose|CA", "Austin|TX", "Jacksonville|FL",
            "Columbus|OH", "Charlotte|NC", "Indianapolis|IN", "San Francisco|CA", "Seattle|WA", "Denver|CO",
            "Nashville|TN", "Oklahoma City|OK", "Boston|MA", "Portland|OR", "Las Vegas|NV", "Detroit|MI",
            "Memphis|TN", "Louisville|KY", "Baltimore|MD", "Milwaukee|WI", "Albuquerque|NM", "Tucson|AZ",
            "Sacramento|CA", "Kansas City|MO", "Atlanta|GA", "Miami|FL", "Omaha|NE", "Raleigh|NC",
            "Minneapolis|MN", "Tampa|FL", "New Orleans|LA", "Cleveland|OH", "Orlando|FL", "Pittsburgh|PA",
            "Cincinnati|OH", "St. Louis|MO", "Salt Lake City|UT", "Richmond|VA", "Boise|ID", "Birmingham|AL",
            "Springfield|IL", "Springfield|MO", "Springfield|MA", "Columbia|SC", "Columbia|MO", "Charleston|SC",
        };

        static string apiKey;

        /// <summary>Answers a request with predictions or throws (the task then fails with the
        /// message). Default: the built-in city table, by prefix of the city name.</summary>
        public static Func<FindAutocompletePredictionsRequest, IEnumerable<AutocompletePrediction>> PredictionSource { get; set; } = FromCityTable;

        public static void Initialize(Context context, string key) => apiKey = key;

        public static bool IsInitialized() => apiKey != null;

        public static IPlacesClient CreateClient(Context context)
        {
            if (!IsInitialized())
                throw new Java.Lang.IllegalStateException("Places must be initialized first.");
            return new PlacesClient();
        }

        /// <summary>
        /// Only the query text is read here, and the request's type filter is ignored; the Places
        /// service limits its predictions to the place types the filter names.
        /// </summary>
        static IEnumerable<AutocompletePrediction> FromCityTable(FindAutocompletePredictionsRequest request)
        {
            string query = (request.Query ?? "").Trim();
            if (query.Length == 0)
                return Enumerable.Empty<AutocompletePrediction>();
            return cities.Select(c => c.Split('|'))
                .Where(c => c[0].StartsWith(query, StringComparison.OrdinalIgnoreCase))
                .Take(5)
                .Select(c => new AutocompletePrediction(c[0], c[1] + ", USA"));
        }

        sealed class PlacesClient : Java.Lang.Object, IPlacesClient
        {
            public GmsTask FindAutocompletePredictions(FindAutocompletePredictionsRequest request)
            {
                var task = new GmsTask();
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (!AndroidSystem.IsOnline)
                    {
                        task.SetException(new Java.Lang.Exception("7: Network error"));
                        return;
                    }
                    try
                    {
                        var predictions = PredictionSource(request).ToList();
                        task.SetResult(new FindAutocompletePredictionsResponse(predictions));
                    }
                    catch (Exception e)
                    {
                        task.SetException(e as Java.Lang.Exception ?? new Java.Lang.Exception(e.Message));
                    }
                });
                return task;
            }
        }
    }

    public interface IPlacesClient
    {
        GmsTask FindAutocompletePredictions(FindAutocompletePredictionsRequest request);
    }

    public class FindAutocompletePredictionsRequest : Java.Lang.Object
    {
        public string Query { get; private set; }
        public TypeFilter? TypeFilter { get; private set; }

        public static Builder InvokeBuilder() => new Builder();

        public class Builder : Java.Lang.Object
        {
            readonly FindAutocompletePredictionsRequest request = new FindAutocompletePredictionsRequest();

            public Builder SetQuery(string query) { request.Query = query; return this; }

            public Builder SetTypeFilter(TypeFilter filter) { request.TypeFilter = filter; return this; }

            /// <summary>
            /// Build hands back the builder's own request, so a setter called after it changes a
            /// request already built, whereas the SDK's Build returns a separate request that
            /// cannot be changed.
            /// </summary>
            public FindAutocompletePredictionsRequest Build() => request;
        }
    }

    public class FindAutocompletePredictionsResponse : Java.Lang.Object
    {
        public FindAutocompletePredictionsResponse(IList<AutocompletePrediction> predictions)
        {
            AutocompletePredictions = predictions;
        }

        public IList<AutocompletePrediction> AutocompletePredictions { get; }
    }

    public class AutocompletePrediction : Java.Lang.Object
    {
        readonly string primary;
        readonly string secondary;

        public AutocompletePrediction(string primaryText, string secondaryText)
        {
            primary = primaryText;
            secondary = secondaryText;
        }

        /// <summary>
        /// The style argument is ignored here and the text comes back unstyled, whereas the Places
        /// SDK applies the style to the parts of the text that match the query.
        /// </summary>
        public SpannableString GetPrimaryText(CharacterStyle style) => new SpannableString(primary);

        public SpannableString GetSecondaryText(CharacterStyle style) => new SpannableString(secondary);
    }
}
