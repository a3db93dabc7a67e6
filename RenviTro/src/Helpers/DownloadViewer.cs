using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RenviTro.Helpers
{
    /// <summary>
    /// Shows a document file the server links to: the file is downloaded into the app's data
    /// folder, under a folder named by the application token, and the local copy is handed to the
    /// phone to open.
    /// </summary>
    public static class DownloadViewer
    {
        static readonly HttpClient client = new HttpClient();

        public static async Task View(Uri fileUri, string applicationToken)
        {
            var bytes = await client.GetByteArrayAsync(fileUri);

            var folder = Path.Combine(FileSystem.AppDataDirectory, applicationToken);
            Directory.CreateDirectory(folder);
            // The link's last segment is the file name.
            var path = Path.Combine(folder, Uri.UnescapeDataString(Path.GetFileName(fileUri.AbsolutePath)));
            File.WriteAllBytes(path, bytes);

            await Launcher.OpenAsync(new Uri(path));
        }
    }
}
