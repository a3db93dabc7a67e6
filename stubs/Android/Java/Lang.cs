// Stands in for the Android platform (Java.Lang of Mono.Android), written from the app's calls:
// every Android object derives from Java.Lang.Object; Java exceptions derive from System.Exception.
using System;
using System.Threading;

namespace Java.Lang
{
    public class Object : IDisposable, global::Android.Runtime.IJavaObject
    {
        static long lastHandle;

        public Object()
        {
            Handle = new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        /// <summary>Identifies the peer object; zero once disposed.</summary>
        public IntPtr Handle { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            Handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
}
