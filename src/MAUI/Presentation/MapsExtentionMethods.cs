/*
 * Converts between the app's Location type and MAUI map types. It also moves a Map to either a
 * corner-defined region or a center plus integer zoom level. Zoom uses a Mercator pixel space in
 * which level 20 maps one view pixel to one pixel-space unit, and each step down doubles the span.
 * GetZoomLevel and CoordinateSpanWithMapView are inverses over that same scale.
 */
using SolmeTix.MAUI.Presentation;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using System;
using Microsoft.Maui.Graphics;

namespace SolmeTix.MAUI.Presentation
{
  internal static class MapsExtentionMethods
  {
    public static Microsoft.Maui.Devices.Sensors.Location ToPosition(this Location self)
    {
      return new Microsoft.Maui.Devices.Sensors.Location(self.Latitude, self.Longitude);
    }

    private class Span
    {
      public double LatitudeDelta;
      public double LongitudeDelta;

      public Span (double latitudeDelta, double longitudeDelta)
      {
        LatitudeDelta = latitudeDelta;
        LongitudeDelta = longitudeDelta;
      }
    }

    // 268435456 = 2^28 - MERCATOR_OFFSET
    // 85,445,659.44705395 = MERCATOR_OFFSET / Math.PI = MERCATOR_RADIUS
    private const double MERCATOR_OFFSET = 268435456, MERCATOR_RADIUS = 85445659.44705395;

    public static int GetZoomLevel(this Map self)
    {
      // The visible longitude span is turned into pixel-space units and divided by the view width,
      // and log2 of that ratio is the number of doublings below level 20. For example, a ratio of
      // 8 gives log2 = 3 and returns 17.
      var zoomLevel = Math.Log(self.VisibleRegion.LongitudeDegrees * MERCATOR_RADIUS * Math.PI / (180.0 * self.Bounds.Size.Width), 2); 
      return (20 - (int)Math.Round(zoomLevel));
    }

    private static double LongitudeToPixelSpaceX(double longitude)
    {
      // Longitude 0 maps to MERCATOR_OFFSET, and longitude 180 maps to twice that, since
      // MERCATOR_RADIUS times π equals the offset.
      return Math.Round(MERCATOR_OFFSET + MERCATOR_RADIUS * longitude * Math.PI / 180.0);
    }

    private static double LatitudeToPixelSpaceY(double latitude)
    {
      // Latitude 0 maps to MERCATOR_OFFSET. Northern latitudes give smaller Y, so Y grows
      // southward.
      return Math.Round(MERCATOR_OFFSET - MERCATOR_RADIUS * Math.Log((1 + Math.Sin(latitude * Math.PI / 180.0)) / (1 - Math.Sin(latitude * Math.PI / 180.0))) / 2.0);
    }

    private static double PixelSpaceXToLongitude(double pixelX)
    {
      return ((Math.Round(pixelX) - MERCATOR_OFFSET) / MERCATOR_RADIUS) * 180.0 / Math.PI;
    }

    private static double PixelSpaceYToLatitude(double pixelY)
    {
      // This is the inverse Mercator formula, applied to a pixel value rounded the same way as the
      // forward conversions.
      return (Math.PI / 2.0 - 2.0 * Math.Atan(Math.Exp((Math.Round(pixelY) - MERCATOR_OFFSET) / MERCATOR_RADIUS))) * 180.0 / Math.PI;
    }

    private static Span CoordinateSpanWithMapView(Size mapSizeInPixels, Microsoft.Maui.Devices.Sensors.Location centerCoordinate, int zoomLevel)
    {
      var centerPixelX = LongitudeToPixelSpaceX(centerCoordinate.Longitude);
      var centerPixelY = LatitudeToPixelSpaceY(centerCoordinate.Latitude);

      var zoomExponent = 20 - zoomLevel;

      // The scale is 2^(20 - zoomLevel). At zoom 18, a 400-pixel-wide view covers 1600 pixel-space
      // units.
      var zoomScale = Math.Pow(2.0, zoomExponent);

      var mapSizeInPixelsScaled = new Size(mapSizeInPixels.Width * zoomScale, mapSizeInPixels.Height * zoomScale);

      var leftPixelX = centerPixelX - mapSizeInPixelsScaled.Width / 2;
      var topPixelY = centerPixelY - mapSizeInPixelsScaled.Height / 2;


      var minLng = PixelSpaceXToLongitude(leftPixelX);
      var maxLng = PixelSpaceXToLongitude(leftPixelX + mapSizeInPixelsScaled.Width);
      var longitudeDelta = maxLng - minLng;


      var minLat = PixelSpaceYToLatitude(topPixelY);
      var maxLat = PixelSpaceYToLatitude(topPixelY + mapSizeInPixelsScaled.Height);
      // The top edge converts to the higher latitude, so maxLat minus minLat is negative, and it
      // is negated to give a positive span.
      var latitudeDelta = -1 * (maxLat - minLat);


      return new Span(latitudeDelta, longitudeDelta);
    }


    public static void SetRegion(this Map self, Location topLeftLocation, Location bottomRightLocation)
    {
      // If either corner is undefined the map is left where it is.
      if (topLeftLocation.Undefined || bottomRightLocation.Undefined )
      {
        return;
      }

      var latitudeDelta = topLeftLocation.Latitude - bottomRightLocation.Latitude;
      var longitudeDelta = bottomRightLocation.Longitude - topLeftLocation.Longitude;

      // The center is the bottom latitude plus half the latitude span. For corners (12, 17) and
      // (8, 23) that is (10, 20) with spans 4 and 6.
      var span = new MapSpan (new Microsoft.Maui.Devices.Sensors.Location(bottomRightLocation.Latitude + latitudeDelta / 2, topLeftLocation.Longitude + longitudeDelta / 2), latitudeDelta, longitudeDelta);
      self.MoveToRegion(span);
    }

    public static void SetRegion(this Map self, Location center, int zoomLevel)
    {
      // Zoom is capped at 28, where one view pixel covers 2^-8 pixel-space units.
      zoomLevel = Math.Min(zoomLevel, 28);

      var centerPosition = new Microsoft.Maui.Devices.Sensors.Location (center.Latitude, center.Longitude);

      var span = CoordinateSpanWithMapView(self.Bounds.Size, centerPosition, zoomLevel);

      var mapSpan = new MapSpan (centerPosition, span.LatitudeDelta, span.LongitudeDelta);

      self.MoveToRegion(mapSpan);
    }
  }
}
