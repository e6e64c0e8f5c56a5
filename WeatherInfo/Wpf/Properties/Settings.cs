using System;
using System.Configuration;
using System.Drawing;

namespace WeatherInfo.Properties
{
    /// <summary>
    /// User settings of the WPF program. Public, because SettingsWindow.xaml binds to
    /// Settings.Default through x:Static (the XAML compiler accepts internal as well, but public
    /// needs no access to non-public members when the BAML is loaded).
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        public Settings()
        {
            // Under mono Save() writes an empty value for every setting that was not assigned in
            // this run, so each one is assigned its own value first.
            SettingsSaving += (sender, e) =>
            {
                foreach (SettingsProperty p in Properties)
                    this[p.Name] = this[p.Name];
            };
        }

        /// <summary>
        /// Set until the settings of the previous version have been upgraded.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool MustUpgrade { get => (bool)this[nameof(MustUpgrade)]; set => this[nameof(MustUpgrade)] = value; }

        /// <summary>
        /// Set until the name-based location history has been converted to city ids.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ConvertHistoryToIds { get => (bool)this[nameof(ConvertHistoryToIds)]; set => this[nameof(ConvertHistoryToIds)] = value; }

        [UserScopedSetting, DefaultSettingValue("LocationHistory.xml")]
        public string LocationHistoryFile { get => (string)this[nameof(LocationHistoryFile)]; set => this[nameof(LocationHistoryFile)] = value; }

        [UserScopedSetting, DefaultSettingValue("10")]
        public int RecentLocationsCount { get => (int)this[nameof(RecentLocationsCount)]; set => this[nameof(RecentLocationsCount)] = value; }

        /// <summary>
        /// Lower end of the thermometer scale, in °C.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("-30")]
        public int GaugeMin { get => (int)this[nameof(GaugeMin)]; set => this[nameof(GaugeMin)] = value; }

        /// <summary>
        /// Upper end of the thermometer scale, in °C.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("50")]
        public int GaugeMax { get => (int)this[nameof(GaugeMax)]; set => this[nameof(GaugeMax)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UseMetric { get => (bool)this[nameof(UseMetric)]; set => this[nameof(UseMetric)] = value; }

        /// <summary>
        /// Older data is shown as not available.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("3")]
        public int WeatherDataValidityHours { get => (int)this[nameof(WeatherDataValidityHours)]; set => this[nameof(WeatherDataValidityHours)] = value; }

        [UserScopedSetting, DefaultSettingValue("Images")]
        public string ImageCacheFolder { get => (string)this[nameof(ImageCacheFolder)]; set => this[nameof(ImageCacheFolder)] = value; }

        [UserScopedSetting, DefaultSettingValue("7")]
        public int ImageCacheKeepDays { get => (int)this[nameof(ImageCacheKeepDays)]; set => this[nameof(ImageCacheKeepDays)] = value; }

        [UserScopedSetting, DefaultSettingValue("LastStation.xml")]
        public string LastUsedWeatherStationSaveFile { get => (string)this[nameof(LastUsedWeatherStationSaveFile)]; set => this[nameof(LastUsedWeatherStationSaveFile)] = value; }

        /// <summary>
        /// A WeatherProviders member name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("WorldWeatherOnline")]
        public string WeatherProvider { get => (string)this[nameof(WeatherProvider)]; set => this[nameof(WeatherProvider)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LogData { get => (bool)this[nameof(LogData)]; set => this[nameof(LogData)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LogFile { get => (string)this[nameof(LogFile)]; set => this[nameof(LogFile)] = value; }

        /// <summary>
        /// The IP-location lookup whose JSON LocationFinder reads on the first run.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("http://ip-api.com/json")]
        public string GeoMapUrl { get => (string)this[nameof(GeoMapUrl)]; set => this[nameof(GeoMapUrl)] = value; }

        /// <summary>
        /// Time between two fetches.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("01:00:00")]
        public TimeSpan UpdateInterval { get => (TimeSpan)this[nameof(UpdateInterval)]; set => this[nameof(UpdateInterval)] = value; }

        /// <summary>
        /// {0} is the latitude and {1} the longitude.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("https://www.openstreetmap.org/?mlat={0}&mlon={1}#map=11/{0}/{1}")]
        public string MapUrl { get => (string)this[nameof(MapUrl)]; set => this[nameof(MapUrl)] = value; }

        [UserScopedSetting, DefaultSettingValue("Black")]
        public Color TrayBackground { get => (Color)this[nameof(TrayBackground)]; set => this[nameof(TrayBackground)] = value; }

        [UserScopedSetting, DefaultSettingValue("White")]
        public Color TrayColor { get => (Color)this[nameof(TrayColor)]; set => this[nameof(TrayColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("Arial, 7pt")]
        public Font TrayFont { get => (Font)this[nameof(TrayFont)]; set => this[nameof(TrayFont)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool TrayIsTransparent { get => (bool)this[nameof(TrayIsTransparent)]; set => this[nameof(TrayIsTransparent)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowDegree { get => (bool)this[nameof(ShowDegree)]; set => this[nameof(ShowDegree)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool StartMinimized { get => (bool)this[nameof(StartMinimized)]; set => this[nameof(StartMinimized)] = value; }
    }
}
