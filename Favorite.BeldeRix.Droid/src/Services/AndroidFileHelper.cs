using System.IO;
using Favorite.Platform.Services.Interfaces;
using Xamarin.Essentials;

namespace Favorite.BeldeRix.Droid.Services
{
    /// <summary>
    /// Files of the app (log, cache database) live in its private data folder.
    /// </summary>
    public class AndroidFileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename)
        {
            return Path.Combine(FileSystem.AppDataDirectory, filename);
        }
    }
}
