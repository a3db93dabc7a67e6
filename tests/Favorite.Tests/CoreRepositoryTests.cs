/*
 * Drives the repositories through real services, the SQLite cache and ErrorService, with
 * ScriptedNetwork taking the place of the HTTP transport. Each test builds an App, scripts the
 * reply to every request, calls a repository, then checks the result's status, message and data
 * and the number of requests sent. The cases cover a refresh that falls back to the cache, error
 * text inside a successful reply, an error body's user message, an offline call, and uploads that
 * stay queued when the send throws.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Prism.Events;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Repositories;
using RenviTro.Services;
using Xamarin.Essentials;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// The rules the repositories rest on (BaseRepository), through the real repositories,
    /// services and SQLite cache, over a scripted network.
    /// </summary>
    [Collection(AppStateCollection.Name)]
    public class CoreRepositoryTests
    {
        /// <summary>
        /// Wires every repository over one ScriptedNetwork, one CachedDataService and one
        /// ErrorService. Network.Requests therefore counts calls from all of them, and items queued
        /// by a repository can be read through Cache.
        /// </summary>
        private sealed class App : System.IDisposable
        {
            public TestDevice Device { get; } = new TestDevice();
            public ScriptedNetwork Network { get; } = new ScriptedNetwork();
            public OptionSettingRepository OptionSettings { get; }
            public ProfileRepository Profile { get; }
            public TimecardRepository Timecards { get; }
            public ScheduleRepository Schedules { get; }
            public CachedDataService Cache { get; }

            public App()
            {
                // Points the API addresses, which AppStateCollection describes as process-wide, at
                // one test host. Every request still reaches ScriptedNetwork, because each service
                // gets it as the handler factory.
                ApiEndpointInfo.Init(new TestConfiguration("http://staffing.test/"));
                var errorService = new ErrorService(Device);
                // Kept as a property so a test can read the pending clock-ins straight from the
                // cache.
                var cache = Cache = new CachedDataService(Device, errorService);
                var localProfile = new LocalProfileService(new SettingsService());
                var metadata = new MetadataBuilderService(new TestConfiguration("http://staffing.test/"), new DeviceInfoService());
                var events = new TestEvents();
                OptionSettings = new OptionSettingRepository(
                    new OptionSettingService(Network, localProfile, errorService, metadata, events), cache, new ConnectivityService(), errorService);
                Profile = new ProfileRepository(
                    new ProfileService(Network, localProfile, errorService, metadata, events), new ConnectivityService(), errorService, cache);
                Timecards = new TimecardRepository(
                    new ConnectivityService(), new TimecardService(Network, localProfile, errorService, metadata, events), cache, errorService);
                Schedules = new ScheduleRepository(new ScheduleService(Network, localProfile, errorService, metadata, events),
                    new ClockInService(Network, localProfile, errorService, metadata, events), new ClockOutService(Network, localProfile, errorService, metadata, events),
                    new ConnectivityService(), errorService, cache);
            }

            /// <summary>
            /// TestDevice.Dispose sets connectivity back to Internet and restores the data folder,
            /// which undoes the offline setting in OfflineGivesTheNetworkMessageWithoutACall.
            /// </summary>
            public void Dispose() => Device.Dispose();
        }

        [Fact]
        public async Task RefreshThatFailsFallsBackToTheCachedCopy()
        {
            using var app = new App();
            // The first call gets a 200 reply, returns Success and leaves a copy in the cache.
            app.Network.Reply = _ => ScriptedNetwork.Json(HttpStatusCode.OK, "{\"IsActiveInScheduling\":true,\"IsOnContract\":false}");
            var fresh = await app.OptionSettings.GetOptionSettings(true);

            // Now every request fails with 500. The repeated call is expected to return the cached
            // copy, marked Cached, with IsActiveInScheduling still true from the first reply.
            app.Network.Reply = _ => ScriptedNetwork.Json(HttpStatusCode.InternalServerError, "{\"UserMessage\":\"Settings are down\",\"ErrorCode\":12}");
            var fallback = await app.OptionSettings.GetOptionSettings(true);

            Assert.Equal(RepositoryResultStatus.Success, fresh.Status);
            Assert.Equal(RepositoryResultStatus.Cached, fallback.Status);
            Assert.True(fallback.Data.IsActiveInScheduling);
            // Two requests, one per call, show the second call did reach the network before it
            // fell back to the cache.
            Assert.Equal(2, app.Network.Requests);
        }

        [Fact]
        public async Task ErrorMessageFromTheServerIsAFailureEvenWithData()
        {
            using var app = new App();
            // The status is 200 and the body carries Data, yet its ErrorMsg is expected to make
            // the result a Failure, pass that text through and drop the data.
            app.Network.Reply = _ => ScriptedNetwork.Json(HttpStatusCode.OK,
                "{\"ErrorMsg\":\"Nurse record is locked.\",\"ErrorReferenceNumber\":77,\"Data\":{\"ProfileId\":5},\"DataType\":0}");

            var result = await app.Profile.GetNurseInformationAsync(true);

            Assert.Equal(RepositoryResultStatus.Failure, result.Status);
            Assert.Equal("Nurse record is locked.", result.ErrorMsg);
            Assert.Null(result.Data);
        }

        [Fact]
        public async Task CurrentFormatErrorBodyGivesItsUserMessage()
        {
            using var app = new App();
            // An error body with UserMessage and ErrorCode is expected to give UserMessage as the
            // result's message.
            app.Network.Reply = _ => ScriptedNetwork.Json(HttpStatusCode.BadRequest, "{\"UserMessage\":\"Option settings are unavailable.\",\"ErrorCode\":12}");

            var result = await app.OptionSettings.GetOptionSettings(true);

            Assert.Equal(RepositoryResultStatus.Failure, result.Status);
            Assert.Equal("Option settings are unavailable.", result.ErrorMsg);
        }

        [Fact]
        public async Task OfflineGivesTheNetworkMessageWithoutACall()
        {
            using var app = new App();
            // Offline through the process-wide Connectivity setting. App.Dispose turns it back to
            // Internet.
            Connectivity.NetworkAccess = NetworkAccess.None;

            var result = await app.OptionSettings.GetOptionSettings(true);

            Assert.Equal(RepositoryResultStatus.Failure, result.Status);
            Assert.Equal(RenviTro.Properties.Resource.NetworkErrorMessage, result.ErrorMsg);
            Assert.False(string.IsNullOrWhiteSpace(result.ErrorMsg));
            // No request reaches the network, so the call ends before any HTTP send.
            Assert.Equal(0, app.Network.Requests);
        }

        [Fact]
        public async Task UploadThatGetsNoReplyStaysPendingForTheNextSync()
        {
            using var app = new App();
            // GET requests get an empty timecard list, while every other request throws as a
            // dropped connection would. Reads therefore work and uploads fail.
            app.Network.Reply = request => request.Method == HttpMethod.Get
                ? ScriptedNetwork.Json(HttpStatusCode.OK, "{\"Data\":{\"TimecardsCount\":0,\"Timecards\":[]}}")
                : throw new HttpRequestException("Connection reset by peer");
            var timecard = new PendingTimecard { ScheduleId = 5111, IsComplete = true, Supervisor = new SupervisorInfo { FirstName = "Dana", LastName = "Whitfield" } };

            var submitted = await app.Timecards.SubmitTimecardAsync(timecard);
            // Same number, 5111, as the timecard, so each pending queue is checked for its own
            // item.
            var clockedIn = await app.Schedules.SubmitClockInAsync(new PendingClockIn { AvailabilityId = 5111, ClockIn = System.DateTime.UtcNow });

            // Both uploads return Cached and leave exactly one matching item in their pending
            // lists, ready for the next sync.
            Assert.Equal(RepositoryResultStatus.Cached, submitted.Status);
            Assert.Single((await app.Timecards.GetPendingTimecards()).Data, t => t.ScheduleId == 5111);
            Assert.Equal(RepositoryResultStatus.Cached, clockedIn.Status);
            Assert.Single((await app.Cache.GetPendingClockInsAsync()).Data, c => c.AvailabilityId == 5111);
        }
    }
}
