// Stands in for the Android platform (Android.Runtime of Mono.Android), written from the app's calls.
using System;

namespace Android.Runtime
{
    /// <summary>What the Java bridge needs of a listener or callback: a peer object handle. Types
    /// implementing Android listener interfaces get it by deriving from Java.Lang.Object.</summary>
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    /// <summary>The generated Resource classes call this from their static constructors. On a
    /// device it renumbers the ids of library resources; the stand-in keeps the ids as
    /// generated, as an app built on its own does.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
