/*
 * Gives the app one place to read schedules and record clock-ins and clock-outs, choosing between
 * the remote schedule API and a local cache. Schedule reads first push any queued clock-ins and
 * clock-outs to the server through SynchronizeAsync. They then take data from the API or the cache
 * and lay still-queued entries over the result so the user sees them. A clock-in or clock-out is
 * always queued in the cache before any upload is tried. InnerSynchronizeAsync then drains each
 * queue in turn, keeping entries that could not be sent for now and dropping those the server
 * rejected. A lock-guarded flag keeps only one synchronize pass running at a time; the cached
 * schedule list and the two pending queues are the state that reads, submits and synchronize
 * passes share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using RenviTro.Models;
using RenviTro.Services;
using RenviTro.Dtos;

namespace RenviTro.Repositories
{
    public class ScheduleRepository : IScheduleRepository, ICachingRepository
    {
        /// <summary>
        /// Fetches schedules from the server; its errors come back in ErrorMsg rather than as
        /// exceptions, so each caller checks that field before using Data.
        /// </summary>
        IScheduleService ScheduleService { get; }
        IClockInService ClockInService { get; }
        IClockOutService ClockOutService { get; }
        /// <summary>
        /// Asked before every network call; when it reports no connection, reads fall back to the
        /// cache and uploads return Cached so queued entries are kept.
        /// </summary>
        IConnectivityService ConnectivityService { get; }
        protected IErrorService ErrorService { get; }
        /// <summary>
        /// Holds both the cached schedule list and the pending clock-in and clock-out queues that
        /// the synchronize pass drains.
        /// </summary>
        public ICachedDataService CachedDataService { get; }

        public ScheduleRepository(IScheduleService scheduleService, ClockInService clockInService, ClockOutService clockOutService, IConnectivityService connectivityService, IErrorService errorService, ICachedDataService cachedDataService)
        {
            ScheduleService = scheduleService;
            ClockInService = clockInService;
            ClockOutService = clockOutService;
            ConnectivityService = connectivityService;
            ErrorService = errorService;
            CachedDataService = cachedDataService;
        }

        /// <summary>
        /// With refreshData true the API is tried first, and the cache is used only if that fails.
        /// With false the cache is read first, and the API is called only when the cache is empty.
        /// Traced: refreshData false with an empty cache and a connection gives cache Failure, then
        /// an API Success, which is written to the cache. With refreshData true, a failed API call
        /// and an empty cache, the result is Failure and the API is not called a second time.
        /// </summary>
        public async Task<RepositoryResult<ProfileSchedules>> GetSchedulesAsync(bool refreshData = false)
        {
            RepositoryResult<ProfileSchedules> results = null;

            // Uploads queued entries before reading, so a fresh API fetch can already include
            // them; the sync result itself is ignored here.
            await SynchronizeAsync();

            if (refreshData)
            {
                results = await GetSchedulesFromApi();
            }

            // A good API result replaces the cached copy, so later offline reads see the newest
            // server data.
            if (results != null && results.Status != RepositoryResultStatus.Failure)
            {
                await CachedDataService.UpdateScheduleCachAsync(results.Data);
            }
            else
            {
                results = await GetSchedulesFromCache();
                if (results.Status == RepositoryResultStatus.Failure && refreshData == false)
                {
                    results = await GetSchedulesFromApi();

                    if (results.Status != RepositoryResultStatus.Failure)
                    {
                        await CachedDataService.UpdateScheduleCachAsync(results.Data);
                    }
                }
            }

            // Runs on every path, including cached data; it does nothing when results is a
            // Failure.
            await MergeUnsyncedCheckInOuts(results);

            return results;
        }

        /// <summary>
        /// Changes the schedules inside results in place. A queued entry is applied only when the
        /// matching schedule has no ClockIn or ClockOut of its own, so a value that came from the
        /// server always wins over the local one. Entries whose AvailabilityId matches no
        /// ScheduleId are skipped, and only the first schedule with that id is changed.
        /// </summary>
        private async Task MergeUnsyncedCheckInOuts(RepositoryResult<ProfileSchedules> results)
        {
            if (results.Status != RepositoryResultStatus.Failure && results.Data?.Schedules != null)
            {
                var networkScheduleList = results.Data.Schedules;
                var pendingClockInResult = await GetPendingClockInsAsync();
                // If the pending queue cannot be read, the clock-in overlay is skipped but
                // clock-outs are still tried.
                if (pendingClockInResult.Status != RepositoryResultStatus.Failure)
                {
                    foreach (var pendingClockIn in pendingClockInResult.Data)
                    {
                        var schedule = networkScheduleList.FirstOrDefault(x => x.ScheduleId == pendingClockIn.AvailabilityId);
                        if (schedule != null)
                        {
                            if (schedule.ClockIn == null)
                            {
                                schedule.ClockInPending = true;
                                // Uses ClockInLocal for display, while a successful upload later
                                // stores the entry's ClockIn value instead.
                                schedule.ClockIn = pendingClockIn.ClockInLocal;
                                schedule.ClockInDistance = pendingClockIn.ClockInDistance;
                            }
                        }
                    }
                }
                var pendingClockOutResult = await GetPendingClockOutsAsync();
                if (pendingClockOutResult.Status != RepositoryResultStatus.Failure)
                {
                    foreach (var pendingClockOut in pendingClockOutResult.Data)
                    {
                        var schedule = networkScheduleList.FirstOrDefault(x => x.ScheduleId == pendingClockOut.AvailabilityId);
                        if (schedule != null)
                        {
                            if (schedule.ClockOut == null)
                            {
                                schedule.ClockOutPending = true;
                                schedule.ClockOut = pendingClockOut.ClockOut;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no connection Data stays null, so the status check below reports Failure without
        /// logging an error; that Failure is what makes GetSchedulesAsync try the cache.
        /// </summary>
        private async Task<RepositoryResult<ProfileSchedules>> GetSchedulesFromApi()
        {
            var results = new RepositoryResult<ProfileSchedules>();
            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ScheduleService.GetSchedules();
                    // A server error message takes priority over any Data returned with it; the
                    // message is logged and returned with no data.
                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, "ScheduleRepository:GetSchedulesFromApi", apiResult.ErrorReferenceNumber, ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }
                    results.Data = new ProfileSchedules(apiResult.Data);
                }

                results.Status = results.Data == null ? RepositoryResultStatus.Failure : RepositoryResultStatus.Success;
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, nameof(ScheduleRepository) + "." + nameof(GetSchedulesFromApi));
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;

        }

        /// <summary>
        /// Cached rather than Success marks data that came from local storage;
        /// InnerSynchronizeAsync relies on this value to decide whether it has a schedule list to
        /// update.
        /// </summary>
        private async Task<RepositoryResult<ProfileSchedules>> GetSchedulesFromCache()
        {
            var results = new RepositoryResult<ProfileSchedules>();
            try
            {
                var cacheData = await CachedDataService.GetScheduleCachAsync();
                if (cacheData != null)
                {
                    results.Data = cacheData;
                    results.Status = RepositoryResultStatus.Cached;
                }
                else
                {
                    results.Data = null;
                    results.Status = RepositoryResultStatus.Failure;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, nameof(ScheduleRepository) + "." + nameof(GetSchedulesFromCache));
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }

        /// <summary>
        /// Reads only the listed schedules and never touches the schedule cache. Without a
        /// connection Data stays null and the status is Cached, so callers must check Data before
        /// using it; the overlay step then leaves it untouched.
        /// </summary>
        public async Task<RepositoryResult<ProfileSchedules>> GetSchedulesAsync(List<int> scheduleIds)
        {
            var results = new RepositoryResult<ProfileSchedules>();
            try
            {
                // Pushes queued entries first, as the parameterless overload does, so the server
                // answer can already reflect them.
                await SynchronizeAsync();

                if (ConnectivityService.CheckForConnection())
                {
                    var apiResult = await ScheduleService.GetSchedulesByIds(scheduleIds);
                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, "ScheduleRepository:GetSchedulesAsync", apiResult.ErrorReferenceNumber, ErrorType.Error);
                        results.Status = RepositoryResultStatus.Failure;
                        results.Data = null;
                        return results;
                    }
                    results.Data = new ProfileSchedules(apiResult.Data);
                }

                if (results.Data != null)
                {
                    results.Status = RepositoryResultStatus.Success;
                }
                else
                {
                    results.Status = RepositoryResultStatus.Cached;
                }

                // Sits inside the try, so a failure while reading the pending queues becomes a
                // logged Failure with no data.
                await MergeUnsyncedCheckInOuts(results);
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, nameof(ScheduleRepository) + "." + nameof(GetSchedulesAsync));
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;
        }
       

        /// <summary>
        /// Sends the new schedules for one order straight to the server without a connectivity
        /// check or any caching.
        /// </summary>
        public async Task<RepositoryResult<ContractSchedulesAddResult>> ContractSchedulesAddAsync(int orderId, List<AddScheduleDto> schedules)
        {
            var results = new RepositoryResult<ContractSchedulesAddResult>();

            try
            {
                var options = new ContractSchedulesAddOptions()
                {
                    OrderId = orderId,
                    AddSchedules = schedules
                };

                var apiResult = await ScheduleService.AddContractSchedules(options);

                // Setting Failure here is not final: the next check sets Success whenever Data is
                // non-null or the HTTP status is OK, even if an error message was logged here.
                if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                {
                    results.ErrorMsg = ErrorService.BuildAndLogError(apiResult.ErrorMsg, "ScheduleRepository:ContractSchedulesAddAsync", apiResult.ErrorReferenceNumber, ErrorType.Error);
                    results.Status = RepositoryResultStatus.Failure;
                }

                if (apiResult.Data != null || apiResult.StatusCode == HttpStatusCode.OK)
                {
                    results.Status = RepositoryResultStatus.Success;
                    results.Data = new ContractSchedulesAddResult(apiResult.Data);
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, nameof(ProfileRepository) + "." + nameof(ContractSchedulesAddAsync));
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }
            return results;

        }

        /// <summary>
        /// Adds a completed shift online only; offline it fails at once rather than queuing the
        /// shift, unlike clock-ins and clock-outs.
        /// </summary>
        public async Task<RepositoryResult<AddShiftResultDto>> AddCompletedShiftAsync(AddShift shift)
        {
            var results = new RepositoryResult<AddShiftResultDto>();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {
                    // Try to add the shift
                    var apiResult = await ScheduleService.AddCompletedShift(shift);

                    // Check for errors
                    if (!string.IsNullOrWhiteSpace(apiResult.ErrorMsg))
                    {
                        // The server message is passed through as is, without going through
                        // ErrorService.
                        results.ErrorMsg = apiResult.ErrorMsg;
                        results.Status = RepositoryResultStatus.Failure;
                    }
                    else if ((apiResult.Data == null) || (!string.IsNullOrWhiteSpace(apiResult.Data.ErrorMsg)))
                    {
                        // Covers two cases: no payload at all, or a payload that carries its own
                        // error text. The fixed message is used only when there is no payload
                        // text.
                        results.ErrorMsg = ((apiResult?.Data?.ErrorMsg ?? "An error occured when adding the completed shift."));
                        results.Status = RepositoryResultStatus.Failure;
                    }
                    else
                    {
                        // We were able to successfully ADD a shift
                        results.Status = RepositoryResultStatus.Success;
                        results.Data = apiResult.Data;
                    }
                }
                else
                {
                    // Return a failure and message that we don't updated offline
                    results.Status = RepositoryResultStatus.Failure;
                    results.ErrorMsg = "Cannot add completed shift while offline.";
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, nameof(ScheduleRepository) + "." + nameof(AddCompletedShiftAsync));
                results.Status = RepositoryResultStatus.Failure;
                results.Data = null;
            }

            return results;
        }

        /// <summary>
        /// Returns whatever status the cache service gives; InnerSynchronizeAsync reads the queue
        /// directly and treats only Cached as having entries.
        /// </summary>
        async Task<RepositoryResult<List<PendingClockIn>>> GetPendingClockInsAsync()
        {
            var result = await CachedDataService.GetPendingClockInsAsync();
            return result;
        }

        /// <summary>
        /// Queues the clock-in, then marks the matching cached schedule as pending so offline reads
        /// show it at once. The schedule cache is patched only after the queue save succeeds. The
        /// returned status is that of the save alone, whether or not a schedule was found to patch.
        /// </summary>
        async Task<RepositoryResult<bool>> SavePendingClockInAsync(PendingClockIn clockIn)
        {
            var result = await CachedDataService.SavePendingClockIn(clockIn);
            if (result.Status == RepositoryResultStatus.Success)
            {
                var profileSchedules = await CachedDataService.GetScheduleCachAsync();
                if (profileSchedules != null)
                {
                    if (profileSchedules.Schedules?.Count > 0)
                    {
                        var schedule = profileSchedules.Schedules.FirstOrDefault(x => x.ScheduleId == clockIn.AvailabilityId);
                        if (schedule != null)
                        {
                            schedule.ClockInPending = true;
                            schedule.ClockIn = clockIn.ClockInLocal;
                            schedule.ClockInDistance = clockIn.ClockInDistance;
                            await CachedDataService.UpdateScheduleCachAsync(profileSchedules);
                        }
                    }
                }
            }
            return result;
        }

        async Task<RepositoryResult<List<PendingClockOut>>> GetPendingClockOutsAsync()
        {
            var result = await CachedDataService.GetPendingClockOutsAsync();
            return result;
        }

        /// <summary>
        /// Same steps as SavePendingClockInAsync, for the clock-out queue and the ClockOut fields.
        /// </summary>
        async Task<RepositoryResult<bool>> SavePendingClockOutAsync(PendingClockOut ClockOut)
        {
            var result = await CachedDataService.SavePendingClockOut(ClockOut);
            if (result.Status == RepositoryResultStatus.Success)
            {
                var profileSchedules = await CachedDataService.GetScheduleCachAsync();
                if (profileSchedules != null)
                {
                    if (profileSchedules.Schedules?.Count > 0)
                    {
                        var schedule = profileSchedules.Schedules.FirstOrDefault(x => x.ScheduleId == ClockOut.AvailabilityId);
                        if (schedule != null)
                        {
                            schedule.ClockOutPending = true;
                            schedule.ClockOut = ClockOut.ClockOut;
                            await CachedDataService.UpdateScheduleCachAsync(profileSchedules);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Saving locally comes first, so the clock-in survives even if the upload that follows
        /// fails. The returned status tells the caller what happened: Success if a synchronize pass
        /// finished cleanly, Cached if it was kept for later, Failure if an entry was rejected.
        /// Data always holds the clock-in that was submitted.
        /// </summary>
        public async Task<RepositoryResult<PendingClockIn>> SubmitClockInAsync(PendingClockIn clockIn)
        {
            var result = new RepositoryResult<PendingClockIn>
            {
                Data = clockIn
            };

            var saveResult = await SavePendingClockInAsync(clockIn);

            if (saveResult.Status == RepositoryResultStatus.Failure)
            {
                result.Status = RepositoryResultStatus.Failure;
                result.ErrorMsg = "Failed to save timecard to local cache.";
                return result;
            }

            // AlreadySyncing matches none of the three checks below, so the loop calls
            // SynchronizeAsync again until the other pass ends and a pass of its own returns
            // Success, Offline or Failure.
            var complete = false;
            while (!complete)
            {
                var syncResult = await SynchronizeAsync();

                // The outcome is that of the whole pass, so a Failure here can come from some
                // other queued entry rather than this clock-in.
                if (syncResult.Data == SyncResult.Failure)
                {
                    result.Status = RepositoryResultStatus.Failure;
                    result.ErrorMsg = syncResult.ErrorMsg;
                    complete = true;
                }

                if (syncResult.Data == SyncResult.Offline)
                {
                    result.Status = RepositoryResultStatus.Cached;
                    result.ErrorMsg = syncResult.ErrorMsg;
                    complete = true;
                }

                if (syncResult.Data == SyncResult.Success)
                {
                    result.Status = RepositoryResultStatus.Success;
                    complete = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as SubmitClockInAsync, for clock-outs: queue locally, then repeat synchronize
        /// until a pass returns a final outcome.
        /// </summary>
        public async Task<RepositoryResult<PendingClockOut>> SubmitClockOutAsync(PendingClockOut ClockOut)
        {
            var result = new RepositoryResult<PendingClockOut>
            {
                Data = ClockOut
            };

            var saveResult = await SavePendingClockOutAsync(ClockOut);

            if (saveResult.Status == RepositoryResultStatus.Failure)
            {
                result.Status = RepositoryResultStatus.Failure;
                result.ErrorMsg = "Failed to save timecard to local cache.";
                return result;
            }

            var complete = false;
            while (!complete)
            {
                var syncResult = await SynchronizeAsync();

                if (syncResult.Data == SyncResult.Failure)
                {
                    result.Status = RepositoryResultStatus.Failure;
                    result.ErrorMsg = syncResult.ErrorMsg;
                    complete = true;
                }

                if (syncResult.Data == SyncResult.Offline)
                {
                    result.Status = RepositoryResultStatus.Cached;
                    result.ErrorMsg = syncResult.ErrorMsg;
                    complete = true;
                }

                if (syncResult.Data == SyncResult.Success)
                {
                    result.Status = RepositoryResultStatus.Success;
                    complete = true;
                }
            }
            return result;
        }

        /// <summary>
        /// True while a synchronize pass is running; it is read and written only while holding
        /// syncLock.
        /// </summary>
        bool isSynchronizing;
        object syncLock = new object();

        /// <summary>
        /// The no-connection check comes before the lock, so an offline call returns Offline
        /// without touching the flag. A call made while another pass runs returns AlreadySyncing at
        /// once and does not wait for it.
        /// </summary>
        public async Task<RepositoryResult<SyncResult>> SynchronizeAsync()
        {

            var results = new RepositoryResult<SyncResult>() { Data = SyncResult.Success };

            if (ConnectivityService.CheckForConnection() == false)
            {
                results.Data = SyncResult.Offline;
                return results;
            }

            // An await cannot sit inside a lock block, so the lock only tests and sets the flag;
            // the upload work runs outside it.
            lock (syncLock)
            {
                if (isSynchronizing)
                {
                    results.Data = SyncResult.AlreadySyncing;
                    return results;
                }
                isSynchronizing = true;
            }

            // The flag is cleared in the finally block, so it is reset even when
            // InnerSynchronizeAsync throws.
            try
            {
                results = await InnerSynchronizeAsync();
            }
            finally
            {
                lock (syncLock)
                {
                    isSynchronizing = false;
                }
            }

            return results;
        }

        /// <summary>
        /// Drains the clock-in queue, then the clock-out queue, uploading each entry in order.
        /// Entries the server rejected are removed, entries that could not be sent yet stay queued,
        /// and entries sent successfully are removed and copied into the cached schedule. The
        /// returned status is the last one set, so a later outcome replaces an earlier one. Traced
        /// for three clock-ins: the first fails, the second is Cached and the third succeeds. The
        /// queue keeps only the second, and the result is Offline. A clock-out that fails
        /// afterwards would turn it into Failure.
        /// </summary>
        async Task<RepositoryResult<SyncResult>> InnerSynchronizeAsync()
        {

            var results = new RepositoryResult<SyncResult>() { Data = SyncResult.Success };

            var profileSchedulesResult = await GetSchedulesFromCache();

            // Any status other than Cached means there is no schedule list to update, and the
            // null-conditional lookups below then skip the schedule changes.
            var profileSchedules = profileSchedulesResult.Status == RepositoryResultStatus.Cached ? profileSchedulesResult.Data : null;

            var clockInResult = await CachedDataService.GetPendingClockInsAsync();
            // The queue is processed only when the cache service reports it as Cached and it holds
            // at least one entry.
            if (clockInResult.Status == RepositoryResultStatus.Cached && clockInResult?.Data != null && clockInResult.Data.Count > 0)
            {
                var clockIns = clockInResult.Data;

                // The loop runs over a copy because entries are removed from clockIns during the
                // loop, and removing from the list being enumerated would throw.
                var clockInQues = clockInResult.Data.ToList();
                foreach (var pendingClockIn in clockInQues)
                {
                    var uploadResult = await UploadClockIn(pendingClockIn);
                    if (uploadResult == null || uploadResult.Status == RepositoryResultStatus.Failure)
                    {
                        // A rejected or null result drops the entry for good; it will not be sent
                        // again.
                        clockIns.Remove(pendingClockIn);
                        results.Data = SyncResult.Failure;
                        results.ErrorMsg = uploadResult?.ErrorMsg;
                        continue;
                    }
                    // Cached covers no connection, no response, BadRequest and Unauthorized. The
                    // entry stays in the queue and is sent again on a later synchronize.
                    if (uploadResult.Status == RepositoryResultStatus.Cached)
                    {
                        results.Data = SyncResult.Offline;
                        results.ErrorMsg = uploadResult.ErrorMsg;
                        continue;
                    }
                    if (uploadResult.Status == RepositoryResultStatus.Success)
                    {
                        clockIns.Remove(pendingClockIn);

                        var schedule = profileSchedules?.Schedules?.FirstOrDefault(x => x.ScheduleId == pendingClockIn.AvailabilityId);
                        if (schedule != null)
                        {
                            schedule.ClockInPending = false;
                            // Stores the entry's ClockIn, which replaces the ClockInLocal value
                            // shown while the clock-in was pending.
                            schedule.ClockIn = pendingClockIn.ClockIn;
                            schedule.ClockInDistance = pendingClockIn.ClockInDistance;
                        }
                        continue;
                    }
                }

                //save new collection to cache
                await CachedDataService.UpdatePendingClockInsAsync(clockIns);
            }

            var clockOutResult = await CachedDataService.GetPendingClockOutsAsync();
            if (clockOutResult.Status == RepositoryResultStatus.Cached && clockOutResult?.Data != null && clockOutResult.Data.Count > 0)
            {
                // Handled the same way as the clock-in queue above, and the status set here can
                // replace the one from clock-ins.
                var clockOuts = clockOutResult.Data;

                var ClockOutQues = clockOutResult.Data.ToList();
                foreach (var pendingClockOut in ClockOutQues)
                {
                    var uploadResult = await UploadClockOut(pendingClockOut);
                    if (uploadResult == null || uploadResult.Status == RepositoryResultStatus.Failure)
                    {
                        clockOuts.Remove(pendingClockOut);
                        results.Data = SyncResult.Failure;
                        results.ErrorMsg = uploadResult?.ErrorMsg;
                        continue;
                    }
                    if (uploadResult.Status == RepositoryResultStatus.Cached)
                    {
                        results.Data = SyncResult.Offline;
                        results.ErrorMsg = uploadResult.ErrorMsg;
                        continue;
                    }
                    if (uploadResult.Status == RepositoryResultStatus.Success)
                    {
                        clockOuts.Remove(pendingClockOut);

                        var schedule = profileSchedules?.Schedules?.FirstOrDefault(x => x.ScheduleId == pendingClockOut.AvailabilityId);
                        if (schedule != null)
                        {
                            schedule.ClockOutPending = false;
                            schedule.ClockOut = pendingClockOut.ClockOut;
                        }
                        continue;
                    }
                }

                //save new collection to cache
                await CachedDataService.UpdatePendingClockOutsAsync(clockOuts);
            }

            // One write saves the changes for both queues; with no cached schedule list nothing is
            // written.
            if (profileSchedules != null)
            {
                await CachedDataService.UpdateScheduleCachAsync(profileSchedules);
            }

            return results;
        }

        /// <summary>
        /// Returns a non-generic result that only carries a status and an error message. Cached
        /// means the entry should stay queued. Failure means it should be dropped, and that
        /// includes a null response, which is thrown and caught below.
        /// </summary>
        async Task<RepositoryResult> UploadClockIn(PendingClockIn clockIn)
        {
            var results = new RepositoryResult();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {


                    var apiResult = await ClockInService.AddClockIn(clockIn);

                    if (apiResult == null)
                    {
                        throw new Exception("Error submitting ClockIn, response from ClockInService.CreateClockIn was null.");
                    }

                    // BadRequest, Unauthorized and no response (status 0: the request failed on the
                    // network) map to Cached, so the entry is kept for a later retry rather than
                    // dropped. Any other response counts as success only when Data is true.
                    results.Status = apiResult.StatusCode == HttpStatusCode.BadRequest || apiResult.StatusCode == HttpStatusCode.Unauthorized || apiResult.StatusCode == 0 ?
                                                            RepositoryResultStatus.Cached : apiResult.Data ? RepositoryResultStatus.Success : RepositoryResultStatus.Failure;
                    if (results.Status == RepositoryResultStatus.Failure)
                    {
                        // The fixed text is used only when the server sent no message with its
                        // failure.
                        var msg = string.IsNullOrWhiteSpace(apiResult.ErrorMsg) ? "Error submitting clockIn, did not receive a ProfileTimeEntryId in the response from the server." : apiResult.ErrorMsg;
                        results.ErrorMsg = ErrorService.BuildAndLogError(msg, "ScheduleRepository:UploadClockIn", apiResult.ErrorReferenceNumber, ErrorType.Error);
                    }
                }
                else
                {
                    // Cached, not Failure, so InnerSynchronizeAsync keeps the entry queued.
                    results.ErrorMsg = "Could not save because your phone is not connected.";
                    results.Status = RepositoryResultStatus.Cached;
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including the one thrown for a null response, end as Failure, so the
                // entry is removed from the queue.
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "ScheduleRepository:UploadClockIn");
                results.Status = RepositoryResultStatus.Failure;
            }

            return results;
        }

        /// <summary>
        /// Same mapping as UploadClockIn, for clock-outs: BadRequest, Unauthorized, no response or
        /// no connection give Cached; any other response gives Success when Data is true and
        /// Failure otherwise; an exception gives Failure.
        /// </summary>
        async Task<RepositoryResult> UploadClockOut(PendingClockOut ClockOut)
        {
            var results = new RepositoryResult();

            try
            {
                if (ConnectivityService.CheckForConnection())
                {


                    var apiResult = await ClockOutService.AddClockOut(ClockOut);

                    if (apiResult == null)
                    {
                        throw new Exception("Error submitting ClockOut, response from ClockOutService.CreateClockOut was null.");
                    }

                    // BadRequest, Unauthorized and no response (status 0: the request failed on the
                    // network) map to Cached, so the entry is kept for a later retry rather than
                    // dropped. Any other response counts as success only when Data is true.
                    results.Status = apiResult.StatusCode == HttpStatusCode.BadRequest || apiResult.StatusCode == HttpStatusCode.Unauthorized || apiResult.StatusCode == 0 ?
                                                            RepositoryResultStatus.Cached : apiResult.Data ? RepositoryResultStatus.Success : RepositoryResultStatus.Failure;

                    // Only a Failure is logged; a Cached result comes back with no error message.
                    if (results.Status == RepositoryResultStatus.Failure)
                    {
                        var msg = string.IsNullOrWhiteSpace(apiResult.ErrorMsg) ? "Error submitting ClockOut, did not receive a ProfileTimeEntryId in the response from the server." : apiResult.ErrorMsg;
                        results.ErrorMsg = ErrorService.BuildAndLogError(msg, "ScheduleRepository:UploadClockOut", apiResult.ErrorReferenceNumber, ErrorType.Error);
                    }
                }
                else
                {
                    // Cached keeps the clock-out queued for the next synchronize pass.
                    results.ErrorMsg = "Could not save because your phone is not connected.";
                    results.Status = RepositoryResultStatus.Cached;
                }
            }
            catch (Exception ex)
            {
                results.ErrorMsg = ErrorService.BuildAndLogError(ex, "ScheduleRepository:UploadClockOut");
                results.Status = RepositoryResultStatus.Failure;
            }

            return results;
        }

    }
}
