// Stand-in for Xamarin.Essentials Geolocation and Location, written from the app's location helper
// (RenviTro.Helpers.Location), which asks the phone where it is for clock-in, clock-out and the
// signed timecard. The text device has no GPS: it reports the position it is given
// (Geolocation.Position, or the environment setting FAVORITE_DEVICE_LOCATION "lat,lng" at start),
// none until then, and only to an app that holds the location permission.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>Thrown when the app reads the position without the location permission.</summary>
    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }

    public static class Geolocation
    {
        /// <summary>The phone's position as the device sets it; null while it has no fix.</summary>
        public static Location Position { get; set; } = FromSetting(Environment.GetEnvironmentVariable("FAVORITE_DEVICE_LOCATION"));

        /// <summary>The current position, or null when the phone has none.</summary>
        public static async Task<Location> GetLocationAsync()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status != PermissionStatus.Granted)
                throw new PermissionException("LocationWhenInUse permission was not granted: " + status);
            var position = Position;
            return position == null ? null : new Location(position.Latitude, position.Longitude);
        }

        static Location FromSetting(string value)
        {
            var parts = value?.Split(',');
            if (parts == null || parts.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                return null;
            return new Location(latitude, longitude);
        }
    }
}
