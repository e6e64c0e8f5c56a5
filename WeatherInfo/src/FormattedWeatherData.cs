/*
 * Formats one WeatherData record as display strings. Each property reads the wrapped record again
 * on every access and picks its unit suffix from the record's Unit: metric units when Unit is
 * Metric, imperial ones for any other value. Numbers are shown in their default text form.
 */
using System;
using Newtonsoft.Json.Linq;

namespace WeatherInfo
{
    public class FormattedWeatherData
    {
        private readonly WeatherData weatherData;

        /// <summary>
        /// The "f" pattern gives the long date plus short time in the current culture.
        /// </summary>
        public string ObservationTime => weatherData.ObservationTime.ToString("f");
        public string Weather
        {
            get
            {
                // The description is added only when it tells more than Weather does. Weather
                // "Clear" with description "Clear/Sunny" gives "Clear (Clear/Sunny)". With
                // description "clear" or an empty description, the result is just "Clear".
                if (string.IsNullOrEmpty(weatherData.WeatherDescription) 
                    || string.Equals(weatherData.Weather, weatherData.WeatherDescription, StringComparison.CurrentCultureIgnoreCase))
                    return weatherData.Weather;
                else
                    return string.Format("{0} ({1})", weatherData.Weather, weatherData.WeatherDescription);
            }
        }
        /// <summary>
        /// With limits, the min and max follow in brackets. Temperature 21, metric, limits 18 and
        /// 24 gives "21°C [18, 24]". Without limits it gives "21°C".
        /// </summary>
        public string Temperature => weatherData.HasTempLimits
                                        ? $"{weatherData.Temperature}°{(weatherData.Unit == Units.Metric ? "C" : "F")} [{weatherData.TemperatureMin}, {weatherData.TemperatureMax}]"
                                        : $"{weatherData.Temperature}°{(weatherData.Unit == Units.Metric ? "C" : "F")}";
        public string RelativeHumidity => $"{weatherData.RelativeHumidity} %";
        public string Wind => $"{weatherData.WindSpeed} {(weatherData.Unit == Units.Metric ? "km/h" : "mph")} - {weatherData.WindDirection} {weatherData.WindDegrees} degrees";
        public string Pressure => $"{weatherData.Pressure} {(weatherData.Unit == Units.Metric ? "mb" : "in")}";
        public string CloudCover => $"{weatherData.CloudCover} %";
        public string Precipitation => $"{weatherData.Precipitation} {(weatherData.Unit == Units.Metric ? "mm" : "in")}";
        public string Visibility => $"{weatherData.Visibility} {(weatherData.Unit == Units.Metric ? "km" : "mi")}";
        /// <summary>
        /// Returns an empty string unless both sunrise and sunset are known. "t" is the current
        /// culture's short time pattern.
        /// </summary>
        public string Sun => weatherData.Sunrise.HasValue && weatherData.Sunset.HasValue
                                ?  $"Rise: {weatherData.Sunrise.Value:t} Set: {weatherData.Sunset.Value:t}"
                                :  "";

        public FormattedWeatherData(WeatherData wd)
        {
            weatherData = wd;
        }
    }
}
