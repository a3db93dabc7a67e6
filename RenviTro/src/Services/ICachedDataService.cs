/*
 * Local storage contract for timecards, user info, schedules, disclosures, availabilities, nurse
 * information and supervisor info, plus lists of pending timecards, clock-ins and clock-outs. Most
 * update methods return an int or a bool, while the pending-item getters and single saves return a
 * RepositoryResult, so callers handle both styles.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Models;
using RenviTro.Repositories;

namespace RenviTro.Services
{
    public interface ICachedDataService
    {
        /// <summary>
        /// Clears settings, log and cache through the given ISettingsService; the three preserve
        /// flags, all false by default, name the pending timecards, supervisor info and pending
        /// clock-ins.
        /// </summary>
        Task ClearSettingLogAndCache(ISettingsService settingsService, bool preservePendingTimecard = false, bool preserverSuperviorInfo = false, bool preservePendingClockIn = false);
        Task<List<Timecard>> GetTimecardsAsync();
        Task<Timecard> GetTimecardAsync(int scheduleId);
        Task<Timecard> SaveTimecardAsync(Timecard timecard);
        Task<bool> UpdateTimecardCacheAsync(List<Timecard> timecards);
        Task<bool> UpdatePendingTimecardsAsync(List<PendingTimecard> timecards);
        Task<bool> DeleteAllPendingTimecardsAsync();
        Task<int> UpdateUserInfoCachAsync(UserInfo userInfo);
        Task<UserInfo> GetUserInfoAsync();
        Task<int> UpdateScheduleCachAsync(ProfileSchedules profileSchedules);
        Task<ProfileSchedules> GetScheduleCachAsync();
        Task<int> UpdateDisclosureCachAsync(Disclosures disclosures);
        Task<Disclosures> GetDisclosureCachAsync();
        Task<int> UpdateAvailabilityCacheAsync(Availabilites availabilites);
        Task<Availabilites> GetCachedAvailabilitiesAsync();
        Task<NurseInformation> GetNurseInformationAsync();
        Task<int> UpdateNurseInformationAsync(NurseInformation nurseInformation);
        /// <summary>
        /// TWrapper appears in no parameter, so both type arguments must be written out; unlike
        /// this read, UpdateCachedInformation puts no class constraint on T.
        /// </summary>
        Task<T> GetInformationFromCacheAsync<T, TWrapper>() where T : class where TWrapper : class, ICacheWrapper<T>, new();
        Task<int> UpdateCachedInformation<T, TWrapper>(T data) where TWrapper : class, ICacheWrapper<T>, new();
        /// <summary>
        /// Supervisor info is looked up by both worksite id and profile id and comes back as a
        /// list.
        /// </summary>
        Task<List<SupervisorInfo>> GetWorksiteSupervisorInfoAsync(int worksiteId, int profileId);
        Task SaveSupervisorInfo(SupervisorInfo supervisorInfo);
        /// <summary>
        /// Pending timecards, clock-ins and clock-outs each have a getter for the full list, a bulk
        /// update taking a list, and a single save returning RepositoryResult&lt;bool&gt;.
        /// </summary>
        Task<RepositoryResult<List<PendingTimecard>>> GetPendingTimecards();
        Task<RepositoryResult<bool>> SavePendingTimecard(PendingTimecard timecard);
        Task<RepositoryResult<List<PendingClockIn>>> GetPendingClockInsAsync();
        Task<bool> UpdatePendingClockInsAsync(List<PendingClockIn> clockIn);
        Task<Repositories.RepositoryResult<bool>> SavePendingClockIn(PendingClockIn clockIn);
        Task<RepositoryResult<List<PendingClockOut>>> GetPendingClockOutsAsync();
        Task<bool> UpdatePendingClockOutsAsync(List<PendingClockOut> ClockOut);
        Task<Repositories.RepositoryResult<bool>> SavePendingClockOut(PendingClockOut ClockOut);
    }
}
