/*
 * Prepares application-wide state at startup: it routes alert message boxes, points the data
 * directory at the executable folder, and runs two one-time migrations guarded by saved settings
 * flags. Unhandled dispatcher exceptions are logged, reported and end the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using CyvaRia;
using WeatherInfo.Properties;

namespace WeatherInfo
{
	public partial class App
	{
		public static readonly string UserDirectory = Misc.UserDirectory;
		/// <summary>
		/// Registers the three windows the navigation manager can open, keyed by their KnownWindows
		/// value.
		/// </summary>
		public static NavigationManager<KnownWindows> NavigationManager = NavigationManager<KnownWindows>.GetInstance(new Dictionary<KnownWindows, NavigationManager.WindowDescr>
		{
			[KnownWindows.MainWindow] = new NavigationManager.WindowDescr(typeof(MainWindow), false),
			[KnownWindows.SettingsWindow] = new NavigationManager.WindowDescr(typeof(SettingsWindow), false),
			[KnownWindows.ChangeLocationWindow] = new NavigationManager.WindowDescr(typeof(ChangeLocationWindow), false)
		});

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			Alerts.MsgBox = AlertMsgBox.Show;
			// Sets the folder that |DataDirectory| placeholders in connection strings resolve to.
			AppDomain.CurrentDomain.SetData("DataDirectory", Misc.ExeDirectory);

			// Clearing the flag and saving at once makes the settings upgrade run only once;
			// without Save the stored flag would still be true on the next launch.
			if (WeatherInfo.Properties.Settings.Default.MustUpgrade)
			{
				WeatherInfo.Properties.Settings.Default.Upgrade();
				WeatherInfo.Properties.Settings.Default.MustUpgrade = false;
				WeatherInfo.Properties.Settings.Default.Save();
			}

			// Same run-once pattern, here for converting the location history file under the user
			// directory.
			if (WeatherInfo.Properties.Settings.Default.ConvertHistoryToIds)
			{
				UpgradeHistory.TryUpgradeToV4(Path.Combine(Misc.UserDirectory, WeatherInfo.Properties.Settings.Default.LocationHistoryFile));
				WeatherInfo.Properties.Settings.Default.ConvertHistoryToIds = false;
				WeatherInfo.Properties.Settings.Default.Save();
			}
		}

		private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			// The full exception is logged first, because the user only sees a generic message.
			Alerts.Debug(e.Exception);
			Alerts.Error("Fatal error, the application is closing");
			Application.Current.Shutdown(3);
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
		}
	}
}
