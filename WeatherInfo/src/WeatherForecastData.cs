/*
 * Holds one forecast entry with its unit system; FormattedWeatherForecastData derives the display
 * text from it.
 */
using System;
using System.Drawing;

namespace WeatherInfo
{
    public class WeatherForecastData
    {
        public Units Unit { get; set; }

        public DateTime Date { get; set; }
        public string Weather { get; set; }
        public string WeatherDescription { get; set; }

        public float TempLow { get; set; }
        public float TempHigh { get; set; }

        public string WindDirection { get; set; }
        public float WindDegrees { get; set; }
        public float WindSpeed { get; set; }

        public float Precipitation { get; set; }

        public string IconUrl { get; set; }

        /// <summary>
        /// Weather, description, precipitation and wind, and the image at IconUrl, for the
        /// forecast grid.
        /// </summary>
        public string Text => new FormattedWeatherForecastData(this).Description;
        /// <summary>
        /// Each read loads a new Image from the local file, or gives null when the file does not
        /// exist.
        /// </summary>
        public Image Icon => WeatherData.LoadImage(IconUrl);
    }
}
