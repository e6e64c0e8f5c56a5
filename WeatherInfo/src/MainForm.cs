/*
 * Runs the main window of a tray weather display. The constructor builds the Worldweatheronline
 * fetcher, carries settings forward, resolves a location when none is stored, copies the stored
 * options into the controls and starts the update timer. Fill is reached from the timer, the
 * Update button, the tray menu, a middle click and a unit change, and hands the fetch to a
 * BackgroundWorker. Its completion handler rebinds current and forecast data, repaints the tray
 * icon, writes the log and re-enables the controls Fill disabled. Each option handler stores its
 * value in Settings.Default and saves at once, and PaintTray redraws the tray icon from those
 * settings and the last fetched weather.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using CyvaRia;
using WeatherInfo.Properties;

namespace WeatherInfo {
    public sealed partial class MainForm : Form {
        public MainForm() {
            // The image cache sits in ImageCacheFolder under the user directory and keeps images
            // for ImageCacheKeepDays days. wsymbol_empty.png next to the executable is its default
            // image.
            wwo = new Worldweatheronline(Units.Metric, new ImageCache(Path.Combine(Misc.UserDirectory, Settings.Default.ImageCacheFolder), TimeSpan.FromDays(Settings.Default.ImageCacheKeepDays)) { DefaultImagePath = Path.Combine(Misc.ExeDirectory, "wsymbol_empty.png") });
            InitializeComponent();
            // upgrade settings
            if (Settings.Default.DoUpgrade) {
                // Upgrade is the ApplicationSettingsBase call that carries stored values forward.
                // Clearing DoUpgrade and saving makes this block run once per settings file.
                Settings.Default.Upgrade();
                Settings.Default.DoUpgrade = false;
                // The spinner accepts 0.5 to 24 hours, and assigning an out-of-range value to
                // updateInterval.Value further down would throw. A stored value outside that range
                // is therefore reset to the minimum, 0.5.
                if (Settings.Default.UpdateInterval>updateInterval.Maximum||
                    Settings.Default.UpdateInterval<updateInterval.Minimum)
                    Settings.Default.UpdateInterval = updateInterval.Minimum;
                Settings.Default.Save();
            }
            if (string.IsNullOrEmpty(Settings.Default.Country)) {
                // Found as MainViewModel.Initialize finds it: the lookup's names and coordinates are
                // mapped to a city of the database.
                using (var l = new LocationFinder(Settings.Default.GeoMapUrl))
                using (var mapper = new LocationMapper()) {
                    // Task.Run moves TryFindLocation off the UI thread, and .Result blocks the
                    // constructor until it finishes. When the lookup reports failure, the mapper's
                    // fallback station supplies the country and city instead.
                    var ws = System.Threading.Tasks.Task.Run(l.TryFindLocation).Result ? mapper.TryMap(l.Country, l.City, l.Latitude, l.Longitude) : mapper.FallBackStation;
                    Settings.Default.Country = ws.Country;
                    Settings.Default.City = ws.City;
                }
            }
            wwo.CurrentWeatherStation.City = Settings.Default.City;
            wwo.CurrentWeatherStation.Country = Settings.Default.Country;
            // Matches the stored country and city by exact name against the Geonames city list.
            // The first match supplies the coordinates, the unit and the description. With no
            // match, the description is just the two names joined by a space.
            var s = (from x in Program.Geonames.Cities
                     where x.Country.Name==Settings.Default.Country&&
                           x.Name==Settings.Default.City
                           select x).FirstOrDefault();
            if (s!=null) {
                wwo.CurrentWeatherStation.Latitude = s.Latitude;
                wwo.CurrentWeatherStation.Longitude = s.Longitude;
                wwo.CurrentWeatherStation.Unit = Settings.Default.UseMetric? Units.Metric: Units.Imperial;
                Settings.Default.LocationDescr = wwo.CurrentWeatherStation.Description;
            } else
                Settings.Default.LocationDescr = string.Format("{0} {1}", Settings.Default.Country, Settings.Default.City);
            Settings.Default.Save();
            Text = string.Format("WeatherInfo - {0}, {1}", Settings.Default.Country, Settings.Default.City);
            weatherStationText.Text = Settings.Default.LocationDescr;
            // In metric mode the first fetch starts here. Otherwise checking Imperial unchecks
            // Metric, whose CheckedChanged handler saves the unit, switches the thermometer and
            // fetcher and calls Fill, so either branch starts one fetch.
            if (Settings.Default.UseMetric)
                Fill();
            else
                imperialUnits.Checked = true;
            selectTransparent.Checked = Settings.Default.Transparent;
            selectbackground.Enabled = !selectTransparent.Checked;
            showDegree.Checked = Settings.Default.UseDegreeSymbolInTray;
            // Logging is enabled only when the setting is on and the stored path passes
            // IsPathValid. Assigning enableLog.Checked fires enableLog_CheckedChanged, which
            // checks the path again and saves EnableLog.
            log = new Log {Path = logFile.Text = Settings.Default.LogFile};
            log.Enable = enableLog.Checked = Settings.Default.EnableLog&&log.IsPathValid;
            // UpdateInterval is in hours, at 3,600,000 ms per hour. The default 2 gives 7,200,000
            // ms, and the minimum 0.5 gives 1,800,000 ms.
            timer.Interval = (int)(3600000M*Settings.Default.UpdateInterval);
            // This assignment fires updateInterval_ValueChanged, which returns at once because the
            // timer is not started until below. That keeps the constructor from saving settings
            // again here.
            updateInterval.Value = Settings.Default.UpdateInterval;
            autostart.Checked = AutoStart.Enabled;
            startMinimized.Checked = Settings.Default.StartMinimized;
            notifyIcon.Visible = true;
            timer.Start();
            // A minimized start hides the form and removes it from the taskbar, leaving only the
            // tray icon. The Open menu item or a left click on the icon brings it back.
            if (Settings.Default.StartMinimized) {
                WindowState = FormWindowState.Minimized;
                ShowInTaskbar = false;
                Hide();
            }
        }

        /// <summary>
        /// Disables the location, update and unit controls so the station and unit stay fixed
        /// during the fetch, and unbinds the forecast grid. backgroundWorker_RunWorkerCompleted
        /// rebinds the grid and re-enables the controls.
        /// </summary>
        private void Fill() {
            // A timer tick or tray update during a fetch waits for that fetch instead of starting
            // another.
            if (backgroundWorker.IsBusy) return;
            setLocation.Enabled = updateButton.Enabled = metricUnits.Enabled = imperialUnits.Enabled = false;
            thermometer.Focus();
            forecastGrid.DataSource = null;
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Draws a 16x16 bitmap: the Tray resource, covered by the Background colour unless
        /// Transparent is set, then a short text centred near (8, 9). The text is forceIcoTxt when
        /// given, otherwise the rounded last temperature, otherwise NA when the last fetch is not
        /// valid.
        /// </summary>
        private void PaintTray(string forceIcoTxt = null) {
            var b = new Bitmap(16, 16);
            var g = Graphics.FromImage(b);
            g.DrawIcon(Resources.Tray, 0, 0);
            if (!Settings.Default.Transparent) {
                var br = new SolidBrush(Settings.Default.Background);
                g.FillRectangle(br, 0, 0, 16, 16);
                br.Dispose();
            }
            string s, tip;
            if (!string.IsNullOrEmpty(forceIcoTxt)) {
                s = forceIcoTxt;
                tip = string.Format("{0}: {1} - WeatherInfo", wwo.CurrentWeatherStation.City, s);
            } else if (wwo.LastFetchedWeather.IsValid) {
                // Math.Round rounds halves to even, so 21.6 gives 22, 22.5 gives 22 and 23.5 gives
                // 24. A temperature of 21.6 shows as "22°" with the degree option on, with a
                // metric tooltip of "City: 22°C - WeatherInfo".
                var t = (int)Math.Round(wwo.LastFetchedWeather.Temperature);
                var u = t.ToString(System.Globalization.CultureInfo.InvariantCulture);
                s = string.Format("{0}{1}", u, Settings.Default.UseDegreeSymbolInTray? "°": "");
                tip = string.Format("{0}: {1}{2}{3} - WeatherInfo", wwo.CurrentWeatherStation.City, u, "°", wwo.LastFetchedWeather.Unit==Units.Metric? "C": "F");
            } else {
                s = "NA";
                tip = string.Format("{0}: - WeatherInfo", wwo.CurrentWeatherStation.City);
            }
            // The tray refuses a tooltip of more than 63 characters.
            notifyIcon.Text = tip.Length>63? tip.Substring(0, 63): tip;
            // Centring subtracts half the measured size. A text measuring 12 by 14 is drawn at
            // (8-6, 9-7) = (2, 2).
            var sz = g.MeasureString(s, Settings.Default.Font);
            var f = new SolidBrush(Settings.Default.Color);
            g.DrawString(s, Settings.Default.Font, f, 8-sz.Width/2, 9-sz.Height/2);
            var h = b.GetHicon();
            // The icon does not own the handle from GetHicon, so the previous icon's handle is
            // destroyed once the new icon is shown.
            var old = notifyIcon.Icon;
            notifyIcon.Icon = Icon.FromHandle(h);
            if (trayIconHandle!=IntPtr.Zero) IconImage.DestroyHandle(trayIconHandle);
            trayIconHandle = h;
            old.Dispose();
            f.Dispose();
            g.Dispose();
            b.Dispose();
        }

        private void updateButton_Click(object sender, EventArgs e) {
            Fill();
        }

        private void timer_Tick(object sender, EventArgs e) {
            Fill();
        }

        /// <summary>
        /// On OK, the chosen names go to both the station and the settings. The tray is forced to
        /// NA until the fetch that Fill starts completes. The coordinate lookup works the same way
        /// as in the constructor.
        /// </summary>
        private void setLocation_Click(object sender, EventArgs e) {
            var cl = new ChangeLocation(Settings.Default.Country, Settings.Default.City);
            if (cl.ShowDialog()==DialogResult.OK) {
                wwo.CurrentWeatherStation.Country = Settings.Default.Country = cl.SelectedCountry;
                wwo.CurrentWeatherStation.City = Settings.Default.City = cl.SelectedCity;
                PaintTray("NA");
                var s = (from x in Program.Geonames.Cities
                         where x.Country.Name==cl.SelectedCountry&&
                               x.Name==cl.SelectedCity
                         select x).FirstOrDefault();
                if (s!=null) {
                    wwo.CurrentWeatherStation.Latitude = s.Latitude;
                    wwo.CurrentWeatherStation.Longitude = s.Longitude;
                    wwo.CurrentWeatherStation.Unit = Settings.Default.UseMetric? Units.Metric: Units.Imperial;
                    Settings.Default.LocationDescr = wwo.CurrentWeatherStation.Description;
                } else
                    Settings.Default.LocationDescr = string.Format("{0} {1}", cl.SelectedCountry, cl.SelectedCity);
                Settings.Default.Save();
                weatherStationText.Text = Settings.Default.LocationDescr;
                Fill();
                Text = string.Format("WeatherInfo - {0}, {1}", cl.SelectedCountry, cl.SelectedCity);
            }
            cl.Dispose();
        }

        /// <summary>
        /// This handler also runs when Imperial is chosen, because that unchecks Metric. The
        /// thermometer scale and the fetcher unit switch before Fill fetches in the new unit.
        /// </summary>
        private void metricUnits_CheckedChanged(object sender, EventArgs e) {
            Settings.Default.UseMetric = metricUnits.Checked;
            Settings.Default.Save();
            thermometer.SetUnit(metricUnits.Checked? Units.Metric: Units.Imperial);
            wwo.Unit = metricUnits.Checked? Units.Metric: Units.Imperial;
            Fill();
        }

        /// <summary>
        /// Returns while the timer is stopped, which covers the constructor assigning the saved
        /// value before timer.Start. Otherwise the interval uses the same hours-to-milliseconds
        /// factor as the constructor.
        /// </summary>
        private void updateInterval_ValueChanged(object sender, EventArgs e) {
            if (!timer.Enabled) return;
            Settings.Default.UpdateInterval = updateInterval.Value;
            Settings.Default.Save();
            timer.Interval = (int)(3600000M*updateInterval.Value);
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e) {
            Show();
            ShowInTaskbar = true;
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void updateToolStripMenuItem_Click(object sender, EventArgs e) {
            Fill();
        }

        /// <summary>
        /// Application.Exit closes the form with CloseReason.ApplicationExitCall, so
        /// MainForm_FormClosing lets it close instead of hiding it. The Exit button uses this
        /// handler too.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
            Application.Exit();
        }

        private void selectTransparent_CheckedChanged(object sender, EventArgs e) {
            selectbackground.Enabled = !selectTransparent.Checked;
            Settings.Default.Transparent = selectTransparent.Checked;
            Settings.Default.Save();
            PaintTray();
        }

        private void selectFont_Click(object sender, EventArgs e) {
            fontDialog.Font = Settings.Default.Font;
            if (fontDialog.ShowDialog()==DialogResult.OK) {
                Settings.Default.Font = fontDialog.Font;
                Settings.Default.Save();
                PaintTray();
            }
        }

        private void selectColor_Click(object sender, EventArgs e) {
            colorDialog.Color = Settings.Default.Color;
            if (colorDialog.ShowDialog()==DialogResult.OK) {
                Settings.Default.Color = colorDialog.Color;
                Settings.Default.Save();
                PaintTray();
            }
        }

        private void selectbackground_Click(object sender, EventArgs e) {
            colorDialog.Color = Settings.Default.Background;
            if (colorDialog.ShowDialog()==DialogResult.OK) {
                Settings.Default.Background = colorDialog.Color;
                Settings.Default.Save();
                PaintTray();
            }
        }

        /// <summary>
        /// Settings are saved on every close. Only a close by the user is cancelled and turned into
        /// hiding to the tray. Any other reason lets the form close.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            Settings.Default.Save();
            if (e.CloseReason==CloseReason.UserClosing) {
                e.Cancel = true;
                WindowState = FormWindowState.Minimized;
                ShowInTaskbar = false;
                Hide();
            }
        }

        private void autostart_CheckedChanged(object sender, EventArgs e) {
            AutoStart.Enabled = autostart.Checked;
        }

        private void startMinimized_CheckedChanged(object sender, EventArgs e) {
            Settings.Default.StartMinimized = startMinimized.Checked;
            Settings.Default.Save();
        }

        /// <summary>
        /// A left click restores the window only when it is minimized, and a middle click starts an
        /// update. A right click is left to the tray context menu.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, MouseEventArgs e) {
            if (e.Button==MouseButtons.Left) {
                if (WindowState==FormWindowState.Minimized) {
                    Show();
                    ShowInTaskbar = true;
                    WindowState = FormWindowState.Normal;
                    Activate();
                }
            } else if (e.Button==MouseButtons.Middle) {
                Fill();
            }
        }

        /// <summary>
        /// MapUrl is a format string whose {0} and {1} receive the station's latitude and
        /// longitude.
        /// </summary>
        private void showOnMap_Click(object sender, EventArgs e) {
            Process.Start(string.Format(Settings.Default.MapUrl, wwo.CurrentWeatherStation.Latitude, wwo.CurrentWeatherStation.Longitude));
        }

        /// <summary>
        /// Shared by both threads: DoWork fetches into it on a worker thread, and the completion
        /// handler reads LastFetchedWeather and LastFetchedForecast on the UI thread.
        /// </summary>
        private readonly Worldweatheronline wwo;

        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            // Runs on the worker thread and blocks on FetchAsync. The bool it returns reaches
            // RunWorkerCompleted through e.Result, where true stamps the last update time.
            e.Result = wwo.FetchAsync().Result;
        }

        /// <summary>
        /// The current weather is rebound even after a failed fetch, and an empty forecast leaves
        /// the grid unbound. A failed log write unchecks enableLog, which re-enters
        /// enableLog_CheckedChanged and saves EnableLog as false.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            weatherDataBindingSource.DataSource = wwo.LastFetchedWeather;
            forecastGrid.DataSource = wwo.LastFetchedForecast.Count>0? wwo.LastFetchedForecast: null;
            if ((bool)e.Result) {
                lastCheck = DateTime.Now;
                lastCheckLabel.Text = "Last update: "+lastCheck.ToString("yyyy.MM.dd HH:mm:ss");
            }
            thermometer.Refresh();
            PaintTray();
            if (enableLog.Checked&&!log.Write(wwo.LastFetchedWeather))
                enableLog.Checked = log.Enable = false;
            setLocation.Enabled = updateButton.Enabled = metricUnits.Enabled = imperialUnits.Enabled = true;
        }

        private void about_Click(object sender, EventArgs e) {
            var f = new AboutBox();
            f.ShowDialog();
            f.Dispose();
        }

        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            Process.Start("http://www.worldweatheronline.com");
        }

        /// <summary>
        /// The tray is repainted at once, so the degree sign appears or disappears without waiting
        /// for the next fetch.
        /// </summary>
        private void showDegree_CheckedChanged(object sender, EventArgs e) {
            Settings.Default.UseDegreeSymbolInTray = showDegree.Checked;
            Settings.Default.Save();
            PaintTray();
        }

        /// <summary>
        /// Set only when a fetch returns true, so the label keeps the time of the last successful
        /// update.
        /// </summary>
        private DateTime lastCheck;
        /// <summary>
        /// Handle of the HICON currently shown in the tray, zero until the first PaintTray. It is
        /// kept so the next repaint can destroy it.
        /// </summary>
        private IntPtr trayIconHandle;
        private readonly Log log;

        /// <summary>
        /// Turning logging on first takes the path from the text box and refuses an unwritable one
        /// by unchecking the box again. That uncheck re-enters this handler with Checked false,
        /// which saves EnableLog as false. Turning logging off always saves.
        /// </summary>
        private void enableLog_CheckedChanged(object sender, EventArgs e) {
            if (enableLog.Checked) {
                log.Path = logFile.Text;
                if (!log.IsPathValid) {
                    Alerts.Error("Must select a writeable logfile first");
                    log.Enable = enableLog.Checked = false;
                    return;
                }
            }
            log.Enable = Settings.Default.EnableLog = enableLog.Checked;
            Settings.Default.Save();
        }

        /// <summary>
        /// The chosen file becomes the log path immediately, but it is stored in settings only when
        /// IsPathValid accepts it. An invalid choice also switches logging off.
        /// </summary>
        private void browseLogFile_Click(object sender, EventArgs e) {
            if (saveFileDialog.ShowDialog()==DialogResult.OK) {
                log.Path = logFile.Text = saveFileDialog.FileName;
                if (!log.IsPathValid) {
                    Alerts.Error("Must select a writeable logfile first");
                    log.Enable = enableLog.Checked = false;
                    return;
                }
                Settings.Default.LogFile = saveFileDialog.FileName;
                Settings.Default.Save();
            }
        }
    }
}
