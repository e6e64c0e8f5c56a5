/*
 * Exercises the weather providers, the image cache, the log, the station file and the text
 * formatting of weather records, using xUnit. Each test gets a fresh temporary folder, and every
 * message box is captured into a list instead of being shown. The provider fetch tests talk to the
 * live services. The offline and error tests instead point WebRequest.DefaultWebProxy at a local
 * port: one helper leaves the port closed, and the other answers a single request with a fixed
 * body. Global state is changed and restored in finally blocks, so tests must not run in parallel
 * with others that touch the same statics.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CyvaRia;
using Xunit;

namespace WeatherInfo.Tests
{
    /// <summary>
    /// Tests that share the "Program" collection are not run in parallel by xUnit. This matters
    /// because these tests swap static state: Alerts.MsgBox, the default web proxy, the current
    /// culture and the TZ variable.
    /// </summary>
    [Collection("Program")]
    public class WeatherTests : IDisposable
    {
        private const string Icon = "http://openweathermap.org/img/w/10d.png";
        private static readonly string NL = Environment.NewLine;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder. No cache
        /// file or log leaks from one test into another.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "WeatherTests-" + Guid.NewGuid());
        private readonly List<string> alerts = new List<string>();

        public WeatherTests()
        {
            Directory.CreateDirectory(dir);
            // The recorder returns true and stores "type: text". The error test looks in this list
            // for an entry starting with "ERROR: ".
            Alerts.MsgBox = (text, title, type) => { alerts.Add($"{type}: {text}"); return true; };
        }

        public void Dispose()
        {
            Alerts.MsgBox = null;
            // The delete is recursive because the cache folder and its index file live under dir.
            // It fails if an image file is still open, which is why image reads below are
            // disposed.
            Directory.Delete(dir, true);
        }

        private string CacheDir => Path.Combine(dir, "cache");

        private WeatherProviderBase Provider(string name, Units unit, double latitude = 45.7489)
        {
            // The one-day validity makes the cache write its index file, and the station sits in
            // Timisoara unless the latitude is overridden. The error test passes 100, which lies
            // outside the valid range of -90 to 90.
            var p = WeatherProviderFactory.Create(name, unit, new ImageCache(CacheDir, TimeSpan.FromDays(1)));
            p.CurrentWeatherStation = new WeatherStation { Country = "Romania", City = "Timisoara", Latitude = latitude, Longitude = 21.2087 };
            return p;
        }

        /// <summary>Runs f while every request goes to a port nobody listens on.</summary>
        private static async Task<T> Offline<T>(Func<Task<T>> f)
        {
            var saved = WebRequest.DefaultWebProxy;
            // Binding to port 0 lets the OS pick a free port. Stopping the listener right away
            // leaves nothing there, so every proxied request is refused and WebRequest fails with
            // a WebException.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
            // The saved proxy is restored even when f throws, so later tests reach the network
            // again.
            try { return await f(); }
            finally { WebRequest.DefaultWebProxy = saved; }
        }

        /// <summary>Runs f while the one request it makes is answered with this body.</summary>
        private static async Task<T> Answering<T>(string body, Func<Task<T>> f)
        {
            var saved = WebRequest.DefaultWebProxy;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint) listener.LocalEndpoint).Port);
            // The server runs in the background and accepts exactly one connection; a second
            // request from f would find no answer. It reads header lines until the blank line that
            // ends the request, then writes one 200 response.
            _ = Task.Run(async () =>
            {
                using (var client = await listener.AcceptTcpClientAsync())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream);
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    // Content-Length must count UTF-8 bytes rather than characters, or a body with
                    // non-ASCII text would be cut short. Sending "Connection: close" tells the
                    // client not to reuse the socket.
                    var answer = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body);
                    stream.Write(answer, 0, answer.Length);
                }
            });
            try { return await f(); }
            finally
            {
                WebRequest.DefaultWebProxy = saved;
                // Stopping the listener frees the port, and it also ends the accept if f never
                // made its request.
                listener.Stop();
            }
        }

        // The job: fetch the weather of the chosen station.
        [Theory]
        [InlineData("WorldWeatherOnline", 24, 5)]
        [InlineData("OpenWeatherMap", 3, 40)]
        public async Task Fetch_FillsCurrentWeatherAndForecast(string name, int stepHours, int entries)
        {
            // This test uses the live service through the real proxy settings, so it needs network
            // access.
            var p = Provider(name, Units.Metric);
            var start = DateTime.Now;
            Assert.True(await p.FetchAsync());
            Assert.InRange(p.LastSuccessfullFetchTime, start, DateTime.Now);

            var w = p.LastFetchedWeather;
            Assert.Equal(Units.Metric, w.Unit);
            // The observation may be up to 16 minutes older than the start of the fetch.
            Assert.InRange(w.ObservationTime, start.AddMinutes(-16), DateTime.Now);
            Assert.False(string.IsNullOrEmpty(w.Weather));
            Assert.InRange(w.Temperature, -60, 60);
            Assert.InRange(w.Temperature, w.TemperatureMin, w.TemperatureMax);
            Assert.InRange(w.RelativeHumidity, 1, 100);
            Assert.InRange(w.Pressure, 950, 1050);
            Assert.Contains(w.WindDirection, new[] { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" });
            // IconUrl is expected to be rewritten to the local file the image cache downloaded,
            // not the remote address.
            Assert.StartsWith(CacheDir, w.IconUrl);
            Assert.True(File.Exists(w.IconUrl));

            var f = p.LastFetchedForecast;
            // OpenWeatherMap's 40 entries are five days of three-hour steps (5 × 8). World Weather
            // Online gives five daily entries.
            Assert.Equal(entries, f.Count);
            Assert.InRange(f[0].Date, start.AddDays(-1), start.AddHours(3));
            // Adjacent entries are differenced in UTC, so a daylight-saving change in local time
            // does not break the fixed step.
            Assert.All(f.Zip(f.Skip(1), (a, b) => b.Date.ToUniversalTime() - a.Date.ToUniversalTime()),
                d => Assert.Equal(TimeSpan.FromHours(stepHours), d));
            Assert.All(f, e =>
            {
                Assert.Equal(Units.Metric, e.Unit);
                Assert.False(string.IsNullOrEmpty(e.Weather));
                Assert.InRange(e.TempLow, -60, e.TempHigh);
                Assert.InRange(e.TempHigh, e.TempLow, 60);
                Assert.StartsWith(CacheDir, e.IconUrl);
                Assert.True(File.Exists(e.IconUrl));
            });
        }

        // Metric values are whole numbers for World Weather Online, two decimals for OpenWeatherMap.
        [Theory]
        [InlineData("WorldWeatherOnline", 0.5)]
        [InlineData("OpenWeatherMap", 0.02)]
        public async Task Unit_SwitchChangesWhatIsRead(string name, double rounding)
        {
            // The stand-in's current values change every quarter of an hour: both fetches in one.
            var now = DateTime.UtcNow;
            // This is the time left until the next quarter hour. For example, at 12:14:45 the
            // value is 15 − 14 = 1 minute minus 45 seconds, which is 15 seconds. Since that is
            // under 20 seconds, the test waits 16 seconds and both fetches fall in the next
            // quarter.
            var left = TimeSpan.FromMinutes(15 - now.Minute % 15) - TimeSpan.FromSeconds(now.Second);
            if (left < TimeSpan.FromSeconds(20))
                await Task.Delay(left + TimeSpan.FromSeconds(1));
            var p = Provider(name, Units.Metric);
            Assert.True(await p.FetchAsync());
            var m = p.LastFetchedWeather;
            // Forecast dates must be distinct, or ToDictionary throws.
            var mf = p.LastFetchedForecast.ToDictionary(x => x.Date);
            p.Unit = Units.Imperial;
            Assert.True(await p.FetchAsync());
            var i = p.LastFetchedWeather;

            Assert.Equal(Units.Imperial, i.Unit);
            // These are the standard conversions: °F = °C × 1.8 + 32, mph = km/h / 1.609344, and
            // inches of mercury = mb × 0.0295301. The tolerance covers rounding in each provider's
            // own output.
            Assert.InRange(i.Temperature - (m.Temperature * 1.8 + 32), -rounding, rounding);
            Assert.InRange(i.WindSpeed - m.WindSpeed / 1.609344, -rounding, rounding);
            Assert.InRange(i.Pressure - m.Pressure * 0.0295301, -0.006, 0.006);
            var matched = p.LastFetchedForecast.Where(x => mf.ContainsKey(x.Date)).ToList();
            // At most one imperial entry may lack a metric entry with the same date.
            Assert.True(matched.Count >= p.LastFetchedForecast.Count - 1);
            Assert.All(matched, e =>
            {
                Assert.Equal(Units.Imperial, e.Unit);
                Assert.InRange(e.TempHigh - (mf[e.Date].TempHigh * 1.8 + 32), -rounding, rounding);
                Assert.InRange(e.TempLow - (mf[e.Date].TempLow * 1.8 + 32), -rounding, rounding);
                Assert.InRange(e.WindSpeed - mf[e.Date].WindSpeed / 1.609344, -rounding, rounding);
            });
        }

        [Fact]
        public async Task WorldWeatherOnline_DotDecimalsAndCalendarDates_ReadTheSameEverywhere()
        {
            const string feed = "<data><current_condition><observation_time>10:00 AM</observation_time><temp_C>21</temp_C>"
                + "<precipMM>2.5</precipMM></current_condition><weather><date>2026-12-14</date><precipMM>1.5</precipMM></weather></data>";
            var culture = CultureInfo.CurrentCulture;
            var tz = Environment.GetEnvironmentVariable("TZ");
            // In a comma-decimal culture, culture-sensitive parsing would misread "2.5", so this
            // proves the feed is parsed invariantly.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");         // a comma for decimals
            // With a local zone west of UTC, any conversion of the date through UTC would move it
            // to the previous day. The assertion requires the plain calendar date to survive
            // unchanged.
            Environment.SetEnvironmentVariable("TZ", "America/New_York"); // west of UTC
            // TimeZoneInfo caches the local zone, so the cache is cleared after setting TZ, and
            // again after restoring it, for the change to take effect.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var p = Provider("WorldWeatherOnline", Units.Metric);
                // The feed has no sunrise, icon or forecast hours; the fetch must still succeed on
                // just these fields.
                Assert.True(await Answering(feed, () => p.FetchAsync()));
                Assert.Equal(2.5f, p.LastFetchedWeather.Precipitation);
                Assert.Equal((new DateTime(2026, 12, 14), 1.5f), (p.LastFetchedForecast[0].Date, p.LastFetchedForecast[0].Precipitation));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Theory]
        [InlineData("WorldWeatherOnline", "Unable to find any matching weather location")]
        [InlineData("OpenWeatherMap", "wrong latitude")]
        public async Task Fetch_ErrorAnswer_FalseWithTheMessage(string name, string message)
        {
            var p = Provider(name, Units.Metric, latitude: 100);
            Assert.False(await p.FetchAsync());
            // A failed fetch leaves the success time at its default and marks the weather record
            // invalid.
            Assert.Equal(DateTime.MinValue, p.LastSuccessfullFetchTime);
            Assert.False(p.LastFetchedWeather.IsValid);
            Assert.Contains(alerts, a => a.StartsWith("ERROR: " + message));
        }

        [Theory]
        [InlineData("WorldWeatherOnline", null, "Timisoara")]
        [InlineData("WorldWeatherOnline", "Romania", "")]
        [InlineData("OpenWeatherMap", "", "Timisoara")]
        [InlineData("OpenWeatherMap", "Romania", null)]
        public async Task Fetch_StationWithoutCountryOrCity_Throws(string name, string country, string city)
        {
            var p = Provider(name, Units.Metric);
            p.CurrentWeatherStation.Country = country;
            p.CurrentWeatherStation.City = city;
            // ThrowsAsync<Exception> needs exactly System.Exception; a derived type such as
            // ArgumentException would fail this test.
            await Assert.ThrowsAsync<Exception>(() => p.FetchAsync());
        }

        [Theory]
        [InlineData("Yahoo")]
        [InlineData("openweathermap")] // the case must match
        [InlineData("2")]              // a number that is no provider
        public void Factory_UnknownName_ArgumentException(string name)
        {
            // Throws checks the exact type too, so the factory must throw ArgumentException itself
            // and not a subclass. A null cache is enough here because the name is rejected first.
            Assert.Throws<ArgumentException>(() => WeatherProviderFactory.Create(name, Units.Metric, null));
        }

        [Fact]
        public async Task ImageCache_DownloadsOnce_IndexReadByTheNextSession()
        {
            var path = await new ImageCache(CacheDir, TimeSpan.FromDays(1)).GetAsync(Icon);
            // The file name is built from the host and the path segments joined with underscores.
            Assert.Equal(Path.Combine(CacheDir, "openweathermap.org_img_w_10d.png"), path);
            Assert.True(new FileInfo(path).Length > 0);
            // A cache built with a validity period writes CacheContent.dat as its index. The
            // second instance below finds the file through that index alone.
            Assert.True(File.Exists(Path.Combine(CacheDir, "CacheContent.dat")));
            // Offline and without DefaultImagePath a download attempt throws: only the index answers.
            Assert.Equal(path, await Offline(() => new ImageCache(CacheDir, TimeSpan.FromDays(1)).GetAsync(Icon)));
        }

        [Fact]
        public async Task ImageCache_SameNameInAnotherFolder_KeptApart()
        {
            var cache = new ImageCache(CacheDir);
            var owm = await cache.GetAsync(Icon);
            // Both addresses end in the same file name, but their host and folders differ, so they
            // must map to different local files.
            Assert.NotEqual(owm, await cache.GetAsync("http://weatherproxy.example/images/10d.png"));
            // The image is disposed so its file is not locked when Dispose deletes the folder.
            using (var image = Image.FromFile(owm)) Assert.Equal(50, image.Width);
        }

        [Fact]
        public async Task ImageCache_WithoutValidity_CachesForThisSessionOnly()
        {
            var cache = new ImageCache(CacheDir);
            var path = await cache.GetAsync(Icon);
            // Without a validity period, the same instance still serves from memory while offline.
            Assert.Equal(path, await Offline(() => cache.GetAsync(Icon)));
            Assert.False(File.Exists(Path.Combine(CacheDir, "CacheContent.dat")));
            var next = new ImageCache(CacheDir) { DefaultImagePath = "default.png" };
            // No index file is written, so a new instance knows nothing, tries to download, and
            // falls back to DefaultImagePath.
            Assert.Equal("default.png", await Offline(() => next.GetAsync(Icon)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task ImageCache_ExpiredEntry_ServedWhenTheDownloadFails(bool keepExpired)
        {
            var cache = new ImageCache(CacheDir, TimeSpan.FromMilliseconds(1))
                { KeepExpiredOnError = keepExpired, DefaultImagePath = "default.png" };
            var path = await cache.GetAsync(Icon);
            // A 20 ms wait is far longer than the 1 ms validity, so the entry has expired by the
            // offline call.
            await Task.Delay(20);
            // When the refresh fails, KeepExpiredOnError decides between the stale file and the
            // default image.
            Assert.Equal(keepExpired ? path : "default.png", await Offline(() => cache.GetAsync(Icon)));
        }

        [Fact]
        public async Task ImageCache_NothingCached_DefaultImagePathOrTheError()
        {
            var cache = new ImageCache(CacheDir, TimeSpan.FromDays(1)) { DefaultImagePath = "default.png" };
            // A null address returns the default without any network attempt.
            Assert.Equal("default.png", await cache.GetAsync(null));
            Assert.Equal("default.png", await Offline(() => cache.GetAsync(Icon)));
            cache.DefaultImagePath = null;
            // With no default set, the download's WebException propagates to the caller.
            await Assert.ThrowsAsync<WebException>(() => Offline(() => cache.GetAsync(Icon)));
        }

        /// <summary>
        /// This is the baseline record. Its temperature of 20 lies inside [18, 23], so it has
        /// temperature limits, and its fixed observation time makes it valid.
        /// </summary>
        private static WeatherData Data(Units unit = Units.Metric, float temp = 20) => new WeatherData
        {
            Unit = unit, ObservationTime = new DateTime(2024, 5, 1, 12, 0, 0), Weather = "Rain", WeatherDescription = "light rain",
            Temperature = temp, TemperatureMin = 18, TemperatureMax = 23, RelativeHumidity = 80, WindDirection = "NE",
            WindDegrees = 45, WindSpeed = 5, Pressure = 1010, CloudCover = 90, Precipitation = 2, Visibility = 10
        };

        [Fact]
        public void Log_WritesEachNewReadingOnce()
        {
            var log = new Log { Path = Path.Combine(dir, "weather.log"), Enable = true };
            Assert.True(log.Write(Data()));
            // Each record is followed by two newlines.
            var text = Data() + NL + NL;
            Assert.Equal(text, File.ReadAllText(log.Path));
            var later = Data();
            later.ObservationTime = later.ObservationTime.AddHours(1);
            Assert.True(log.Write(later));
            // The later reading has the same values and differs only in time. It is not appended,
            // because SameData ignores ObservationTime, yet Write still reports true.
            Assert.Equal(text, File.ReadAllText(log.Path));
            // A changed temperature counts as new data, so this record is appended after the
            // first.
            Assert.True(log.Write(Data(temp: 21)));
            Assert.Equal(text + Data(temp: 21) + NL + NL, File.ReadAllText(log.Path));
        }

        [Theory]
        [InlineData("null", true)]
        [InlineData("invalid", true)]
        [InlineData("valid", false)]
        public void Log_InvalidDataOrNoPath_False(string data, bool withPath)
        {
            var path = Path.Combine(dir, "weather.log");
            var log = new Log { Path = withPath ? path : null, Enable = true };
            var wd = data == "null" ? null : Data();
            if (data == "invalid") wd.ObservationTime = new DateTime(2000, 1, 1);
            Assert.False(log.Write(wd));
            // Rejected writes must not create the file.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void Log_Disabled_TrueWithoutWriting()
        {
            // Enable defaults to false. Write then succeeds without touching the disk.
            var log = new Log { Path = Path.Combine(dir, "weather.log") };
            Assert.True(log.Write(Data()));
            Assert.False(File.Exists(log.Path));
        }

        [Theory]
        [InlineData("weather.log", true)]
        [InlineData("", false)]
        [InlineData(".", false)]        // the folder itself
        [InlineData("/proc/x", false)]  // not writable
        public void Log_IsPathValid(string path, bool valid)
        {
            // An empty path is passed as is; every other case is placed under the test folder. A
            // folder, an empty string and an unwritable location all count as invalid.
            Assert.Equal(valid, new Log { Path = path == "" ? path : Path.Combine(dir, path) }.IsPathValid);
        }

        [Theory]
        [InlineData("0001-01-01T00:00:00", false)]
        [InlineData("2000-01-01T00:00:00", false)]
        [InlineData("2000-01-01T00:00:01", true)]
        public void WeatherData_IsValid_AfterTheYear2000(string time, bool valid)
        {
            // The observation time must be strictly later than the start of the year 2000. The
            // default value and that exact instant are both invalid, while one second later is
            // valid.
            Assert.Equal(valid, new WeatherData { ObservationTime = DateTime.Parse(time, CultureInfo.InvariantCulture) }.IsValid);
        }

        [Theory]
        [InlineData(20f, 18f, 23f, true)]
        [InlineData(18f, 18f, 23f, true)]
        [InlineData(17.9f, 18f, 23f, false)]
        [InlineData(23.1f, 18f, 23f, false)]
        [InlineData(20f, 20f, 20.0005f, false)]
        public void WeatherData_HasTempLimits(float temp, float min, float max, bool has)
        {
            // The bounds are inclusive. However, a span of only 0.0005 between min and max counts
            // as having no limits.
            Assert.Equal(has, new WeatherData { Temperature = temp, TemperatureMin = min, TemperatureMax = max }.HasTempLimits);
        }

        [Theory]
        [InlineData("ObservationTime", true)]
        [InlineData("MinMaxIcon", true)]
        [InlineData("WEATHER", true)]
        [InlineData("Temperature+0.0005", true)]
        [InlineData("Temperature+0.01", false)]
        [InlineData("Unit", false)]
        [InlineData("WindDirection", false)]
        [InlineData("Visibility", false)]
        [InlineData("null", false)]
        public void WeatherData_SameData(string change, bool same)
        {
            var b = Data();
            switch (change)
            {
                case "ObservationTime": b.ObservationTime = DateTime.Now; break;
                case "MinMaxIcon": b.TemperatureMin = 0; b.TemperatureMax = 40; b.IconUrl = "x.png"; b.Sunrise = DateTime.Now; break;
                case "WEATHER": b.Weather = "RAIN"; b.WeatherDescription = "Light Rain"; break;
                case "Temperature+0.0005": b.Temperature += 0.0005f; break;
                case "Temperature+0.01": b.Temperature += 0.01f; break;
                case "Unit": b.Unit = Units.Imperial; break;
                case "WindDirection": b.WindDirection = "ENE"; break;
                case "Visibility": b.Visibility = 9; break;
                case "null": b = null; break;
            }
            // SameData ignores the observation time, the min/max, the icon, the sun times and the
            // letter case of the weather texts. It allows a temperature drift of 0.0005 but not
            // 0.01. Unit, wind direction and visibility must match, and a null record never
            // matches.
            Assert.Equal(same, Data().SameData(b));
        }

        [Theory]
        [InlineData(Units.Metric, "light rain", 18f, "Weather: Rain (light rain)", "Temperature: 20 [18, 23]C", "Relative humidity: 80 %",
            "Wind direction: NE,  45 degrees", "Wind speed: 5 km/h", "Pressure: 1010 mb", "Precipitation: 2 mm", "Visibility: 10 km", "Cloud cover: 90%")]
        [InlineData(Units.Imperial, "RAIN", 23f, "Weather: Rain", "Temperature: 20F", "Relative humidity: 80 %",
            "Wind direction: NE,  45 degrees", "Wind speed: 5 mph", "Pressure: 1010 in", "Precipitation: 2 in", "Visibility: 10 mi", "Cloud cover: 90%")]
        public void WeatherData_ToString(Units unit, string description, float min, params string[] lines)
        {
            var wd = Data(unit);
            wd.WeatherDescription = description;
            wd.TemperatureMin = min;
            Assert.Equal(new[] { $"Observation time: {wd.ObservationTime}" }.Concat(lines), wd.ToString().Split(new[] { NL }, StringSplitOptions.None));
            wd.ObservationTime = default;
            // A record with the default observation time prints as an empty string.
            Assert.Equal("", wd.ToString());
        }

        [Fact]
        public void WeatherStation_SaveAndTryLoad()
        {
            var path = Path.Combine(dir, "station.xml");
            var ws = new WeatherStation { Unit = Units.Imperial, Id = 5, Country = "Romania", City = "Brașov", Latitude = 45.6427, Longitude = 25.5887 };
            ws.Save(path);
            var back = WeatherStation.TryLoad(path);
            Assert.Equal((ws.Unit, ws.Id, ws.Country, ws.City, ws.Latitude, ws.Longitude),
                (back.Unit, back.Id, back.Country, back.City, back.Latitude, back.Longitude));
            // The file is cut off and holds a non-numeric Id; TryLoad must return null rather than
            // throw.
            File.WriteAllText(path, "<WeatherStation><Id>five</Id>");
            Assert.Null(WeatherStation.TryLoad(path));
            Assert.Null(WeatherStation.TryLoad(Path.Combine(dir, "missing.xml")));
        }

        [Theory]
        [InlineData("ROMANIA", "timisoara", true)] // case ignored, coordinates not compared
        [InlineData("Romania", "Arad", false)]
        [InlineData("Hungary", "Timisoara", false)]
        [InlineData(null, null, false)]            // no station
        public void WeatherStation_IsSameStation(string country, string city, bool same)
        {
            var ws = new WeatherStation { Country = "Romania", City = "Timisoara", Latitude = 45.7489, Longitude = 21.2087 };
            // A null station never matches.
            Assert.Equal(same, ws.IsSameStation(country == null ? null : new WeatherStation { Country = country, City = city }));
        }

        [Theory]
        [InlineData("Romania, Timisoara", "Romania", "Timisoara")]
        [InlineData("A, B, C", "A, B", "C")]
        [InlineData("Romania,Timisoara", null, null)]
        [InlineData("Romania", null, null)]
        [InlineData("", null, null)]
        [InlineData(null, null, null)]
        public void WeatherStation_SplitGeoName(string geoName, string country, string city)
        {
            var t = WeatherStation.SplitGeoName(geoName);
            Assert.Equal((country, city), (t?.Item1, t?.Item2));
        }

        [Theory]
        [InlineData("light rain", "Rain (light rain)")]
        [InlineData("RAIN", "Rain")]
        [InlineData("", "Rain")]
        public void FormattedWeatherData_Weather(string description, string text)
        {
            var wd = Data();
            wd.WeatherDescription = description;
            // The description is added in parentheses unless it is empty or equals the weather
            // ignoring case.
            Assert.Equal(text, new FormattedWeatherData(wd).Weather);
        }

        [Theory]
        [InlineData(Units.Metric, 18f, "20°C [18, 23]", "5 km/h - NE 45 degrees", "1010 mb", "2 mm", "10 km")]
        [InlineData(Units.Imperial, 21f, "20°F", "5 mph - NE 45 degrees", "1010 in", "2 in", "10 mi")]
        public void FormattedWeatherData_TextsInTheRecordsUnit(Units unit, float min, string temp, string wind, string pressure, string precipitation, string visibility)
        {
            var wd = Data(unit);
            wd.TemperatureMin = min;
            var f = new FormattedWeatherData(wd);
            Assert.Equal((temp, wind, pressure, precipitation, visibility, "80 %", "90 %"),
                (f.Temperature, f.Wind, f.Pressure, f.Precipitation, f.Visibility, f.RelativeHumidity, f.CloudCover));
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void FormattedWeatherData_Sun_OnlyWithBothTimes(bool rise, bool set)
        {
            var wd = Data();
            wd.Sunrise = rise ? new DateTime(2024, 5, 1, 6, 5, 0) : (DateTime?) null;
            wd.Sunset = set ? new DateTime(2024, 5, 1, 20, 30, 0) : (DateTime?) null;
            // The sun text appears only when both times exist; either missing gives an empty
            // string.
            Assert.Equal(rise && set ? $"Rise: {wd.Sunrise:t} Set: {wd.Sunset:t}" : "", new FormattedWeatherData(wd).Sun);
        }

        [Theory]
        [InlineData(Units.Metric, "Rain", "Rain", "Precipitation: 2mm", "Wind: 5km/h NE", "9°C", "22°C")]
        [InlineData(Units.Imperial, "rain", "Rain (rain)", "Precipitation: 2in", "Wind: 5mph NE", "9°F", "22°F")] // description compared with case
        public void FormattedWeatherForecastData_Texts(Units unit, string description, string weather, string precipitation, string wind, string low, string high)
        {
            var e = new WeatherForecastData
            {
                Unit = unit, Date = new DateTime(2024, 5, 1, 15, 0, 0), Weather = "Rain", WeatherDescription = description,
                TempLow = 9.4f, TempHigh = 21.6f, WindDirection = "NE", WindSpeed = 5, Precipitation = 2
            };
            var f = new FormattedWeatherForecastData(e);
            var lines = f.Description.Split(new[] { NL }, StringSplitOptions.None);
            Assert.Equal((weather, precipitation, wind, low, high), (lines[0], lines[1], lines[2], f.Low, f.High));
            // The date text has two lines by default. HasHourlyForecast adds a third line holding
            // the short time.
            Assert.Equal(2, f.Date.Split(new[] { NL }, StringSplitOptions.None).Length);
            f.HasHourlyForecast = true;
            Assert.Equal($"{e.Date:t}", f.Date.Split(new[] { NL }, StringSplitOptions.None)[2]);
        }

        [Theory]
        [InlineData(true, "21", "21°")]
        [InlineData(true, "21°", "21°")]
        [InlineData(true, "", "NA°")]
        [InlineData(false, "21°", "21")]
        [InlineData(false, null, "NA")]
        public void IconImage_Text(bool degree, string text, string shown)
        {
            // The degree sign is added once when UseDegreeSymbol is set and removed when it is
            // not. Empty or null text shows "NA".
            Assert.Equal(shown, new IconImage { UseDegreeSymbol = degree, Text = text }.Text);
        }

        [Theory]
        [InlineData("Text")]
        [InlineData("UseDegreeSymbol")]
        [InlineData("IsTransparent")]
        [InlineData("BckColor")]
        [InlineData("FgColor")]
        [InlineData("Font")]
        public void IconImage_RebuiltOnlyOnChange(string setting)
        {
            var img = new IconImage { Text = "21" };
            // Ico is built lazily and then kept. Its width is 16.
            var ico = img.Ico;
            Assert.Equal(16, ico.Width);
            // These assignments are expected to count as no change, so they must match the state
            // the first icon was drawn from. The same instance must then come back.
            img.Text = "21°";
            img.UseDegreeSymbol = img.IsTransparent = true;
            img.BckColor = Color.Black;
            img.FgColor = Color.White;
            img.Font = new Font("Calibri", 9f);
            Assert.Same(ico, img.Ico);
            // Each case changes exactly one setting, and that change alone must force a new icon.
            switch (setting)
            {
                case "Text": img.Text = "22"; break;
                case "UseDegreeSymbol": img.UseDegreeSymbol = false; break;
                case "IsTransparent": img.IsTransparent = false; break;
                case "BckColor": img.BckColor = Color.Blue; break;
                case "FgColor": img.FgColor = Color.Red; break;
                case "Font": img.Font = new Font("Calibri", 12f); break;
            }
            Assert.NotSame(ico, img.Ico);
        }
    }
}
