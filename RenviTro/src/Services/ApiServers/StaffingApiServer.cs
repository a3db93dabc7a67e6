/*
 * Holds the staffing server's base address from configuration and the endpoint bases derived from
 * it. These are the general API, OAuth token, favorite services, employee and freelancer bases,
 * plus a profile-document base prefixed by the application token. Init must run before any
 * property is read, since all of them stay null until then.
 */
using System;

namespace RenviTro.Services.ApiServers
{
    public static class StaffingApiServer
    {
        public static Uri ServerBaseUri { get; private set; }

        public static Uri ApiBaseUri { get; private set; }

        public static Uri AuthTokenUri { get; private set; }

        public static Uri FavoriteServicesApiBaseUri { get; private set; }

        public static Uri EmployeeApiBaseUri { get; private set; }

        public static Uri FreelancerApiBaseUri { get; private set; }        

        public static Uri ProfileDocumentApiBaseUri { get; private set; }

        public static void Init(IAppConfigurationSettings appConfigurationSettings)
        {
            //Staffing Api Url Setup
            ServerBaseUri = new Uri(appConfigurationSettings.StaffingApiServer);
            // Resolution follows Uri rules: a base whose last segment has no trailing slash loses
            // that segment, so .../app plus api/ becomes .../api/, while .../app/ becomes
            // .../app/api/.
            ApiBaseUri = new Uri(ServerBaseUri, "api/");
            AuthTokenUri = new Uri(ServerBaseUri, "Oauth/Token");
            FavoriteServicesApiBaseUri = new Uri(ServerBaseUri, "api/favoriteservices/");
            EmployeeApiBaseUri = new Uri(ServerBaseUri, "employee/api/");
            FreelancerApiBaseUri = new Uri(ServerBaseUri, "api/freelancer/");
            // The configured application token becomes the first path segment, so this base
            // differs per configured application.
            ProfileDocumentApiBaseUri = new Uri(ServerBaseUri, $"{appConfigurationSettings.ApplicationToken}/api/");
        }
    }
}
