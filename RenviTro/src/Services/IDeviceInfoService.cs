/*
 * Read-only device details as strings, plus the platform as a Xamarin.Essentials DevicePlatform
 * value.
 */
using Xamarin.Essentials;

namespace RenviTro.Services
{
    public interface IDeviceInfoService
    {
        string Platform { get; }
        string OSVersion { get; }
        string DeviceModel { get; }
        string DeviceIdiom { get; }
        DevicePlatform PlatformEnum { get; }
    }
}
