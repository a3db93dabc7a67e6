/*
 * A read-only contract for the application's name, package name, version and build strings.
 */
namespace Favorite.Platform.Services.Interfaces
{
    public interface IAppInfoService
    {
        string ApplicationName { get; }

        string PackageName { get; }

        string Version { get; }

        string Build { get; }
    }
}
