namespace SolmeTix.Maps.Core
{
    public enum UserTrackingMode
    {
        None,
        Follow,
        FollowWithHeading,
    }

    /// <summary>
    /// A map's view model: its region, its pins (the DataSource items) and the user's location.
    /// </summary>
    public interface IMapFrame : IFrame, IDataSourceProvider
    {
        Location Center { get; set; }

        double ZoomLevel { get; set; }

        double HeightToWidthAspect { get; set; }

        LocationRect ViewPort { get; set; }

        UserTrackingMode UserTrackingMode { get; }

        Location UserLocation { get; set; }
    }

    public interface IMapPinFrame
    {
        string Title { get; }

        string Subtitle { get; }

        Location Location { get; }
    }
}
