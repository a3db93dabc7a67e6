/*
 * Declares the current user's instance: read-only ProfileId and NurseInformation, a load call,
 * user info fetched sync or async, and registration of four update callbacks.
 */
using RenviTro.Models;
using System;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface IUserInstanceService
    {
        int ProfileId { get; }
        NurseInformation NurseInformation { get; }

        void LoadUserData();
        Task<UserInfo> GetUserInfoAsync();
        UserInfo GetUserInfo();

        /// <summary>
        /// The two int callbacks carry counts: unread messages and expiring documents.
        /// </summary>
        void CallBackFunc(Action<NurseInformation> updateNurseInfoCallback,
                          Action<UserInfo> updateUserCallback,
                          Action<int> updateUnreadCount, Action<int> expiringDocumentCountCallback);
    }
}
