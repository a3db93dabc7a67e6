/*
 * Gives device details read from Xamarin.Forms and Xamarin.Essentials: platform, OS version, model
 * and idiom. The idiom's name is passed through SplitCamelCase before it is returned.
 */
using RenviTro.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RenviTro.Services
{
    public class DeviceInfoService : IDeviceInfoService
    {
        public string Platform => Device.RuntimePlatform;
        public string OSVersion => DeviceInfo.VersionString;
        public string DeviceModel => DeviceInfo.Model;
        public string DeviceIdiom => DeviceInfo.Idiom.ToString().SplitCamelCase();
        public DevicePlatform PlatformEnum => DeviceInfo.Platform;
    }
}
