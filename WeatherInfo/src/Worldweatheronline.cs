/*
 * Fetches current conditions and a forecast as XML for the station's coordinates and copies
 * element values onto WeatherData and WeatherForecastData by reflection. A FieldMap list, rebuilt
 * by Initialize whenever the unit changes, pairs each property name with an element name and an
 * optional converter from trimmed text. FetchDataAsync resets the previous results first,
 * downloads with one retry and reports a feed error element through Alerts. It then fills the
 * current record from the single current_condition element and appends one forecast item per
 * weather element in date order. Icon URLs go through ImageCache. Any exception after the reset
 * yields false and leaves partial or empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;             // LINQ to XML
using System.Reflection;           // Property info
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using CyvaRia;

//
// https://developer.worldweatheronline.com/api/
// XML receiver
// Note: URL query with latitude and longitude coordinates separated by comma

namespace WeatherInfo
{
    /// <summary>
    /// Internal, so code outside the assembly reaches it only through WeatherProviderFactory.
    /// </summary>
    internal class Worldweatheronline: WeatherProviderBase
    {
        /// <summary>
        /// These statics hide the base ones and are seen only when accessed through this type's
        /// name.
        /// </summary>
        public static string ProviderName { get; } = "World Weather Online";
        public static Uri ProviderUrl { get; } = new Uri(@"https://www.worldweatheronline.com/");

        /// <summary>
        /// The placeholders take latitude, longitude and key in that order. The query asks for five
        /// forecast days in XML.
        /// </summary>
        private const string ForecastUri = @"http://weatherproxy.example/wip/WeatherProxyL.pl?q={0},{1}&format=xml&num_of_days=5&key={2}";

        // field map used for converting data
        internal class FieldMap
        {
            /// <summary>
            /// LocalName must equal a property name exactly, because the fetch loop matches it
            /// against PropertyInfo.Name. ExternalName is compared with the element's name, without
            /// a namespace.
            /// </summary>
            public string LocalName { get; set; }
            public string ExternalName { get; set; }
            /// <summary>
            /// A null converter means the trimmed string itself is assigned, so the target property
            /// must accept a string.
            /// </summary>
            public ConverterType Converter { get; set; }
        }

        /// <summary>
        /// The returned object goes straight into PropertyInfo.SetValue. If it does not fit the
        /// property's type, SetValue throws and the whole fetch returns false.
        /// </summary>
        public delegate object ConverterType(string s);

        /// <summary>
        /// Null until the constructor calls Initialize. Each LocalName must occur once, because the
        /// lookups use SingleOrDefault and would throw on a duplicate.
        /// </summary>
        List<FieldMap> weatherDataFieldMapList;

        public override Units Unit
        {
            get { return isMetric ? Units.Metric : Units.Imperial; }
            set
            {
                // Setting the current unit again does nothing. A real change only remaps names, so
                // already fetched data keeps its old units until the next fetch.
                if (isMetric == (value == Units.Metric)) return;
                isMetric = (value == Units.Metric);
                Initialize();
            }
        }

        // Field map list intialization
        protected void Initialize()
        {
            // Temperature, temp limits and wind speed switch element names here, once, from
            // isMetric. Pressure, precipitation and visibility always read the metric elements,
            // and their converters scale them at call time. A map entry whose LocalName is not a
            // property of the record being filled is simply never looked up.
            weatherDataFieldMapList = new List<FieldMap>()
            {
                new FieldMap() { LocalName="ObservationTime", ExternalName="observation_time", Converter = new ConverterType(Str2Dt) },
                new FieldMap() { LocalName="Date", ExternalName="date", Converter = new ConverterType(Str2Dt) },
                new FieldMap() { LocalName="Weather", ExternalName="weatherDesc" },
                new FieldMap() { LocalName="WeatherDescription", ExternalName="weatherCode", Converter = new ConverterType(Wcode2Txt) },
                new FieldMap() { LocalName="Temperature", ExternalName= isMetric ? "temp_C" : "temp_F", Converter = new ConverterType(Str2F) },
                new FieldMap() { LocalName="TempHigh", ExternalName= isMetric ? "tempMaxC" : "tempMaxF", Converter = new ConverterType(Str2F) },
                new FieldMap() { LocalName="TempLow", ExternalName= isMetric ? "tempMinC" : "tempMinF", Converter = new ConverterType(Str2F) },
                new FieldMap() { LocalName="RelativeHumidity", ExternalName="humidity", Converter = new ConverterType(StrPc2F) },
                new FieldMap() { LocalName="WindDirection", ExternalName="winddir16Point" },
                new FieldMap() { LocalName="WindDegrees", ExternalName="winddirDegree", Converter = new ConverterType(Str2F) },
                new FieldMap() { LocalName="WindSpeed", ExternalName= isMetric ? "windspeedKmph" :"windspeedMiles", Converter = new ConverterType(Str2F) },
                new FieldMap() { LocalName="Pressure", ExternalName="pressure", Converter = new ConverterType(Str2F_mb_in) },
                new FieldMap() { LocalName="Precipitation", ExternalName="precipMM", Converter = new ConverterType(Str2F_mm_in) },
                new FieldMap() { LocalName="Visibility", ExternalName="visibility", Converter = new ConverterType(Str2F_km_mi) },
                new FieldMap() { LocalName="CloudCover", ExternalName="cloudcover", Converter = new ConverterType(Str2F) }
            };
        }

        /// <summary>
        /// Initialize must run here, because FetchDataAsync relies on the map existing.
        /// </summary>
        public Worldweatheronline(Units u, ImageCache imgCache) : base(u, imgCache) { Initialize(); }

        private static object Str2F(string s)
        {
            float v; // variable where we store parsed result
            // Empty or unparsable text gives 0, since TryParse leaves v at 0 on failure. The feed
            // writes decimals with a dot, whatever the user's culture.
            float.TryParse(s, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out v);
            return v;
        }

        /// <summary>
        /// Keeps only the leading number. "88% rel hum" and "88" both give 88.
        /// </summary>
        private static object StrPc2F(string s)
        {
            // parse descriptive text and get relative humidity; 
            // text format example:   88% rel hum
            var re = new Regex(@"^\s*([\d\.,]+)\s*%?");
            var m = re.Match(s);
            // Text with no leading digits gives 0.
            if (!m.Success) return 0.0F;
            float v;
            float.TryParse(m.Groups[1].Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out v);
            return v;
        }

        private object Str2F_km_mi(string s)
        {
            // Converts kilometres to miles in imperial mode: 10 km gives 6.21371, rounded to 6.2.
            return (float)Math.Round((isMetric ? 1.0 : 0.621371) * (float)Str2F(s), 1);
        }

        private object Str2F_mb_in(string s)
        {
            // Converts millibars to inches of mercury: 1013 mb gives 29.914…, rounded to 29.91.
            return (float)Math.Round((isMetric ? 1.0 : 0.0295301) * (float)Str2F(s), 2);
        }

        private object Str2F_mm_in(string s)
        {
            // Converts millimetres to inches: 5 mm gives 0.19685, rounded to 0.2.
            return (float)Math.Round((isMetric ? 1.0 : 0.03937) * (float)Str2F(s), 2);
        }

        private static object Str2Dt(string s)
        {
            DateTime v;
            // The culture-dependent parse comes first; the exact invariant "yyyy-MM-dd" parse is
            // the fallback. If both fail, v is DateTime.MinValue.
            if (!DateTime.TryParse(s, out v))
                DateTime.TryParseExact(s, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out v);
            // A date alone is a calendar day and stays as it is; a time of day is UTC and is
            // turned into local time.
            if (!s.Contains(":")) return v;
            // A bare time such as "09:00 AM" parses onto today's date. SpecifyKind only relabels
            // it as UTC without shifting it, and ToLocalTime then applies the offset: on a UTC+2
            // machine it becomes 11:00.
            v = DateTime.SpecifyKind(v, DateTimeKind.Utc);
            return v.ToLocalTime();
        }

        /// <summary>
        /// Maps the feed's numeric weatherCode text to a description. An unknown code gives "",
        /// which FormattedWeatherData treats as no description.
        /// </summary>
        private static object Wcode2Txt(string s)
        {
            switch (s)
            {
                case "395": return "Moderate or heavy snow in area with thunder";
                case "392": return "Patchy light snow in area with thunder";
                case "389": return "Moderate or heavy rain in area with thunder";
                case "386": return "Patchy light rain in area with thunder";
                case "377": return "Moderate or heavy showers of ice pellets";
                case "374": return "Light showers of ice pellets";
                case "371": return "Moderate or heavy snow showers";
                case "368": return "Light snow showers";
                case "365": return "Moderate or heavy sleet showers";
                case "362": return "Light sleet showers";
                case "359": return "Torrential rain shower";
                case "356": return "Moderate or heavy rain shower";
                case "353": return "Light rain shower";
                case "350": return "Ice pellets";
                case "338": return "Heavy snow";
                case "335": return "Patchy heavy snow";
                case "332": return "Moderate snow";
                case "329": return "Patchy moderate snow";
                case "326": return "Light snow";
                case "323": return "Patchy light snow";
                case "320": return "Moderate or heavy sleet";
                case "317": return "Light sleet";
                case "314": return "Moderate or Heavy freezing rain";
                case "311": return "Light freezing rain";
                case "308": return "Heavy rain";
                case "305": return "Heavy rain at times";
                case "302": return "Moderate rain";
                case "299": return "Moderate rain at times";
                case "296": return "Light rain";
                case "293": return "Patchy light rain";
                case "284": return "Heavy freezing drizzle";
                case "281": return "Freezing drizzle";
                case "266": return "Light drizzle";
                case "263": return "Patchy light drizzle";
                case "260": return "Freezing fog";
                case "248": return "Fog";
                case "230": return "Blizzard";
                case "227": return "Blowing snow";
                case "200": return "Thundery outbreaks in nearby";
                case "185": return "Patchy freezing drizzle nearby";
                case "182": return "Patchy sleet nearby";
                case "179": return "Patchy snow nearby";
                case "176": return "Patchy rain nearby";
                case "143": return "Mist";
                case "122": return "Overcast";
                case "119": return "Cloudy";
                case "116": return "Partly Cloudy";
                case "113": return "Clear/Sunny";
                default: return "";
            }
        }

        public async override Task<bool> FetchDataAsync()
        {
            string xmlStr;  // get XML format
            
            // url open destination station must be initialized by now!
            if (string.IsNullOrEmpty(CurrentWeatherStation.Country) || string.IsNullOrEmpty(CurrentWeatherStation.City))
                throw new Exception("CurrentWeatherStation not initialized");

            // reset last data
            lastFetchedWeather = new WeatherData() { Unit = isMetric ? Units.Metric : Units.Imperial };

            // reset forecast data
            lastFetchedForecast.Clear();

            try
            {
                // download and read xml content
                var url = string.Format(System.Globalization.CultureInfo.InvariantCulture, ForecastUri
                    , CurrentWeatherStation.Latitude
                    , CurrentWeatherStation.Longitude
                    , Misc.AppGuid.GetValueOrDefault());

                // The WebClient is disposed once the download finishes, whether or not the retry
                // was needed.
                using (WebClient client = new WebClient())
                {
                    try
                    {
                        // Only a WebException leads to a single retry after one second. If the
                        // second attempt fails, its exception goes to the outer catch and the
                        // method returns false.
                        xmlStr = await client.DownloadStringTaskAsync(url);
                    }
                    catch (WebException x)
                    {
                        Alerts.Log($"{x}{Environment.NewLine}retry...");

                        await Task.Delay(1000);

                        xmlStr = await client.DownloadStringTaskAsync(url);
                    }

                }

                // Malformed XML throws here and is caught below.
                XDocument xmlResp = XDocument.Parse(xmlStr);

                // Check for error element
                var errnode = xmlResp.Descendants("error").FirstOrDefault();
                // An error element anywhere in the response is reported with its msg text, or a
                // fallback text, and the method returns false without throwing.
                if (null != errnode)
                {
                    // Extract error message text
                    Alerts.Error(errnode.Descendants("msg").FirstOrDefault()?.Value ?? "Unknown error while fetching weather data");

                    // Not successfull: exit...
                    return false;
                }

                //
                // Current Condition
                //

                var currCond = xmlResp.Descendants("current_condition")
                                    .ToList();

                // Zero or several current_condition elements both abort the fetch through the
                // outer catch.
                if (currCond.Count != 1) throw new InvalidOperationException("Can not find current_condition tag in received XML");

                // Build current weather record
                var props = lastFetchedWeather.GetType().GetProperties();
                // Each public property of the record is looked up in the map; properties without
                // an entry keep their default values.
                foreach (PropertyInfo pi in props)
                {
                    // find external element in weatherDataFieldMapList based on 'LocalName'
                    // and if found - read element value
                    FieldMap fm = weatherDataFieldMapList.Where(f => f.LocalName == pi.Name).SingleOrDefault();
                    if (null != fm)
                    {
                        // Read node value
                        var elval = currCond
                                        .Descendants()
                                        .Where(x => x.Name == fm.ExternalName)
                                        .Select(x => x.Value)
                                        .SingleOrDefault();
                        if (!string.IsNullOrEmpty(elval))
                        {
                            elval = elval.Trim();
                            // Set property value converting data type if necessary
                            pi.SetValue(lastFetchedWeather, (null != fm.Converter) ? fm.Converter(elval) : elval, null);
                        }
                    }
                }

                // Current conditions carry a single reading, so min and max take the current
                // temperature: temp_C 21 gives 21 for all three.
                lastFetchedWeather.TemperatureMin = lastFetchedWeather.TemperatureMax = lastFetchedWeather.Temperature;

                // Get icon URL and try to (download and) cache the image
                lastFetchedWeather.IconUrl = await imageCache.GetAsync(currCond
                                        .Descendants("weatherIconUrl")
                                        .Select(x => x.Value)
                                        .SingleOrDefault());

                //
                // Forecast data - daily weather recap
                //

                var forecastEntries = xmlResp.Descendants("weather")
                                        .OrderBy(x => x.Element("date")?.Value);

                // The entries are ordered by their date text, and year-month-day text sorts
                // chronologically as plain strings. An entry without a date sorts first.
                foreach (var entry in forecastEntries)
                {
                    // extract weather and forecast data from XML result set
                    // match node name with property name
                    var weatherData = new WeatherForecastData() { Unit = isMetric ? Units.Metric : Units.Imperial };
                    // The map is shared with the current record, so a property name found on both
                    // types reads the same element.
                    foreach (PropertyInfo pi in weatherData.GetType().GetProperties())
                    {
                        // find external element in weatherDataFieldMapList based on 'LocalName'
                        // and if found - read element value
                        FieldMap fm = weatherDataFieldMapList.Where(f => f.LocalName == pi.Name).SingleOrDefault();
                        if (null != fm)
                        {
                            // Read node value
                            var elval = entry.Descendants()
                                            .Where(x => x.Name == fm.ExternalName)
                                            .Select(x => x.Value)
                                            .SingleOrDefault();
                            if (!string.IsNullOrEmpty(elval))
                            {
                                elval = elval.Trim();
                                // set property value converting data type if necessary
                                pi.SetValue(weatherData, (null != fm.Converter) ? fm.Converter(elval) : elval, null);
                            }
                        }
                    }

                    // Get icon URL and try to (download and) cache the image
                    weatherData.IconUrl = await imageCache.GetAsync(entry.Descendants("weatherIconUrl")
                                                    .Select(x => x.Value)
                                                    .SingleOrDefault());

                    // Store forecast item
                    lastFetchedForecast.Add(weatherData);
                }

                // *** done - success
            }
            catch (Exception e)
            {
                // Any failure, including a converter or SetValue error, is logged and gives false.
                // Results filled before the failure stay in place.
                Alerts.Debug(e);
                return false;
            }
            // True is returned only after the current record and every forecast entry have been
            // processed; the base FetchAsync then stamps the success time.
            return true;
        }
    }
}
