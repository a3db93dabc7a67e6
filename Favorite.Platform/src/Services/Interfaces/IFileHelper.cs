/*
 * A contract that maps a file name to a path in local storage.
 */
namespace Favorite.Platform.Services.Interfaces
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
