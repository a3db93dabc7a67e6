/*
 * Registers the Android implementations of the shared service interfaces in the Prism container,
 * given the running activity. Each service is a singleton, so one instance is built on first
 * resolve and shared after that. The IImage registration serves AndroidFileProcessor's
 * constructor, and the IPickerService and IFileProcessor registrations serve AndroidMediaPicker's.
 */
using Favorite.BeldeRix.Droid.Services;
using Favorite.Droid.Services;
using Favorite.Platform.Services.Interfaces;
using Prism;
using Prism.Ioc;
using RenviTro.Services;
using RenviTro.Services.Interfaces;

namespace Favorite.BeldeRix.Droid
{
    /// <summary>
    /// The Android services App's shared code resolves.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        private readonly IActivity activity;

        public AndroidInitializer(IActivity activity)
        {
            this.activity = activity;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered as an instance, so every resolve of IActivity yields this same activity
            // object.
            containerRegistry.RegisterInstance<IActivity>(activity);
            containerRegistry.RegisterSingleton<IAppInfoService, AndroidAppInfoService>();
            containerRegistry.RegisterSingleton<INativeCitySearchService, AndroidCitySearchService>();
            containerRegistry.RegisterSingleton<IPushNotificationService, PushNotificationService>();
            containerRegistry.RegisterSingleton<IImage, ImageService>();
            containerRegistry.RegisterSingleton<IPickerService, AndroidPickerService>();
            containerRegistry.RegisterSingleton<IHttpMessageHandlerFactory, AndroidHttpMessageHandlerFactory>();
            containerRegistry.RegisterSingleton<IFileHelper, AndroidFileHelper>();
            containerRegistry.RegisterSingleton<IFileProcessor, AndroidFileProcessor>();
            containerRegistry.RegisterSingleton<IMediaPicker, AndroidMediaPicker>();
        }
    }
}
