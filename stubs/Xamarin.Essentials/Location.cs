// Stand-in for Xamarin.Essentials, written from the app's calls (not the plug-in's source).
// Permissions and Geolocation answer from DeviceState.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Permission checks other than LocationWhenInUse always answer Granted here, while
    /// Xamarin.Essentials asks the platform for the actual status.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            if (typeof(LocationWhenInUse).IsAssignableFrom(typeof(TPermission)))
            {
                return Task.FromResult(DeviceState.LocationPermission);
            }
            return Task.FromResult(PermissionStatus.Granted);
        }
    }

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

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(DeviceState.GpsOn ? DeviceState.Position : null);
        }
    }
}
