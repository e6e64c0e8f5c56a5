/*
 * Enumerations for the measurement system and the weather service that supplies the data.
 */
namespace WeatherInfo
{
    public enum Units { Metric, Imperial }

    public enum WeatherProviders { WorldWeatherOnline, OpenWeatherMap }
}
