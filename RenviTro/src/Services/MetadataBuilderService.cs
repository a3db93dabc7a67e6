/*
 * Fills a Metadata object from the injected app configuration and device info plus the caller's
 * call description; the availability update and cancel, logout and push-registration calls use it
 * to stamp their posts.
 */
using RenviTro.Dtos;

namespace RenviTro.Services
{
    /// <summary>
    /// Builds the metadata sent with write calls: the application token, the call and the device.
    /// </summary>
    public class MetadataBuilderService : IMetadataBuilderService
    {
        private IAppConfigurationSettings AppConfigurationSettings { get; }
        private IDeviceInfoService DeviceInfoService { get; }

        public MetadataBuilderService(IAppConfigurationSettings appConfigurationSettings, IDeviceInfoService deviceInfoService)
        {
            AppConfigurationSettings = appConfigurationSettings;
            DeviceInfoService = deviceInfoService;
        }

        public Metadata CreateMetadata(string callDescription)
        {
            // Each call returns a new object, so a caller may keep or change it. OperatingSystem
            // is PlatformEnum, a space, then OSVersion.
            return new Metadata
            {
                ApplicationToken = AppConfigurationSettings.ApplicationToken,
                CallDescription = callDescription,
                OperatingSystem = $"{DeviceInfoService.PlatformEnum} {DeviceInfoService.OSVersion}",
                Hardware = DeviceInfoService.DeviceModel
            };
        }
    }
}
