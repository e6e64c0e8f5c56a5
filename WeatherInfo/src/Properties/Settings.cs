/*
 * Holds the Windows Forms program's user-scoped settings. Each one is read and written through the
 * ApplicationSettingsBase indexer under its property name, and the attribute value is its default.
 * Default is one synchronized shared instance, so all code sees the same values. Values are
 * persisted only when Save is called, which this class does not do itself. Before each save, every
 * setting is written back to itself.
 */
using System.Configuration;
using System.Drawing;

namespace WeatherInfo.Properties
{
    /// <summary>
    /// User settings of the Windows Forms program.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized makes access through the indexer thread-safe; the cast back holds because
        /// it returns the instance it was given.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        public Settings()
        {
            // Under mono Save() writes an empty value for every setting that was not assigned in
            // this run, so each one is assigned its own value first.
            SettingsSaving += (sender, e) =>
            {
                // Reading a setting that was never assigned yields its default, so assigning it
                // back marks it as set with that same value.
                foreach (SettingsProperty p in Properties)
                    this[p.Name] = this[p.Name];
            };
        }

        /// <summary>
        /// Defaults to true, so a newly created settings store starts with it set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DoUpgrade { get => (bool)this[nameof(DoUpgrade)]; set => this[nameof(DoUpgrade)] = value; }

        /// <summary>
        /// Country and City default to empty strings rather than null.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string Country { get => (string)this[nameof(Country)]; set => this[nameof(Country)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string City { get => (string)this[nameof(City)]; set => this[nameof(City)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LocationDescr { get => (string)this[nameof(LocationDescr)]; set => this[nameof(LocationDescr)] = value; }

        /// <summary>
        /// Chooses metric or imperial units, stored as a bool rather than a Units value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UseMetric { get => (bool)this[nameof(UseMetric)]; set => this[nameof(UseMetric)] = value; }

        /// <summary>
        /// Hours between two fetches, 0.5 to 24.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public decimal UpdateInterval { get => (decimal)this[nameof(UpdateInterval)]; set => this[nameof(UpdateInterval)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool Transparent { get => (bool)this[nameof(Transparent)]; set => this[nameof(Transparent)] = value; }

        /// <summary>
        /// Color and Font defaults are turned into values by their type converters: a color name
        /// here, and a font name with a size below.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Black")]
        public Color Background { get => (Color)this[nameof(Background)]; set => this[nameof(Background)] = value; }

        [UserScopedSetting, DefaultSettingValue("White")]
        public Color Color { get => (Color)this[nameof(Color)]; set => this[nameof(Color)] = value; }

        /// <summary>
        /// The converter reads this as Arial at 7 points.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Arial, 7pt")]
        public Font Font { get => (Font)this[nameof(Font)]; set => this[nameof(Font)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseDegreeSymbolInTray { get => (bool)this[nameof(UseDegreeSymbolInTray)]; set => this[nameof(UseDegreeSymbolInTray)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableLog { get => (bool)this[nameof(EnableLog)]; set => this[nameof(EnableLog)] = value; }

        /// <summary>
        /// Empty by default; EnableLog above is off by default as well.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LogFile { get => (string)this[nameof(LogFile)]; set => this[nameof(LogFile)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool StartMinimized { get => (bool)this[nameof(StartMinimized)]; set => this[nameof(StartMinimized)] = value; }

        /// <summary>
        /// {0} is the latitude and {1} the longitude.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("https://www.openstreetmap.org/?mlat={0}&mlon={1}#map=11/{0}/{1}")]
        public string MapUrl { get => (string)this[nameof(MapUrl)]; set => this[nameof(MapUrl)] = value; }

        /// <summary>
        /// The IP-location lookup whose JSON LocationFinder reads on the first run.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("http://ip-api.com/json")]
        public string GeoMapUrl { get => (string)this[nameof(GeoMapUrl)]; set => this[nameof(GeoMapUrl)] = value; }

        [UserScopedSetting, DefaultSettingValue("Images")]
        public string ImageCacheFolder { get => (string)this[nameof(ImageCacheFolder)]; set => this[nameof(ImageCacheFolder)] = value; }

        [UserScopedSetting, DefaultSettingValue("7")]
        public int ImageCacheKeepDays { get => (int)this[nameof(ImageCacheKeepDays)]; set => this[nameof(ImageCacheKeepDays)] = value; }
    }
}
