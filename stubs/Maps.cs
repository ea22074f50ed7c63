// Stand-in for Microsoft.Maui.Controls.Maps and Microsoft.Maui.Maps, which no served package
// holds: a small working map control with the members the map binders call. MoveToRegion makes
// the span the visible region and raises its change; Pins is a plain list.
using System.Collections.Generic;
using Microsoft.Maui.Devices.Sensors;

namespace Microsoft.Maui.Maps
{
    public class MapSpan
    {
        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Location Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    using Microsoft.Maui.Maps;

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult,
    }

    public class Pin : BindableObject
    {
        public string Label { get; set; }

        public string Address { get; set; }

        public Location Location { get; set; }

        public PinType Type { get; set; }
    }

    public class Map : View
    {
        private MapSpan _visibleRegion;
        private bool _isShowingUser;

        public IList<Pin> Pins { get; } = new List<Pin>();

        public bool IsShowingUser
        {
            get => _isShowingUser;
            set
            {
                _isShowingUser = value;
                OnPropertyChanged();
            }
        }

        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            private set
            {
                _visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
