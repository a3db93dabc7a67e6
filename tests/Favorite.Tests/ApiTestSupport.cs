/*
 * Builds, for each test, a server on a port chosen at start plus the app's services and
 * repositories, constructed by hand over it. StartAsync is the only way to get an instance. It
 * starts the server, reads the first stored user's credentials and points the process-wide
 * endpoint settings at the server. It then wires every service to one shared settings, profile,
 * error and event instance. The instance passes itself as the handler factory, so all HTTP traffic
 * goes through one HttpClientHandler. DisposeAsync releases the device folder, then the handler,
 * then stops the server.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RenviTro.Repositories;
using RenviTro.Services;
using StaffingApiServer;

namespace Favorite.Tests
{
    /// <summary>
    /// The replacement server on a free loopback port, and the app's own services and
    /// repositories wired to it as the app's container wires them; the network under the HTTP
    /// client is a plain handler, the configuration points the three API servers at the test
    /// server.
    /// </summary>
    public sealed class ApiApp : IAsyncDisposable, RenviTro.Services.IHttpMessageHandlerFactory
    {
        /// <summary>
        /// Every client the services create shares this handler; it is disposed once, in
        /// DisposeAsync.
        /// </summary>
        private readonly HttpClientHandler network = new HttpClientHandler();

        public ServerHandle Server { get; private set; }
        public TestDevice Device { get; private set; }
        public TestEvents Events { get; } = new TestEvents();
        public string UserName { get; private set; }
        public string Password { get; private set; }

        public ErrorService ErrorService { get; private set; }
        public SettingsService Settings { get; private set; }
        public LocalProfileService LocalProfile { get; private set; }
        public LoginService Login { get; private set; }
        public ProfileRepository Profile { get; private set; }
        public OptionSettingRepository OptionSettings { get; private set; }
        public AvailabilityRepository Availability { get; private set; }

        /// <summary>
        /// Returns the same handler on every call rather than a new one.
        /// </summary>
        public HttpMessageHandler GetHttpMessageHandler() => network;

        private ApiApp()
        {
        }

        public static async Task<ApiApp> StartAsync()
        {
            var app = new ApiApp();
            await app.InitializeAsync();
            return app;
        }

        private async Task InitializeAsync()
        {
            // Port 0 lets the system choose a free port; BaseUrl then holds the real address.
            Server = await Program.StartAsync(0);
            var user = Server.Store.All("Users").First();
            UserName = user.Str("Username");
            Password = user.Str("Password");

            Device = new TestDevice();
            var configuration = new TestConfiguration(Server.BaseUrl);
            // Init changes process-wide state, which is why the tests that use ApiApp run in the
            // non-parallel app-state collection.
            ApiEndpointInfo.Init(configuration);

            ErrorService = new ErrorService(Device);
            Settings = new SettingsService();
            LocalProfile = new LocalProfileService(Settings);
            var metadata = new MetadataBuilderService(configuration, new DeviceInfoService());
            // The cache and the error service both write under the TestDevice's temporary folder.
            var cache = new CachedDataService(Device, ErrorService);
            var connectivity = new ConnectivityService();

            // The login and every service receive this instance as their handler factory and the
            // same Events, so a login-expired event from any service reaches a test's
            // subscription.
            Login = new LoginService(this, LocalProfile, ErrorService, metadata, Events);
            Profile = new ProfileRepository(new ProfileService(this, LocalProfile, ErrorService, metadata, Events), connectivity, ErrorService, cache);
            OptionSettings = new OptionSettingRepository(new OptionSettingService(this, LocalProfile, ErrorService, metadata, Events), cache, connectivity, ErrorService);
            Availability = new AvailabilityRepository(new AvailabilityService(this, LocalProfile, ErrorService, metadata, Events), connectivity, ErrorService, cache);
        }

        /// <summary>
        /// The device must be disposed before the server stops, so the data directory and
        /// connectivity are restored even if stopping throws afterwards.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            Device.Dispose();
            network.Dispose();
            await Server.StopAsync();
        }
    }
}
