/*
 * Keeps the app's offline data in a local SQLite file, mostly as one-row wrapper tables: each
 * wrapper holds a whole object or list that it turns into and back out of a stored form. Readers
 * take the first row and return null or an empty list when none exists. Writers delete every row
 * and then insert one new row. The Save methods for timecards, clock-ins and clock-outs read the
 * whole list, swap in the item by key and write the list back. Supervisor records are the
 * exception: they are real rows, capped per worksite and profile. Tables are created in the
 * constructor and can be dropped and rebuilt together through ClearSettingLogAndCache.
 */
using Favorite.Platform.Services.Interfaces;
using RenviTro.Models;
using RenviTro.Repositories;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public class CachedDataService : ICachedDataService
    {
        #region fields

        /// <summary>
        /// Used to log failures in the constructor, in table creation and in the generic cache
        /// methods.
        /// </summary>
        private readonly IErrorService ErrorService;

        #endregion fields

        #region constructor

        public CachedDataService(IFileHelper fileHelper, IErrorService errorService)
        {
            ErrorService = errorService;
            // The database file sits in the platform's local storage, so every instance of this
            // service opens the same file.
            var path = fileHelper.GetLocalFilePath("FavoriteSQLite.db3");

            try
            {
                // The second argument is sqlite-net's storeDateTimeAsTicks flag. Tables are
                // created right away, so every later query can assume they exist.
                Database = new SQLiteAsyncConnection(path, true);
                CreateInitialTables();
            }
            catch (Exception e)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    // Stops in the debugger only during a debug session, so a failing store is
                    // noticed before the exception goes back to the caller.
                    System.Diagnostics.Debugger.Break();
                }
                ErrorService.BuildAndLogError(e, "CachedDataService:Ctor");
                // Rethrows after logging, so the service is never built without a working
                // connection.
                throw;
            }
        }

        #endregion constructor

        #region public methods 
        public async Task<List<Timecard>> GetTimecardsAsync()
        {
            // The single wrapper row holds the whole list. The result is null, not an empty list,
            // when nothing has been cached yet.
            return (await Database.Table<TimecardCacheWrapper>().FirstOrDefaultAsync())?.GetItem();
        }

        public async Task<Timecard> GetTimecardAsync(int scheduleId)
        {
            var cachedSchedule = await GetTimecardsAsync();
            // Searches the cached list in memory. The result is null when the cache is empty or no
            // timecard has that ScheduleId.
            return cachedSchedule?.FirstOrDefault(t => t.ScheduleId == scheduleId);
        }

        public async Task<Timecard> SaveTimecardAsync(Timecard timecard)
        {
            // Starts from an empty list when the cache is empty, so the first save still creates
            // the row.
            var timecards = await GetTimecardsAsync() ?? new List<Timecard>();
            var existingTimecard = timecards.FirstOrDefault(t => t.ScheduleId == timecard.ScheduleId);

            if (existingTimecard != null)
            {
                // ScheduleId is the key: an older entry is replaced, not duplicated, and the new
                // one goes to the end. For example, [A(1), B(2)] plus a new B'(2) becomes [A(1),
                // B'(2)].
                timecards.Remove(existingTimecard);
            }

            timecards.Add(timecard);

            if (!await UpdateTimecardCacheAsync(timecards))
            {
                // Null tells the caller the list was not stored. The in-memory list has changed,
                // but the cache has not.
                return null;
            };

            return timecard;
        }

        public async Task<bool> UpdateTimecardCacheAsync(List<Timecard> timecards)
        {
            // Deleting every row first keeps the table at one wrapper row, which is what the
            // FirstOrDefault readers rely on.
            await Database.ExecuteAsync("DELETE FROM TimecardCacheWrapper");
            var cacheWrapper = new TimecardCacheWrapper();
            cacheWrapper.SetItem(timecards);
            // Success means exactly one row was inserted.
            return await Database.InsertAsync(cacheWrapper) == 1;
        }

        public async Task<RepositoryResult<List<PendingTimecard>>> GetPendingTimecards()
        {
            var results = new RepositoryResult<List<PendingTimecard>>();

            var pendingTimecardWrapper = await Database.Table<PendingTimecardCacheWrapper>().FirstOrDefaultAsync();

            // Data is never null: a missing row gives an empty list. The status is always Cached,
            // because this read never reaches the server.
            results.Data = pendingTimecardWrapper?.GetItem() ?? new List<PendingTimecard>();
            results.Status = RepositoryResultStatus.Cached;

            return results;
        }

        public async Task<bool> UpdatePendingTimecardsAsync(List<PendingTimecard> timecards)
        {
            await Database.ExecuteAsync("DELETE FROM PendingTimecardCacheWrapper");
            var cacheWrapper = new PendingTimecardCacheWrapper();
            cacheWrapper.SetItem(timecards);
            return await Database.InsertAsync(cacheWrapper) == 1;
        }

        public async Task<bool> DeleteAllPendingTimecardsAsync()
        {
            await Database.ExecuteAsync("DELETE FROM PendingTimecardCacheWrapper");
            var cacheWrapper = new PendingTimecardCacheWrapper();
            // Stores a row holding an empty list instead of leaving the table empty. Readers get
            // an empty list either way.
            cacheWrapper.SetItem(new List<PendingTimecard>());
            return await Database.InsertAsync(cacheWrapper) == 1;
        }

        public async Task<RepositoryResult<bool>> SavePendingTimecard(PendingTimecard timecard)
        {
            var result = new RepositoryResult<bool>();
            var timecards = (await GetPendingTimecards()).Data;
            // Pending timecards are keyed by ScheduleId, like cached timecards. A second save for
            // the same schedule replaces the first.
            var existingTimecard = timecards.FirstOrDefault(t => t.ScheduleId == timecard.ScheduleId);

            if (existingTimecard != null)
            {
                timecards.Remove(existingTimecard);
            }

            timecards.Add(timecard);

            if (!(await UpdatePendingTimecardsAsync(timecards)))
            {
                // A failed write comes back as a Failure result with a message, not as an
                // exception.
                result.ErrorMsg = "Unable to save local timecard.";
                result.Data = false;
                result.Status = RepositoryResultStatus.Failure;
                return result;
            }

            result.Data = true;
            result.Status = RepositoryResultStatus.Cached;

            return result;
        }

        public async Task<int> UpdateUserInfoCachAsync(UserInfo userInfo)
        {
            // Same clear-then-insert pattern. The caller gets sqlite-net's raw inserted-row count
            // instead of a bool.
            await Database.ExecuteAsync("DELETE FROM CachedUserInfo"); // clear
            var cacheWrapper = new CachedUserInfo(userInfo); //wrap
            return await Database.InsertAsync(cacheWrapper); // insert
        }

        public async Task<UserInfo> GetUserInfoAsync()
        {
            return (await Database.Table<CachedUserInfo>().FirstOrDefaultAsync())?.GetUserInfo();
        }

        public async Task<int> UpdateScheduleCachAsync(ProfileSchedules profileSchedules)
        {
            await Database.ExecuteAsync("DELETE FROM CachedScheduleInfo"); // clear
            var cacheWrapper = new CachedScheduleInfo(profileSchedules); //wrap
            return await Database.InsertAsync(cacheWrapper); // insert
        }

        public async Task<ProfileSchedules> GetScheduleCachAsync()
        {
            return (await Database.Table<CachedScheduleInfo>().FirstOrDefaultAsync())?.GetScheduleInfo();
        }

        public async Task<RepositoryResult<List<PendingClockIn>>> GetPendingClockInsAsync()
        {
            var results = new RepositoryResult<List<PendingClockIn>>();

            var pendingClockInWrapper = await Database.Table<PendingClockInCacheWrapper>().FirstOrDefaultAsync();

            // Empty list when nothing is pending, so SavePendingClockIn can add to it straight
            // away.
            results.Data = pendingClockInWrapper?.GetItem() ?? new List<PendingClockIn>();
            results.Status = RepositoryResultStatus.Cached;

            return results;
        }

        public async Task<bool> UpdatePendingClockInsAsync(List<PendingClockIn> clockIn)
        {
            await Database.ExecuteAsync("DELETE FROM PendingClockInCacheWrapper");
            var cacheWrapper = new PendingClockInCacheWrapper();
            cacheWrapper.SetItem(clockIn);
            return await Database.InsertAsync(cacheWrapper) == 1;
        }

        public async Task<RepositoryResult<bool>> SavePendingClockIn(PendingClockIn clockIn)
        {
            var result = new RepositoryResult<bool>();
            var clockInList = (await GetPendingClockInsAsync()).Data;
            // Clock-ins are keyed by AvailabilityId, so at most one pending clock-in is kept per
            // availability.
            var existingClockIn = clockInList.FirstOrDefault(t => t.AvailabilityId == clockIn.AvailabilityId);

            if (existingClockIn != null)
            {
                clockInList.Remove(existingClockIn);
            }

            clockInList.Add(clockIn);

            if (!(await UpdatePendingClockInsAsync(clockInList)))
            {
                result.ErrorMsg = "Unable to save local ClockIn.";
                result.Data = false;
                result.Status = RepositoryResultStatus.Failure;
                return result;
            }

            result.Data = true;
            result.Status = RepositoryResultStatus.Cached;

            return result;
        }
        public async Task<RepositoryResult<List<PendingClockOut>>> GetPendingClockOutsAsync()
        {
            var results = new RepositoryResult<List<PendingClockOut>>();

            var pendingClockOutWrapper = await Database.Table<PendingClockOutCacheWrapper>().FirstOrDefaultAsync();

            results.Data = pendingClockOutWrapper?.GetItem() ?? new List<PendingClockOut>();
            results.Status = RepositoryResultStatus.Cached;

            return results;
        }

        public async Task<bool> UpdatePendingClockOutsAsync(List<PendingClockOut> ClockOut)
        {
            await Database.ExecuteAsync("DELETE FROM PendingClockOutCacheWrapper");
            var cacheWrapper = new PendingClockOutCacheWrapper();
            cacheWrapper.SetItem(ClockOut);
            return await Database.InsertAsync(cacheWrapper) == 1;
        }

        public async Task<RepositoryResult<bool>> SavePendingClockOut(PendingClockOut ClockOut)
        {
            var result = new RepositoryResult<bool>();
            var ClockOutList = (await GetPendingClockOutsAsync()).Data;
            // Clock-outs use the same AvailabilityId key and replace-then-append steps as
            // clock-ins, in their own table.
            var existingClockOut = ClockOutList.FirstOrDefault(t => t.AvailabilityId == ClockOut.AvailabilityId);

            if (existingClockOut != null)
            {
                ClockOutList.Remove(existingClockOut);
            }

            ClockOutList.Add(ClockOut);

            if (!(await UpdatePendingClockOutsAsync(ClockOutList)))
            {
                result.ErrorMsg = "Unable to save local ClockOut.";
                result.Data = false;
                result.Status = RepositoryResultStatus.Failure;
                return result;
            }

            result.Data = true;
            result.Status = RepositoryResultStatus.Cached;

            return result;
        }


        public async Task<int> UpdateDisclosureCachAsync(Disclosures disclosures)
        {
            await Database.ExecuteAsync("DELETE FROM CachedDisclosureInfo"); // clear
            var cacheWrapper = new CachedDisclosureInfo(disclosures); //wrap
            return await Database.InsertAsync(cacheWrapper); // insert
        }
        public async Task<Disclosures> GetDisclosureCachAsync()
        {
            return (await Database.Table<CachedDisclosureInfo>().FirstOrDefaultAsync())?.GetDisclosureInfo();
        }
        public async Task<int> UpdateAvailabilityCacheAsync(Availabilites availabilites)
        {
            await Database.ExecuteAsync("DELETE From AvailabilitiesCacheWrapper"); // clear
            var cacheWrapper = new AvailabilitiesCacheWrapper(); //wrap
            cacheWrapper.SetItem(availabilites);

            return await Database.InsertAsync(cacheWrapper); // insert
        }

        public async Task<Availabilites> GetCachedAvailabilitiesAsync()
        {
            // Null when no availabilities have been cached.
            return (await Database.Table<AvailabilitiesCacheWrapper>().FirstOrDefaultAsync())?.GetItem()
                   ?? null;
        }

        public async Task<int> UpdateNurseInformationAsync(NurseInformation nurseInformation)
        {
            await Database.ExecuteAsync("DELETE FROM NurseInformationCacheWrapper");
            var cacheWrapper = new NurseInformationCacheWrapper();
            cacheWrapper.SetItem(nurseInformation);
            return await Database.InsertAsync(cacheWrapper);
        }

        public async Task<NurseInformation> GetNurseInformationAsync()
        {
            return (await Database.Table<NurseInformationCacheWrapper>().FirstOrDefaultAsync())?.GetItem();
        }
        public async Task<List<SupervisorInfo>> GetWorksiteSupervisorInfoAsync(int worksiteId, int profileId)
        {
            // Unlike the wrapper tables, supervisors are stored one per row and filtered by both
            // worksite and profile.
            return await Database.Table<SupervisorInfo>().Where(s => s.WorksiteId == worksiteId && s.ProfileId == profileId)
                .ToListAsync();
        }

        public async Task SaveSupervisorInfo(SupervisorInfo supervisorInfo)
        {
            // A record that has an Id already has a row, so it is updated in place. Otherwise it
            // goes through the capped insert.
            if (supervisorInfo.Id.HasValue)
            {
                await Database.UpdateAsync(supervisorInfo);
            }
            else
            {
                await InsertSupervisor(supervisorInfo);
            }
        }

        private async Task InsertSupervisor(SupervisorInfo supervisorInfo)
        {
            // Sorting by LastUsed, ascending, puts the least recently used supervisor first.
            var infoList = await Database.Table<SupervisorInfo>()
               .Where(s => s.WorksiteId == supervisorInfo.WorksiteId && s.ProfileId == supervisorInfo.ProfileId)
                .OrderBy(s => s.LastUsed)
                .ToListAsync();

            // A match ignores case on first name, last name and title. A matching supervisor is
            // not inserted again, and the record passed in keeps a null Id.
            if (infoList.Contains(supervisorInfo, new SupervisorComparer()))
            {
                return;
            }

            // Caps the list: with five rows already stored, the least recently used one is deleted
            // before the insert, so the count stays at five.
            if (infoList.Count >= 5)
            {
                var removal = infoList.First();
                await Database.DeleteAsync(removal);
            }

            await Database.InsertAsync(supervisorInfo);
            // Copies the new row's rowid onto the object, so a later SaveSupervisorInfo call takes
            // the update path.
            supervisorInfo.Id = await LastInsertedRowId();
        }

        public async Task<int> UpdateCachedInformation<T, TWrapper>(T data)
            where TWrapper : class, ICacheWrapper<T>, new()
        {
            // The semaphore is static and allows one holder, so these delete-and-insert pairs
            // never overlap, across all instances. Only this method takes it.
            await CacheSemaphore.WaitAsync();

            try
            {
                // The table name is the wrapper type's name, so this only works where the table is
                // named after the class.
                await Database.ExecuteAsync($"DELETE FROM {typeof(TWrapper).Name}");
                var cacheWrapper = new TWrapper(); //wrap
                cacheWrapper.SetItem(data);
                var returnResult = await Database.InsertAsync(cacheWrapper); // insert
                return returnResult;
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "CachedDataService:UpdateCachedInformation");
                // -1 tells the caller the write failed, since a successful insert returns a count
                // that is zero or more. The exception is logged, not thrown.
                return -1;
            }
            finally
            {
                // Released in finally, so a failed write does not leave later calls waiting
                // forever.
                CacheSemaphore.Release();
            }
        }

        public async Task<T> GetInformationFromCacheAsync<T, TWrapper>()
            where TWrapper : class, ICacheWrapper<T>, new()
            where T : class
        {
            try
            {
                var cachedData = (await Database.Table<TWrapper>().FirstOrDefaultAsync());
                // Returns null both when the table is empty and, below, when the read throws.
                // Callers cannot tell the two cases apart.
                return cachedData == null ? default(T) : cachedData.GetItem();
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "CachedDataService:GetInformationFromCacheAsync");
                return default(T);
            }
        }

        /// <summary>
        /// Clears settings, error log and deletes all the existing cache tables
        /// </summary>
        public async Task ClearSettingLogAndCache(ISettingsService settingsService, bool preservePendingTimecard = false, bool preserverSuperviorInfo = false, bool preservePendingClockIn = false)
        {
            // Dropping and recreating are in separate try blocks, so tables are still rebuilt and
            // settings still cleared even if a drop fails.
            try
            {
                // Drop the Table of Cahches
                await DropAllTables(preservePendingTimecard, preserverSuperviorInfo, preservePendingClockIn);
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "CachedDataService:DropAllTables");
            }

            try
            {
                // Recreate Tables
                CreateInitialTables();
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "CachedDataService:CreateInitialTables");
            }

            //Clear Service
            ErrorService?.ClearLog();
            // Both services are cleared last, whether or not the table steps succeeded.
            settingsService?.ClearSettings();
        }
        #endregion public method

        #region private methods
        /// <summary>
        /// Drops the tables.
        /// </summary>
        private async Task DropAllTables(bool preservePendingTimecard, bool preserverSuperviorInfo, bool preservePendingClockIn)
        {
            // The cached timecards are always dropped. Only pending timecards, pending clock-ins
            // and clock-outs, and supervisors can be preserved by the flags.
            await Database.DropTableAsync<TimecardCacheWrapper>();

            if (!preservePendingTimecard)
            {
                await Database.DropTableAsync<PendingTimecardCacheWrapper>();
            }

            // One flag covers two tables: preserving pending clock-ins also keeps pending
            // clock-outs.
            if (!preservePendingClockIn)
            {
                await Database.DropTableAsync<PendingClockInCacheWrapper>();
                await Database.DropTableAsync<PendingClockOutCacheWrapper>();
            }

            await Database.DropTableAsync<CachedUserInfo>();
            if (!preserverSuperviorInfo)
            {
                await Database.DropTableAsync<SupervisorInfo>();
            }
            await Database.DropTableAsync<CachedScheduleInfo>();
            await Database.DropTableAsync<CachedDisclosureInfo>();
            await Database.DropTableAsync<AvailabilitiesCacheWrapper>();
            await Database.DropTableAsync<NurseInformationCacheWrapper>();
            await Database.DropTableAsync<NurseWorksitesCacheWrapper>();
            await Database.DropTableAsync<OptionSettingsCacheWrapper>();

        }
        /// <summary>
        /// Runs synchronously, both from the constructor and after a cache clear. The list matches
        /// DropAllTables, so every dropped table is recreated.
        /// </summary>
        private void CreateInitialTables()
        {
            CreateTable<TimecardCacheWrapper>();
            CreateTable<PendingTimecardCacheWrapper>();
            CreateTable<PendingClockInCacheWrapper>();
            CreateTable<PendingClockOutCacheWrapper>();
            CreateTable<CachedUserInfo>();
            CreateTable<SupervisorInfo>();
            CreateTable<CachedScheduleInfo>();
            CreateTable<CachedDisclosureInfo>();
            CreateTable<AvailabilitiesCacheWrapper>();
            CreateTable<NurseInformationCacheWrapper>();
            CreateTable<NurseWorksitesCacheWrapper>();
            CreateTable<OptionSettingsCacheWrapper>();
        }

        private void CreateTable<T>() where T : new()
        {
            try
            {
                // Blocks on the task because the constructor cannot await.
                Database.CreateTableAsync<T>().Wait();
            }
            catch (Exception e)
            {
                ErrorService.BuildAndLogError(e, "CachedDataService:CreateTable");
                // If creation fails, the table is dropped and made again, which loses its cached
                // rows. An error on this second try is not caught here. In the constructor, it is
                // logged there and rethrown.
                Database.DropTableAsync<T>().Wait();
                Database.CreateTableAsync<T>().Wait();
            }
        }

        private async Task<int> LastInsertedRowId()
        {
            // Reads the rowid of the most recent insert on this connection. InsertSupervisor calls
            // it right after its own insert.
            return await Database.ExecuteScalarAsync<int>("SELECT last_insert_rowid()");
        }

        #endregion private methods

        #region properties

        private static readonly SemaphoreSlim CacheSemaphore = new SemaphoreSlim(1, 1);

        private SQLiteAsyncConnection Database { get; set; }

        #endregion properties
        #region classes

        /// <summary>
        /// Decides when two supervisors are the same person for InsertSupervisor: first name, last
        /// name and title must match, ignoring case. Id, worksite and LastUsed are not compared.
        /// </summary>
        protected class SupervisorComparer : IEqualityComparer<SupervisorInfo>
        {
            public bool Equals(SupervisorInfo x, SupervisorInfo y)
            {
                return
                    string.Compare(x.FirstName, y.FirstName, StringComparison.OrdinalIgnoreCase) == 0
                    && string.Compare(x.LastName, y.LastName, StringComparison.OrdinalIgnoreCase) == 0
                    && string.Compare(x.Title, y.Title, StringComparison.OrdinalIgnoreCase) == 0;

            }

            public int GetHashCode(SupervisorInfo super)
            {
                // Adds up the three name lengths. For example, "Ann", "Lee", "RN" gives 3 + 3 + 2
                // = 8.
                return super.FirstName.Length + super.LastName.Length + super.Title.Length;
            }
        }
        #endregion
    }
}
