using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;        // LINQ to JSON
using CyvaRia;

//
// https://openweathermap.org/current and https://openweathermap.org/forecast5
// JSON receiver
// Note: URL query with latitude and longitude as separate parameters; units=metric gives °C and
// m/s, units=imperial gives °F and mph. Pressure is always hPa, visibility metres, rain and snow mm.

namespace WeatherInfo
{
    /// <summary>
    /// Reads the provider's current weather and 5 day / 3 hour forecast JSON documents and copies
    /// their fields onto WeatherData and WeatherForecastData, converting them to the labelled units.
    /// </summary>
    internal class Openweathermap : WeatherProviderBase
    {
        public static string ProviderName { get; } = "OpenWeatherMap";
        public static Uri ProviderUrl { get; } = new Uri(@"https://openweathermap.org/");

        /// <summary>
        /// {0} is latitude, {1} is longitude, {2} is "metric" or "imperial" and {3} is the key. The
        /// caller formats with the invariant culture so decimals use a dot.
        /// </summary>
        private const string WeatherUri = @"http://api.openweathermap.org/data/2.5/weather?lat={0}&lon={1}&units={2}&appid={3}";
        private const string ForecastUri = @"http://api.openweathermap.org/data/2.5/forecast?lat={0}&lon={1}&units={2}&appid={3}";
        // {0} is the icon code, e.g. "04n"
        private const string IconUri = @"http://openweathermap.org/img/w/{0}.png";

        private static readonly string[] CompassPoints =
            { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };

        public override Units Unit
        {
            get { return isMetric ? Units.Metric : Units.Imperial; }
            // The units parameter is taken from isMetric on every fetch, so nothing else depends on it.
            set { isMetric = (value == Units.Metric); }
        }

        public Openweathermap(Units u, ImageCache imgCache) : base(u, imgCache) { HasHourlyForecast = true; }

        private static DateTime Unix2Local(long seconds)
        {
            // The service sends UTC seconds since 1970; the program shows local time.
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }

        private static string Deg2Compass(float deg)
        {
            // 16 sectors of 22.5 degrees centred on each point: 20 degrees gives "NNE".
            return CompassPoints[(int)Math.Round((deg % 360 + 360) % 360 / 22.5) % 16];
        }

        private float WindSpeed(JToken entry)
        {
            // m/s to km/h for metric, two decimals: 5 m/s gives 18 km/h. Imperial is already mph.
            var v = entry.SelectToken("wind.speed")?.Value<float>() ?? 0;
            return (float)Math.Round(isMetric ? v * 3.6 : v, 2);
        }

        private float Precipitation(JToken entry, string period)
        {
            // Rain and snow volumes for the period ("1h" or "3h"), in mm from the service whatever
            // the units; inches, two decimals, for imperial.
            var mm = (entry.SelectToken("rain." + period)?.Value<float>() ?? 0) + (entry.SelectToken("snow." + period)?.Value<float>() ?? 0);
            return (float)Math.Round((isMetric ? 1.0 : 0.03937) * mm, 2);
        }

        private async Task<string> IconAsync(JToken weather)
        {
            // Get icon URL and try to (download and) cache the image; no icon gives the default image.
            var icon = weather?.Value<string>("icon");
            return await imageCache.GetAsync(string.IsNullOrEmpty(icon) ? null : string.Format(IconUri, icon));
        }

        /// <summary>
        /// A WebException without a response gets one retry after a one-second pause. One that
        /// carries an error response (401 for a bad key, 400 for bad coordinates) is not retried:
        /// its body is the service's error JSON and is returned instead.
        /// </summary>
        private static async Task<JObject> DownloadJsonAsync(string url)
        {
            using (WebClient client = new WebClient())
            {
                for (var attempt = 1; ; attempt++)
                {
                    try
                    {
                        return JObject.Parse(await client.DownloadStringTaskAsync(url));
                    }
                    catch (WebException x) when (x.Response != null)
                    {
                        using (var response = x.Response)
                        using (var reader = new StreamReader(response.GetResponseStream()))
                            return JObject.Parse(reader.ReadToEnd());
                    }
                    catch (WebException x) when (attempt == 1)
                    {
                        Alerts.Log($"{x}{Environment.NewLine}retry...");

                        await Task.Delay(1000);
                    }
                }
            }
        }

        /// <summary>
        /// The service puts "cod" in every answer, 200 as a number or a string on success. Anything
        /// else shows its "message" and counts as failure.
        /// </summary>
        private static bool IsSuccess(JObject json)
        {
            if (json.Value<string>("cod") == "200") return true;
            Alerts.Error(json.Value<string>("message") ?? "Unknown error while fetching weather data");
            return false;
        }

        public async override Task<bool> FetchDataAsync()
        {
            // url open destination station must be initialized by now!
            if (string.IsNullOrEmpty(CurrentWeatherStation.Country) || string.IsNullOrEmpty(CurrentWeatherStation.City))
                throw new Exception("CurrentWeatherStation not initialized");

            // reset last data
            lastFetchedWeather = new WeatherData() { Unit = Unit };

            // reset forecast data
            lastFetchedForecast.Clear();

            try
            {
                var args = new object[] { CurrentWeatherStation.Latitude, CurrentWeatherStation.Longitude,
                                          isMetric ? "metric" : "imperial", Misc.AppGuid.GetValueOrDefault() };

                // download and read both json documents; an error answer ends the fetch
                var current = await DownloadJsonAsync(string.Format(System.Globalization.CultureInfo.InvariantCulture, WeatherUri, args));
                if (!IsSuccess(current)) return false;
                var forecast = await DownloadJsonAsync(string.Format(System.Globalization.CultureInfo.InvariantCulture, ForecastUri, args));
                if (!IsSuccess(forecast)) return false;

                //
                // Current Condition
                //

                var main = current["main"];
                var weather = current["weather"]?.FirstOrDefault();
                lastFetchedWeather.ObservationTime = Unix2Local(current.Value<long>("dt"));
                lastFetchedWeather.Weather = weather?.Value<string>("main");
                lastFetchedWeather.WeatherDescription = weather?.Value<string>("description");
                lastFetchedWeather.Temperature = main.Value<float>("temp");
                lastFetchedWeather.TemperatureMin = main.Value<float>("temp_min");
                lastFetchedWeather.TemperatureMax = main.Value<float>("temp_max");
                lastFetchedWeather.RelativeHumidity = main.Value<float>("humidity");
                lastFetchedWeather.WindDegrees = current.SelectToken("wind.deg")?.Value<float>() ?? 0;
                lastFetchedWeather.WindDirection = Deg2Compass(lastFetchedWeather.WindDegrees);
                lastFetchedWeather.WindSpeed = WindSpeed(current);
                // hPa equals mb; inches of mercury, two decimals, for imperial: 1013 hPa gives 29.91 in.
                lastFetchedWeather.Pressure = (float)Math.Round((isMetric ? 1.0 : 0.0295301) * main.Value<float>("pressure"), 2);
                lastFetchedWeather.CloudCover = current.SelectToken("clouds.all")?.Value<float>() ?? 0;
                lastFetchedWeather.Precipitation = Precipitation(current, "1h");
                // Metres to kilometres or miles, one decimal: 10000 m gives 10 km or 6.2 mi.
                lastFetchedWeather.Visibility = (float)Math.Round((isMetric ? 0.001 : 0.000621371) * current.Value<float>("visibility"), 1);
                var sunrise = current.SelectToken("sys.sunrise");
                var sunset = current.SelectToken("sys.sunset");
                lastFetchedWeather.Sunrise = sunrise != null ? Unix2Local(sunrise.Value<long>()) : (DateTime?)null;
                lastFetchedWeather.Sunset = sunset != null ? Unix2Local(sunset.Value<long>()) : (DateTime?)null;
                lastFetchedWeather.IconUrl = await IconAsync(weather);

                //
                // Forecast data - one entry every 3 hours
                //

                var forecastEntries = (forecast["list"] ?? new JArray())
                                        .OrderBy(x => x.Value<long>("dt"));

                foreach (var entry in forecastEntries)
                {
                    var entryWeather = entry["weather"]?.FirstOrDefault();
                    var weatherData = new WeatherForecastData()
                    {
                        Unit = Unit,
                        Date = Unix2Local(entry.Value<long>("dt")),
                        Weather = entryWeather?.Value<string>("main"),
                        WeatherDescription = entryWeather?.Value<string>("description"),
                        TempLow = entry["main"].Value<float>("temp_min"),
                        TempHigh = entry["main"].Value<float>("temp_max"),
                        WindDegrees = entry.SelectToken("wind.deg")?.Value<float>() ?? 0,
                        WindSpeed = WindSpeed(entry),
                        Precipitation = Precipitation(entry, "3h")
                    };
                    weatherData.WindDirection = Deg2Compass(weatherData.WindDegrees);
                    weatherData.IconUrl = await IconAsync(entryWeather);

                    // Store forecast item
                    lastFetchedForecast.Add(weatherData);
                }

                // *** done - success
            }
            catch (Exception e)
            {
                // Any failure after the reset returns false and leaves partly filled weather and
                // forecast data in place.
                Alerts.Debug(e);
                return false;
            }
            return true;
        }
    }
}
