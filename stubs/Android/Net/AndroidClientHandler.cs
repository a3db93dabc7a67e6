// Stands in for the Android platform (Xamarin.Android.Net.AndroidClientHandler, the phone's HTTP
// stack), written from the app's calls. Requests for the app's server host names go to the
// replacement server at env FAVORITE_SERVER (default http://127.0.0.1:5080/), keeping path and
// query; with the phone offline (AndroidSystem.IsOnline false) every request fails as an unresolved
// host does.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        public const string DefaultServer = "http://127.0.0.1:5080/";

        /// <summary>The host names of the app's API servers (its configuration's staffing,
        /// employee and agency-function servers).</summary>
        public static ISet<string> ServerHosts { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "workforce-api.vendor-cloud.example",
            "employee-api.vendor-cloud.example",
            "agency-api.vendor-cloud.example",
        };

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri;
            if (!AndroidSystem.IsOnline)
                throw new HttpRequestException("Unable to resolve host \"" + uri?.Host + "\": No address associated with hostname");
            if (uri != null && uri.IsAbsoluteUri && ServerHosts.Contains(uri.Host))
                request.RequestUri = Redirect(uri);
            return base.SendAsync(request, cancellationToken);
        }

        /// <summary>The same path and query on the replacement server.</summary>
        public static Uri Redirect(Uri uri)
        {
            var server = Environment.GetEnvironmentVariable("FAVORITE_SERVER");
            var serverUri = new Uri(string.IsNullOrWhiteSpace(server) ? DefaultServer : server);
            return new Uri(serverUri.GetLeftPart(UriPartial.Path).TrimEnd('/') + uri.PathAndQuery);
        }
    }
}
