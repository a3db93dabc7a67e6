/*
 * Signs in through SignedIn, then exercises three repositories against the server. A profile read
 * and a cancel of an unknown availability cover the wrapped reply format, with its success and
 * business-failure paths. Option settings and a saved-search delete cover the plain-body format
 * and its error status. An added availability is read back to show that its id, times and note
 * survive the round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenviTro.Models;
using RenviTro.Repositories;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// The app's repositories against the replacement server after a login: one call of each
    /// reply format, their error paths, and a round trip.
    /// </summary>
    [Collection(AppStateCollection.Name)]
    public class ApiRepositoryTests
    {
        /// <summary>
        /// The caller owns the returned app and disposes it with await using; a failed sign-in
        /// fails the test here, before any repository call.
        /// </summary>
        private static async Task<ApiApp> SignedIn()
        {
            var app = await ApiApp.StartAsync();
            Assert.True((await app.Login.AuthenticateUser(app.UserName, app.Password)).isSuccess());
            return app;
        }

        [Fact]
        public async Task FavoriteServicesReplyIsUnwrapped()
        {
            await using var app = await SignedIn();

            var result = await app.Profile.GetNurseInformationAsync(true);

            Assert.Equal(RepositoryResultStatus.Success, result.Status);
            Assert.Equal(app.Server.Store.ProfileId, result.Data.ProfileId);
            Assert.False(string.IsNullOrWhiteSpace(result.Data.Name.Last));
        }

        [Fact]
        public async Task FavoriteServicesBusinessFailureIsAFailure()
        {
            await using var app = await SignedIn();

            // The asserted not-found message shows that 987654 is an id the seeded store does not
            // hold.
            var result = await app.Availability.CancelAvailabilityAsync(987654);

            Assert.Equal(RepositoryResultStatus.Failure, result.Status);
            Assert.Equal("The availability was not found.", result.ErrorMsg);
        }

        [Fact]
        public async Task CurrentReplyIsTheBody()
        {
            await using var app = await SignedIn();

            var result = await app.OptionSettings.GetOptionSettings(true);

            Assert.Equal(RepositoryResultStatus.Success, result.Status);
            Assert.NotNull(result.Data);
        }

        [Fact]
        public async Task CurrentErrorStatusGivesTheErrorResultMessage()
        {
            await using var app = await SignedIn();

            // The same absent id, sent through the other reply format, gives that format's error
            // message.
            var result = await app.Profile.SavedSearchDeleteAsync(987654);

            Assert.Equal(RepositoryResultStatus.Failure, result.Status);
            Assert.Equal("The saved search was not found.", result.ErrorMsg);
        }

        [Fact]
        public async Task AddedAvailabilityIsReadBack()
        {
            await using var app = await SignedIn();
            RepositoryResult<AvailabilityAddResults> addResult = null;
            // start keeps the last tried start time so that the read-back can be matched against
            // it.
            var start = DateTime.Today;
            // The first day of the window's far end that has no shift of the nurse's.
            for (var day = 40; day < 60 && (addResult?.Data?.Availabilities_Added.Count ?? 0) == 0; day++)
            {
                // Each try moves one day further and runs from 07:00 for eight hours; for example,
                // if day 40 yields an empty added list, day 41 is tried next, up to day 59.
                start = DateTime.Today.AddDays(day).AddHours(7);
                var added = new Availabilites();
                added.Items.Add(new Availability(false, null, start, start.AddHours(8), false, "round trip", new List<Match>()));
                addResult = await app.Availability.AddAvailabilityAsync(added);
                // Every try must report success; only the added list shows whether the day was
                // free.
                Assert.Equal(RepositoryResultStatus.Success, addResult.Status);
            }

            var readBack = await app.Availability.GetAvailabilityAsync(true);

            // Single fails if all twenty days were refused, because the last reply's list is then
            // empty.
            Assert.Single(addResult.Data.Availabilities_Added);
            Assert.Equal(RepositoryResultStatus.Success, readBack.Status);
            // The read-back must hold an entry with the same times and note, and with the id the
            // add returned.
            Assert.Contains(readBack.Data.Items, a => a.StartDateTime == start && a.EndDateTime == start.AddHours(8) && a.Note == "round trip"
                && a.Id == addResult.Data.Availabilities_Added[0].Id);
        }
    }
}
