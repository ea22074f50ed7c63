/*
 * Location service over the MAUI Essentials Geolocation API that works only by polling.
 * TryGetLocation requests one fix with the accuracy fixed at construction, then caches the
 * position and the local time it was taken. Listener creation and both change events throw
 * NotSupportedException, so a caller learns of a new position only by calling TryGetLocation
 * again.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Essentials;

namespace SolmeTix.MAUI
{
    public class EssentialsLocationService : ILocationService
    {
        private GeolocationAccuracy _accuracy;

        public LocationServiceState State
        {
            // Always reports AccessAllowed; no permission is checked here.
            get => LocationServiceState.AccessAllowed;
        }

        public Location Location { get; private set; }

        /// <summary>
        /// Adding or removing a handler throws, so no caller can subscribe to this event.
        /// </summary>
        public event Action LocationChanged
        {
            add { throw new NotSupportedException("Xamarin.Essentials not support LocationChanged event"); }
            remove { throw new NotSupportedException("Xamarin.Essentials not support LocationChanged event"); }
        }

        public event Action StateChanged
        {
            add { throw new NotSupportedException("Xamarin.Essentials not support StateChanged event"); }
            remove { throw new NotSupportedException("Xamarin.Essentials not support StateChanged event"); }
        }

        public DateTime LastLocationUpdateTime { get; private set; }

        public EssentialsLocationService(GeolocationAccuracy accuracy = GeolocationAccuracy.Medium)
        {
            _accuracy = accuracy;
        }

        public ILocationListener CreateListener()
        {
            throw new NotSupportedException("Xamarin.Essentials not support Location listening");
        }

        /// <summary>
        /// Asks with the accuracy chosen in the constructor and the timeout in ms; gives
        /// Location.Unknown when the device has no location.
        /// </summary>
        public async Task<Location> TryGetLocation(int timeout)
        {
            var location = await Geolocation.GetLocationAsync(new GeolocationRequest(_accuracy, TimeSpan.FromMilliseconds(timeout)));
            // When no fix comes back, Location and LastLocationUpdateTime keep their previous
            // values.
            if (location == null)
                return Location.Unknown;
            LastLocationUpdateTime = DateTime.Now;
            // Stores the converted position in Location and returns that same value.
            return Location = new Location(location.Latitude, location.Longitude);
        }
    }
}
