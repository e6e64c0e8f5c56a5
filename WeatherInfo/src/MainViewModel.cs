/*
 * Holds the state the main window binds to: the current station, the latest weather, the forecast
 * list and the gauge limits. A weather provider, built from settings in the constructor, does the
 * fetching; Initialize must run once to pick a station, run the first Update and start the
 * periodic timer. Every refresh, whether from the timer, a command or a station change, goes
 * through Update, which copies the provider's results into bindable properties and raises
 * ForecastUpdated. Two busy flags, UpdateInProgress and LocationChangeInProgress, disable the
 * update and location commands while either operation is running.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CyvaRia;
using WeatherInfo.Properties;

namespace WeatherInfo
{
	public class MainViewModel : ViewModelBase
	{
		/// <summary>
		/// In imperial mode the stored lower limit plus one is passed through C2F, then rounded
		/// toward zero to a multiple of ten. In metric mode the stored value is used unchanged.
		/// </summary>
		public double GaugeMin =>
			!Properties.Settings.Default.UseMetric
				? ToSmallerMultipleOfTen(WeatherProviderBase.C2F(Properties.Settings.Default.GaugeMin + 1))
				: Properties.Settings.Default.GaugeMin;

		public double Gauge0 => !Properties.Settings.Default.UseMetric
			? WeatherProviderBase.C2F(0)
			: 0;

		/// <summary>
		/// Mirrors GaugeMin, but subtracts one from the stored upper limit before passing it
		/// through C2F.
		/// </summary>
		public double GaugeMax =>
			!Properties.Settings.Default.UseMetric
				? ToSmallerMultipleOfTen(WeatherProviderBase.C2F(Properties.Settings.Default.GaugeMax - 1))
				: Properties.Settings.Default.GaugeMax;

		public DateTime LastFetch => weatherProvider?.LastSuccessfullFetchTime ?? DateTime.MinValue;

		/// <summary>
		/// The data counts as valid only when a provider exists and its last successful fetch is no
		/// older than WeatherDataValidityHours. For example, a fetch 3 hours ago with a limit of 2
		/// gives false.
		/// </summary>
		public bool ValidData => weatherProvider != null &&
		                         (DateTime.Now - weatherProvider.LastSuccessfullFetchTime).TotalHours <=
		                         Properties.Settings.Default.WeatherDataValidityHours;

		public WeatherData CurrentWeatherData { get; set; } =
			new WeatherData { IconUrl = MissingImageReplacer };

		/// <summary>
		/// Each read builds a new collection of key/value rows from the formatted current data.
		/// Update raises a change for this property so bindings pick up a fresh list.
		/// </summary>
		public ObservableCollection<ObservableKeyVal> CurrentWeatherDataProps =>
			new ObservableCollection<ObservableKeyVal>(PropertiesToCollection.Convert(new FormattedWeatherData(CurrentWeatherData), true).Select(x => new ObservableKeyVal { Key = x.Key, Val = x.Value }));

		public ObservableCollection<FormattedWeatherForecastData> WeatherForecast { get; } =
			new ObservableCollection<FormattedWeatherForecastData>();

		public WeatherStation CurrentStation
		{
			get => _currentStation;
			// Also refreshes ViewMapCommand, because whether it can run depends on CurrentStation
			// being non-null.
			set
			{
				_currentStation = value;
				NotifyPropertyChanged();
				ViewMapCommand.RaiseCanExecuteChanged();
			}
		}

		private WeatherProviderBase weatherProvider;

		private readonly ImageCache imageCache = new ImageCache(Path.Combine(App.UserDirectory,
				Properties.Settings.Default.ImageCacheFolder),
			TimeSpan.FromDays(Properties.Settings.Default.ImageCacheKeepDays))
			{ DefaultImagePath = MissingImageReplacer };

		private readonly Log log;

		private readonly DispatcherTimer timer = new DispatcherTimer();
		private WeatherStation _currentStation;

		private readonly string weatherStationPath =
			Path.Combine(App.UserDirectory, Properties.Settings.Default.LastUsedWeatherStationSaveFile);

		private bool updateInProgress;

		/// <summary>
		/// If the configured provider cannot be created, the error is shown and OpenWeatherMap is
		/// used instead. That choice is saved to settings so later starts use it. The fallback
		/// creation is not inside the try block.
		/// </summary>
		public MainViewModel()
		{
			try
			{
				weatherProvider =
					WeatherProviderFactory.Create(Properties.Settings.Default.WeatherProvider,
						Properties.Settings.Default.UseMetric ? Units.Metric : Units.Imperial,
						imageCache);
			}
			catch (Exception ex)
			{
				Alerts.Error(ex);
				weatherProvider =
					WeatherProviderFactory.Create(WeatherProviders.OpenWeatherMap,
						Properties.Settings.Default.UseMetric ? Units.Metric : Units.Imperial,
						imageCache);
				Properties.Settings.Default.WeatherProvider = WeatherProviders.OpenWeatherMap.ToString();
				Properties.Settings.Default.Save();
			}

			log = new Log { Enable = Properties.Settings.Default.LogData, Path = Properties.Settings.Default.LogFile };
		}

		private async void TimerOnTick(object sender, EventArgs eventArgs)
		{
			await Update();
		}

		/// <summary>
		/// Rebuilds the bound forecast list from the provider's last fetched forecast. Each item is
		/// tagged with whether the provider has an hourly forecast.
		/// </summary>
		private void FillForecast()
		{
			WeatherForecast.Clear();
			foreach (var fc in weatherProvider.LastFetchedForecast)
				WeatherForecast.Add(new FormattedWeatherForecastData(fc)
					{ HasHourlyForecast = weatherProvider.HasHourlyForecast });
		}

		#region Update

		public bool UpdateInProgress
		{
			get => updateInProgress;
			set
			{
				// The setter returns early when the value is unchanged, so the commands re-check
				// whether they can run only on real transitions.
				if (updateInProgress == value) return;
				updateInProgress = value;
				UpdateCommand.RaiseCanExecuteChanged();
				ChangeLocationCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// A saved station is used if one loads. Otherwise the station is found by geolocation, or
		/// the mapper's fallback station is used if the lookup fails, and the result is saved so
		/// later starts skip the lookup. A null result shuts the application down.
		/// </summary>
		public async void Initialize()
		{
			CurrentStation = WeatherStation.TryLoad(weatherStationPath);
			if (CurrentStation == null)
			{
				using (var finder = new LocationFinder(Properties.Settings.Default.GeoMapUrl))
				using (var mapper = new LocationMapper())
				{
					var ok = await finder.TryFindLocation();
					if (ok)
						CurrentStation = mapper.TryMap(finder.Country, finder.City, finder.Latitude, finder.Longitude);
					else
						CurrentStation = mapper.FallBackStation;
				}

				if (CurrentStation == null)
				{
					Alerts.Error("Database seems corrupt, please reinstall application");
					Application.Current.Shutdown((int)ExitCodes.DatabaseCorrupt);
					return;
				}

				CurrentStation.Save(weatherStationPath);
			}

			// The provider must have its station before the first Update. The timer starts only
			// after that first update has finished.
			weatherProvider.CurrentWeatherStation = CurrentStation;

			timer.Interval = Properties.Settings.Default.UpdateInterval;
			timer.Tick += TimerOnTick;
			await Update();
			if (!timer.IsEnabled)
				timer.Start();
		}

		private RelayCommand updateCommand;

		public RelayCommand UpdateCommand =>
			updateCommand ?? (updateCommand = new RelayCommand(async () =>
				{
					await Update();
				},
				() => !UpdateInProgress && !LocationChangeInProgress));

		/// <summary>
		/// The finally block runs after success, after a failed fetch and after an exception. The
		/// bindings and ForecastUpdated listeners are therefore refreshed every time, and the last
		/// good data remains when a fetch fails.
		/// </summary>
		public async Task Update()
		{
			try
			{
				UpdateInProgress = true;
				var ok = await weatherProvider.FetchAsync();
				if (ok)
				{
					CurrentWeatherData = weatherProvider.LastFetchedWeather;
					FillForecast();
					log.Write(CurrentWeatherData);
				}
			}
			catch (Exception ex)
			{
				Alerts.Error(ex);
				return;
			}
			finally
			{
				NotifyPropertyChanged(nameof(LastFetch));
				NotifyPropertyChanged(nameof(CurrentWeatherData));
				NotifyPropertyChanged(nameof(CurrentWeatherDataProps));
				NotifyPropertyChanged(nameof(ValidData));
				ForecastUpdated?.Invoke();
				UpdateInProgress = false;
			}
		}

		/// <summary>
		/// Raised at the end of every Update, and after a confirmed settings dialog, so listeners
		/// can redraw from current data.
		/// </summary>
		public Action ForecastUpdated;

		#endregion

		#region Commands

		private RelayCommand settingsCommand;

		public RelayCommand SettingsCommand => settingsCommand ?? (settingsCommand = new RelayCommand(Settings));

		/// <summary>
		/// The old provider and unit are saved before the dialog opens because the dialog can
		/// change settings. Nothing else runs unless the dialog reports success.
		/// </summary>
		private async void Settings()
		{
			var oldUseMetric = Properties.Settings.Default.UseMetric;
			var oldProvider = Properties.Settings.Default.WeatherProvider;

			var res = App.NavigationManager.Open(KnownWindows.SettingsWindow);
			if (!res.IsSuccess.GetValueOrDefault())
				return;

			var needUpdate = false;

			if (!string.Equals(oldProvider, Properties.Settings.Default.WeatherProvider,
				StringComparison.OrdinalIgnoreCase))
			{
				// A new provider starts without a station, so the current one is handed over
				// before the update.
				weatherProvider =
					WeatherProviderFactory.Create(Properties.Settings.Default.WeatherProvider,
						Properties.Settings.Default.UseMetric ? Units.Metric : Units.Imperial,
						imageCache);
				weatherProvider.CurrentWeatherStation = CurrentStation;
				needUpdate = true;
			}

			if ((bool)res.Result)
			{
				ForecastUpdated?.Invoke();
				log.Enable = Properties.Settings.Default.LogData;
				log.Path = Properties.Settings.Default.LogFile;
			}

			if (oldUseMetric != Properties.Settings.Default.UseMetric)
			{
				weatherProvider.Unit = Properties.Settings.Default.UseMetric ? Units.Metric : Units.Imperial;
				NotifyPropertyChanged(nameof(GaugeMin));
				NotifyPropertyChanged(nameof(Gauge0));
				NotifyPropertyChanged(nameof(GaugeMax));
				needUpdate = true;
			}

			// When both the provider and the units changed, this still fetches only once.
			if (needUpdate)
				await Update();

			// The timer is restarted only when the interval setting actually changed.
			if (timer.Interval != Properties.Settings.Default.UpdateInterval)
			{
				timer.Stop();
				timer.Interval = Properties.Settings.Default.UpdateInterval;
				timer.Start();
			}
		}

		private RelayCommand aboutCommand;

		public RelayCommand AboutCommand => aboutCommand ?? (aboutCommand = new RelayCommand(() =>
		{
			var aboutBox = new AboutBox();
			aboutBox.ShowDialog();
		}));

		private RelayCommand changeLocationCommand;

		public RelayCommand ChangeLocationCommand =>
			changeLocationCommand ?? (changeLocationCommand = new RelayCommand(async () =>
				{
					await ChangeLocation();
				},
				() => !UpdateInProgress && !LocationChangeInProgress));

		public bool LocationChangeInProgress
		{
			get => locationChangeInProgress;
			set
			{
				if (locationChangeInProgress == value) return;
				locationChangeInProgress = value;
				UpdateCommand.RaiseCanExecuteChanged();
				ChangeLocationCommand.RaiseCanExecuteChanged();
				ViewMapCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// The busy flag is set before the dialog opens, so the update and location commands stay
		/// disabled while it is up. Only a non-null station that is not the same as the current one
		/// replaces it, is saved, and triggers an update. The finally block clears the flag even on
		/// the early return.
		/// </summary>
		public async Task ChangeLocation()
		{
			try
			{
				LocationChangeInProgress = true;
				var res = App.NavigationManager.Open(KnownWindows.ChangeLocationWindow, CurrentStation);
				if (!res.IsSuccess.GetValueOrDefault())
					return;

				var station = res.Result as WeatherStation;
				if (station != null && CurrentStation?.IsSameStation(station) != true)
				{
					weatherProvider.CurrentWeatherStation = CurrentStation = station;
					CurrentStation.Save(weatherStationPath);
					await Update();
				}
			}
			catch (Exception ex)
			{
				Alerts.Error(ex);
				return;
			}
			finally
			{
				LocationChangeInProgress = false;
			}
		}

		private bool locationChangeInProgress;
		private RelayCommand viewMapCommand;

		public RelayCommand ViewMapCommand => viewMapCommand ?? (viewMapCommand = new RelayCommand(ViewMap,
			() => !LocationChangeInProgress && CurrentStation != null));

		private void ViewMap()
		{
			try
			{
				// MapUrl is a format string: {0} receives the latitude and {1} the longitude.
				System.Diagnostics.Process.Start(string.Format(Properties.Settings.Default.MapUrl, CurrentStation.Latitude,
					CurrentStation.Longitude));
			}
			catch (Exception ex)
			{
				Alerts.Error(ex);
			}
		}

		#endregion

		/// <summary>
		/// Rounds toward zero: 37.4 gives 30 and -37.4 gives -30.
		/// </summary>
		private double ToSmallerMultipleOfTen(double x)
		{
			return (x > 0 ? Math.Floor(x / 10) : Math.Ceiling(x / 10)) * 10;
		}

		/// <summary>
		/// Static initializers run before any instance is created, so the instance initializers
		/// above already see this path.
		/// </summary>
		private static readonly string
			MissingImageReplacer = Path.Combine(Misc.ExeDirectory, "wsymbol_empty.png");
	}
}
