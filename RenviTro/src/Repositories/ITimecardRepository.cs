/*
 * Contract for timecards: reading the list or one by schedule id, submitting a pending timecard
 * and saving a pending timecard, which reports only a bool, plus members inherited from
 * ICachingRepository.
 */
using RenviTro.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    public interface ITimecardRepository : ICachingRepository
    {
        Task<RepositoryResult<List<Timecard>>> GetTimecardsAsync(bool forceRefresh = false);
        Task<RepositoryResult<Timecard>> GetTimecardAsync(int scheduleId);

        Task<RepositoryResult<PendingTimecard>> SubmitTimecardAsync(PendingTimecard timecard);
        Task<RepositoryResult<bool>> SavePendingTimecardAsync(PendingTimecard timecard);
    }
}
