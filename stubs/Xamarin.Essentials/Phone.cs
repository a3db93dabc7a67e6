// Stand-in for Xamarin.Essentials Connectivity, MainThread, DeviceInfo (with DevicePlatform and
// DeviceIdiom) and DeviceDisplay, written from the app's calls. The device sets what the phone
// reports: Connectivity.NetworkAccess goes to None when it goes offline; DeviceInfo and
// DeviceDisplay describe the phone. MainThread hands on to Xamarin.Forms' main thread.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        /// <summary>The phone's network state; the device sets it to None when it goes offline
        /// and back to Internet when it comes online.</summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) =>
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);

        public static System.Threading.Tasks.Task InvokeOnMainThreadAsync(Action action) =>
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(action);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();
        public override string ToString() => name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string name;

        DeviceIdiom(string name) => this.name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public bool Equals(DeviceIdiom other) => string.Equals(name, other.name);
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();
        public override string ToString() => name ?? string.Empty;
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    /// <summary>What the phone reports about itself; the device may set each value.</summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;
        public static DeviceIdiom Idiom { get; set; } = DeviceIdiom.Phone;
        public static string VersionString { get; set; } = "11";
        public static string Model { get; set; } = "Text Device";
    }

    /// <summary>The screen size in pixels.</summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>Width and Height are in pixels; Density is pixels per device-independent unit.</summary>
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The phone's screen; the device may set another size.</summary>
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 2.625);
    }
}
