/*
 * Holds the location a provider fetches weather for and stores it as XML. Save writes the public
 * read-write properties with XmlSerializer. TryLoad reads them back and returns null, instead of
 * throwing, for a missing path, a missing file or any read error. IsSameStation compares places by
 * name only, and SplitGeoName turns the GeoName text back into its two parts.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using CyvaRia;

namespace WeatherInfo
{
    // Station info.used for searching weather data
    public class WeatherStation
    {
        public Units Unit { get; set; }
        public long Id { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Produces the "Country, City" text that SplitGeoName parses back.
        /// </summary>
        public string GeoName => string.Format("{0}, {1}", Country, City);
        public string GeoLocation => $"Lat: {Latitude}, Long: {Longitude}";
        public string Description => $"{Country}, {City} ({Latitude}, {Longitude})";

        /// <summary>
        /// Overwrites any existing file. The computed GeoName, GeoLocation and Description have no
        /// setters, so they are not written.
        /// </summary>
        public void Save(string path)
        {
            // Create XmlSerializer 
            XmlSerializer xs = new XmlSerializer(typeof(WeatherStation));

            // open file for writing and serialize data
            using (StreamWriter wr = new StreamWriter(path, false))
            { xs.Serialize(wr, this); }
        }

        public static WeatherStation TryLoad(String path)
        {
            if (String.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            try
            {
                // open file for reading and deserialize data
                using (StreamReader rd = new StreamReader(path))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(WeatherStation));
                    return (WeatherStation)xs.Deserialize(rd);
                }
            }
            catch
            {
                // Every exception is swallowed, so a corrupt file looks the same to callers as no
                // file.
                return null;
            }
        }

        public bool IsSameStation(WeatherStation ws)
        {
            if (null == ws) return false;
            // Id and coordinates are ignored. The names match case-insensitively in the current
            // culture, so "france"/"paris" matches "France"/"Paris".
            return string.Equals(Country, ws.Country, StringComparison.CurrentCultureIgnoreCase)
                  && string.Equals(City, ws.City, StringComparison.CurrentCultureIgnoreCase);
        }

        // Returns tuple containing country and city names from compound string geoname
        public static Tuple<string, string> SplitGeoName(string gn)
        {
            // geoname string format:   Country, City
            if (string.IsNullOrEmpty(gn)) return null;
            // The first group is greedy, so the split falls at the last comma followed by
            // whitespace: "A, B, C" yields "A, B" and "C". Text with no such separator, such as
            // "Paris", cannot match.
            var gnSplit = RegexCaptures.Extract(@"^(.+),\s(.+)$", gn, System.Text.RegularExpressions.RegexOptions.None);
            if (gnSplit.Count != 2) return null;
            return new Tuple<string,string>(gnSplit[0], gnSplit[1]);
        }
    }
}
