/*
 * Declares the account calls: sign-up, user name availability, sign-in, password reset and change,
 * logout, fetching user info and push registration. Each returns a task of ApiReturnData except
 * AuthenticateUser, which returns AuthReturnData directly, and the synchronous Logout.
 */
using System.Threading.Tasks;
using RenviTro.Dtos;
using StaffingDTO.Freelancer.SignUp;

namespace RenviTro.Services
{
    public interface ILoginService
    {
        Task<ApiReturnData<bool>> PasswordReset(string email);
        /// <summary>
        /// NeedUserVerification defaults to false, so two-argument calls pass false.
        /// </summary>
        Task<AuthReturnData> AuthenticateUser(string user, string password, bool NeedUserVerification = false);
        Task<ApiReturnData<AuthReturnData>> RegisterUser(FreelancerSignUp signupObj);
        Task<ApiReturnData<bool>> CheckUserNameAvailability(string username);
        Task<ApiReturnData<string>> ChangePassword(string username, string password);
        /// <summary>
        /// Logout comes in an awaitable form and a void form; both take the device token.
        /// </summary>
        Task<ApiReturnData<bool>> LogoutAsync(string deviceToken);
        void Logout(string deviceToken);
        Task<ApiReturnData<ThpAuthentication>> GetUserInfo();
        Task<ApiReturnData<DeviceAuthentication>> RegisterForPushNotifications(string deviceToken, string fcmToken);
    }
}
