/*
 * Holds the agency-function server address from configuration and its API base; both stay null
 * until Init runs.
 */
using System;

namespace RenviTro.Services.ApiServers
{
    public static class AgencyFunctionApiServer
    {
        public static Uri ServerBaseUri { get; private set; }

        public static Uri ApiBaseUri { get; private set; }

        public static void Init(IAppConfigurationSettings appConfigurationSettings)
        {
            //AgencyFunctions Api Url Setup 
            ServerBaseUri = new Uri(appConfigurationSettings.AgencyFunctionApiServer); 
            ApiBaseUri = new Uri(ServerBaseUri, "api/");
        }
    }
}
