/*
 * Contract for a single check of whether a network connection is available.
 */
namespace RenviTro.Services
{
    public interface IConnectivityService
    {
        bool CheckForConnection();
    }
}
