/*
 * Creates weather providers from a name or an enum value and defines the fetch cycle they share.
 * Callers set CurrentWeatherStation, then call FetchAsync, or FetchInNewTaskAsync to run it on the
 * thread pool. Either one calls the subclass's FetchDataAsync and stamps LastSuccessfullFetchTime
 * only when that returns true. Subclasses fill the protected lastFetchedWeather and
 * lastFetchedForecast fields, which the public properties expose. The unit choice lives in
 * isMetric.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CyvaRia;

namespace WeatherInfo
{
    // WeatherProvider factory class
    public static class WeatherProviderFactory
    {
        public static WeatherProviderBase Create(string providerStr, Units u, ImageCache imageCache)
        {
            WeatherProviders provider;
            // Enum.TryParse here is case-sensitive and also accepts numeric text such as "1". A
            // number that matches no member still parses, then reaches the default case of the
            // other overload and throws "Unknown provider".
            if (!Enum.TryParse(providerStr, out provider)) 
                throw new ArgumentException(string.Format("Invalid provider {0}", providerStr));
            return Create(provider, u, imageCache);
        }

        public static WeatherProviderBase Create(WeatherProviders provider, Units u, ImageCache imageCache)
        {
            switch (provider)
            {
                case WeatherProviders.WorldWeatherOnline:
                    return new Worldweatheronline(u, imageCache);

                case WeatherProviders.OpenWeatherMap:
                    return new Openweathermap(u, imageCache);

                default:
                    throw new ArgumentException(string.Format("Unknown provider {0}", provider));
            }
        }
    }

    // Weather data provider base class
    public abstract class WeatherProviderBase
    {
        /// <summary>
        /// These are static, so reading them through WeatherProviderBase yields "" and null even
        /// when a subclass declares its own same-named statics.
        /// </summary>
        public static string ProviderName { get; } = "";
        public static Uri ProviderUrl { get; } = null;
        public abstract Units Unit { get; set; }
        public WeatherData LastFetchedWeather => lastFetchedWeather;
        public List<WeatherForecastData> LastFetchedForecast => lastFetchedForecast;
        /// <summary>
        /// MinValue marks that no fetch has succeeded yet.
        /// </summary>
        public DateTime LastSuccessfullFetchTime { get; protected set; } = DateTime.MinValue;
        public bool HasHourlyForecast { get; protected set; } = false;

        public WeatherStation CurrentWeatherStation { get; set; } = new WeatherStation();

        public async Task<bool> FetchAsync()
        {
            var r = await FetchDataAsync();
            // On failure the previous success time is kept.
            if (!r) return false;

            // record success time
            LastSuccessfullFetchTime = DateTime.Now;
            return true;
        }

        public async Task<bool> FetchInNewTaskAsync()
        {
            // Task.Run unwraps the async delegate into a Task<bool>, so even the synchronous start
            // of the fetch runs off the caller's thread.
            return await Task.Run(FetchAsync);
        }

        // convert celcius to fahrenhait temperature
        public static double C2F(double c)
        {
            // For example, 20 °C gives 20 × 1.8 + 32 = 68 °F.
            return c * 1.8D + 32D;
        }

        // convert fahrenhait to celcius temperature
        public static double F2C(double f)
        {
            // The inverse of C2F: 68 °F gives (68 − 32) / 1.8 = 20 °C.
            return (f - 32D) / 1.8D;
        }

        protected bool isMetric;
        protected WeatherData lastFetchedWeather = new WeatherData();
        protected readonly List<WeatherForecastData> lastFetchedForecast = new List<WeatherForecastData>();
        protected readonly ImageCache imageCache;

        // constructor
        protected WeatherProviderBase(Units u, ImageCache imgCache)
        {
            // Only Metric sets this flag; every other Units value is treated as imperial.
            isMetric = (u == Units.Metric);
            imageCache = imgCache;
        }

        // async fetch of current weather data and forecast
        public abstract Task<bool> FetchDataAsync();
    }
}
