/*
 * Drives the real MainForm and its dialogs from end to end. Each test writes settings, builds the
 * form on its own STA thread, pumps messages until the background fetch finishes, then reads
 * private controls by reflection to check what a user would see. OnUi owns that thread and
 * rethrows its failure, Pump and TryPump run the message loop against a deadline, and Idle tells
 * when a fetch is over. WithForm ties these together and afterwards puts back the static
 * Settings.Default and the alert hook, which every test shares. The tests belong to the "Program"
 * collection, so its fixture's proxy sends their web requests to the local service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CyvaRia;
using WeatherInfo.Properties;
using Xunit;

namespace WeatherInfo.Tests
{
    /// <summary>
    /// MainForm as Program.Main creates it, under Xvfb, fetching from the web-service stand-in.
    /// Each scenario runs on its own STA thread that pumps messages, so the BackgroundWorker's
    /// completion comes back to the form.
    /// </summary>
    [Collection("Program")]
    public class MainFormTests
    {
        /// <summary>
        /// Filled by the alert hook that WithForm sets. Scenarios read it to check which messages
        /// the form raised.
        /// </summary>
        private readonly List<string> alerts = new List<string>();

        /// <summary>
        /// Reads a private instance field by name. Renaming a designer control therefore breaks
        /// these tests at run time with a null reference rather than at compile time.
        /// </summary>
        private static T Ctl<T>(object f, string name) =>
            (T)f.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);

        /// <summary>Sets Program.geonames as Program.Main does (DataDirectory is the test output).</summary>
        private static void JoinProgram() =>
            typeof(Program).GetField("geonames", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new LocationsEntities());

        private static void OnUi(Action body)
        {
            // Holds the thread's exception so it can be thrown again on the calling thread.
            Exception err = null;
            var t = new Thread(() =>
            {
                try
                {
                    // Mono's WindowsFormsSynchronizationContext posts every callback through one
                    // static control, made on the first thread that ever created a control; it is
                    // re-made on this thread, or RunWorkerCompleted never comes back here.
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    // The field is looked up by name. Where the runtime has no such field, ic is
                    // null and the step is skipped.
                    var ic = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
                    // The control is replaced when it belongs to another thread (InvokeRequired is
                    // true) or is missing (the null case falls to true).
                    if (ic != null && ((ic.GetValue(null) as Control)?.InvokeRequired ?? true))
                    {
                        var c = new Control();
                        // Creating the handle here ties later posts to this thread.
                        c.CreateControl();
                        ic.SetValue(null, c);
                    }
                    body();
                }
                catch (Exception x) { err = x; }
            });
            // Windows Forms controls need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if the form hangs.
            t.IsBackground = true;
            t.Start();
            // After 120 s the test fails with a timeout instead of waiting forever.
            if (!t.Join(TimeSpan.FromSeconds(120))) throw new TimeoutException("The UI thread did not finish");
            // ExceptionDispatchInfo rethrows the thread's exception with its original stack, so an
            // assertion failure inside the body reports as itself.
            if (err != null) ExceptionDispatchInfo.Capture(err).Throw();
        }

        /// <summary>Pumps the message loop until the condition holds, 30 s at most.</summary>
        private static void Pump(Func<bool> done, string what)
        {
            // Pump turns a missed deadline into a failure, while TryPump only reports it.
            if (!TryPump(done)) throw new TimeoutException("Timed out waiting for " + what);
        }

        private static bool TryPump(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (!done())
            {
                if (DateTime.UtcNow > end) return false;
                // DoEvents handles queued messages, including the worker's completion posted
                // through the synchronization context, and the 10 ms sleep keeps the loop from
                // spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // TryPump returns false at the 30 s deadline instead of throwing, so cleanup code can
            // use it without hiding an earlier failure.
            return true;
        }

        /// <summary>True once no fetch runs and RunWorkerCompleted has enabled the controls again.</summary>
        private static bool Idle(MainForm f) =>
            !Ctl<BackgroundWorker>(f, "backgroundWorker").IsBusy && Ctl<Button>(f, "updateButton").Enabled;

        /// <summary>
        /// The form's weather provider sits in the private field "wwo", and this returns its most
        /// recent result.
        /// </summary>
        private static WeatherData Fetched(MainForm f) => Ctl<WeatherProviderBase>(f, "wwo").LastFetchedWeather;

        /// <summary>
        /// Settings for Timisoara (or the city given) in metric, then the form is created and
        /// shown, its first fetch waited for, and the scenario run.
        /// </summary>
        private void WithForm(Action<MainForm> scenario, string country = "Romania", string city = "Timisoara")
        {
            // The static database context must be set before MainForm is constructed.
            JoinProgram();
            var s = Settings.Default;
            s.Country = country;
            s.City = city;
            s.UseMetric = true;
            s.EnableLog = false;
            s.LogFile = "";
            s.StartMinimized = false;
            s.UpdateInterval = 1;
            // The settings are saved before the form exists, so it starts from these values.
            s.Save();
            // Every message box is recorded and answered with true, so none can block the test.
            Alerts.MsgBox = (text, title, type) => { lock (alerts) alerts.Add(text); return true; };
            try
            {
                OnUi(() =>
                {
                    var f = new MainForm();
                    try
                    {
                        f.Show();
                        // Waiting for the first fetch means every scenario starts idle and with
                        // data.
                        Pump(() => Idle(f), "the first fetch");
                        scenario(f);
                    }
                    finally
                    {
                        // Cleanup waits for any running fetch to stop, then handles remaining
                        // messages before disposing the form. A timeout here is ignored, so it
                        // cannot replace the scenario's own failure.
                        TryPump(() => !Ctl<BackgroundWorker>(f, "backgroundWorker").IsBusy);
                        Application.DoEvents();
                        f.Dispose();
                    }
                });
            }
            finally
            {
                // Putting back the hook and the default settings keeps one test's choices out of
                // the next test and later runs.
                Alerts.MsgBox = null;
                s.Reset();
                s.Save();
            }
        }

        [DbFact]
        public void FetchFillsCurrentAndForecastTabs()
        {
            WithForm(f =>
            {
                var w = Fetched(f);
                Assert.True(w.IsValid);
                var text = Ctl<TextBox>(f, "weatherDataText").Text;
                Assert.Contains("Temperature:", text);
                // The temperature is shown with the metric unit C, and the thermometer holds the
                // same value.
                Assert.Contains($"Temperature: {w.Temperature}C", text);
                Assert.Equal(w.Temperature, Ctl<Thermometer>(f, "thermometer").Crt);
                Assert.NotNull(Ctl<PictureBox>(f, "icon").Image);
                Assert.StartsWith("Romania, Timisoara (", Ctl<TextBox>(f, "weatherStationText").Text);
                Assert.StartsWith("Last update: ", Ctl<Label>(f, "lastCheckLabel").Text);
                Assert.Equal("WeatherInfo - Romania, Timisoara", f.Text);

                // The grid's empty new-row placeholder is excluded, leaving the 5 forecast days.
                var rows = Ctl<DataGridView>(f, "forecastGrid").Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList();
                Assert.Equal(5, rows.Count);
                foreach (var r in rows)
                {
                    Assert.IsType<DateTime>(r.Cells["dateDataGridViewTextBoxColumn"].Value);
                    var low = Assert.IsType<float>(r.Cells["tempLowDataGridViewTextBoxColumn"].Value);
                    var high = Assert.IsType<float>(r.Cells["tempHighDataGridViewTextBoxColumn"].Value);
                    // Each day must have a date, float low and high temperatures with low not
                    // above high, a description and an icon image.
                    Assert.True(low <= high, $"low {low} > high {high}");
                    Assert.False(string.IsNullOrWhiteSpace(r.Cells["descrDataGridViewTextBoxColumn"].Value as string));
                    Assert.IsAssignableFrom<Image>(r.Cells["weatherIconDataGridViewImageColumn"].Value);
                }
                // A normal fetch raises no alert.
                Assert.Empty(alerts);
            });
        }

        [DbFact]
        public void UpdateWhileAFetchRunsWaitsForIt()
        {
            WithForm(f =>
            {
                var update = Ctl<ToolStripMenuItem>(f, "updateToolStripMenuItem");
                // The second click comes while the worker is still busy. The test expects no
                // exception and a valid result once the form is idle again.
                update.PerformClick();
                update.PerformClick();
                Pump(() => Idle(f), "the fetch");
                Assert.True(Fetched(f).IsValid);
            });
        }

        [DbFact]
        public void SavedCityWhoseNameTheCountryHasTwiceStarts()
        {
            // With the saved country and city, the form must start and show them in its title.
            WithForm(f => Assert.Equal("WeatherInfo - United States, Portland", f.Text), "United States", "Portland");
        }

        [DbFact]
        public void LongCityNameIsCutInTheTrayTooltip()
        {
            const string city = "Llanfairpwllgwyngyllgogerychwyrndrobwllllantysiliogogogoch";
            // The tray text must begin with the full city name and a colon, so any shortening
            // happens after the name.
            WithForm(f => Assert.StartsWith(city + ": ", Ctl<NotifyIcon>(f, "notifyIcon").Text), "United Kingdom", city);
        }

        [Fact]
        public void ImageCacheDownloadsStartedTogetherOnTheUiThreadBothFinish()
        {
            var dir = Misc.CreateTempDir();
            OnUi(() =>
            {
                var cache = new ImageCache(dir);
                // Both downloads start on the UI thread before either finishes, and pumping
                // messages lets their continuations run there.
                var a = cache.GetAsync("http://openweathermap.org/img/w/01d.png");
                var b = cache.GetAsync("http://openweathermap.org/img/w/02d.png");
                Pump(() => a.IsCompleted && b.IsCompleted, "both downloads");
                // Each task's result is a path to a file that must exist.
                Assert.True(File.Exists(a.Result) && File.Exists(b.Result));
            });
            // The folder is deleted only after the UI thread has finished.
            Directory.Delete(dir, true);
        }

        [DbFact]
        public void ImperialRefetchesInFahrenheit()
        {
            WithForm(f =>
            {
                // The metric temperature is kept to compare with the imperial refetch.
                var c = Fetched(f).Temperature;
                Assert.Equal(Units.Metric, Fetched(f).Unit);
                // Checking the imperial button starts a new fetch.
                Ctl<RadioButton>(f, "imperialUnits").Checked = true;
                Pump(() => Idle(f), "the imperial fetch");

                var w = Fetched(f);
                Assert.True(w.IsValid);
                Assert.Equal(Units.Imperial, w.Unit);
                Assert.Contains($"Temperature: {w.Temperature}F", Ctl<TextBox>(f, "weatherDataText").Text);
                // F = C × 1.8 + 32, with 2.5 degrees allowed either side because the two fetches
                // can differ. For example, 20 C gives 68 F, so anything from 65.5 to 70.5 passes.
                Assert.InRange((double)w.Temperature, c * 1.8 + 32 - 2.5, c * 1.8 + 32 + 2.5);
                var th = Ctl<Thermometer>(f, "thermometer");
                Assert.Equal(Units.Imperial, th.Unit);
                Assert.Equal(w.Temperature, th.Crt);
                // Changing the unit also turns off UseMetric in the settings.
                Assert.False(Settings.Default.UseMetric);
            });
        }

        [DbFact]
        public void LogRefusesUnwritableFileAndWritesFetches()
        {
            // The temporary file serves as a writable log.
            var path = Path.GetTempFileName();
            try
            {
                WithForm(f =>
                {
                    var enable = Ctl<CheckBox>(f, "enableLog");
                    var file = Ctl<TextBox>(f, "logFile");
                    // The form rejects a path that cannot be written: it unchecks the box, raises
                    // exactly this alert and leaves EnableLog false.
                    file.Text = "/proc/nonexistent/x.log";
                    enable.Checked = true;
                    Assert.False(enable.Checked);
                    Assert.Equal(new[] { "Must select a writeable logfile first" }, alerts);
                    Assert.False(Settings.Default.EnableLog);

                    file.Text = path;
                    enable.Checked = true;
                    Assert.True(enable.Checked);
                    Assert.True(Settings.Default.EnableLog);
                    // A manual update writes the displayed weather text into the log file.
                    Ctl<Button>(f, "updateButton").PerformClick();
                    Pump(() => Idle(f), "the logged fetch");

                    Assert.True(enable.Checked);
                    var text = Ctl<TextBox>(f, "weatherDataText").Text;
                    Assert.Contains("Temperature:", text);
                    Assert.Contains(text, File.ReadAllText(path));
                    // Only the earlier refusal has been alerted, so the logged fetch raised
                    // nothing.
                    Assert.Single(alerts);
                });
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void SettingsSurviveSaveAndReload()
        {
            var s = Settings.Default;
            var font = new Font(FontFamily.GenericSerif, 9F, FontStyle.Bold);
            var log = Path.Combine(Path.GetTempPath(), "weather.log");
            try
            {
                s.Country = "France";
                s.City = "Lyon";
                s.UseMetric = false;
                s.UpdateInterval = 2.5M;
                s.Transparent = false;
                s.Background = Color.FromArgb(10, 20, 30);
                s.Color = Color.Yellow;
                s.Font = font;
                s.UseDegreeSymbolInTray = true;
                s.StartMinimized = true;
                s.LogFile = log;
                s.Save();
                // Reload reads the values back from storage, so every check below tests what was
                // persisted.
                s.Reload();

                Assert.Equal("France", s.Country);
                Assert.Equal("Lyon", s.City);
                Assert.False(s.UseMetric);
                Assert.Equal(2.5M, s.UpdateInterval);
                Assert.False(s.Transparent);
                // Colors are compared with ToArgb, because Color equality also compares whether a
                // color is a named one.
                Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), s.Background.ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), s.Color.ToArgb());
                // A Font is compared by name, size and style rather than as an object.
                Assert.Equal(font.Name, s.Font.Name);
                Assert.Equal(9F, s.Font.SizeInPoints);
                Assert.Equal(FontStyle.Bold, s.Font.Style);
                Assert.True(s.UseDegreeSymbolInTray);
                Assert.True(s.StartMinimized);
                Assert.Equal(log, s.LogFile);
                // Left at their defaults: the mono quirk would read them back empty.
                Assert.Equal("https://www.openstreetmap.org/?mlat={0}&mlon={1}#map=11/{0}/{1}", s.MapUrl);
                Assert.Equal("http://ip-api.com/json", s.GeoMapUrl);
                Assert.Equal("Images", s.ImageCacheFolder);
                Assert.Equal(7, s.ImageCacheKeepDays);
            }
            finally
            {
                // Putting back the defaults keeps the changed values out of other tests and later
                // runs.
                s.Reset();
                s.Save();
            }
        }

        [Fact]
        public void ThermometerSetUnitConvertsScale()
        {
            // The thermometer is a control, so it is built on the STA thread.
            OnUi(() =>
            {
                using (var t = new Thermometer { Min = -50, Max = 60, Crt = 20 })
                {
                    // SetUnit converts Min, Max and the current value. -50, 60 and 20 C become
                    // -58, 140 and 68 F, and switching back restores them, checked to three
                    // decimal places.
                    t.SetUnit(Units.Imperial);
                    Assert.Equal(Units.Imperial, t.Unit);
                    Assert.Equal(-58F, t.Min, 3);
                    Assert.Equal(140F, t.Max, 3);
                    Assert.Equal(68F, t.Crt, 3);
                    t.SetUnit(Units.Metric);
                    Assert.Equal(Units.Metric, t.Unit);
                    Assert.Equal(-50F, t.Min, 3);
                    Assert.Equal(60F, t.Max, 3);
                    Assert.Equal(20F, t.Crt, 3);
                }
            });
        }

        [DbFact]
        public void ChangeLocationListsAndReturnsSelection()
        {
            // The dialog reads its lists from the database context set here.
            JoinProgram();
            OnUi(() =>
            {
                using (var cl = new ChangeLocation("Romania", "Timisoara"))
                {
                    var countries = Ctl<ComboBox>(cl, "countryList");
                    var cities = Ctl<ListBox>(cl, "cityList");
                    // Countries are listed in alphabetical order, and the saved country is
                    // selected.
                    Assert.Equal(new[] { "Austria", "France", "Germany", "Hungary", "Italy", "Romania", "Spain", "United Kingdom", "United States" },
                        countries.Items.Cast<string>());
                    Assert.Equal("Romania", countries.SelectedItem);
                    // Cities are sorted before the check, so only their set is tested, not their
                    // order in the list.
                    Assert.Equal(new[] { "Arad", "Brașov", "București", "Cluj-Napoca", "Constanța", "Iași", "Timisoara" },
                        cities.Items.Cast<string>().OrderBy(x => x, StringComparer.Ordinal));
                    Assert.Equal("Timisoara", cities.SelectedItem);
                    Assert.Equal("Timisoara", cl.SelectedCity);

                    // Selecting another country refills the city list.
                    countries.SelectedItem = "France";
                    Assert.Equal(new[] { "Besançon", "Lyon", "Marseille", "Nice", "Orléans", "Paris" },
                        cities.Items.Cast<string>().OrderBy(x => x, StringComparer.Ordinal));
                    cities.SelectedItem = "Lyon";
                    // SelectedCountry and SelectedCity follow the current selection.
                    Assert.Equal("France", cl.SelectedCountry);
                    Assert.Equal("Lyon", cl.SelectedCity);
                }
            });
        }
    }
}
