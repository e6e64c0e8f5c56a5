/*
 * Holds one position fix with its accuracy, optional motion data, time and source. DistanceTo
 * gives the great-circle distance in meters by the spherical law of cosines, and IsCloserThan
 * compares that distance with a threshold.
 */
using System;

namespace CyvaRia
{
  public class Location
  {
    #region Properties

    public static double AccuracyDividerForEquality { get; set; } = 3.0;

    public enum PositionSourceTypes
    {
      Cellular,
      Satellite,
      WiFi,
      IPAddress,
      Unknown
    }

    public double Latitude { get; set; }

    public double Longitude { get; set; }

    public double Altitude { get; set; }

    public double Accuracy { get; set; }
    // horizontal accuracy

    public double? AltitudeAccuracy { get; set; }

    public double? Heading { get; set; }

    public double? Speed { get; set; }

    public DateTimeOffset Timestamp { get; set; }

    public PositionSourceTypes PositionSource { get; set; }

    public bool IsLocationKnown { get; set; }

    #endregion

    #region Constructors

    public Location()
    {
      PositionSource  = PositionSourceTypes.Unknown;
      IsLocationKnown = false;
    }

    #endregion

    #region Methods

    public override String ToString()
    {
      return $"{Latitude}, {Longitude} +- {Accuracy}";
    }

    /// <summary>
    /// Every member is a value type, so the memberwise copy shares nothing with the original.
    /// </summary>
    public Location Clone()
    {
      return (Location) MemberwiseClone();
    }

    /*
     * From:
     *   http://www.geodatasource.com/developers/c-sharp
     *   http://gis.stackexchange.com/questions/3906/haversine-distance-approximation-on-gps-ellipsoid
     */
    public double DistanceTo(Location g)
    {
      if (g == null) {
        return double.PositiveInfinity;
      }

      // The angle in degrees times 60 gives nautical miles, times 1.1515 statute miles, and times
      // 1609.344 meters. Points 1 degree apart on the equator come out at about 111,190 m.
      // Altitude is ignored, and a null g gives positive infinity.
      double theta                     = Longitude - g.Longitude;
      // Rounding can take the cosine of a zero distance just above 1, where Acos gives NaN.
      double dist   = rad2deg(Math.Acos(Math.Min(1.0, Math.Sin(deg2rad(Latitude)) * Math.Sin(deg2rad(g.Latitude)) +
                                      Math.Cos(deg2rad(Latitude))  * Math.Cos(deg2rad(g.Latitude)) *
                                      Math.Cos(deg2rad(theta)))
                              )) * 60 * 1.1515 * 1609.344;
      return dist;
    }

    static double deg2rad(double deg) => (deg * Math.PI) / 180.0;
    static double rad2deg(double rad) => (rad / Math.PI) * 180.0;

    public bool IsCloserThan(Location g, double dist)
    {
      if (dist < 0) {
        throw new ArgumentException(@"Distance must be positive", nameof(dist));
      }

      if (g == null) {
        return false;
      }

      // Location defines no ==, so this is reference equality, and the same object counts as
      // closer without computing. The distance limit below is inclusive.
      if (this == g) {
        return true;
      }

      return DistanceTo(g) <= dist;
    }

    #endregion
  }
}
