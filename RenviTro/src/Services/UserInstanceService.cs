using RenviTro.Helpers;
using RenviTro.Models;
using RenviTro.Repositories;
using Prism.Events;
using StaffingDTO.DocAndCred;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RenviTro.Services
{
    /// <summary>
    /// Subscribes to app events in its constructor and keeps the last constructed instance in a
    /// static field so the static Reset can clear it.
    /// </summary>
    public class UserInstanceService : IUserInstanceService
    {
        #region Members

        private static UserInstanceService Instance { get; set; } = null;

        private int unreadCount = 0;

        /// <summary>
        /// Both tasks start completed so the first CallBackFunc or refresh is not blocked waiting
        /// on a load that never began.
        /// </summary>
        private Task LoadUserInfoTask = Task.CompletedTask;
        private Task LoadTask = Task.CompletedTask;

        Action<NurseInformation> UpdateNurseInfoCallback = null;
        Action<UserInfo> UpdateUserInfoCallback = null;
        Action<int> UpdateUnreadCount = null;
        Action<int> ExpiringDocumentCountCallback = null;

        private readonly object syncLock = new object();
        /// <summary>
        /// -1 means the count has never been loaded; LoadUserInfo then forces a fetch even when no
        /// refresh is requested.
        /// </summary>
        private int totalExpiringDocuments = -1;

        private bool forceLoad = true;


        #endregion Members

        #region Properties

        private IEventAggregator EventAggregator { get; }
        public int _profileId = 0;
        public int ProfileId
        {
            get { return _profileId; }
        }

        public NurseInformation NurseInformation { get; private set; }

        IProfileRepository ProfileRepository { get; }

        IUserRepository UserRepository { get; }

        ILocalProfileService LocalProfileService { get; }

        private UserInfo MyInfo { get; set; } = null;

        private bool IsDocumentCredentialUploadEnabled { get; set; } = false;
        #endregion Properties

        #region Constructor
        
        public UserInstanceService(
        IEventAggregator eventAggregator,
        IProfileRepository profileRepository,
        IUserRepository userRepository,
        ILocalProfileService localProfileService)
        {
            EventAggregator = eventAggregator;
            ProfileRepository = profileRepository;
            UserRepository = userRepository;
            LocalProfileService = localProfileService;
            EventAggregator.GetEvent<RefreshedEvent>().Subscribe(LoadUserDataCalled);
            EventAggregator.GetEvent<AppInstanceResetEvent>().Subscribe(Reset);
            EventAggregator.GetEvent<UnreadMessageEvent>().Subscribe(UpdateUnreadMessagesBadge);
            EventAggregator.GetEvent<TotalExpiringDocumentCountChangedEvent>().Subscribe(UpdateExpireDocumentCount);
            LoadUserInfoTask = Task.CompletedTask;
            LoadTask = Task.CompletedTask;
            Instance = this;
        }

        #endregion Constructor

        #region Methods
        public UserInfo GetUserInfo()
        {
            return MyInfo;
        }

        /// <summary>
        /// Waits for any load in progress before returning, unlike GetUserInfo, which can return
        /// null mid-load.
        /// </summary>
        public async Task<UserInfo> GetUserInfoAsync()
        {
            await Task.WhenAll(LoadUserInfoTask, LoadTask);

            return MyInfo;
        }

        /// <summary>
        /// Drops callbacks and cached data and sets forceLoad, so the next load re-reads the
        /// profile id and refetches everything.
        /// </summary>
        public static void Reset()
        {
            if (Instance != null)
            {
                Instance._profileId = 0;
                Instance.MyInfo = null;
                Instance.NurseInformation = null;
                Instance.UpdateNurseInfoCallback = null;
                Instance.UpdateUserInfoCallback = null;
                Instance.UpdateUnreadCount = null;
                Instance.ExpiringDocumentCountCallback = null;
                Instance.LoadUserInfoTask = Task.CompletedTask;
                Instance.LoadTask = Task.CompletedTask;
                Instance.forceLoad = true;
            }
        }
        /// <summary>
        /// A refresh is skipped while a load is already running.
        /// </summary>
        private void LoadUserDataCalled()
        {
            if (!LoadTask.IsCompleted || !LoadUserInfoTask.IsCompleted)
                return;

            forceLoad = true;
            LoadUserData();
        }

        /// <summary>
        /// Callbacks are replaced before the busy check, so a running load reports to the new ones.
        /// </summary>
        public void CallBackFunc(Action<NurseInformation> updateNurseInfoCallback, Action<UserInfo> updateUserCallback, Action<int> updateUnreadCount, Action<int> expiringDocumentCountCallback)
        {
            UpdateNurseInfoCallback = updateNurseInfoCallback;
            UpdateUserInfoCallback = updateUserCallback;
            UpdateUnreadCount = updateUnreadCount;
            ExpiringDocumentCountCallback = expiringDocumentCountCallback;

            if (!LoadTask.IsCompleted || !LoadUserInfoTask.IsCompleted)
                return;
            LoadUserData();
        }
        public void LoadUserData()
        {
            LoadTask = Task.Run(() =>
            {
                if (forceLoad)
                {
                    // Profile id comes from the stored API identity's nameid; a non-numeric value
                    // faults LoadTask with KeyNotFoundException.
                    if (!int.TryParse(LocalProfileService.GetApiIdentity().nameid, out _profileId))
                    {
                        throw new KeyNotFoundException("Profile Id is not found.");
                    }
                }

                // Both loaders are async void, so LoadTask completes before their fetches finish
                // and forceLoad is cleared right after they start.
                LoadUserInfo(forceLoad);
                LoadNurseInfo(forceLoad);

                // -1 keeps the last known unread count and just re-sends it to the callback.
                UpdateUnreadMessagesBadge(-1);
                forceLoad = false;
            });
        }

        private async void LoadNurseInfo(bool DoRefresh)
        {
            if (DoRefresh || NurseInformation == null)
            {
                // On failure or no data the previous NurseInformation is kept and still passed to
                // the callback, possibly as null.
                var result = await ProfileRepository.GetNurseInformationAsync(true);
                if (result.Status != RepositoryResultStatus.Failure && result.Data != null)
                {
                    NurseInformation = result.Data;
                }
            }
            UpdateNurseInfoCallback?.Invoke(NurseInformation);
        }
        private async void LoadUserInfo(bool DoRefresh)
        {
            if (DoRefresh || MyInfo == null)
            {
                // Cleared first so GetUserInfoAsync cannot return stale data while the new fetch
                // runs.
                MyInfo = null;
                LoadUserInfoTask = Task.Run(async () =>
                {
                    var result = await UserRepository.GetUserInfoAsync(true, true);
                    if (result.Status != RepositoryResultStatus.Failure && result.Data != null)
                    {
                        MyInfo = result.Data;
                        IsDocumentCredentialUploadEnabled = MyInfo.UserSettings.CanMobileCredUpload;
                    }

                    return;
                });
                await Task.WhenAll(LoadUserInfoTask);
            }

            if (MyInfo != null)
            {
                lock (syncLock)
                {
                    UpdateUserInfoCallback?.Invoke(MyInfo);
                }
            }
            if (IsDocumentCredentialUploadEnabled)
            {
                // Fetches when the count has never loaded, otherwise only on refresh.
                GetExpireDocumentCountAsync((totalExpiringDocuments == -1) ? true : DoRefresh);
            }
        }


        private void UpdateUnreadMessagesBadge(int unreadCount1)
        {
            Task.Run(() =>
            {
                if (unreadCount1 >= 0)
                {
                    unreadCount = unreadCount1;
                }

                UpdateUnreadCount?.Invoke(unreadCount);
            });
        }

        private void UpdateExpireDocumentCount(int totalCount)
        {
            Task.Run(() =>
            {
                // Negative counts from the event are clamped to 0.
                if (totalCount < 0)
                {
                    totalCount = 0;
                }
                
                totalExpiringDocuments = totalCount;
                ExpiringDocumentCountCallback?.Invoke(totalExpiringDocuments);
            });
        }
        private async void GetExpireDocumentCountAsync(bool DoRefresh)
        {
            if(DoRefresh)
            {
                try
                {
                    var expireCount = await ProfileRepository.GetMyProfileDocs(profileId: _profileId, includeExpireDocumentCount: true);
                    if (expireCount.Status == RepositoryResultStatus.Success && expireCount.Data != null)
                    {
                        // A failed or empty fetch leaves the previous count, which may still be
                        // -1, and that value is still sent to the callback.
                        totalExpiringDocuments = (int)expireCount.Data.TotalExpiringDocuments;
                    }
                }
                catch
                {
                    
                }
            }
            
            ExpiringDocumentCountCallback?.Invoke(totalExpiringDocuments);
        }

        #endregion Methods
    }
}
