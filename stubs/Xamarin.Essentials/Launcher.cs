// Stand-in for Xamarin.Essentials Launcher and Clipboard, written from the app's calls (links, tel:
// numbers and document URIs opened; a message text copied). There is no other app on the device to
// hand them to, so each is recorded in order and the device prints the records.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        static readonly List<string> opened = new List<string>();

        /// <summary>Every URI the app asked to open, oldest first.</summary>
        public static IReadOnlyList<string> Opened
        {
            get { lock (opened) return opened.ToArray(); }
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());

        public static Task OpenAsync(string uri)
        {
            // Parsed as the phone does, so a malformed link fails here as it would there.
            var parsed = new Uri(uri);
            lock (opened)
                opened.Add(parsed.ToString());
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        static readonly List<string> texts = new List<string>();

        /// <summary>Every text put on the clipboard, oldest first; the last is the current one.</summary>
        public static IReadOnlyList<string> Texts
        {
            get { lock (texts) return texts.ToArray(); }
        }

        public static Task SetTextAsync(string text)
        {
            lock (texts)
                texts.Add(text);
            return Task.CompletedTask;
        }
    }
}
