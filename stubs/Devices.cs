// Stand-ins for the device's storage and location services, registered in the host's MauiApp
// so that MAUI serves them through Preferences, SecureStorage and Geolocation: values are kept
// in memory, and the position is the one the test or the example gives the device.
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;

namespace SolmeTix.Stubs
{
    public class DevicePreferences : IPreferences
    {
        private readonly Dictionary<(string, string), object> _values = new Dictionary<(string, string), object>();

        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (_values)
                return _values.ContainsKey((sharedName, key));
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (_values)
                _values.Remove((sharedName, key));
        }

        public void Clear(string sharedName = null)
        {
            lock (_values)
            {
                foreach (var key in _values.Keys.Where(x => x.Item1 == sharedName).ToList())
                    _values.Remove(key);
            }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_values)
                _values[(sharedName, key)] = value;
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (_values)
                return _values.TryGetValue((sharedName, key), out var value) ? (T)value : defaultValue;
        }
    }

    public class DeviceSecureStorage : ISecureStorage
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> _values = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        public Task<string> GetAsync(string key)
        {
            return Task.FromResult(_values.TryGetValue(key, out var value) ? value : null);
        }

        public Task SetAsync(string key, string value)
        {
            _values[key] = value;
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            return _values.TryRemove(key, out _);
        }

        public void RemoveAll()
        {
            _values.Clear();
        }
    }

    /// <summary>A device whose position is set by whoever moves it.</summary>
    public class DeviceGeolocation : IGeolocation
    {
        public Location Position { get; set; }

        /// <summary>The last request for a reading, with the accuracy and timeout asked for.</summary>
        public GeolocationRequest LastRequest { get; private set; }

        public bool IsListeningForeground => false;

        public bool IsEnabled => true;

        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;

        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed;

        public Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(Position);
        }

        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            LastRequest = request;
            return Task.FromResult(Position);
        }

        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request)
        {
            return Task.FromResult(false);
        }

        public void StopListeningForeground()
        {
        }
    }
}
