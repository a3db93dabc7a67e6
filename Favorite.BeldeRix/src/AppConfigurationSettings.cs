/*
 * Supplies fixed settings through IAppConfigurationSettings: an application token, login rules,
 * per-platform tokens, a support number, legal page links and the base addresses of the API
 * servers.
 */
using RenviTro.Services;

namespace Favorite.BeldeRix
{
    public class AppConfigurationSettings : IAppConfigurationSettings
    {
        public string ApplicationToken => "Favorite";

        public string LoginUserType => "employee";

        /// <summary>
        /// Each read builds a new array, so a caller that changes it doesn't affect later reads; it
        /// holds only the one type that LoginUserType also returns.
        /// </summary>
        public string[] AllowedLoginTypes => new[] { "employee" };

        public string AndroidAppCenterToken => "ANDROID_APPCENTER_APP_SECRET";

        public string iOSAppCenterToken => "IOS_APPCENTER_APP_SECRET";

        public string CustomerServiceNumber => "1 (555) 010-0100";

        public string LoginTag => "Username";

        public string EulaUrl => "http://www.employer-site.example/Public/terms_and_conditions.aspx";

        public string PrivacyPolicyUrl => "http://www.employer-site.example/public/privacy_statement.aspx";

        public string DemoUrl => "";
        public string StaffingApiServer => "https://workforce-api.vendor-cloud.example/";
        public string EmployeeApiServer => "https://employee-api.vendor-cloud.example/";
        public string AgencyFunctionApiServer => "https://agency-api.vendor-cloud.example/";
        public string GoogleApiToken => "GOOGLE_API_KEY";
    }
}
