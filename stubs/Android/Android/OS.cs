// Stands in for the Android platform (Android.OS of Mono.Android), written from the app's calls:
// Bundle, Build.VERSION.SdkInt, SystemClock, and the main Looper, the one UI thread's message queue
// that the device program pumps.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public Bundle() { }

        public Bundle(Bundle other)
        {
            if (other != null)
                foreach (var pair in other.values)
                    values[pair.Key] = pair.Value;
        }

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public ICollection<string> KeySet() => new List<string>(values.Keys);
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The phone's API level. The stand-in phone runs Android 11 (30); a device
            /// program may set another level before the app starts.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
        }
    }

    public static class SystemClock
    {
        static readonly Stopwatch uptime = Stopwatch.StartNew();

        /// <summary>Milliseconds since boot, not counting sleep.</summary>
        public static long UptimeMillis() => uptime.ElapsedMilliseconds;

        /// <summary>CPU time the calling thread has used, in milliseconds (not wall time).</summary>
        public static long CurrentThreadTimeMillis()
        {
            try
            {
                // First field: nanoseconds this thread has run on a CPU.
                var fields = File.ReadAllText("/proc/thread-self/schedstat").Split(' ');
                return long.Parse(fields[0]) / 1_000_000;
            }
            catch (Exception)
            {
                return (long)Process.GetCurrentProcess().TotalProcessorTime.TotalMilliseconds;
            }
        }
    }

    /// <summary>
    /// The main thread's message queue. Lifecycle calls, Xamarin.Forms' BeginInvokeOnMainThread,
    /// timers, dialogs and Play Services callbacks are posted here from any thread and run, in
    /// order, on the one thread that pumps it (the first thread to pump or PrepareMainLooper
    /// becomes the UI thread and gets a SynchronizationContext posting back here). An exception
    /// thrown by a message comes out of the pumping call, as an uncaught exception on the main
    /// thread does on a phone.
    /// </summary>
    public sealed class Looper
    {
        static readonly Looper main = new Looper();

        readonly object gate = new object();
        readonly PriorityQueue<Action, (long due, long seq)> queue = new PriorityQueue<Action, (long, long)>();
        readonly AutoResetEvent posted = new AutoResetEvent(false);
        long seq;
        Thread thread;

        Looper() { }

        public static Looper MainLooper => main;

        public static Looper MyLooper() => main.IsCurrentThread ? main : null;

        /// <summary>Makes the calling thread the UI thread.</summary>
        public static void PrepareMainLooper() => main.Bind();

        public bool IsCurrentThread => thread == Thread.CurrentThread;

        public Thread Thread => thread;

        public void Post(Action action) => PostDelayed(action, 0);

        public void PostDelayed(Action action, long delayMillis)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            lock (gate)
                queue.Enqueue(action, (SystemClock.UptimeMillis() + Math.Max(0, delayMillis), seq++));
            posted.Set();
        }

        /// <summary>Number of messages waiting, due or not.</summary>
        public int PendingCount
        {
            get { lock (gate) return queue.Count; }
        }

        /// <summary>Runs every message that is due now, in order; returns how many ran.</summary>
        public int RunPending(Action afterEach = null)
        {
            Bind();
            int count = 0;
            while (TryTakeDue(out var action))
            {
                count++;
                action();
                afterEach?.Invoke();
            }
            return count;
        }

        /// <summary>Pumps until no message has run for <paramref name="quiet"/>, or until
        /// <paramref name="timeout"/>; true if it went quiet.</summary>
        public bool RunUntilIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            var lastWork = TimeSpan.Zero;
            while (clock.Elapsed < timeout)
            {
                if (RunPending() > 0)
                    lastWork = clock.Elapsed;
                else if (clock.Elapsed - lastWork >= quiet)
                    return true;
                else
                    Wait(Min(quiet - (clock.Elapsed - lastWork), timeout - clock.Elapsed));
            }
            return false;
        }

        /// <summary>Pumps until <paramref name="condition"/> holds (checked between messages) or
        /// <paramref name="timeout"/> passes; returns the condition's last value.</summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed >= timeout)
                    return false;
                if (!TryTakeDue(out var action))
                {
                    Bind();
                    Wait(Min(TimeSpan.FromMilliseconds(50), timeout - clock.Elapsed));
                    continue;
                }
                Bind();
                action();
            }
            return true;
        }

        /// <summary>Pumps for the given time.</summary>
        public void RunFor(TimeSpan duration)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < duration)
            {
                if (RunPending() == 0)
                    Wait(duration - clock.Elapsed);
            }
        }

        /// <summary>Pumps on the calling thread until cancelled.</summary>
        public void Loop(CancellationToken cancellation)
        {
            while (!cancellation.IsCancellationRequested)
            {
                if (RunPending() == 0)
                    Wait(TimeSpan.FromMilliseconds(100));
            }
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread and waits for it; its exception
        /// is rethrown to the caller. Inline when called on the UI thread; otherwise the UI thread
        /// must be pumping.</summary>
        public void Send(Action action) => Send<object>(() => { action(); return null; });

        public T Send<T>(Func<T> func)
        {
            if (IsCurrentThread)
                return func();
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim(false))
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        void Bind()
        {
            lock (gate)
            {
                if (thread == null)
                {
                    thread = Thread.CurrentThread;
                    SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
                }
                else if (thread != Thread.CurrentThread)
                    throw new InvalidOperationException("Only the UI thread (" + thread.ManagedThreadId + ") may pump the main looper.");
            }
        }

        bool TryTakeDue(out Action action)
        {
            lock (gate)
            {
                if (queue.TryPeek(out action, out var key) && key.due <= SystemClock.UptimeMillis())
                {
                    queue.Dequeue();
                    return true;
                }
                action = null;
                return false;
            }
        }

        void Wait(TimeSpan max)
        {
            long wait = (long)max.TotalMilliseconds;
            lock (gate)
            {
                if (queue.TryPeek(out _, out var key))
                    wait = Math.Min(wait, key.due - SystemClock.UptimeMillis());
            }
            if (wait > 0)
                posted.WaitOne((int)Math.Min(wait, int.MaxValue));
        }

        static TimeSpan Min(TimeSpan a, TimeSpan b) => a < b ? a : b;

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper) { this.looper = looper; }

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
