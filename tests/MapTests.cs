/*
 * Supplies a test MapFrame, a PinFrame, a DeviceLocationService that moves only when told, and
 * tests that a bound Map and its frame keep region, pins and user location in step. BoundMap
 * bootstraps the presentation and map modules plus LocationModule, which swaps in
 * DeviceLocationService, then lays the map out at 400 by 800 and binds it. The 400 pixel width is
 * what the zoom numbers in the region test rest on. Each test changes either the map or the frame
 * and asserts the other side.
 */
using System.Collections;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using SolmeTix.Maps.Core;
using SolmeTix.Stubs;

namespace SolmeTix.Tests
{
    public class MapFrame : TestFrame, IMapFrame
    {
        private Location _center;
        private double _zoomLevel;
        private LocationRect _viewPort;
        private UserTrackingMode _userTrackingMode;
        private IEnumerable _dataSource;

        public Location Center
        {
            get => _center;
            set => Set(ref _center, value);
        }

        public double ZoomLevel
        {
            get => _zoomLevel;
            set => Set(ref _zoomLevel, value);
        }

        /// <summary>
        /// HeightToWidthAspect and UserLocation are plain auto properties and do not go through
        /// Set, unlike the other frame properties.
        /// </summary>
        public double HeightToWidthAspect { get; set; }

        public LocationRect ViewPort
        {
            get => _viewPort;
            set => Set(ref _viewPort, value);
        }

        public UserTrackingMode UserTrackingMode
        {
            get => _userTrackingMode;
            set => Set(ref _userTrackingMode, value);
        }

        public Location UserLocation { get; set; }

        public IEnumerable DataSource
        {
            get => _dataSource;
            set => Set(ref _dataSource, value);
        }

        /// <summary>
        /// The source is enumerated again on each call, and ElementAt throws for an index past its
        /// end.
        /// </summary>
        public object GetItemAtIndex(int index)
        {
            return DataSource.Cast<object>().ElementAt(index);
        }

        /// <summary>
        /// Items are copied to a list first, so a missing item gives -1 and matching uses the
        /// list's equality check.
        /// </summary>
        public int IndexOf(object item)
        {
            return DataSource.Cast<object>().ToList().IndexOf(item);
        }
    }

    public class PinFrame : IMapPinFrame
    {
        public string Title { get; set; }

        public string Subtitle { get; set; }

        public Location Location { get; set; }
    }

    /// <summary>
    /// The location changes only through MoveTo, which stamps the time and raises LocationChanged;
    /// State is fixed at AccessAllowed and StateChanged is never raised.
    /// </summary>
    public class DeviceLocationService : ILocationService
    {
        public LocationServiceState State => LocationServiceState.AccessAllowed;

        public Location Location { get; private set; }

        public DateTime LastLocationUpdateTime { get; private set; }

        public event Action LocationChanged;

        public event Action StateChanged;

        public ILocationListener CreateListener()
        {
            // No listener is offered; callers get NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The timeout is ignored; the current Location is returned at once.
        /// </summary>
        public Task<Location> TryGetLocation(int timeout)
        {
            return Task.FromResult(Location);
        }

        public void MoveTo(Location location)
        {
            Location = location;
            LastLocationUpdateTime = DateTime.Now;
            LocationChanged?.Invoke();
        }
    }

    [Collection("Core")]
    public class MapTests
    {
        private class LocationModule : Module
        {
            public override void RegisterServices(ICompositionBatch batch)
            {
                // Replacing the registration lets a test fetch the service and move the device
                // with MoveTo.
                batch.Replace<ILocationService>(() => new DeviceLocationService());
            }
        }

        private static Map BoundMap(MapFrame frame)
        {
            // The modules are run before the Map is made, so the map binders are registered when
            // BindFrame runs.
            Bootstrapper.Run(new PresentationModule(), new PresentationMapsModule(), new LocationModule());
            var map = new Map();
            map.Layout(new Rect(0, 0, 400, 800));
            map.BindFrame(frame);
            return map;
        }

        [Fact]
        public void FrameAndMapRegionFollowEachOther()
        {
            Host.Run(() =>
            {
                var frame = new MapFrame { Center = new Location(50, 10), ZoomLevel = 10 };
                var map = BoundMap(frame);
                Assert.Equal(50, map.VisibleRegion.Center.Latitude, 6);
                Assert.Equal(10, map.VisibleRegion.Center.Longitude, 6);
                // At zoom 10 a 400 pixel wide map spans 400 × 2^10 × 360 / 2^29 = 144000 / 524288,
                // about 0.2747 degrees of longitude.
                Assert.Equal(400 * Math.Pow(2, 10) * 360 / Math.Pow(2, 29), map.VisibleRegion.LongitudeDegrees, 6);
                Assert.Equal(10, frame.ZoomLevel);

                var span = new MapSpan(new Microsoft.Maui.Devices.Sensors.Location(40, 20), 1, 2);
                // Moving the map writes its region back to the frame; the span is 1 degree of
                // latitude by 2 of longitude.
                map.MoveToRegion(span);
                Assert.Same(span, map.VisibleRegion);
                Assert.Equal(new Location(40, 20), frame.Center);
                // The aspect is 2 for a span of 1 degree of latitude by 2 of longitude.
                Assert.Equal(2, frame.HeightToWidthAspect);
                // The view port is the span's box around (40, 20): half a degree of latitude and
                // one of longitude on each side.
                Assert.Equal(new LocationRect(new Location(40.5, 19), new Location(39.5, 21)), frame.ViewPort);
                Assert.Equal(MapsZoom(2, 400), frame.ZoomLevel);

                // A frame view port from (12, 30) to (10, 34) moves the map to centre (11, 32)
                // with a span of 2 by 4 degrees.
                frame.ViewPort = new LocationRect(new Location(12, 30), new Location(10, 34));
                Assert.Equal(new Location(11, 32), new Location(map.VisibleRegion.Center.Latitude, map.VisibleRegion.Center.Longitude));
                Assert.Equal(2, map.VisibleRegion.LatitudeDegrees);
                Assert.Equal(4, map.VisibleRegion.LongitudeDegrees);
            });
        }

        /// <summary>The zoom level at which the width in pixels spans the longitude degrees.</summary>
        private static double MapsZoom(double longitudeDegrees, double width)
        {
            // Degrees are scaled by 2^29 / 360 per pixel, the base-2 log is rounded to a whole
            // level, and the result is subtracted from 20. For 2 degrees over 400 pixels, 2 × 2^29
            // / 360 / 400 ≈ 7456.5, log2 ≈ 12.86, which rounds to 13, giving zoom 7.
            return 20 - Math.Round(Math.Log(longitudeDegrees * Math.Pow(2, 29) / 360 / width, 2));
        }

        [Fact]
        public void PinsFollowTheDataSource()
        {
            Host.Run(async () =>
            {
                var first = new PinFrame { Title = "one", Subtitle = "first street", Location = new Location(1, 2) };
                var items = new ObservableCollection<object> { first };
                var frame = new MapFrame { DataSource = items };
                var map = BoundMap(frame);
                var pin = Assert.Single(map.Pins);
                // Title becomes Label, Subtitle becomes Address, and Location gives the pin's
                // coordinates.
                Assert.Equal(("one", "first street", 1d, 2d), (pin.Label, pin.Address, pin.Location.Latitude, pin.Location.Longitude));

                var second = new PinFrame { Title = "two" };
                items.Add(second);
                items.Remove(first);
                // Right after Add and Remove the old pin object is still the only pin, so the
                // update is applied later; the loop polls for up to two seconds until it is
                // replaced.
                Assert.Same(pin, Assert.Single(map.Pins));
                for (var i = 0; i < 100 && map.Pins[0] == pin; i++)
                    await Task.Delay(20);
                Assert.Equal("two", Assert.Single(map.Pins).Label);

                // A null data source clears every pin.
                frame.DataSource = null;
                Assert.Empty(map.Pins);

                // An item that is not a pin frame makes binding throw NotSupportedException.
                Assert.Throws<NotSupportedException>(() => BoundMap(new MapFrame { DataSource = new[] { "not a pin" } }));
            });
        }

        [Fact]
        public void UserLocationFollowsTheLocationServiceWhileTracking()
        {
            Host.Run(() =>
            {
                var frame = new MapFrame { UserTrackingMode = UserTrackingMode.Follow };
                var map = BoundMap(frame);
                var device = (DeviceLocationService)Service<ILocationService>.GetInstance();
                // Follow mode shows the user on the map and copies each device move into
                // frame.UserLocation.
                Assert.True(map.IsShowingUser);
                device.MoveTo(new Location(3, 4));
                Assert.Equal(new Location(3, 4), frame.UserLocation);

                // Turning tracking off hides the user, resets UserLocation to undefined, and later
                // device moves are not copied.
                frame.UserTrackingMode = UserTrackingMode.None;
                Assert.False(map.IsShowingUser);
                Assert.True(frame.UserLocation.Undefined);
                device.MoveTo(new Location(5, 6));
                Assert.True(frame.UserLocation.Undefined);

                frame.UserTrackingMode = UserTrackingMode.FollowWithHeading;
                // After unbinding, even turning tracking back on does not make device moves reach
                // the frame.
                map.UnbindFrame();
                device.MoveTo(new Location(7, 8));
                Assert.True(frame.UserLocation.Undefined);
            });
        }
    }
}
