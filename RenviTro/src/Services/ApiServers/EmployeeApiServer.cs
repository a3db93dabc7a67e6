/*
 * Resolves the employee server's base address from configuration and derives its API and OAuth
 * token endpoints from it; every property stays null until Init runs.
 */
using System;

namespace RenviTro.Services.ApiServers
{
    public static class EmployeeApiServer
    {
        public static Uri ServerBaseUri { get; private set; }

        public static Uri ApiBaseUri { get; private set; }

        public static Uri AuthTokenUri { get; private set; }

        public static void Init(IAppConfigurationSettings appConfigurationSettings)
        {
            //Employee Api Api Url setup
            ServerBaseUri = new Uri(appConfigurationSettings.EmployeeApiServer);
            ApiBaseUri = new Uri(ServerBaseUri, "employee/api/");
            AuthTokenUri = new Uri(ServerBaseUri, "Oauth/Token");
        }
    }
}
