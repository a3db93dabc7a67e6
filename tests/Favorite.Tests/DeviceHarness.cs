using System;
using System.IO;
using System.Linq;
using AndroidDevice;
using StaffingApiServer;
using Xunit;

namespace Favorite.Tests
{
    /// <summary>
    /// Tests that drive the app on the phone stand-in share one UI thread and the process's
    /// environment, so they run one at a time, apart from the other tests.
    /// </summary>
    [CollectionDefinition(DeviceSession.Collection, DisableParallelization = true)]
    public sealed class DeviceCollection
    {
    }

    /// <summary>
    /// The app on the phone stand-in (stubs/AndroidDevice), as a user meets it: the replacement
    /// server on a free loopback port (FAVORITE_SERVER), a fresh data folder (FAVORITE_DEVICE_DATA),
    /// the app started from its launcher activity, driven by the device's commands; each command
    /// returns the screen as text. A command the device cannot carry out fails the test.
    /// </summary>
    public sealed class DeviceSession : IDisposable
    {
        public const string Collection = "Device";

        public ServerHandle Server { get; private set; }
        public Device Device { get; private set; }
        public string DataDirectory { get; private set; }

        /// <summary>The seeded user's sign-in.</summary>
        public string UserName { get; private set; }
        public string Password { get; private set; }

        /// <summary>The screen after the last command.</summary>
        public string Screen => Device.Screen;

        DeviceSession()
        {
        }

        /// <summary>Starts the server (the test may change its state first), then the phone with
        /// the app; Screen shows the first page.</summary>
        public static DeviceSession Start(Action<Store> prepare = null)
        {
            var session = new DeviceSession();
            try
            {
                session.Boot(prepare);
            }
            catch
            {
                session.Dispose();
                throw;
            }
            return session;
        }

        void Boot(Action<Store> prepare)
        {
            Server = global::StaffingApiServer.Program.StartAsync(0).GetAwaiter().GetResult();
            var user = Server.Store.All("Users").First();
            UserName = user.Str("Username");
            Password = user.Str("Password");
            prepare?.Invoke(Server.Store);

            DataDirectory = Path.Combine(Path.GetTempPath(), "favorite-test-device-" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Directory.CreateDirectory(DataDirectory);
            Environment.SetEnvironmentVariable("FAVORITE_SERVER", Server.BaseUrl);
            Environment.SetEnvironmentVariable("FAVORITE_DEVICE_DATA", DataDirectory);
            Device = Device.Start(new DeviceOptions
            {
                Server = Server.BaseUrl,
                DataDirectory = DataDirectory,
                ThrowOnCommandError = true,
            });
            if (Device.Crashes.Count > 0)
                throw new Xunit.Sdk.XunitException("The app crashed on start:\n" + Device.Screen);
        }

        /// <summary>Runs one device command ("tap Login", "type Password secret"...) and returns the
        /// screen afterwards. The app crashing on the way fails the test.</summary>
        public string Run(string command)
        {
            int crashes = Device.Crashes.Count;
            var screen = Device.Run(command);
            if (Device.Crashes.Count > crashes)
                throw new Xunit.Sdk.XunitException("The app crashed on \"" + command + "\":\n" + screen);
            return screen;
        }

        /// <summary>Runs the commands in turn; returns the last screen.</summary>
        public string Run(params string[] commands)
        {
            string screen = Screen;
            foreach (var command in commands)
                screen = Run(command);
            return screen;
        }

        /// <summary>Signs in on the login page as a user does (the seeded user by default); returns
        /// the screen after the tap.</summary>
        public string LogIn(string userName = null, string password = null) =>
            Run("type Username " + (userName ?? UserName), "type Password " + (password ?? Password), "tap Login");

        public void Dispose()
        {
            try
            {
                Device?.Dispose();
            }
            finally
            {
                Server?.StopAsync().GetAwaiter().GetResult();
                if (DataDirectory != null && Directory.Exists(DataDirectory))
                {
                    try { Directory.Delete(DataDirectory, true); } catch (IOException) { }
                }
            }
        }
    }
}
