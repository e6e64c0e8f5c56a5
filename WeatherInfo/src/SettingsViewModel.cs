/*
 * View model of the settings dialog. It listens to the settings object's SettingChanging event and
 * marks any change, and marks tray-icon changes separately so the caller knows to redraw the icon.
 * Autostart and the weather provider are held here and applied only by UpdateSettings, which then
 * saves the settings if anything changed. Cleanup has to be called to remove the event handler.
 */
using CyvaRia;

namespace WeatherInfo
{
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Wanted autostart state, shown in the dialog; the system is changed only in
        /// UpdateSettings.
        /// </summary>
        public bool AutoStartRequested { get; set; }

        public bool IconSettingsChanged { get; set; }

        private bool settingsChanged = false;
        /// <summary>
        /// Kept so that Cleanup removes the very delegate that was added.
        /// </summary>
        private readonly System.Configuration.SettingChangingEventHandler settingChanging;

        public bool SettingsChanged
        {
            get => settingsChanged;
            set
            {
                settingsChanged = value;
                NotifyPropertyChanged(nameof(SettingsChanged));
            }
        }

        public SettingsViewModel()
        {
            Properties.Settings.Default.SettingChanging += settingChanging =
                (sender, args) =>
                {
                    // Only these two setting names, compared ordinally, count as icon changes;
                    // every change, these included, marks SettingsChanged.
                    if (string.Equals(args.SettingName, nameof(Properties.Settings.Default.TrayIsTransparent), System.StringComparison.Ordinal) ||
                        string.Equals(args.SettingName, nameof(Properties.Settings.Default.ShowDegree), System.StringComparison.Ordinal))
                        IconSettingsChanged = true;

                    SettingsChanged = true;
                };

            try
            {
                // If reading the autostart state throws, the box shows unchecked and the error is
                // only logged for debugging.
                AutoStartRequested = AutoStart.Enabled;
            }
            catch (System.Exception e)
            {
                AutoStartRequested = false;
                Alerts.Debug(e);
            }
        }

        /// <summary>
        /// Leaves the settings' event, so that a closed window is not kept alive by it.
        /// </summary>
        public void Cleanup()
        {
            Properties.Settings.Default.SettingChanging -= settingChanging;
        }

        public bool UseMetric
        {
            get => Properties.Settings.Default.UseMetric;
            set
            {
                // Writing only a new value keeps SettingChanging from firing and marking the
                // settings changed.
                if (Properties.Settings.Default.UseMetric == value) return;

                Properties.Settings.Default.UseMetric = value;

                NotifyPropertyChanged(nameof(UseMetric));
                NotifyPropertyChanged(nameof(UseImperial));
            }
        }

        public bool UseImperial => !Properties.Settings.Default.UseMetric;

        /// <summary>
        /// Read once from the stored provider name, compared case-insensitively.
        /// </summary>
        private bool useOpenweathermap =
            string.Equals(Properties.Settings.Default.WeatherProvider, WeatherProviders.OpenWeatherMap.ToString(), System.StringComparison.OrdinalIgnoreCase);

        public bool UseOpenweathermap
        {
            get => useOpenweathermap;
            set
            {
                if (useOpenweathermap == value) return;

                useOpenweathermap = value;
                NotifyPropertyChanged(nameof(UseOpenweathermap));
                // The provider is not written to the settings here, so the event does not fire and
                // the flag is set directly to make UpdateSettings save.
                SettingsChanged = true;
            }
        }

        public bool UpdateSettings()
        {
            // set autostart settings
            try
            {
                // Autostart is written only when it differs. On failure the box is reset to the
                // real state and false is returned before anything is saved, so the dialog stays
                // open.
                if (AutoStart.Enabled != AutoStartRequested) AutoStart.Enabled = AutoStartRequested;
            }
            catch (System.Exception e)
            {
                Alerts.Error(e);
                AutoStartRequested = AutoStart.Enabled;
                NotifyPropertyChanged(nameof(AutoStartRequested));
                return false;
            }

            // The provider is written only when the choice differs from the stored one; unchecked
            // stores the enum's default value.
            if (string.Equals(Properties.Settings.Default.WeatherProvider, WeatherProviders.OpenWeatherMap.ToString(), System.StringComparison.OrdinalIgnoreCase) !=
                useOpenweathermap)
                Properties.Settings.Default.WeatherProvider = (useOpenweathermap ? WeatherProviders.OpenWeatherMap : default(WeatherProviders)).ToString();

            // Without a change nothing is written to disk.
            if (SettingsChanged) Properties.Settings.Default.Save();

            return true;
        }
    }
}
