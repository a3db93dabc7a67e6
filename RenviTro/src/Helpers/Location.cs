using System;
using System.Threading.Tasks;
using RenviTro.Services;
using Xamarin.Essentials;

namespace RenviTro.Helpers
{
    /// <summary>
    /// A position read from the phone, in degrees.
    /// </summary>
    public class LocationEventArgs : EventArgs
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    /// <summary>
    /// The phone's position for clock-in, clock-out and the signed timecard.
    /// </summary>
    public static class Location
    {
        const double EarthRadiusMiles = 3958.8;

        /// <summary>
        /// Asks the user for the permission unless it is already granted. A refusal is not an
        /// error here: GetLocation then finds no position.
        /// </summary>
        public static async Task CheckPermissions<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            if (await Permissions.CheckStatusAsync<TPermission>() != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<TPermission>();
            }
        }

        /// <summary>
        /// The current position, or null when the phone has none or may not give it; the reason
        /// is logged.
        /// </summary>
        public static async Task<LocationEventArgs> GetLocation(IErrorService errorService)
        {
            try
            {
                var position = await Geolocation.GetLocationAsync();
                if (position == null)
                {
                    errorService?.BuildAndLogError("No location is available.", nameof(Location) + "." + nameof(GetLocation), 0, Models.ErrorType.Warning);
                    return null;
                }
                return new LocationEventArgs { lat = position.Latitude, lng = position.Longitude };
            }
            catch (Exception ex)
            {
                errorService?.BuildAndLogError(ex, nameof(Location) + "." + nameof(GetLocation));
                return null;
            }
        }

        /// <summary>
        /// Great-circle distance in miles between two (latitude, longitude) points, or null when a
        /// coordinate is missing.
        /// </summary>
        public static double? CalculateDistance((decimal? lat, decimal? lng) from, (decimal? lat, decimal? lng) to)
        {
            if (from.lat == null || from.lng == null || to.lat == null || to.lng == null)
            {
                return null;
            }

            double lat1 = ToRadians((double)from.lat.Value), lat2 = ToRadians((double)to.lat.Value);
            double dLat = lat2 - lat1, dLng = ToRadians((double)(to.lng.Value - from.lng.Value));
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * EarthRadiusMiles * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }
}
