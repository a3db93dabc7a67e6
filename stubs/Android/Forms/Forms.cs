// Stands in for the Android platform (Xamarin.Forms.Platform.Android: Forms.Init and the platform
// services it hands Xamarin.Forms), written from the app's calls. Main-thread work goes to the UI
// looper; timers and the animation ticker run there; named sizes are Android's text sizes; the
// user store is the app's data folder; streams come through the phone's HTTP handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AContext = Android.Content.Context;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>The activity given to the last Init.</summary>
        public static AContext Context { get; private set; }

        public static void Init(AContext activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            // A 1080 x 1920 phone at 420 dpi.
            const double Density = 2.625;

            public AndroidDeviceInfo()
            {
                CurrentOrientation = DeviceOrientation.Portrait;
            }

            /// <summary>
            /// These sizes are fixed in this stub and the orientation stays portrait. Xamarin.Forms
            /// on Android takes them from the display's metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(1080 / Density, 1920 / Density);
            public override double ScalingFactor => Density;
        }

        sealed class ResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// This stub returns an empty dictionary. Xamarin.Forms on Android fills it with the
            /// platform's device styles, such as the title and body text styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient(new Xamarin.Android.Net.AndroidClientHandler());

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            /// <summary>
            /// This is always Light in this stub, while Xamarin.Forms on Android follows the
            /// system's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public Ticker CreateTicker() => new LooperTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }

            /// <summary>Android text sizes in sp: Small 14, Medium 18, Large 22; Default is 18 for
            /// text inputs and pickers, 14 otherwise.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Default:
                        return typeof(InputView).IsAssignableFrom(targetElementType) || typeof(Picker).IsAssignableFrom(targetElementType)
                            || typeof(DatePicker).IsAssignableFrom(targetElementType) || typeof(TimePicker).IsAssignableFrom(targetElementType) ? 18 : 14;
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 18;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: throw new ArgumentOutOfRangeException(nameof(size));
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>Text views measure about half a character height per character and 1.2
            /// heights per line; other views 40 x 40.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // This is an estimate, where Android measures the view through its renderer.
                // Example: an 11-character label at font size 14 asks for 77 x 16.8. With a width
                // constraint of 50 it wraps to ceil(77/50) = 2 lines, giving 50 x 33.6 with a
                // minimum of 14 x 33.6.
                string text;
                double fontSize;
                switch (view)
                {
                    case Label l: text = l.FormattedText?.ToString() ?? l.Text; fontSize = l.FontSize; break;
                    case Button b: text = b.Text; fontSize = b.FontSize; break;
                    case Entry e: text = string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text; fontSize = e.FontSize; break;
                    case Editor e: text = string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text; fontSize = e.FontSize; break;
                    case Picker p: text = p.SelectedItem?.ToString() ?? p.Title; fontSize = p.FontSize; break;
                    case DatePicker d: text = d.Date.ToString(d.Format); fontSize = d.FontSize; break;
                    case TimePicker t: text = DateTime.Today.Add(t.Time).ToString(t.Format); fontSize = t.FontSize; break;
                    default: return new SizeRequest(new Size(40, 40));
                }
                if (fontSize <= 0)
                    fontSize = 14;
                var lines = (text ?? "").Split('\n');
                double width = lines.Max(line => line.Length) * fontSize * 0.5;
                int lineCount = lines.Length;
                if (!double.IsInfinity(widthConstraint) && width > widthConstraint && widthConstraint > 0)
                {
                    lineCount = lines.Sum(line => Math.Max(1, (int)Math.Ceiling(line.Length * fontSize * 0.5 / widthConstraint)));
                    width = widthConstraint;
                }
                var size = new Size(Math.Max(width, 1), lineCount * fontSize * 1.2);
                return new SizeRequest(size, new Size(Math.Min(size.Width, fontSize), size.Height));
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    return null;
                return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppDataStore(Path.Combine(AndroidSystem.DataDirectory, "files"));

            public void OpenUriAction(Uri uri) => AndroidSystem.OpenUri(uri);

            public void QuitApplication()
            {
                foreach (var activity in AndroidSystem.ActivityStack.Reverse())
                    activity.Finish();
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                long delay = (long)interval.TotalMilliseconds;
                void Tick()
                {
                    if (callback())
                        Looper.MainLooper.PostDelayed(Tick, delay);
                }
                Looper.MainLooper.PostDelayed(Tick, delay);
            }
        }

        /// <summary>Drives Xamarin.Forms animations at 60 frames a second on the UI looper.</summary>
        sealed class LooperTicker : Ticker
        {
            bool enabled;

            protected override void EnableTimer()
            {
                if (enabled)
                    return;
                enabled = true;
                Looper.MainLooper.PostDelayed(Tick, 16);
            }

            protected override void DisableTimer() => enabled = false;

            void Tick()
            {
                if (!enabled)
                    return;
                SendSignals();
                if (enabled)
                    Looper.MainLooper.PostDelayed(Tick, 16);
            }
        }

        sealed class AppDataStore : IIsolatedStorageFile
        {
            readonly string root;

            public AppDataStore(string root)
            {
                this.root = root;
                Directory.CreateDirectory(root);
            }

            string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>Names the Android renderer of a Xamarin.Forms element type (assembly level).</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}
