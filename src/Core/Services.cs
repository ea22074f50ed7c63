/*
 * Declares service contracts for logging, main-thread dispatch, key-value storage, timers and
 * location. The console logger is the only implementation among them. Timer.SheduleAction turns a
 * delay into a one-shot main-thread timer from the registered ITimerFactory. Location and
 * LocationRect are immutable coordinate values, with NaN marking an unknown position. Language
 * keeps per-culture translation tables in static state and translates into the current culture
 * only while translation is enabled, otherwise giving back the input text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace SolmeTix
{
    public interface ILogService
    {
        void Log(string message);
    }

    public class ConsoleLogService : ILogService
    {
        public void Log(string message)
        {
            // Each message becomes one line on standard output.
            Console.WriteLine(message);
        }
    }

    public interface IMainThreadDispatcher
    {
        bool IsMainThread { get; }

        void BeginInvoke(Action action);
    }

    public interface IAppKeyValueStore
    {
        /// <summary>The value stored under the key, or null.</summary>
        string this[string key] { get; set; }

        /// <summary>Raised with the key after its value was written.</summary>
        event Action<string> ValueChanged;
    }

    public interface ITimer : IDisposable
    {
        int Period { get; }

        object State { get; }
    }

    public interface ITimerFactory
    {
        /// <summary>
        /// A timer that runs the callback on the main thread after dueTime ms, then every period
        /// ms, or once with period -1.
        /// </summary>
        ITimer CreateAndStartMainTimer(Action<ITimer> callback, object state, int dueTime, int period);

        ITimer CreateAndStartBackgroundTimer(Action<ITimer> callback, object state, int dueTime, int period);
    }

    public class Timer
    {
        /// <summary>
        /// Timer holds no state, so this shared instance only gives callers a place to call
        /// SheduleAction.
        /// </summary>
        public static readonly Timer Main = new Timer();

        /// <summary>Runs the action once, on the main thread, after the delay in ms.</summary>
        public void SheduleAction(Action action, int ms)
        {
            // A period of -1 makes the timer fire once; SheduleAction(a, 500) runs a once after
            // 500 ms. Without a registered ITimerFactory, Service.GetInstance throws
            // InvalidOperationException.
            Service<ITimerFactory>.GetInstance().CreateAndStartMainTimer(timer => action(), null, ms, -1);
        }
    }

    public enum LocationServiceState
    {
        Off,
        AccessAllowed,
    }

    public struct Location
    {
        /// <summary>
        /// NaN never compares equal, so test with Undefined rather than against Unknown. Note that
        /// default(Location) is 0,0 and counts as defined.
        /// </summary>
        public static readonly Location Unknown = new Location(double.NaN, double.NaN);

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>
        /// True when either coordinate is NaN, for Unknown and for any half-known position.
        /// </summary>
        public bool Undefined => double.IsNaN(Latitude) || double.IsNaN(Longitude);
    }

    /// <summary>A region between its north-west and south-east corners.</summary>
    public struct LocationRect
    {
        public LocationRect(Location topLeft, Location bottomRight)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        public Location TopLeft { get; }

        public Location BottomRight { get; }
    }

    public interface ILocationListener
    {
    }

    public interface ILocationService
    {
        LocationServiceState State { get; }

        Location Location { get; }

        DateTime LastLocationUpdateTime { get; }

        event Action LocationChanged;

        event Action StateChanged;

        ILocationListener CreateListener();

        Task<Location> TryGetLocation(int timeout);
    }

    /// <summary>
    /// Translates the app's texts into the current culture while translation is enabled.
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// Keyed by culture name such as "fr-FR"; adding a table for a name already present
        /// replaces the old table instead of merging into it.
        /// </summary>
        private static readonly Dictionary<string, IDictionary<string, string>> _translations = new Dictionary<string, IDictionary<string, string>>();
        /// <summary>
        /// Taken once, when Language is first used; later changes to the thread's UI culture do not
        /// reach it.
        /// </summary>
        private static CultureInfo _currentCulture = CultureInfo.CurrentUICulture;
        private static bool _translationEnabled = true;

        public static event Action<CultureInfo> CurrentCultureChanged;

        public static event Action<bool> TranslationEnabledChanged;

        public static CultureInfo CurrentCulture
        {
            get => _currentCulture;
            set
            {
                // Setting an equal culture raises nothing; CurrentCultureChanged fires only on an
                // actual change.
                if (Equals(_currentCulture, value))
                    return;
                _currentCulture = value;
                CurrentCultureChanged?.Invoke(value);
            }
        }

        public static bool TranslationEnabled
        {
            get => _translationEnabled;
            set
            {
                // As with the culture, the event fires only when the flag really changes.
                if (_translationEnabled == value)
                    return;
                _translationEnabled = value;
                TranslationEnabledChanged?.Invoke(value);
            }
        }

        public static void AddTranslations(CultureInfo culture, IDictionary<string, string> translations)
        {
            _translations[culture.Name] = translations;
        }

        /// <summary>The text in the current culture, or the text itself where it has none.</summary>
        public static string Translate(string text)
        {
            // Lookup is by exact culture name, so a table for "fr" is not used while the culture
            // is "fr-FR". Translation being disabled, no table for the culture, or no entry for
            // the text each give the text back unchanged.
            return TranslationEnabled
                && _translations.TryGetValue(CurrentCulture.Name, out var translations)
                && translations.TryGetValue(text, out var translation)
                ? translation
                : text;
        }
    }

    public static class EnumerableExtentionMethods
    {
        /// <summary>
        /// Runs the action on each item in order, at once, not deferred as LINQ queries are.
        /// </summary>
        public static void Foreach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
