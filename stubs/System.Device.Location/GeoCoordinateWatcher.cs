// Stand-in for System.Device.Location (the Windows location device API), which mono does not
// have. Only the members that LocationFinder calls. The device reports no position: on Start the
// watcher is Ready with an unknown location, so callers go on to their other ways of finding it.
using System;

namespace System.Device.Location
{
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; }
    }

    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);
        public GeoCoordinate(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location) { Location = location; }
        public T Location { get; }
    }

    public class GeoCoordinateWatcher : IDisposable
    {
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public GeoPosition<GeoCoordinate> Position { get; } = new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown);
        public void Start() => StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(GeoPositionStatus.Ready));

        public void Stop() { }

        public void Dispose() { }
    }

    public class CivicAddress
    {
        public string CountryRegion { get; set; }
        public string City { get; set; }
    }

    public class CivicAddressResolver
    {
        // Without a device there is no address database: every coordinate resolves to nothing.
        public CivicAddress ResolveAddress(GeoCoordinate coordinate) => new CivicAddress();
    }
}
