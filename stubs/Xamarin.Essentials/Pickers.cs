// Stand-in for Xamarin.Essentials MediaPicker, FilePicker, FileResult, MediaPickerOptions and
// PickOptions, written from the app's picker service. The phone has no camera or gallery: each pick
// asks the device (MediaPicker.Answer / FilePicker.Answer, given what is asked for) for a file path;
// a null or empty answer is a cancelled pick, which gives a null FileResult as on the phone.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
    }

    /// <summary>A picked file, read from its path.</summary>
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));

        internal static async Task<FileResult> Ask(Func<string, Task<string>> answer, string request)
        {
            if (answer == null)
                return null;
            var path = await answer(request);
            if (string.IsNullOrEmpty(path))
                return null;
            return new FileResult(Path.GetFullPath(path));
        }
    }

    public static class MediaPicker
    {
        /// <summary>Set by the device: given the request ("Take photo" or "Pick photo", with the
        /// options' title), gives the path of the photo, or null to cancel.</summary>
        public static Func<string, Task<string>> Answer { get; set; }

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) =>
            FileResult.Ask(Answer, Request("Take photo", options?.Title));

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) =>
            FileResult.Ask(Answer, Request("Pick photo", options?.Title));

        internal static string Request(string what, string title) =>
            string.IsNullOrEmpty(title) ? what : what + ": " + title;
    }

    public static class FilePicker
    {
        /// <summary>Set by the device: given the request ("Pick file", with the options' title),
        /// gives the path of the file, or null to cancel.</summary>
        public static Func<string, Task<string>> Answer { get; set; }

        public static Task<FileResult> PickAsync(PickOptions options = null) =>
            FileResult.Ask(Answer, MediaPicker.Request("Pick file", options?.PickerTitle));
    }
}
