/*
 * Read-only configuration strings: tokens, a login user type with an array of allowed login types,
 * a support phone number, a login tag, legal and demo URLs, and the addresses of three API
 * servers. No value can be set through this interface.
 */
namespace RenviTro.Services
{
    public interface IAppConfigurationSettings
    {
        string ApplicationToken { get; }
        string LoginUserType { get; }
        string[] AllowedLoginTypes { get; }
        string AndroidAppCenterToken { get; }
        string iOSAppCenterToken { get; }
        string CustomerServiceNumber { get; }
        string LoginTag { get; }
        string EulaUrl { get; }
        string PrivacyPolicyUrl { get; }
        string DemoUrl { get; }
        string StaffingApiServer { get; }
        string EmployeeApiServer { get; }
        string AgencyFunctionApiServer { get; }
        string GoogleApiToken { get; }
    }
}
