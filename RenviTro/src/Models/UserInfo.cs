using RenviTro.Dtos;

namespace RenviTro.Models
{
    /// <summary>
    /// The signed-in user: profile id, login type, user and employee settings, and the
    /// application settings the server sends with them. Cached as JSON.
    /// </summary>
    public class UserInfo
    {
        public int? ProfileId { get; set; }
        public string LoginType { get; set; }
        public UserSettings UserSettings { get; set; }
        public ApplicationSettings ApplicationSettings { get; set; }
        public EmployeeSettings EmployeeSettings { get; set; }

        public UserInfo()
        {
        }

        /// <summary>
        /// The application settings come as a name-to-value dictionary; a missing required
        /// setting throws ArgumentException.
        /// </summary>
        public UserInfo(ThpAuthentication thpAuthentication, string loginType, EmployeeSettings employeeSettings)
        {
            ProfileId = thpAuthentication.ProfileId;
            LoginType = loginType;
            UserSettings = thpAuthentication.UserSettings ?? new UserSettings();
            ApplicationSettings = new ApplicationSettings(thpAuthentication.ApplicationSettings);
            EmployeeSettings = employeeSettings;
        }
    }
}
