using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenviTro;
using RenviTro.Dtos;
using RenviTro.Models;
using RenviTro.Services;

namespace RenviTro.Repositories
{
    /// <summary>
    /// Reads timecards from the API or the device cache and keeps pending timecards on the device
    /// until a sync uploads them.
    /// </summary>
    public class TimecardRepository : ITimecardRepository, ICachingRepository
    {
        #region constructors
        /// <summary>
        /// Guarded by syncLock; stops two SynchronizeAsync runs from uploading the same pending
        /// timecards at once.
        /// </summary>
        private bool isSynchronizing;
        private IConnectivityService ConnectivityService { get; }
        private ITimecardService TimecardService { get; }
        private ICachedDataService CachedDataService { get; }
        protected IErrorService ErrorService { get; }
        private readonly object syncLock = new object();
        public TimecardRepository(IConnectivityService connectivityService, ITimecardService timecardService, ICachedDataService cachedDataService, IErrorService errorService)
        {
            ConnectivityService = connectivityService;
            TimecardService = timecardService;
            CachedDataService = cachedDataService;
            ErrorService = errorService;
        }
        #endregion


        #region timecards
        /// <summary>
        /// Syncs first so pending uploads can reach the server before the list is read. Order of
        /// sources: API when refreshData is true, then the cache, then the API again only when
        /// refreshData is false and the cache failed.
        /// </summary>
        public async Task<RepositoryResult<List<Timecard>>> GetTimecardsAsync(bool refreshData = false)
        {
            await SynchronizeAsync();

            RepositoryResult<List<Timecard>> results = null;
            // Try to get the timecards from the network
            if (refreshData)
            {
                results = await GetTimecardsFromApi();
                if (results != null && results.Status != RepositoryResultStatus.Failure)
                {
                    await CachedDataService.UpdateTimecardCacheAsync(results.Data);
                }
            }

            // If the network wasn't tried or failed, see if there are timecards in the Cache
            // (Don't bother trying the cache if refreshData is true since the Cache was just updated above when refreshData == true)
            if (results == null || results.Status == RepositoryResultStatus.Failure)
            {
                // Reached both when refreshData is false and when the API attempt failed, so a
                // failed refresh falls back to cached data.
                results = await GetTimecardsFromCache();

                // If the results still aren't available, try getting data from the network even if refreshData == false
                if(results.Status == RepositoryResultStatus.Failure && refreshData == false)
                {
                    results = await GetTimecardsFromApi();
                    if (results.Status != RepositoryResultStatus.Failure)
                    {
                        await CachedDataService.UpdateTimecardCacheAsync(results.Data);
                    }
                }
            }

            // If there is no timecard data, nothing more to do
            if (results.Status == RepositoryResultStatus.Failure)
            {
                return results;
            }

            // Add pending timecards
            var pendingTimecards = await GetPendingTimecards();
            // A failure reading pending timecards still returns the API or cached list, just
            // without pending entries.
            if (pendingTimecards.Status == RepositoryResultStatus.Failure)
            {
                return results;
            }

            var timecards = results.Data;
            foreach(var timecard in pendingTimecards.Data)
            {
                // Pending timecards are appended after the server or cached ones, so the list can
                // hold both a server timecard and a pending copy before a sync removes the copy.
                timecards.Add((Timecard)timecard);
            }

            results.Data = timecards;

            return results;
        }
        /// <summary>
        /// Status is Failure whenever no list was received, including when the device is offline,
        /// so callers can fall back to the cache.
        /// </summary>
        private async Task<RepositoryResult<List<Timecard>>> GetTimecardsFromApi()
        {
            var results = new RepositoryResult<List<Timecard>>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var timecardsResults = await TimecardService.GetTimecards();

                    if (!string.IsNullOrWhiteSpace(timecardsResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(timecardsResults.ErrorMsg, "TimecardRepository:GetTimecardsFromApi", timecardsResults.ErrorReferenceNumber, Models.ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    // A response with a null Data or a null Timecards list leaves Data null and is
                    // treated as Failure below.
                    results.Data = timecardsResults.Data?.Timecards;
                }

                results.Status = results.Data == null ? RepositoryResultStatus.Failure : RepositoryResultStatus.Success;
                return results;
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "TimecardRepository.GetTimecardsFromApi");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }
        /// <summary>
        /// A null cache result is Failure; an empty list is returned as Cached.
        /// </summary>
        private async Task<RepositoryResult<List<Timecard>>> GetTimecardsFromCache()
        {
            var results = new RepositoryResult<List<Timecard>>();
            try
            {
                var cachedResults = await CachedDataService.GetTimecardsAsync();
                if (cachedResults != null)
                {
                    results.Data = cachedResults;
                    results.Status = RepositoryResultStatus.Cached;
                }
                else
                {
                    results.Data = null;
                    results.Status = RepositoryResultStatus.Failure;
                }
              
                return results;
                
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "TimecardRepository.GetTimecardsFromCache");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }
        #endregion


        #region timecard
        /// <summary>
        /// A fetched timecard is saved to the cache; when offline or when the server returned no
        /// data, the cached copy is returned with status Cached, even if that copy is null.
        /// </summary>
        public async Task<RepositoryResult<Timecard>> GetTimecardAsync(int scheduleId)
        {
            await SynchronizeAsync();

            var results = new RepositoryResult<Timecard>();
            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var timecardResults = await TimecardService.GetTimecard(scheduleId);

                    if (!string.IsNullOrWhiteSpace(timecardResults.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(timecardResults.ErrorMsg, "TimecardRepository:GetTimecardAsync", timecardResults.ErrorReferenceNumber, Models.ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }

                    results.Data = timecardResults.Data;
                }

                if (results.Data != null)
                {
                    await CachedDataService.SaveTimecardAsync(results.Data);
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.Data = await CachedDataService.GetTimecardAsync(scheduleId);
                    results.Status = RepositoryResultStatus.Cached;
                }

                return results;

            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "TimecardRepository.GetTimecardAsync");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }
        #endregion

        #region pending timecards
        /// <summary>
        /// Returns pending timecards that have been saved on the device. Timecards 
        /// are not synchronized before returning results.
        /// </summary>
        /// <returns></returns>
        public async Task<RepositoryResult<List<PendingTimecard>>> GetPendingTimecards()
        {
            return await CachedDataService.GetPendingTimecards();
        }
        /// <summary>
        /// Saves the timecard provided in the local cache (device storage). Returns a boolean indicating 
        /// whether the save was successful. 
        /// </summary>
        /// <param name="timecard"></param>
        /// <returns>RepositoryResult&lt;bool&gt;</returns>
        public async Task<RepositoryResult<bool>> SavePendingTimecardAsync(PendingTimecard timecard)
        {
            return await CachedDataService.SavePendingTimecard(timecard);
        }
        /// <summary>
        /// Saves the timecard locally before any upload so it survives a failed or offline submit,
        /// then syncs until the outcome is known.
        /// </summary>
        public async Task<RepositoryResult<PendingTimecard>> SubmitTimecardAsync(PendingTimecard timecard)
        {
            var result = new RepositoryResult<PendingTimecard> { Data = timecard };

            // Shortcut ending if the timecard isn't valid for saving
            if (timecard.SyncedState != SyncedState.New && timecard.SyncedState != SyncedState.Modified)
            {
                result.Status = RepositoryResultStatus.Failure;
                result.ErrorMsg = "Timecard's SyncState is not set to New or Modified.";
                return result;
            }

            // Save the timecard locally
            var saveResult = await SavePendingTimecardAsync(timecard);
            if(saveResult.Status == RepositoryResultStatus.Failure)
            {
                result.Status = RepositoryResultStatus.Failure;
                result.ErrorMsg = "Failed to save timecard to local cache.";
                return result;
            }

            var isComplete = false;

            // Sync loop allows the request to complete when the timecard is successfully submitted
            // or when the result is known to be unsuccessful. Otherwise, try again.
            while (isComplete == false)
            {
                // The sync uploads every complete pending timecard, not only this one, so its
                // result may come from another timecard.
                var syncResult = await SynchronizeAsync();

                // Failed to submit timecard to the endpoint
                if(syncResult.Data == SyncResult.Failure)
                {
                    result.Status = RepositoryResultStatus.Failure;
                    result.ErrorMsg = syncResult.ErrorMsg;
                    isComplete = true;
                }

                // Successfully connected to the timecard endpoint, but it wasn't successful. Show the error message from the server.
                if (syncResult.Data == SyncResult.Offline || syncResult.Data == SyncResult.AlreadySyncing)
                {
                    // ErrorFromServer, or another sync still running, leaves the timecard stored
                    // locally, so it is reported as Cached rather than Failure.
                    result.Status = RepositoryResultStatus.Cached;
                    result.ErrorMsg = syncResult.ErrorMsg;
                    isComplete = true;
                }

                // if the result is a success, indicate this is the end of the loop
                if (syncResult.Data == SyncResult.Success)
                {
                    result.Status = RepositoryResultStatus.Success;
                    isComplete = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Synchronizes timecards.
        /// 
        /// Retrieves the list of timecards from the server and compares them with the 
        /// pending timecard cache, uploading complete pending timecards that the server doesn't have yet.
        /// 
        /// Sync algorithm:
        /// - Returns Offline if the device has no connection, AlreadySyncing if another sync is running
        /// - Requests the most recent timecards from the server (Failure if that isn't possible)
        /// - Retrieves the list of all pending timecards in the cache (Success if there are none)
        /// - Loops through each complete pending timecard
        ///     - if a timecard with the same schedule id exists on the server, remove it from the cache
        ///     - otherwise upload it:
        ///         - on failure, remove it from the cache and report Failure
        ///         - when the upload is cached, keep it in the cache and report Offline
        ///         - on success, remove it from the cache
        /// - Saves the remaining pending timecards to the cache
        /// </summary>
        public async Task<RepositoryResult<SyncResult>> SynchronizeAsync()
        {
            // Starts as Success; later uploads overwrite it, so the last failing or offline
            // timecard decides the result and its ErrorMsg.
            var syncResults = new RepositoryResult<SyncResult> { Data = SyncResult.Success };

            // Don't try and sync if you don't have connectivity
            if (ConnectivityService.CheckForConnection() == false)
            {
                syncResults.Data = SyncResult.Offline;
                return syncResults;
            }
            
            // The connectivity check happens before the lock, so an offline call never marks a
            // sync as running.
            lock (syncLock)
            {
                // Don't allow another thread to interrupt this process since
                // it takes awhile (at least one API call and one read/write
                // to device storage etc)
                if (isSynchronizing == true)
                {
                    syncResults.Data = SyncResult.AlreadySyncing;
                    return syncResults;
                }

                // Set inside the lock and cleared in the finally block, so an early return or an
                // exception never leaves syncing stuck on.
                isSynchronizing = true;
            }

            try
            {
                var timecardsResult = await GetTimecardsFromApi();
                if (timecardsResult == null  || timecardsResult.Status == RepositoryResultStatus.Failure)
                {
                    syncResults.Data = SyncResult.Failure;
                    return syncResults;
                }

                var networkTimecards = timecardsResult.Data; // the most updated network timecards.

                var pendingTimecardsResult = await CachedDataService.GetPendingTimecards();
                // With nothing pending, the pending cache is not rewritten.
                if(pendingTimecardsResult?.Data == null || pendingTimecardsResult.Data.Count == 0)
                {
                    syncResults.Data = SyncResult.Success;
                    return syncResults;
                }

                var allCachedItems = pendingTimecardsResult.Data; // list of all pending items, will be updated as items are removed
                // Only complete timecards are uploaded; incomplete ones stay in allCachedItems and
                // are written back unchanged.
                var cachedItemsToUpload = pendingTimecardsResult.Data.Where(tc => tc.IsComplete).ToList(); // list of items to iterate over and try uploading

                // Iterates a separate list because items are removed from allCachedItems during
                // the loop.
                for(var i = 0; i < cachedItemsToUpload.Count; i++)
                {
                    var pendingTimecard = cachedItemsToUpload[i];

                    // The timecard is already on the server, so no upload is needed.
                    if (networkTimecards.Any(t => t.ScheduleId == pendingTimecard.ScheduleId))
                    {
                        allCachedItems.Remove(pendingTimecard);
                        continue;
                    }

                    var result = await UploadTimecard(pendingTimecard);

                    if (result == null || result.Status == RepositoryResultStatus.Failure)
                    {
                        // A failed upload is removed from the cache, so that timecard is not
                        // retried on the next sync.
                        allCachedItems.Remove(pendingTimecard);
                        syncResults.Data = SyncResult.Failure;
                        syncResults.ErrorMsg = result?.ErrorMsg;
                        continue;
                    }

                    // A Cached upload, such as a 400 or 401 reply, no reply or no connection, stays
                    // in the cache to be retried.
                    if (result.Status == RepositoryResultStatus.Cached)
                    {
                        syncResults.Data = SyncResult.Offline;
                        syncResults.ErrorMsg = result.ErrorMsg;
                        continue;
                    }

                    // Otherwise, we uploaded the timecard, so we can remove it from the cache.
                    // Note: We don't save the ProfileTimeEntryId in the Cache.
                    // Since we req the new timecards after an upload (to ensure consistency locally and network),
                    // the cache would be overwritten anyway.
                    allCachedItems.Remove(pendingTimecard);
                }

                // Writes back only what was not removed; the whole pending cache is replaced by
                // this list.
                await CachedDataService.UpdatePendingTimecardsAsync(allCachedItems);
            }
            finally
            {
                lock (syncLock)
                {
                    isSynchronizing = false;
                }
            }

            return syncResults;
        }
        /// <summary>
        /// Maps the create response to Success, Cached or Failure; a null response is thrown so the
        /// catch logs it and returns Failure.
        /// </summary>
        private async Task<RepositoryResult<AddTimecardResultDto>> UploadTimecard(PendingTimecard timecard)
        {
            var results = new RepositoryResult<AddTimecardResultDto>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var createTimecardResults = await TimecardService.CreateTimecard(timecard);

                    if (createTimecardResults == null)
                    {
                        throw new Exception("Error submitting timecard, response from TimecardService.CreateTimecard was null.");
                    }

                    results.Data = createTimecardResults.Data;

                    // Since the server returns 400 when it can't save (which is what we want to use for the CreateTimecard API in practice)
                    // then we need to check that specific scenario.
                    // A 400 or 401 response, or none at all (status 0: the request failed on the network), is
                    // cached; any other response without a ProfileTimeEntryId is a failure.
                    results.Status = (createTimecardResults.StatusCode == System.Net.HttpStatusCode.BadRequest || createTimecardResults.StatusCode == System.Net.HttpStatusCode.Unauthorized || createTimecardResults.StatusCode == 0) 
                        ? RepositoryResultStatus.Cached
                        : (createTimecardResults.Data != null && createTimecardResults.Data.ProfileTimeEntryID > 0) ? RepositoryResultStatus.Success : RepositoryResultStatus.Failure;

                    if (results.Status == RepositoryResultStatus.Failure)
                    {
                        var msg = string.IsNullOrWhiteSpace(createTimecardResults.ErrorMsg) ? "Error submitting timecard, did not receive a ProfileTimeEntryId in the response from the server." : createTimecardResults.ErrorMsg;
                        results.ErrorMsg = ErrorService.BuildAndLogError(msg, "TimecardRepository:UploadTimecard", createTimecardResults.ErrorReferenceNumber, Models.ErrorType.Error);
                    }
                }
                else
                {
                    // No connection is reported as Cached so SynchronizeAsync keeps the timecard
                    // for a later attempt.
                    results.ErrorMsg = "Could not save because your phone is not connected.";
                    results.Status = RepositoryResultStatus.Cached;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "TimecardRepository:UploadTimecard");
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }
        #endregion
    }
 


}
