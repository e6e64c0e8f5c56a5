/*
 * Holds a city of the location database with its country, and lets a city be used wherever a
 * WeatherStation is expected by copying its id, names and coordinates.
 */
namespace WeatherInfo
{
    /// <summary>
    /// A city of the location database. ReducedName is Name as ReduceText reduces it.
    /// </summary>
    public class City
    {
        public long Id { get; set; }
        public long CountryId { get; set; }
        public string Name { get; set; }
        public string ReducedName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public virtual Country Country { get; set; }

        /// <summary>
        /// Null maps to null, and a city without a Country gives a station whose Country is null.
        /// </summary>
        public static implicit operator WeatherStation(City c) => c == null
            ? null
            : new WeatherStation { Id = c.Id, Country = c.Country?.Name, City = c.Name, Latitude = c.Latitude, Longitude = c.Longitude };
    }

    public class Country
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
