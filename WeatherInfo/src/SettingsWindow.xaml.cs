/*
 * Code-behind of the settings dialog. The font, colour and log-file buttons open Windows Forms
 * dialogs and write their result straight into the settings object. OK saves these changes through
 * the view model, while Cancel discards them with Reload. Result tells the caller whether
 * tray-icon settings changed, and closing the window removes the view model's event handler.
 */
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Navigation;

namespace WeatherInfo
{
    public partial class SettingsWindow
    {
        public SettingsViewModel ViewModel => DataContext as SettingsViewModel;
        /// <summary>
        /// True when an icon setting changed, either through the view model's event handler or
        /// through the picker buttons below.
        /// </summary>
        public bool Result => ViewModel.IconSettingsChanged;

        public SettingsWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the link through the shell; failures are shown as an alert.
                Process.Start(e.Uri.AbsoluteUri);
            }
            catch (System.Exception ex)
            {
                CyvaRia.Alerts.Error(ex);
            }
        }

        private void SelectFont_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            using (var fd = new FontDialog())
            {
                // The dialog opens on the current font; cancelling returns before the settings or
                // the icon flag are touched.
                fd.Font = Properties.Settings.Default.TrayFont;
                if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

                Properties.Settings.Default.TrayFont = fd.Font;
            }

            // Writing TrayFont above also fires SettingChanging, which marks the settings as
            // changed.
            ViewModel.IconSettingsChanged = true;
        }
        /// <summary>
        /// Same pattern for the tray text colour.
        /// </summary>
        private void SelectFgColor_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            using (var fd = new ColorDialog())
            {
                fd.Color = Properties.Settings.Default.TrayColor;
                if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

                Properties.Settings.Default.TrayColor = fd.Color;
            }

            ViewModel.IconSettingsChanged = true;
        }
        /// <summary>
        /// Same pattern for the tray background colour.
        /// </summary>
        private void SelectBgColor_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            using (var fd = new ColorDialog())
            {
                fd.Color = Properties.Settings.Default.TrayBackground;
                if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

                Properties.Settings.Default.TrayBackground = fd.Color;
            }

            ViewModel.IconSettingsChanged = true;
        }

        private void SelectLogFile_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            using (var fd = new SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = ".log",
                FileName = "WeatherInfo.log",
                Filter = "Log file|*.log|All Files|*.*",
                InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)
            })
            {
                // A saved log path replaces the default file name, so the dialog opens on it.
                if (!string.IsNullOrEmpty(Properties.Settings.Default.LogFile)) fd.FileName = Properties.Settings.Default.LogFile;

                if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

                // Not an icon setting, so only the settings-changed flag is raised, through
                // SettingChanging.
                Properties.Settings.Default.LogFile = fd.FileName;
            }
        }

        private void Ok_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // When applying autostart fails, the dialog stays open.
            if (!ViewModel.UpdateSettings()) return;

            DialogResult = true;
            Close();
        }

        private void SettingsWindow_OnClosed(object sender, System.EventArgs e)
        {
            // Runs after both OK and Cancel.
            ViewModel.Cleanup();
        }

        private void Cancel_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Discards unsaved values, including those written by the picker buttons.
            Properties.Settings.Default.Reload();
            Close();
        }
    }
}
