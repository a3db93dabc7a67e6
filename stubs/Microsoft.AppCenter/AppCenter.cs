// Stand-in for Microsoft.AppCenter (AppCenter, LogLevel), Microsoft.AppCenter.Analytics (Analytics) and
// Microsoft.AppCenter.Crashes (Crashes, ErrorReport, ErrorAttachmentLog), written from the app's calls
// in App.OnStart. It keeps what it is given in memory and sends nothing. Start is harmless when
// repeated: a service already started is not started again. Once Crashes is started, an unhandled
// exception becomes an ErrorReport, kept with the attachments the app's GetErrorAttachments gives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
        None = 99
    }

    public static class AppCenter
    {
        static readonly List<Type> started = new List<Type>();

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        /// <summary>The app secret given to the first Start.</summary>
        public static string AppSecret { get; private set; }

        /// <summary>The services started so far.</summary>
        public static IReadOnlyList<Type> StartedServices
        {
            get { lock (started) return started.ToArray(); }
        }

        public static void Start(string appSecret, params Type[] services)
        {
            lock (started)
            {
                if (AppSecret == null)
                    AppSecret = appSecret;
                foreach (var service in services)
                {
                    if (started.Contains(service))
                        continue;
                    started.Add(service);
                    if (service == typeof(Crashes.Crashes))
                        Crashes.Crashes.Begin();
                }
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>Started through AppCenter.Start; the app tracks no events.</summary>
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public class ErrorReport
    {
        internal ErrorReport(Exception exception)
        {
            Id = Guid.NewGuid().ToString();
            AppErrorTime = DateTimeOffset.Now;
            StackTrace = exception?.ToString();
        }

        public string Id { get; }
        public DateTimeOffset AppErrorTime { get; }
        public string StackTrace { get; }
    }

    public class ErrorAttachmentLog
    {
        ErrorAttachmentLog(byte[] data, string fileName, string contentType)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public byte[] Data { get; }
        public string FileName { get; }
        public string ContentType { get; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog(Encoding.UTF8.GetBytes(text ?? string.Empty), fileName, "text/plain");
    }

    public static class Crashes
    {
        static readonly List<(ErrorReport Report, ErrorAttachmentLog[] Attachments)> kept =
            new List<(ErrorReport, ErrorAttachmentLog[])>();

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        /// <summary>The crash reports kept so far, each with its attachments.</summary>
        public static IReadOnlyList<(ErrorReport Report, ErrorAttachmentLog[] Attachments)> Reports
        {
            get { lock (kept) return kept.ToArray(); }
        }

        internal static void Begin() =>
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Keep(e.ExceptionObject as Exception);

        static void Keep(Exception exception)
        {
            var report = new ErrorReport(exception);
            // The app's callback blocks on async work; it runs off the crashing thread, and a
            // callback that does not finish in time leaves the report without attachments.
            var callback = GetErrorAttachments;
            var collect = Task.Run(() => callback?.Invoke(report)?.ToArray());
            ErrorAttachmentLog[] attachments = null;
            try
            {
                if (collect.Wait(TimeSpan.FromSeconds(10)))
                    attachments = collect.Result;
            }
            catch (AggregateException)
            {
            }
            attachments = attachments ?? new ErrorAttachmentLog[0];
            lock (kept)
                kept.Add((report, attachments));
        }
    }
}
