// Stand-in for Xamarin.Essentials Permissions, written from the app's use of
// Permissions.LocationWhenInUse as the type argument of its own location permission check. The
// phone remembers each permission's status once asked; when the app requests one that is not
// granted, the device answers through Permissions.Ask (the phone user's Allow / Deny).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static class Permissions
    {
        static readonly Dictionary<string, PermissionStatus> statuses = new Dictionary<string, PermissionStatus>();

        /// <summary>The device's answer when the app requests a permission (given the permission
        /// name); true grants it. When unset, the phone user allows.</summary>
        public static Func<string, Task<bool>> Ask { get; set; }

        public abstract class BasePermission
        {
            string Name => GetType().Name;

            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                lock (statuses)
                    return Task.FromResult(statuses.TryGetValue(Name, out var status) ? status : PermissionStatus.Unknown);
            }

            public virtual async Task<PermissionStatus> RequestAsync()
            {
                var current = await CheckStatusAsync();
                if (current == PermissionStatus.Granted)
                    return current;
                var ask = Ask;
                var granted = ask == null || await ask(Name);
                var status = granted ? PermissionStatus.Granted : PermissionStatus.Denied;
                lock (statuses)
                    statuses[Name] = status;
                return status;
            }
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();
    }
}
