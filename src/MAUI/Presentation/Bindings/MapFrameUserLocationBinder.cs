/*
 * Keeps the map's user-location display in step with the frame's UserTrackingMode and, while
 * tracking is on, copies each location update from the location service into the frame's
 * UserLocation.
 */
using SolmeTix.Maps.Core;
using Microsoft.Maui.Controls.Maps;

namespace SolmeTix.MAUI.Presentation.Bindings
{
  using SolmeTix;
  using SolmeTix.MAUI.Presentation;

  public class MapFrameUserLocationBinder : BindingController<Map, IMapFrame>
  {
    protected override void Bind()
    {
      UpdateTrackingMode();

      SubscribeOnPropertyChanged(Frame, "UserTrackingMode", UpdateTrackingMode);
    }

    protected override void Unbind()
    {
      // The handler is removed only if it was added, so the handler is never removed twice and
      // later binds start from a clean state.
      if (_subscribed)
      {
        Service<ILocationService>.GetInstance().LocationChanged -= OnLocationChanged;
      }
      _subscribed = false;

      base.Unbind();
    }

    private void UpdateTrackingMode()
    {
      // Turning tracking off hides the user marker, drops the subscription and resets UserLocation
      // to Location.Unknown.
      if (Frame.UserTrackingMode == UserTrackingMode.None)
      {
        View.IsShowingUser = false;
        if (_subscribed)
        {
          Service<ILocationService>.GetInstance().LocationChanged -= OnLocationChanged;
        }
        Frame.UserLocation = Location.Unknown;
        _subscribed = false;
        return;
      }

      View.IsShowingUser = true;

      // The _subscribed guard keeps repeated mode changes between non-None values from attaching
      // the handler more than once.
      if (!_subscribed)
      {
        Service<ILocationService>.GetInstance().LocationChanged += OnLocationChanged;
      }
      _subscribed = true;
    }

    private void OnLocationChanged()
    {
      Frame.UserLocation = Service<ILocationService>.GetInstance().Location;
    }

    bool _subscribed;
  }
}
