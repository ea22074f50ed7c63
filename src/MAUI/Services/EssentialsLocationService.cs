/*
 * Wraps the platform geolocation API as a one-shot location source: each TryGetLocation call asks
 * for a single fix at the configured accuracy and caches the result along with a local timestamp.
 * Continuous tracking through the events or a listener throws NotSupportedException.
 */
using Microsoft.Maui.Devices.Sensors;

namespace SolmeTix.MAUI.Services;

public class EssentialsLocationService : ILocationService
{
    private GeolocationAccuracy _accuracy;
    /// <summary>
    /// The accuracy is fixed here and used by every request.
    /// </summary>
    public EssentialsLocationService(GeolocationAccuracy accuracy = GeolocationAccuracy.Medium)
    {
        _accuracy = accuracy;
    }

    /// <summary>
    /// Reports Off whatever requests have been made.
    /// </summary>
    public LocationServiceState State => LocationServiceState.Off;

    public Location Location { get; private set; }

    public DateTime LastLocationUpdateTime { get; private set; }

    /// <summary>
    /// Subscribing or unsubscribing throws, so callers must poll TryGetLocation instead.
    /// </summary>
    public event Action LocationChanged
    {
        add => throw new NotSupportedException("Xamarin.Essentials not support LocationChanged event");
        remove => throw new NotSupportedException("Xamarin.Essentials not support LocationChanged event");
    }

    public event Action StateChanged
    {
        add => throw new NotSupportedException("Xamarin.Essentials not support StateChanged event");
        remove => throw new NotSupportedException("Xamarin.Essentials not support StateChanged event");
    }

    public ILocationListener CreateListener()
    {
        throw new NotSupportedException("Xamarin.Essentials not support Location listening");
    }

    /// <summary>
    /// The timeout is in milliseconds, so 5000 gives a five-second limit. A null result returns
    /// Location.Unknown and leaves the cached Location and timestamp unchanged.
    /// </summary>
    public async Task<Location> TryGetLocation(int timeout)
    {
        var res = await Geolocation.GetLocationAsync(new GeolocationRequest(_accuracy, TimeSpan.FromMilliseconds(timeout)));
        if (res == null)
            return Location.Unknown;
        LastLocationUpdateTime = DateTime.Now;
        return Location = new Location(res.Latitude, res.Longitude);
    }
}
