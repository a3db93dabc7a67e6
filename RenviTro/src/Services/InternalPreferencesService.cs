using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RenviTro.Services
{
    public interface ISecureSettingsService
    {
        string Password { get; set; }
        /// <summary>
        /// Async, unlike the setters in ISettingsService, and it returns defaultValue when nothing
        /// is stored under key.
        /// </summary>
        Task<string> GetValue(string key, string defaultValue);
        Task SetValue(string key, string value);
        void DeleteKey(string key);
        void DeleteAllSecureSettings();
    }

    /// <summary>
    /// Wraps Xamarin.Essentials SecureStorage. Reads and writes fall back quietly when the platform
    /// store throws.
    /// </summary>
    public class SecureSettingsService : ISecureSettingsService
    {
        /// <summary>
        /// This key string is the only entry DeleteAllSecureSettings removes, so any other key
        /// stored here stays behind.
        /// </summary>
        public const string LoginPasswordKey = "Password";

        /// <summary>
        /// Returns the string value  based off the key. If not, then return the default value
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="defaultValue">string</param>
        public async Task<string> GetValue(string key, string defaultValue)
        {
            // Starts as null so that a thrown read and a missing key both end in the same
            // fallback.
            string getValue = null;

            try
            {
                // Any exception from the platform store is swallowed here. The caller then
                // receives defaultValue, the same result as when the key is absent.
                getValue = await SecureStorage.GetAsync(key);
            }
            catch
            {
                // ignored
            }

            return getValue ?? defaultValue;
        }

        /// <summary>
        /// Set the value based on key value supplied
        /// </summary>
        /// <param name="key">string</param>
        /// <param name="value">string</param>
        public async Task SetValue(string key, string value)
        {
            try
            {
                // A failed write is swallowed, so callers cannot tell whether the value was
                // stored.
                await SecureStorage.SetAsync(key, value);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Deletes key from store
        /// </summary>
        public void DeleteKey(string key)
        {
            // Unlike GetValue and SetValue, this call is not wrapped, so exceptions from Remove
            // reach the caller.
            SecureStorage.Remove(key);
        }

        /// <summary>
        ///     Delete ALL internal preferences
        /// </summary>
        public void DeleteAllSecureSettings()
        {
            // Only the password entry is removed; other keys written through SetValue remain.
            DeleteKey(LoginPasswordKey);
        }

        /// <summary>
        /// Current logged in user's password
        /// </summary>
        public string Password
        {
            // Blocks the calling thread until the async read finishes. It returns an empty string
            // when no password is stored or the read fails.
            get => Task.Run(() => GetValue(LoginPasswordKey, string.Empty)).Result;
            // Blocks until the write completes. Because SetValue swallows its own errors, the
            // setter does not throw on a failed write.
            set => Task.Run(() => SetValue(LoginPasswordKey, value)).Wait();
        }
    }
}
