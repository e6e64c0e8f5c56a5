/*
 * Tests ChangeLocationViewModel and SettingsViewModel against the program's location database, its
 * history file and its settings, all set up by ProgramFixture. Each test first calls fx.Start,
 * which deletes the history file and returns the list of message-box texts it then records. The
 * location tests end with Cleanup, after which a fresh view model reads back the history the
 * earlier one left.
 */
using System.Linq;
using CyvaRia;
using WeatherInfo;
using Xunit;
using Settings = WeatherInfo.Properties.Settings;

public class ViewModelTests : IClassFixture<ProgramFixture>
{
    private readonly ProgramFixture fx;
    public ViewModelTests(ProgramFixture fx) { this.fx = fx; }

    /// <summary>
    /// A new instance on each read, so a test that changes it leaves other tests unaffected; Id 1
    /// and Imperial are what later asserts expect in history and in loaded stations.
    /// </summary>
    private static WeatherStation Timisoara => new WeatherStation { Id = 1, Country = "Romania", City = "Timisoara", Unit = Units.Imperial };

    /// <summary>
    /// Ids in RecentLocations order, so asserts also check the order of the history.
    /// </summary>
    private static long[] HistoryIds(ChangeLocationViewModel vm) => vm.RecentLocations.Select(x => x.Id).ToArray();

    [Fact]
    public void CountriesCitiesAndFilterComeFromTheDatabase()
    {
        fx.Start();
        var vm = new ChangeLocationViewModel();
        Assert.Equal(new[] { "Austria", "France", "Germany", "Hungary", "Italy", "Romania", "Spain", "United Kingdom", "United States" },
            vm.AvailableCountries);
        // With no country selected yet, the city list starts empty.
        Assert.Empty(vm.AvailableCities);

        vm.SelectedCountry = "Romania";
        Assert.Equal(new[] { "Arad", "Brașov", "București", "Cluj-Napoca", "Constanța", "Iași", "Timisoara" },
            vm.AvailableCities.Select(x => x.Name));

        Assert.False(vm.ClearFilterCommand.CanExecute(null));
        // The filter is stored lowercased, and "bras" still matches Brașov even though its ș
        // differs from the typed s.
        vm.CityFilter = "BRAS";
        Assert.Equal("bras", vm.CityFilter);
        Assert.Equal(new[] { "Brașov" }, vm.AvailableCities.Select(x => x.Name));
        Assert.True(vm.ClearFilterCommand.CanExecute(null));
        vm.ClearFilterCommand.Execute(null);
        Assert.Equal("", vm.CityFilter);
        // Clearing the filter gives back all 7 Romanian cities.
        Assert.Equal(7, vm.AvailableCities.Count());
        vm.Cleanup();
    }

    [Fact]
    public void LoadingSelectedOrRecentCityGivesStationAndRecordsIt()
    {
        var alerts = fx.Start();
        var vm = new ChangeLocationViewModel();
        Assert.False(vm.ClearHistoryCommand.CanExecute(null));
        // Setting the current station selects its country and records its Id as the first history
        // entry.
        vm.ActualWeatherStation = Timisoara;
        Assert.Equal("Romania", vm.SelectedCountry);
        Assert.Equal(new long[] { 1 }, HistoryIds(vm));
        Assert.True(vm.ClearHistoryCommand.CanExecute(null));

        Assert.False(vm.MapCommand.CanExecute(null));
        // No city is selected yet, so loading fails.
        Assert.False(vm.LoadSelected());
        vm.SelectedCity = vm.AvailableCities.Single(x => x.Name == "Brașov");
        Assert.True(vm.MapCommand.CanExecute(null));
        Assert.True(vm.LoadSelected());
        var s = vm.SelectedStation;
        // Id and latitude come from the database row for Brașov, while the unit is taken from the
        // current station (Imperial).
        Assert.Equal((5L, "Romania", "Brașov", 45.6427, Units.Imperial), (s.Id, s.Country, s.City, s.Latitude, s.Unit));
        vm.Cleanup();

        // a new dialog reads the history file the first one wrote
        vm = new ChangeLocationViewModel();
        // The history read from the file keeps load order: Timisoara (1), then Brașov (5).
        Assert.Equal(new long[] { 1, 5 }, HistoryIds(vm));
        vm.ActualWeatherStation = new WeatherStation { Id = 5, Country = "Romania", City = "Brașov", Unit = Units.Metric };
        vm.SelectedRecentLocation = vm.RecentLocations.Single(x => x.Id == 1);
        Assert.True(vm.CanLoadRecent);
        Assert.True(vm.LoadRecent());
        // The recent location takes the current station's Metric unit, not the Imperial one it was
        // saved with.
        Assert.Equal(("Timisoara", Units.Metric), (vm.SelectedStation.City, vm.SelectedStation.Unit));
        Assert.Empty(alerts);
        vm.Cleanup();
    }

    [Fact]
    public void WithoutACurrentStationACityCanStillBeLoaded()
    {
        var alerts = fx.Start();
        // With no current station, no country is preselected.
        var vm = new ChangeLocationViewModel { ActualWeatherStation = null };
        Assert.Empty(vm.AvailableCities);
        vm.SelectedCountry = "Romania";
        vm.SelectedCity = vm.AvailableCities.Single(x => x.Name == "Arad");
        Assert.True(vm.LoadSelected());
        Assert.Equal("Arad", vm.SelectedStation.City);
        Assert.Empty(alerts);
        vm.Cleanup();
    }

    [Fact]
    public void HistoryKeepsRecentLocationsCount()
    {
        fx.Start();
        // Settings are process-wide, so the count is put back in finally.
        var count = Settings.Default.RecentLocationsCount;
        try
        {
            new ChangeLocationViewModel { ActualWeatherStation = Timisoara }.Cleanup(); // a history file of 10
            Settings.Default.RecentLocationsCount = 2;
            var vm = new ChangeLocationViewModel { ActualWeatherStation = Timisoara };
            foreach (var city in new[] { "Arad", "Iași" })
            {
                System.Threading.Thread.Sleep(20); // the oldest entry is found by its time
                vm.SelectedCity = vm.AvailableCities.Single(x => x.Name == city);
                Assert.True(vm.LoadSelected());
            }
            // With a count of 2, Timisoara (1), Arad (4) and Iași (7) leave only 4 and 7, because
            // the oldest entry, 1, is dropped.
            Assert.Equal(new long[] { 4, 7 }, HistoryIds(vm));
            vm.Cleanup();
        }
        finally
        {
            Settings.Default.RecentLocationsCount = count;
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ClearingHistoryNeedsYes(bool answer)
    {
        // answer is what the recorded MsgBox returns to the delete question.
        var alerts = fx.Start(answer);
        var vm = new ChangeLocationViewModel();
        vm.ActualWeatherStation = Timisoara;
        vm.SelectedRecentLocation = vm.RecentLocations.Single();
        vm.ClearHistoryCommand.Execute(null);

        Assert.Equal(new[] { "QUESTION: Do you want to delete all history locations?" }, alerts);
        // Yes empties the history, disables the command and clears the selection; no keeps entry
        // 1.
        Assert.Equal(answer ? new long[0] : new long[] { 1 }, HistoryIds(vm));
        Assert.Equal(!answer, vm.ClearHistoryCommand.CanExecute(null));
        Assert.Equal(answer, vm.SelectedRecentLocation == null);
        vm.Cleanup();
        // A new view model shows that the outcome reached the history file.
        Assert.Equal(answer ? new long[0] : new long[] { 1 }, HistoryIds(vm = new ChangeLocationViewModel()));
        vm.Cleanup();
    }

    [Fact]
    public void UpdateSettingsWritesProviderAndAppliesAutoStart()
    {
        var alerts = fx.Start();
        // The real autostart state is saved and restored in finally, because the test flips it and
        // back.
        var autoStart = AutoStart.Enabled;
        try
        {
            // Asking for the opposite of the current state makes the change observable.
            var vm = new SettingsViewModel { UseOpenweathermap = true, AutoStartRequested = !autoStart };
            Assert.True(vm.UpdateSettings());
            Assert.Equal("OpenWeatherMap", Settings.Default.WeatherProvider);
            Assert.Equal(!autoStart, AutoStart.Enabled);

            // A new view model reads back the provider and autostart state stored by the first
            // one.
            vm = new SettingsViewModel();
            Assert.True(vm.UseOpenweathermap);
            Assert.Equal(!autoStart, vm.AutoStartRequested);
            vm.UseOpenweathermap = false;
            vm.AutoStartRequested = autoStart;
            Assert.True(vm.UpdateSettings());
            Assert.Equal("WorldWeatherOnline", Settings.Default.WeatherProvider);
            Assert.Equal(autoStart, AutoStart.Enabled);
            Assert.Empty(alerts);
        }
        finally
        {
            AutoStart.Enabled = autoStart;
        }
    }
}
