/*
 * Tests WeatherInfo's location code against the built location database and the local web service
 * set up by the "Program" collection fixture. LocationMapper turns a country, a city and optional
 * coordinates into a weather station. Other tests cover turning a name-based history file into an
 * id-based one, finding the user's place through a web lookup with a fallback to the system
 * region, converting City rows, and the database's case folding. Tests that open the database use
 * DbFact or DbTheory, which skip the test unless the process is x86-64. The expected ids are rows
 * of that database, so changing the data means changing these numbers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CyvaRia;
using Xunit;

namespace WeatherInfo.Tests
{
    /// <summary>A Theory that opens the database (see DbFactAttribute).</summary>
    public sealed class DbTheoryAttribute : TheoryAttribute
    {
        public DbTheoryAttribute()
        {
            // xUnit builds the attribute when it discovers the tests, so setting Skip here reports
            // every case of the theory as skipped.
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
                Skip = "The native SQLite library is served for x86-64 Linux only";
        }
    }

    [Collection("Program")]
    public class LocationTests
    {
        private static WeatherStation Map(string country, string city, double? lat = null, double? lon = null)
        {
            // Each call opens a fresh mapper and disposes it after TryMap. The coordinates default
            // to null for lookups by name only.
            using (var mapper = new LocationMapper())
                return mapper.TryMap(country, city, lat, lon);
        }

        [DbTheory]
        [InlineData("ROMANIA", "Brasov", 5)]           // country and city: case and diacritics ignored
        [InlineData("romania", "brașov", 5)]
        [InlineData("United States", "PARIS", 46)]     // the country decides between the two Paris
        [InlineData(null, "Köln", 15)]                 // city only
        [InlineData("", "CLUJ-NAPOCA", 3)]            // reduced like the stored ReducedName
        public void TryMap_NameMatch(string country, string city, long id)
        {
            // The same id comes back whatever the case or accents of the names. A country decides
            // between cities that share a name, and a null or empty country searches by city
            // alone.
            Assert.Equal(id, Map(country, city).Id);
        }

        [DbTheory]
        [InlineData(null)]
        [InlineData("")]
        public void TryMap_CountryOnly(string city)
        {
            // With no city given, the mapper still returns a station in the named country.
            Assert.Equal("Austria", Map("AUSTRIA", city).Country);
        }

        [DbTheory]
        [InlineData(48.0, 2.0, "France")]
        [InlineData(34.0, -96.0, "United States")]
        public void TryMap_SeveralMatches_TheNearestWins(double lat, double lon, string country)
        {
            // "Paris" matches in two countries, and the coordinates pick the nearer one: near 48,
            // 2 gives France, near 34, -96 the United States.
            Assert.Equal(country, Map(null, "Paris", lat, lon).Country);
        }

        [DbFact]
        public void TryMap_NoNameMatch_NearestCityWithin2Degrees()
        {
            // With no name match, the nearest city within 2 degrees of the coordinates is chosen.
            var ws = Map("Atlantis", "Nowhere", 52.0, 12.5);
            Assert.Equal(("Germany", "Berlin"), (ws.Country, ws.City));
        }

        [DbTheory]
        [InlineData("Atlantis", "Nowhere", 0.0, 0.0)]   // nothing within 2 degrees
        [InlineData("Atlantis", "Nowhere", null, null)] // no coordinates
        [InlineData(null, null, null, null)]           // nothing at all
        public void TryMap_NothingFound_FallBackStation(string country, string city, double? lat, double? lon)
        {
            var ws = Map(country, city, lat, lon);
            // When nothing matches, or nothing is given, TryMap still returns a station rather
            // than null: the same row with id 1.
            Assert.Equal((1L, "Romania", "Timisoara"), (ws.Id, ws.Country, ws.City));
        }

        [DbFact]
        public void TryUpgradeToV4_NameHistoryBecomesIdHistoryInTheSameOrder()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                var old = new History<string>(path, 10);
                var t0 = DateTime.Now.AddHours(-1);
                // Items are stored out of date order: the order is the dates' one.
                foreach (var (name, minutes) in new[] { ("France, Paris", 30), ("Romania, Iași", 10),
                             ("Atlantis, Nowhere", 20), ("germany, KÖLN", 40), ("United States, Paris", 0) })
                    old.Items.Add(new History<string>.HistoryItem(name) { date = t0.AddMinutes(minutes) });
                // The old history must save before the upgrade can read it.
                Assert.True(old.Save());

                UpgradeHistory.TryUpgradeToV4(path);

                // The upgrade rewrites the file in place as a history of ids, and MaxSize carries
                // over. Newest first, the items are KÖLN at +40 min (15), France Paris at +30
                // (23), Iași at +10 (4) and United States Paris at +0 (46). "Atlantis, Nowhere" is
                // dropped rather than mapped, and "germany" matches despite its case.
                var upgraded = History<long>.Load(path);
                Assert.Equal(10, upgraded.MaxSize);
                // GetValues lists the newest first.
                Assert.Equal(new long[] { 15, 23, 4, 46 }, upgraded.GetValues());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TryUpgradeToV4_EmptyHistoryIsDeleted()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // A history with no items is saved, and the upgrade deletes the file instead of
            // writing an empty id history.
            Assert.True(new History<string>(path, 10).Save());
            UpgradeHistory.TryUpgradeToV4(path);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public async Task LocationFinder_NoDevicePosition_WebLookup()
        {
            // The URL is http, so the fixture's proxy sends it to the local service, whose answer
            // supplies the country, city and coordinates.
            using (var finder = new LocationFinder("http://ip-api.com/json"))
            {
                Assert.True(await finder.TryFindLocation());
                Assert.Equal(("Romania", "Timisoara", 45.75, 21.23),
                    (finder.Country, finder.City, finder.Latitude.Value, finder.Longitude.Value));
            }
        }

        [Fact]
        public async Task LocationFinder_LookupFails_OperatingSystemRegion()
        {
            using (var finder = new LocationFinder("http://ip-api.com/json/not-an-ip"))
            {
                var region = RegionInfo.CurrentRegion.EnglishName;
                // When the lookup fails, Country falls back to the system region's English name
                // and City and the coordinates stay null. The call returns true only if that name
                // is non-empty.
                Assert.Equal(!string.IsNullOrEmpty(region), await finder.TryFindLocation());
                Assert.Equal(region, finder.Country);
                Assert.Null(finder.City);
                Assert.Null(finder.Latitude);
            }
        }

        [DbFact]
        public void CityConvertsToWeatherStation()
        {
            using (var db = new LocationsEntities())
            {
                // The implicit conversion copies the row's id, country, name and coordinates.
                // ReducedName stores the lower-cased, accent-free form, so "iasi" finds Iași.
                WeatherStation ws = db.Cities.Single(x => x.ReducedName == "iasi");
                Assert.Equal((4L, "Romania", "Iași", 47.1585, 27.6014), (ws.Id, ws.Country, ws.City, ws.Latitude, ws.Longitude));
                // A null row converts to a null station.
                Assert.Null((WeatherStation) db.Cities.FirstOrDefault(x => x.Name == "Nowhere"));
            }
        }

        // SQLite's own NOCASE folds ASCII letters only; the program's collation folds every letter
        // but keeps accents.
        [DbTheory]
        [InlineData("BRAȘOV", "Brașov")]
        [InlineData("köln", "Köln")]
        [InlineData("Brasov", null)]
        public void Collation_IgnoresCaseOfEveryLetter(string name, string found)
        {
            using (var db = new LocationsEntities())
                Assert.Equal(found, db.Cities.Where(x => x.Name == name).Select(x => x.Name).SingleOrDefault());
        }
    }
}
