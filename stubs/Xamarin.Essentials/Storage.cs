// Stand-in for Xamarin.Essentials FileSystem, Preferences and SecureStorage, written from the app's calls
// (SettingsService, InternalPreferencesService, the push token service). Values are kept in JSON files
// in the device's data folder, FileSystem.AppDataDirectory, and read from the file on every call, so
// they live across app starts as on a phone. SecureStorage is a separate file (the phone's keystore
// is not modelled).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        static string appDataDirectory;

        /// <summary>The device's data folder. Settable by the device; defaults to the environment
        /// setting FAVORITE_DEVICE_DATA, else a folder under the user's local application data.</summary>
        public static string AppDataDirectory
        {
            get
            {
                if (appDataDirectory == null)
                {
                    var fromEnv = Environment.GetEnvironmentVariable("FAVORITE_DEVICE_DATA");
                    appDataDirectory = !string.IsNullOrEmpty(fromEnv) ? fromEnv
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FavoriteDevice");
                }
                return appDataDirectory;
            }
            set => appDataDirectory = value;
        }
    }

    /// <summary>A string-to-string store kept in one JSON file under the data folder.</summary>
    class KeyValueFile
    {
        readonly string fileName;
        readonly object gate = new object();

        public KeyValueFile(string fileName) => this.fileName = fileName;

        string FilePath => Path.Combine(FileSystem.AppDataDirectory, fileName);

        Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values));
            File.Move(temp, path, true);
        }

        public bool TryGet(string key, out string value)
        {
            lock (gate)
                return Load().TryGetValue(key, out value);
        }

        public void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
        }

        public bool Remove(string key)
        {
            lock (gate)
            {
                var values = Load();
                if (!values.Remove(key))
                    return false;
                Save(values);
                return true;
            }
        }
    }

    public static class Preferences
    {
        static readonly KeyValueFile store = new KeyValueFile("preferences.json");

        public static string Get(string key, string defaultValue) =>
            store.TryGet(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            store.TryGet(key, out var value) && bool.TryParse(value, out var b) ? b : defaultValue;

        public static void Set(string key, string value)
        {
            // A null value removes the key, as on the phone.
            if (value == null)
                store.Remove(key);
            else
                store.Set(key, value);
        }

        public static void Set(string key, bool value) => store.Set(key, value.ToString());

        public static void Remove(string key) => store.Remove(key);
    }

    public static class SecureStorage
    {
        static readonly KeyValueFile store = new KeyValueFile("securestorage.json");

        /// <summary>The stored value, or null when the key is missing.</summary>
        public static Task<string> GetAsync(string key) =>
            Task.FromResult(store.TryGet(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => store.Remove(key);
    }
}
