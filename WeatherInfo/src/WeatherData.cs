/*
 * Holds one current-weather observation with its unit system. It builds the multi-line text report
 * and decides whether two observations differ. Float values are compared with a tolerance of
 * 0.001, and the icon is read from the local file named by IconUrl.
 */
using System;
using System.Drawing;
using System.IO;

namespace WeatherInfo
{
    public class WeatherData
    {
        public Units Unit { get; set; }
        public DateTime ObservationTime { get; set; }

        public string Weather { get; set; }
        public string WeatherDescription { get; set; }
        public float Temperature { get; set; }
        public float TemperatureMin { get; set; }
        public float TemperatureMax { get; set; }
        public float RelativeHumidity { get; set; }
        public string WindDirection { get; set; }
        public float WindDegrees { get; set; }
        public float WindSpeed { get; set; }
        public float Pressure { get; set; }
        public float CloudCover { get; set; }
        public float Precipitation { get; set; }
        public float Visibility { get; set; }

        public DateTime? Sunrise { get; set; }
        public DateTime? Sunset { get; set; }
        public string IconUrl { get; set; }

        /// <summary>
        /// The record's text and the image at IconUrl, for the Windows Forms bindings.
        /// </summary>
        public string Text => ToString();
        /// <summary>
        /// Each read loads a new Image from the file, or gives null when the file does not exist.
        /// </summary>
        public Image Icon => LoadImage(IconUrl);

        /// <summary>
        /// Reads the file into memory, so the image cache can overwrite it later. Null when there
        /// is no file.
        /// </summary>
        internal static Image LoadImage(string path)
        {
            return File.Exists(path) ? Image.FromStream(new MemoryStream(File.ReadAllBytes(path))) : null;
        }

        public override string ToString()
        {
            // An invalid record gives an empty string. Metric units are C, km/h, mb, mm and km,
            // any other value F, mph, in, in and mi. Limits appear only when HasTempLimits holds,
            // e.g. "21.5 [18, 24]C".
            return IsValid ? $"Observation time: {ObservationTime}{Environment.NewLine}Weather: {Weather}{(string.Equals(Weather, WeatherDescription, StringComparison.CurrentCultureIgnoreCase) ? "" : $" ({WeatherDescription})")}{Environment.NewLine}Temperature: {(HasTempLimits ? $"{Temperature} [{TemperatureMin}, {TemperatureMax}]" : $"{Temperature}")}{(Unit == Units.Metric ? "C" : "F")}{Environment.NewLine}Relative humidity: {RelativeHumidity} %{Environment.NewLine}Wind direction: {WindDirection},  {WindDegrees} degrees{Environment.NewLine}Wind speed: {WindSpeed} {(Unit == Units.Metric ? "km/h" : "mph")}{Environment.NewLine}Pressure: {Pressure} {(Unit == Units.Metric ? "mb" : "in")}{Environment.NewLine}Precipitation: {Precipitation} {(Unit == Units.Metric ? "mm" : "in")}{Environment.NewLine}Visibility: {Visibility} {(Unit == Units.Metric ? "km" : "mi")}{Environment.NewLine}Cloud cover: {CloudCover}%" : "";
        }

        /// <summary>
        /// An observation time on or before 1 January 2000, including the default DateTime, marks a
        /// record without data.
        /// </summary>
        public bool IsValid => ObservationTime > new DateTime(2000, 1, 1);
        /// <summary>
        /// The limits must bracket the temperature and differ by at least 0.001. Min 18,
        /// temperature 21.5, max 24 passes, while min and max both 21.5 fails.
        /// </summary>
        public bool HasTempLimits => TemperatureMin <= Temperature && Temperature <= TemperatureMax && !eqf(TemperatureMin, TemperatureMax);

        private static bool eqf(float x1, float x2)
        {
            // Absolute tolerance, e.g. 20.0004 and 20.0 count as equal.
            return Math.Abs(x1 - x2) < 0.001f;
        }

        /// <summary>
        /// ObservationTime, min and max, sunrise, sunset and IconUrl are not compared, so a newer
        /// reading with the same values counts as the same. Texts are compared ignoring case in the
        /// current culture, but WindDirection exactly.
        /// </summary>
        public bool SameData(WeatherData wd)
        {
            if (wd == null) return false;
            return Unit == wd.Unit
                   && string.Equals(Weather, wd.Weather, StringComparison.CurrentCultureIgnoreCase)
                   && string.Equals(WeatherDescription, wd.WeatherDescription, StringComparison.CurrentCultureIgnoreCase)
                   && eqf(Temperature, wd.Temperature)
                   && eqf(RelativeHumidity, wd.RelativeHumidity)
                   && WindDirection == wd.WindDirection
                   && eqf(WindDegrees, wd.WindDegrees)
                   && eqf(WindSpeed, wd.WindSpeed)
                   && eqf(Pressure, wd.Pressure)
                   && eqf(CloudCover, wd.CloudCover)
                   && eqf(Precipitation, wd.Precipitation)
                   && eqf(Visibility, wd.Visibility);
        }
    }
}
