/*
 * Syncs a map frame and a MAUI Map in both directions. Frame changes to center, zoom or viewport
 * move the map, and the map's visible region is written back to the frame. The frame's DataSource
 * items are mirrored as pins. Bind pushes the frame's region to the map, reads the map's region
 * back, then subscribes to collection changes and builds the pins. Collection change bursts are
 * batched through a timer. _pinsMap records which pin belongs to which item, so only the
 * differences are applied.
 */
using SolmeTix.Maps.Core;
using Microsoft.Maui.Controls.Maps;

namespace SolmeTix.MAUI.Presentation.Bindings
{
  using SolmeTix;
  using SolmeTix.MAUI.Presentation;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;

  public class MapFrameWithMapBinder : BindingController<Map, IMapFrame>
  {
    private const int MAX_LEVEL = 20;

    protected override void Bind()
    {
      Frame.PropertyChanged += OnFramePropertyChanged;
      View.PropertyChanged += OnViewPropertyChanged;
      View.SizeChanged += OnViewSizeChanged;
      // Pushing the frame's region first means the frame's center and zoom win over the map's
      // initial region when both are read on bind.
      UpdateMapVisibleRegion();
      UpdateFrameViewPort();
      SubscribeOnDataSourceChanged(Frame, OnFrameItemsCollectionChanged);
      UpdateMapItems();
    }

    protected override void Unbind()
    {
      Frame.PropertyChanged -= OnFramePropertyChanged;
      View.PropertyChanged -= OnViewPropertyChanged;
      View.SizeChanged -= OnViewSizeChanged;

      base.Unbind();
    }

    void OnViewSizeChanged(object sender, EventArgs e)
    {
      UpdateMapVisibleRegion();
    }

    private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Center" )
      {
        UpdateMapVisibleRegion();
        return;
      }

      if (e.PropertyName == "ZoomLevel")
      {
        UpdateMapVisibleRegion();
        return;
      }

      if (e.PropertyName == "ViewPort")
      {
        View.SetRegion(Frame.ViewPort.TopLeft, Frame.ViewPort.BottomRight);
        return;
      }

      if (e.PropertyName == "DataSource")
      {
        UpdateMapItems();
        return;
      }
    }

    private void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(Map.VisibleRegion))
      {
        UpdateFrameViewPort();
        return;
      }
    }

    void UpdateMapVisibleRegion()
    {
      // A negative width or height means the view has no usable size yet, so the region is left
      // unchanged until OnViewSizeChanged fires.
      if (View.Bounds.Height < 0 || View.Bounds.Width < 0)
      {
        return;
      }

      var zoomLevel = (int)(Frame.ZoomLevel / MAX_LEVEL * MAX_LEVEL);
      View.SetRegion(Frame.Center, zoomLevel );
    }

    void UpdateFrameViewPort()
    {
      if (!IsBinded)
      {
        return;
      }

      if (View.Bounds.Height < 0 || View.Bounds.Width < 0 || View.VisibleRegion == null)
      {
        return;
      }

      // The frame handler is detached while the frame is written. Otherwise each Center, ZoomLevel
      // or ViewPort assignment would move the map again and echo back here. The finally block
      // reattaches it even if a write throws.
      Frame.PropertyChanged -= OnFramePropertyChanged;
      try
      {
        Frame.Center = new Location(View.VisibleRegion.Center.Latitude, View.VisibleRegion.Center.Longitude);
        var level = (int)(View.GetZoomLevel() / (double)MAX_LEVEL * MAX_LEVEL);
        Frame.ZoomLevel = level;
        Frame.HeightToWidthAspect = View.Bounds.Height / View.Bounds.Width;
        // The corners are the center plus or minus half the span. For example, center (10, 20)
        // with 4 by 6 degrees gives topLeft (12, 17) and bottomRight (8, 23).
        var topLeft = new Location(View.VisibleRegion.Center.Latitude + View.VisibleRegion.LatitudeDegrees / 2,
          View.VisibleRegion.Center.Longitude - View.VisibleRegion.LongitudeDegrees / 2);
        var bottomRight = new Location(View.VisibleRegion.Center.Latitude - View.VisibleRegion.LatitudeDegrees / 2,
          View.VisibleRegion.Center.Longitude + View.VisibleRegion.LongitudeDegrees / 2);

        Frame.ViewPort = new LocationRect(topLeft, bottomRight);
      }
      finally
      {
        Frame.PropertyChanged += OnFramePropertyChanged;
      }
    }

    private void UpdateMapItems()
    {
      // Clearing the flag first makes any pending timer callback skip, for example when a
      // DataSource replacement has already refreshed the pins directly.
      _refreshScheduled = false;
      if (!IsBinded)
      {
        return;
      }
      if (_pinsMap == null)
      {
        _pinsMap = new Dictionary<object, Pin>();
      }

      // A null DataSource removes every pin already shown and leaves the map empty.
      if (Frame.DataSource == null)
      {
        if (_pinsMap.Count == 0)
        {
          return;
        }
        _pinsMap.Values.Foreach(x => View.Pins.Remove(x));
        _pinsMap.Clear();
        return;
      }

      var toAddList = new List<Pin>();
      // This starts as every known item. Items still present in DataSource are taken out, so what
      // remains afterwards is stale. Items are matched by their own equality, and an item listed
      // twice gets one pin.
      var toRemoveMap = new Dictionary<object, Pin>(_pinsMap);

      foreach (var item in Frame.DataSource)
      {
        if (_pinsMap.ContainsKey(item))
        {
          toRemoveMap.Remove(item);
          continue;
        }

        // CreatePin throws NotSupportedException for any item that is not an IMapPinFrame.
        var pin = CreatePin(item);
        if (pin != null)
        {
          _pinsMap.Add(item, pin);
          toAddList.Add(pin);
        }
      }

      if (toRemoveMap.Count != 0)
      {
        toRemoveMap.Values.Foreach(x => View.Pins.Remove(x));
        foreach (var item in toRemoveMap.Keys)
        {
          var pin = _pinsMap[item];
          _pinsMap.Remove(item);
          // Clearing BindingContext detaches the removed pin from its frame item.
          pin.BindingContext = null;
        }
      }

      if (toAddList.Count != 0)
      {
        toAddList.ForEach(View.Pins.Add);
      }
    }

    Pin CreatePin(object item)
    {
      if (item is IMapPinFrame mapItem)
      {
        // The pin's label, address and position are copied once from the frame, and the frame item
        // is kept as the pin's BindingContext.
        var pin = new Pin
        {
          Label = mapItem.Title,
          Address = mapItem.Subtitle,
          Location = mapItem.Location.ToPosition(),
          Type = PinType.Generic,
        };
        pin.BindingContext = mapItem;
        return pin;
      }
      throw new NotSupportedException("Support only IMapPinFrame items");
    }

    void OnFrameItemsCollectionChanged()
    {
      // Coalesces bursts of collection changes into one refresh about 10 ms later instead of
      // one per change.
      if(_refreshScheduled)
      {
        return;
      }

      _refreshScheduled = true;
      Timer.Main.SheduleAction(() =>
      {
        // The flag is rechecked because UpdateMapItems may have run since scheduling and already
        // cleared it.
        if(_refreshScheduled)
        {
          UpdateMapItems();
        }
    }, 10);
    }

    bool _refreshScheduled;
    Dictionary<object, Pin> _pinsMap;
  }
}
