/*
 * Wraps one forecast entry and turns it into display strings for the forecast grid. Unit text is
 * chosen from its Unit: metric gives C, mm and km/h, any other value F, in and mph.
 */
using System;

namespace WeatherInfo
{
    public class FormattedWeatherForecastData
    {
        public bool HasHourlyForecast { get; set; }

        /// <summary>
        /// Weekday and short date on separate lines; hourly forecasts add a third line with the
        /// time, so entries of one day can be told apart.
        /// </summary>
        public string Date => HasHourlyForecast ? $"{forecastData.Date:dddd}{Environment.NewLine}{forecastData.Date:d}{Environment.NewLine}{forecastData.Date:t}" : $"{forecastData.Date:dddd}{Environment.NewLine}{forecastData.Date:d}";

        /// <summary>
        /// The description is added in parentheses only when it is not exactly equal to Weather.
        /// </summary>
        public string Description =>
            $"{forecastData.Weather}{(forecastData.Weather == forecastData.WeatherDescription ? "" : $" ({forecastData.WeatherDescription})")}{Environment.NewLine}Precipitation: {forecastData.Precipitation}{(forecastData.Unit == Units.Metric ? "mm" : "in")}{Environment.NewLine}Wind: {forecastData.WindSpeed}{(forecastData.Unit == Units.Metric ? "km/h" : "mph")} {forecastData.WindDirection}";

        /// <summary>
        /// N0 rounds to whole degrees, e.g. 21.6 in metric gives "22°C".
        /// </summary>
        public string Low => $"{forecastData.TempLow:N0}°{(forecastData.Unit == Units.Metric ? "C" : "F")}";
        public string High => $"{forecastData.TempHigh:N0}°{(forecastData.Unit == Units.Metric ? "C" : "F")}";

        public string IconUrl => forecastData.IconUrl;

        private readonly WeatherForecastData forecastData;

        public FormattedWeatherForecastData(WeatherForecastData wfd)
        {
            forecastData = wfd;
        }
    }
}
