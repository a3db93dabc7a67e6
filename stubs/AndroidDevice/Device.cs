// Stands in for an Android phone: the phone itself, for the console program and the tests. It starts
// the replacement server (unless FAVORITE_SERVER points elsewhere), launches the app's MainLauncher
// activity in the phone's locale (en-US), keeps all activity and page work on one UI thread that it
// pumps (the main Looper), runs the user's commands there and answers each with the screen as text
// once the app has settled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.StandIn;
using StaffingApiServer;

namespace AndroidDevice
{
    public sealed class DeviceOptions
    {
        /// <summary>The server the phone's network reaches; null: env FAVORITE_SERVER, else a
        /// replacement server started here.</summary>
        public string Server { get; set; }

        /// <summary>Port of the server started here; null: env FAVORITE_SERVER_PORT, else 5080.</summary>
        public int? ServerPort { get; set; }

        /// <summary>Requests of the started server written to the log.</summary>
        public bool ServerLog { get; set; }

        /// <summary>The app's data folder; null: env FAVORITE_DEVICE_DATA, else a fresh temporary
        /// folder removed when the device stops.</summary>
        public string DataDirectory { get; set; }

        /// <summary>Name or file path of the app's assembly (the one with the MainLauncher activity).</summary>
        public string AppAssembly { get; set; } = "Favorite.BeldeRix.Droid";

        /// <summary>The app has settled when the screen has not changed, with no request under way and
        /// no loading dialog, for this long.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>The longest a command waits for the app to settle.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>A command the device cannot carry out throws (tests), instead of a "?? " line.</summary>
        public bool ThrowOnCommandError { get; set; }

        public TextWriter Log { get; set; }
    }

    /// <summary>A command the device could not carry out (no such handle, nothing to answer...).</summary>
    public sealed class DeviceCommandException : Exception
    {
        public DeviceCommandException(string message) : base(message) { }
    }

    public sealed partial class Device : IDisposable
    {
        readonly DeviceOptions options;
        readonly List<string> notes = new List<string>();
        readonly List<Exception> crashes = new List<Exception>();
        readonly List<Exception> newCrashes = new List<Exception>();
        ServerHandle server;
        string dataDirectory;
        bool ownsDataDirectory;
        bool stopped;
        bool disposed;
        ScreenView current;
        string shownOwner;

        Device(DeviceOptions options)
        {
            this.options = options;
        }

        /// <summary>The text of the last screen shown.</summary>
        public string Screen { get; private set; } = "";

        /// <summary>The server the device started, or null when it uses another.</summary>
        public ServerHandle Server => server;

        public string ServerUrl { get; private set; }

        public string DataDirectory => dataDirectory;

        /// <summary>Exceptions that came out of the app on the UI thread (on a phone: the app stopped).</summary>
        public IReadOnlyList<Exception> Crashes
        {
            get { lock (crashes) return crashes.ToList(); }
        }

        public bool HasQuit => stopped;

        /// <summary>Starts the phone: server, data folder, then the app's launcher activity; returns
        /// once the first screen has settled (Screen holds it, with the pages passed on the way).</summary>
        public static Device Start(DeviceOptions options = null)
        {
            var device = new Device(options ?? new DeviceOptions());
            device.Boot();
            return device;
        }

        void Boot()
        {
            ServerUrl = options.Server ?? Environment.GetEnvironmentVariable("FAVORITE_SERVER");
            if (string.IsNullOrWhiteSpace(ServerUrl))
            {
                int port = options.ServerPort ?? (int.TryParse(Environment.GetEnvironmentVariable("FAVORITE_SERVER_PORT"), out var p) ? p : 5080);
                server = global::StaffingApiServer.Program.StartAsync(port, null, options.ServerLog).GetAwaiter().GetResult();
                ServerUrl = server.BaseUrl;
            }
            Environment.SetEnvironmentVariable("FAVORITE_SERVER", ServerUrl);

            dataDirectory = options.DataDirectory ?? Environment.GetEnvironmentVariable("FAVORITE_DEVICE_DATA");
            if (string.IsNullOrWhiteSpace(dataDirectory))
            {
                dataDirectory = Path.Combine(Path.GetTempPath(), "favorite-device-" + Guid.NewGuid().ToString("N").Substring(0, 12));
                ownsDataDirectory = true;
                AppDomain.CurrentDomain.ProcessExit += (s, e) => RemoveData();
            }
            dataDirectory = Path.GetFullPath(dataDirectory);
            Directory.CreateDirectory(dataDirectory);
            Environment.SetEnvironmentVariable("FAVORITE_DEVICE_DATA", dataDirectory);

            // The phone's locale: the agency's, US English.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            LoadApp(options.AppAssembly);
            Screen = UiThread.Invoke(() =>
            {
                UiThread.Current = this;
                AndroidSystem.DataDirectory = dataDirectory;
                AndroidSystem.IsOnline = true;
                HookPickers();
                AndroidSystem.LaunchApp();
                return Settle(null);
            });
        }

        static void LoadApp(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || File.Exists(name))
                Assembly.LoadFrom(Path.GetFullPath(name));
            else
                Assembly.Load(new AssemblyName(name));
        }

        /// <summary>Runs one command line and returns the screen afterwards (with the pages passed
        /// on the way and any notes the command left).</summary>
        public string Run(string command)
        {
            if (stopped)
                throw new InvalidOperationException("The device has been stopped.");
            Screen = UiThread.Invoke(() => Execute(command ?? ""));
            return Screen;
        }

        /// <summary>Quits the app (its activities finish, open dialogs and popups close), stops the
        /// server it started and removes the data folder it made.</summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            try
            {
                if (!stopped)
                    UiThread.Invoke(() => { KillApp(); return 0; });
                stopped = true;
            }
            finally
            {
                if (UiThread.Current == this)
                    UiThread.Current = null;
                server?.StopAsync().GetAwaiter().GetResult();
                RemoveData();
            }
        }

        void RemoveData()
        {
            if (!ownsDataDirectory || !Directory.Exists(dataDirectory))
                return;
            try { Directory.Delete(dataDirectory, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        // ---- on the UI thread ----

        /// <summary>Pumps until the app has settled: no request under way, no loading dialog, and
        /// the screen unchanged for Quiet; or until Timeout. Returns the screen text, headed by the
        /// pages passed on the way and the notes of the command.</summary>
        string Settle(Func<bool> until)
        {
            var clock = Stopwatch.StartNew();
            var passed = new List<string>();
            ScreenView shown = null;
            var lastChange = TimeSpan.Zero;
            var lastRender = TimeSpan.FromDays(-1);
            string lastOwner = shownOwner;
            // Checked after each message, so a screen that stands only between two (a splash
            // whose startup work starts the next activity at once) is still seen.
            void Observe()
            {
                var owner = ScreenBuilder.Owner(out string ownerTitle);
                if (owner != null && owner != lastOwner)
                {
                    passed.Add(ownerTitle);
                    lastOwner = owner;
                    lastChange = clock.Elapsed;
                }
            }
            while (true)
            {
                Pump(Observe);
                Observe();
                if (Network.InFlight > 0 || ScreenBuilder.IsLoading || (until != null && !until()))
                    lastChange = clock.Elapsed;
                if (clock.Elapsed - lastRender >= TimeSpan.FromMilliseconds(50))
                {
                    var view = Render();
                    lastRender = clock.Elapsed;
                    if (shown == null || view.Text != shown.Text)
                    {
                        shown = view;
                        lastChange = clock.Elapsed;
                    }
                }
                if (clock.Elapsed - lastChange >= options.Quiet)
                    break;
                if (clock.Elapsed >= options.Timeout)
                {
                    notes.Add("(still busy after " + options.Timeout.TotalSeconds + " s)");
                    break;
                }
                Thread.Sleep(5);
            }
            shown = Render(final: true);
            current = shown;
            shownOwner = ScreenBuilder.Owner(out _);
            var text = new System.Text.StringBuilder();
            foreach (var title in passed.Take(passed.Count - 1))
                text.Append("-> ").AppendLine(title);
            foreach (var note in notes)
                text.AppendLine(note);
            notes.Clear();
            text.Append(shown.Text);
            return text.ToString();
        }

        static TimeSpan Max(TimeSpan a, TimeSpan b) => a > b ? a : b;

        /// <summary>Runs the due messages of the main looper; an exception from one is the app
        /// crashing, kept and shown on the next screen. True if any message ran.</summary>
        bool Pump(Action afterEach = null)
        {
            bool ran = false;
            while (true)
            {
                try
                {
                    return Looper.MainLooper.RunPending(afterEach) > 0 || ran;
                }
                catch (Exception e)
                {
                    Crashed(e);
                    ran = true;
                }
            }
        }

        internal void Crashed(Exception e)
        {
            if (e is AggregateException a && a.InnerExceptions.Count == 1)
                e = a.InnerException;
            lock (crashes)
            {
                crashes.Add(e);
                newCrashes.Add(e);
            }
            options.Log?.WriteLine("The app crashed: " + e);
        }

        /// <summary>Crashes not shown yet; the final screen of a command takes them.</summary>
        IReadOnlyList<Exception> NewCrashes(bool take)
        {
            lock (crashes)
            {
                var list = newCrashes.ToList();
                if (take)
                    newCrashes.Clear();
                return list;
            }
        }

        void KillApp()
        {
            foreach (var dialog in AndroidSystem.OpenDialogs)
                dialog.Dismiss();
            var popups = Rg.Plugins.Popup.Services.PopupNavigation.Instance;
            foreach (var popup in popups.PopupStack.Reverse().ToList())
                Catch(() => popups.RemovePageAsync(popup, false));
            if (Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.UserDialogsImpl dialogs)
                dialogs.HideHud();
            pendingFile?.TrySetResult(null);
            foreach (var activity in AndroidSystem.ActivityStack.Reverse())
                Catch(activity.Finish);
            var clock = Stopwatch.StartNew();
            while (AndroidSystem.ActivityStack.Count > 0 && clock.Elapsed < TimeSpan.FromSeconds(5))
            {
                Pump();
                Thread.Sleep(5);
            }
            Android.App.NotificationManager.FromContext(null).CancelAll();
            Xamarin.Forms.Application.Current = null;
        }

        void Catch(Action action)
        {
            try { action(); }
            catch (Exception e) { Crashed(e); }
        }

        /// <summary>The one UI thread of the process (the main looper binds to the first thread that
        /// pumps it, so every device of a process shares it). Between commands it keeps pumping.</summary>
        static class UiThread
        {
            static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
            static readonly Thread thread;

            public static Device Current;

            static UiThread()
            {
                thread = new Thread(Run) { IsBackground = true, Name = "UI (main looper)" };
                thread.Start();
            }

            static Exception unusable;

            static void Run()
            {
                try
                {
                    Looper.PrepareMainLooper();
                }
                catch (InvalidOperationException e)
                {
                    // Another thread of the process already pumps the main looper.
                    unusable = e;
                    return;
                }
                while (true)
                {
                    if (work.TryTake(out var action, 10))
                    {
                        action();
                        continue;
                    }
                    try
                    {
                        Looper.MainLooper.RunPending();
                    }
                    catch (Exception e)
                    {
                        if (Current != null)
                            Current.Crashed(e);
                    }
                }
            }

            public static T Invoke<T>(Func<T> func)
            {
                if (Thread.CurrentThread == thread)
                    return func();
                if (!thread.IsAlive)
                    throw new InvalidOperationException("The phone has no UI thread: " + unusable?.Message);
                T result = default;
                ExceptionDispatchInfo error = null;
                using (var done = new ManualResetEventSlim())
                {
                    work.Add(() =>
                    {
                        try { result = func(); }
                        catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                        finally { done.Set(); }
                    });
                    done.Wait();
                }
                error?.Throw();
                return result;
            }
        }

        /// <summary>The HTTP requests under way in the process (the phone's network), from the HTTP
        /// handler's diagnostic events; one not answered within a minute no longer counts.</summary>
        static class Network
        {
            static readonly ConcurrentDictionary<object, DateTime> requests = new ConcurrentDictionary<object, DateTime>();

            public static int InFlight => requests.Values.Count(started => DateTime.UtcNow - started < TimeSpan.FromMinutes(1));

            static Network()
            {
                DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
                {
                    if (listener.Name == "HttpHandlerDiagnosticListener")
                        listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnEvent), (name, a, b) => true);
                }));
            }

            public static void Init() { }

            static void OnEvent(KeyValuePair<string, object> e)
            {
                if (e.Key != "System.Net.Http.Request" && e.Key != "System.Net.Http.Response")
                    return;
                var id = e.Value?.GetType().GetProperty("LoggingRequestId")?.GetValue(e.Value);
                if (id == null)
                    return;
                if (e.Key == "System.Net.Http.Request")
                    requests[id] = DateTime.UtcNow;
                else
                    requests.TryRemove(id, out _);
            }

            sealed class Observer<T> : IObserver<T>
            {
                readonly Action<T> next;
                public Observer(Action<T> next) { this.next = next; }
                public void OnCompleted() { }
                public void OnError(Exception error) { }
                public void OnNext(T value) => next(value);
            }
        }

        static Device()
        {
            Network.Init();
        }
    }
}
