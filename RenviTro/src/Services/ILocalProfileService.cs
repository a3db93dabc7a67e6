/*
 * Three get/set method pairs, one each for the auth token, its ApiIdentity and the token's
 * creation time, which is nullable.
 */
using System;
using StaffingDTO.Common;

namespace RenviTro.Services
{
    public interface ILocalProfileService
    {
        void SetAuthToken(string token);
        string GetAuthToken();

        void SetApiIdentity(ApiIdentity apiIdentity);
        ApiIdentity GetApiIdentity();

        void SetTokenCreatedOnDateTime(DateTime? createdDateTime);
        DateTime? GetTokenCreatedOnDateTime();
    }
}
