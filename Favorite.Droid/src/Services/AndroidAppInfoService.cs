/*
 * Reads the app's label, package name, version name and version code from the Android package
 * manager. Each property read uses the context of the IActivity passed to the constructor.
 */
using Android.Content;
using Favorite.Platform.Services.Interfaces;

namespace Favorite.Droid.Services
{
    public class AndroidAppInfoService : IAppInfoService
    {
        IActivity ActivityObject;
        public AndroidAppInfoService(IActivity activity)
        {
            ActivityObject = activity;
        }
        public string ApplicationName
        {
            get
            {
                var context = ActivityObject.ActivityContext;

                // LoadLabel returns the application's display label as declared in its manifest.
                return context.ApplicationInfo.LoadLabel(context.PackageManager); ;
            }
        }

        public string PackageName
        {
            get { return ActivityObject.ActivityContext.PackageName; }
        }

        public string Version
        {
            get
            {
                var context = ActivityObject.ActivityContext;

                // Flags 0 request only the basic package information, which includes the version
                // fields.
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            }
        }

        public string Build
        {
            get
            {
                var context = ActivityObject.ActivityContext;

                // The full 64-bit version code, returned as decimal text.
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).LongVersionCode.ToString();
            }
        }
    }
}
