using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Favorite.Platform.Services.Interfaces;
using RenviTro.Services;
using Xamarin.Essentials;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// The app's connectivity, preferences and API addresses are process-wide, so the tests that
    /// set them run alone, after the parallel ones.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AppStateCollection
    {
        public const string Name = "App state";
    }

    /// <summary>
    /// A device of its own for one test: a temporary data folder (preferences, log, SQLite
    /// cache), online.
    /// </summary>
    public sealed class TestDevice : IFileHelper, IDisposable
    {
        private readonly string previousDataDirectory = FileSystem.AppDataDirectory;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "favorite-tests-" + Guid.NewGuid().ToString("N"));

        public TestDevice()
        {
            Directory.CreateDirectory(Folder);
            FileSystem.AppDataDirectory = Folder;
            Connectivity.NetworkAccess = NetworkAccess.Internet;
        }

        public string GetLocalFilePath(string filename) => Path.Combine(Folder, filename);

        public void Dispose()
        {
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            FileSystem.AppDataDirectory = previousDataDirectory;
            try { Directory.Delete(Folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    /// <summary>
    /// The network under the app's HTTP client: answers each request with the reply the test
    /// sets, and counts the requests.
    /// </summary>
    public sealed class ScriptedNetwork : HttpMessageHandler, RenviTro.Services.IHttpMessageHandlerFactory
    {
        public Func<HttpRequestMessage, HttpResponseMessage> Reply { get; set; } = _ => new HttpResponseMessage(HttpStatusCode.NotFound);

        public int Requests { get; private set; }

        public HttpMessageHandler GetHttpMessageHandler() => this;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests++;
            return Task.FromResult(Reply(request));
        }

        public static HttpResponseMessage Json(HttpStatusCode status, string json) =>
            new HttpResponseMessage(status) { Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json") };
    }

    /// <summary>
    /// The app's event aggregator: one event object per event type.
    /// </summary>
    public sealed class TestEvents : Prism.Events.IEventAggregator
    {
        private readonly System.Collections.Generic.Dictionary<Type, Prism.Events.EventBase> events = new System.Collections.Generic.Dictionary<Type, Prism.Events.EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : Prism.Events.EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existing))
                {
                    events[typeof(TEventType)] = existing = new TEventType();
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// The app's configuration with all three servers at one address.
    /// </summary>
    public sealed class TestConfiguration : IAppConfigurationSettings
    {
        public TestConfiguration(string serverBaseUrl) => StaffingApiServer = EmployeeApiServer = AgencyFunctionApiServer = serverBaseUrl;

        public string ApplicationToken => "Favorite";
        public string LoginUserType => "employee";
        public string[] AllowedLoginTypes => new[] { "employee" };
        public string AndroidAppCenterToken => string.Empty;
        public string iOSAppCenterToken => string.Empty;
        public string CustomerServiceNumber => string.Empty;
        public string LoginTag => "Username";
        public string EulaUrl => string.Empty;
        public string PrivacyPolicyUrl => string.Empty;
        public string DemoUrl => string.Empty;
        public string StaffingApiServer { get; }
        public string EmployeeApiServer { get; }
        public string AgencyFunctionApiServer { get; }
        public string GoogleApiToken => string.Empty;
    }
}
