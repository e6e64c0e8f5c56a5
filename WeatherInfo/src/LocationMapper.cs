/*
 * Picks a city from the locations database for a given country, city and position, and returns it
 * as a WeatherStation. TryMap first looks for name matches and uses the position only to choose
 * among several of them. It then looks for cities near the position, and finally returns
 * FallBackStation.
 */
using System;
using System.Linq;
using CyvaRia;

namespace WeatherInfo
{
    public class LocationMapper : IDisposable
    {
        private readonly LocationsEntities locations = new LocationsEntities();

        public WeatherStation TryMap(string country, string city, double? latitude, double? longitude)
        {
            var countryR = country?.ReduceText();
            var cityR = city?.ReduceText();
            IQueryable<City> query = null;
            // Names are reduced with ReduceText before comparison. When both country and city are
            // empty, no query is built and the search moves on to the coordinates.
            if (!string.IsNullOrEmpty(country) && !string.IsNullOrEmpty(city))
                query = locations.Cities.Where(x => x.ReducedName == cityR && x.Country.Name == countryR);
            else if (string.IsNullOrEmpty(country) && !string.IsNullOrEmpty(city))
                query = locations.Cities.Where(x => x.ReducedName == cityR);
            else if (!string.IsNullOrEmpty(country) && string.IsNullOrEmpty(city))
                query = locations.Cities.Where(x => x.Country.Name == countryR);
            var exactMatches = query?.ToList();
            if (exactMatches?.Count > 0)
            {
                if (exactMatches.Count == 1)
                    return exactMatches.Single();
                if (latitude != null && longitude != null)
                    return exactMatches.OrderBy(x =>
                            // ReSharper disable once PossibleInvalidOperationException
                            Distance(latitude.Value, longitude.Value, x.Latitude, x.Longitude))
                        .First();
                return exactMatches.First();
            }

            if (latitude != null && longitude != null)
            {
                // Only cities within 2 degrees of latitude and 2 degrees of longitude are loaded,
                // and they are then sorted in memory by Distance.
                var matches = locations.Cities
                    .Where(x => Math.Abs(latitude.Value - x.Latitude) < 2 && Math.Abs(longitude.Value - x.Longitude) < 2)
                    .ToList();
                return matches.OrderBy(x =>
                        // ReSharper disable once PossibleInvalidOperationException
                        Distance(latitude.Value, longitude.Value, x.Latitude, x.Longitude))
                    .FirstOrDefault() ?? FallBackStation;
            }

            return FallBackStation;
        }

        /// <summary>
        /// Looks up a fixed country and city pair, and takes the first city when that pair is
        /// absent. The result is null only when the table is empty.
        /// </summary>
        public WeatherStation FallBackStation =>
            locations.Cities.FirstOrDefault(x => x.Country.Name == "Romania" && x.Name == "Timisoara") ??
            locations.Cities.FirstOrDefault();

        /// <summary>
        /// Uses the spherical law of cosines and gives the central angle in degrees, not a length,
        /// which is enough for ordering. Example: two points on the equator 1 degree of longitude
        /// apart give acos(cos 1°) = 1.
        /// </summary>
        private static double Distance(double la1, double lo1, double la2, double lo2)
        {
            var theta = lo1 - lo2;
            var dist = Math.Acos(Math.Sin(deg2rad(la1)) * Math.Sin(deg2rad(la2)) +
                                 Math.Cos(deg2rad(la1)) * Math.Cos(deg2rad(la2)) * Math.Cos(deg2rad(theta)));
            return rad2deg(dist);
        }

        private static double deg2rad(double deg)
        {
            return deg * Math.PI / 180;
        }

        private static double rad2deg(double rad)
        {
            return rad / Math.PI * 180;
        }

        public void Dispose()
        {
            locations.Dispose();
        }
    }
}
