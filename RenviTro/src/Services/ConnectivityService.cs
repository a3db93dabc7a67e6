/*
 * Reports whether the device has internet access, using Xamarin.Essentials.
 */
using Xamarin.Essentials;

namespace RenviTro.Services
{
    public class ConnectivityService : IConnectivityService
    {
        public bool CheckForConnection()
        {
            // Only NetworkAccess.Internet counts as connected. Any other access level returns
            // false.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet) return true;
            return false;
        }
    }
}
