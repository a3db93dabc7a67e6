/*
 * Checks CachedDataService against a real SQLite file inside a TestDevice folder, which is new for
 * each test and deleted on dispose. Each test builds the service over that device with an
 * ErrorService, writes through it, then reads the data back. One test reads through a second
 * service instance to show that the data lives in the file. The class joins AppStateCollection
 * because TestDevice changes the process-wide data folder and connectivity.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// CachedDataService's local cache in a SQLite file.
    /// </summary>
    [Collection(AppStateCollection.Name)]
    public class CoreCacheTests
    {
        [Fact]
        public async Task CachedCopyIsReplacedAndSurvivesARestart()
        {
            using var device = new TestDevice();
            var cache = new CachedDataService(device, new ErrorService(device));

            // The second update must replace the first. The read below sees IsOnContract true,
            // which only the second write sets.
            await cache.UpdateCachedInformation<OptionSettings, OptionSettingsCacheWrapper>(new OptionSettings { IsActiveInScheduling = false });
            await cache.UpdateCachedInformation<OptionSettings, OptionSettingsCacheWrapper>(new OptionSettings { IsActiveInScheduling = true, IsOnContract = true });
            // A new instance over the same device holds nothing from the writes above, so the read
            // passes only if it loads from the SQLite file.
            var restarted = new CachedDataService(device, new ErrorService(device));
            var read = await restarted.GetInformationFromCacheAsync<OptionSettings, OptionSettingsCacheWrapper>();

            Assert.True(System.IO.File.Exists(device.GetLocalFilePath("FavoriteSQLite.db3")));
            Assert.True(read.IsActiveInScheduling);
            Assert.True(read.IsOnContract);
        }

        [Fact]
        public async Task SupervisorsAreKeptFivePerWorksiteWithoutDuplicates()
        {
            using var device = new TestDevice();
            var cache = new CachedDataService(device, new ErrorService(device));
            // Six saves with the same ProfileId 7 and WorksiteId 3. LastUsed runs from day 1
            // (Sup1) to day 6 (Sup6), so Sup1 is the oldest.
            var start = new DateTime(2024, 5, 1, 8, 0, 0);
            for (var i = 1; i <= 6; i++)
            {
                await cache.SaveSupervisorInfo(new SupervisorInfo { ProfileId = 7, WorksiteId = 3, FirstName = "Sup" + i, LastName = "Visor", Title = "RN", LastUsed = start.AddDays(i) });
            }
            // This entry differs from Sup6 only in letter case. The test expects a single Sup6
            // afterwards, whatever its case, so case-only differences count as one supervisor.
            await cache.SaveSupervisorInfo(new SupervisorInfo { ProfileId = 7, WorksiteId = 3, FirstName = "SUP6", LastName = "visor", Title = "rn", LastUsed = start });

            var kept = await cache.GetWorksiteSupervisorInfoAsync(3, 7);

            // Seven saves end with five entries: the oldest, Sup1, is gone and the case-variant
            // duplicate is merged.
            Assert.Equal(5, kept.Count);
            Assert.DoesNotContain(kept, s => s.FirstName == "Sup1");
            Assert.Single(kept, s => s.FirstName.Equals("Sup6", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public async Task TimecardIsSavedIntoTheCachedListAndReplacesItsScheduleCopy()
        {
            using var device = new TestDevice();
            var cache = new CachedDataService(device, new ErrorService(device));

            // An id that was never saved reads back as null, not an empty timecard.
            Assert.Null(await cache.GetTimecardAsync(41));
            // Two saves for ScheduleId 41 and one for 42 must leave two cached timecards. The
            // later save for 41 (LPN) replaces the earlier one.
            var first = await cache.SaveTimecardAsync(new Timecard { ScheduleId = 41, Classification = "RN" });
            var second = await cache.SaveTimecardAsync(new Timecard { ScheduleId = 41, Classification = "LPN" });
            await cache.SaveTimecardAsync(new Timecard { ScheduleId = 42 });

            Assert.NotNull(first);
            Assert.NotNull(second);
            Assert.Equal("LPN", (await cache.GetTimecardAsync(41)).Classification);
            Assert.Equal(2, (await cache.GetTimecardsAsync()).Count);
        }
    }
}
