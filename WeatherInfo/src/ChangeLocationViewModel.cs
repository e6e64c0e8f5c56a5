/*
 * Backs the change-location dialog. It lists countries and cities from the LocationsEntities store
 * and filters cities by a lower-cased substring. It keeps a history of chosen city ids in a file
 * under the user directory. The window sets ActualWeatherStation first, which selects that
 * station's country and records its id. The user then picks a city or a recent location, and
 * LoadSelected or LoadRecent builds SelectedStation and saves the history. Setters raise change
 * notices for the properties and command states that depend on them, and Cleanup disposes the
 * store at the end.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using CyvaRia;

namespace WeatherInfo
{
    public class ChangeLocationViewModel : ViewModelBase
    {
        /// <summary>
        /// Grid row projected from a city, with its coordinates narrowed to float; Location joins
        /// them as "latitude, longitude" text in the current culture, e.g. "48.2, 16.37".
        /// </summary>
        public class CityData
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public float Latitude { get; set; }
            public float Longitude { get; set; }
            public string Location { get { return $"{Latitude}, {Longitude}"; } }
        }

        /// <summary>
        /// Created with the view model and queried by every list property until Cleanup disposes
        /// it.
        /// </summary>
        private readonly LocationsEntities locations = new LocationsEntities();
        /// <summary>
        /// Ids of chosen cities; its MaxSize is taken from settings in the constructor.
        /// </summary>
        private readonly History<long> history;
        /// <summary>
        /// Starts empty rather than null, so the full city list shows and ClearFilterCommand starts
        /// disabled.
        /// </summary>
        private string cityFilter = "";
        private string selectedCountry;
        private CityData selectedCity;
        private WeatherStation selectedRecentLocation;
        private WeatherStation actualWeatherStation;


        public ChangeLocationViewModel()
        {
            // The loaded file may already hold items, so the clear-history command's enabled state
            // is re-queried right away.
            history = History<long>.Load(Path.Combine(Misc.UserDirectory, Properties.Settings.Default.LocationHistoryFile));
            history.MaxSize = Properties.Settings.Default.RecentLocationsCount;
            ClearHistoryCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Country names sorted alphabetically and copied into a new list on each read.
        /// </summary>
        public IEnumerable<string> AvailableCountries => locations.Countries.OrderBy(x => x.Name).Select(x => x.Name).ToList();

        public IEnumerable<CityData> AvailableCities
        {
            get
            {
                // Each read builds new CityData objects, so rows from two reads are never the same
                // instances and must be matched by Id. The filter is tested against ReducedName,
                // not Name.
                if (string.IsNullOrEmpty(selectedCountry)) return new List<CityData>();
                if (string.IsNullOrEmpty(CityFilter))
                    return locations.Cities
                        .Where(x => x.Country.Name == selectedCountry)
                        .OrderBy(x => x.Name)
                        .Select(x => new CityData {Id = x.Id, Name = x.Name, Latitude = (float) x.Latitude, Longitude = (float) x.Longitude})
                        .ToList();
                return locations.Cities
                    .Where(x => x.Country.Name == selectedCountry && x.ReducedName.Contains(CityFilter))
                    .OrderBy(x => x.Name)
                    .Select(x => new CityData {Id = x.Id, Name = x.Name, Latitude = (float) x.Latitude, Longitude = (float) x.Longitude})
                    .ToList();
            }
        }

        /// <summary>
        /// Each history id is looked up in the store in ascending id order, not by date. Ids whose
        /// city is no longer in the store are skipped, so the list can be shorter than the history.
        /// </summary>
        public IEnumerable<WeatherStation> RecentLocations
        {
            get
            {
                var result = new List<WeatherStation>();
                foreach (var id in history.Items.Select(x => x.val).OrderBy(x => x))
                {
                    var w = locations.Cities.SingleOrDefault(x => x.Id == id);
                    if (w == null) continue;
                    result.Add(w);
                }
                return result;
            }
        }

        public string SelectedCountry
        {
            get => selectedCountry;
            set
            {
                // Not compared with the old value, so every assignment re-queries AvailableCities.
                selectedCountry = value;

                NotifyPropertyChanged(nameof(SelectedCountry));
                NotifyPropertyChanged(nameof(AvailableCities));
                NotifyPropertyChanged(nameof(CanLoadSelected));
            }
        }

        public CityData SelectedCity
        {
            get => selectedCity;
            set
            {
                // MapCommand is enabled only while a city is selected, so its state is re-queried
                // here.
                selectedCity = value;

                NotifyPropertyChanged(nameof(SelectedCity));
                NotifyPropertyChanged(nameof(CanLoadSelected));
                MapCommand.RaiseCanExecuteChanged();
            }
        }

        public string CityFilter
        {
            get => cityFilter;
            set
            {
                // A value differing only in case counts as unchanged and raises nothing. For
                // example, "Wien" after "wien" returns early, while "Vienna" is stored as
                // "vienna"; null is stored as "".
                if (string.Equals(cityFilter, value, StringComparison.InvariantCultureIgnoreCase)) return;
                cityFilter = value?.ToLowerInvariant() ?? "";

                NotifyPropertyChanged(nameof(CityFilter));
                NotifyPropertyChanged(nameof(AvailableCities));
                ClearFilterCommand.RaiseCanExecuteChanged();
            }
        }

        public WeatherStation SelectedRecentLocation
        {
            get => selectedRecentLocation;
            set
            {
                selectedRecentLocation = value;

                NotifyPropertyChanged(nameof(SelectedRecentLocation));
                NotifyPropertyChanged(nameof(CanLoadRecent));
            }
        }

        /// <summary>
        /// Loading is offered only when the chosen entry differs from the current station. For
        /// CanLoadSelected, with no city and no station both ids are null, so it is false.
        /// </summary>
        public bool CanLoadRecent => SelectedRecentLocation != null && SelectedRecentLocation.Id != ActualWeatherStation?.Id;
        public bool CanLoadSelected => ActualWeatherStation?.Id != SelectedCity?.Id;

        /// <summary>
        /// Set only by Load; the window hands it out as its Result.
        /// </summary>
        public WeatherStation SelectedStation { get; private set; }

        public WeatherStation ActualWeatherStation
        {
            get => actualWeatherStation;
            set
            {
                actualWeatherStation = value;
                // Setting the country fills AvailableCities, which the window then searches for the
                // current city. With no station no country is selected and nothing is recorded.
                SelectedCountry = actualWeatherStation?.Country;

                // An id already in the history is not added again, so reopening the dialog on the
                // same station leaves the file as it is.
                if (actualWeatherStation == null || history.Contains(actualWeatherStation.Id)) return;

                history.Add(actualWeatherStation.Id);
                history.Save();

                ClearHistoryCommand.RaiseCanExecuteChanged();

                NotifyPropertyChanged(nameof(RecentLocations));
            }
        }

        public bool LoadRecent()
        {
            // Passes null when no recent location is selected, which Load turns into false.
            return Load(SelectedRecentLocation?.Id);
        }

        /// <summary>
        /// Returns false and changes nothing for a null id, or an unknown id after an error alert.
        /// Unit is copied from ActualWeatherStation, or metric when there is none.
        /// </summary>
        private bool Load(long? id)
        {
            if (id == null) return false;
            var city = locations.Cities.SingleOrDefault(x => x.Id == id);
            if (city == null)
            {
                Alerts.Error($"Weather station with id={id} not found");
                return false;
            }

            // Coordinates are copied from the store row, not from the float CityData values.
            SelectedStation = new WeatherStation
            {
                Id = city.Id,
                City = city.Name,
                Country = city.Country.Name,
                Latitude = city.Latitude,
                Longitude = city.Longitude,
                Unit = ActualWeatherStation?.Unit ?? Units.Metric,
            };

            // Saved at once, so the choice is kept in the file even if nothing else saves the
            // history later.
            history.Add(city.Id);
            history.Save();

            return true;
        }

        public bool LoadSelected()
        {
            return Load(SelectedCity?.Id);
        }

        private RelayCommand mapCommand;
        private RelayCommand clearFilterCommand;
        private RelayCommand clearHistoryCommand;

        /// <summary>
        /// Created on first use and enabled while a city is selected; the SelectedCity setter
        /// re-raises its state.
        /// </summary>
        public RelayCommand MapCommand => mapCommand ?? (mapCommand = new RelayCommand(ShowOnMap, () => SelectedCity != null));

        private void ShowOnMap()
        {
            if (SelectedCity == null) return;
            try
            {
                // MapUrl from settings is a format string that receives latitude as {0} and
                // longitude as {1}. Failures are shown as an alert and not rethrown.
                Process.Start(string.Format(Properties.Settings.Default.MapUrl, SelectedCity.Latitude, SelectedCity.Longitude));
            }
            catch (Exception e)
            {
                Alerts.Error(e);
            }
        }

        /// <summary>
        /// Clears through the setter so the list and this command's state are notified; enabled
        /// only while a filter is set.
        /// </summary>
        public RelayCommand ClearFilterCommand => clearFilterCommand ?? (clearFilterCommand = new RelayCommand(() => CityFilter = "", () => !string.IsNullOrEmpty(CityFilter)));
        /// <summary>
        /// Enabled while the history has items; its state is re-raised after loading, adding and
        /// clearing.
        /// </summary>
        public RelayCommand ClearHistoryCommand => clearHistoryCommand ?? (clearHistoryCommand = new RelayCommand(ClearHistory, () => history.Size > 0));

        private void ClearHistory()
        {
            // Declining the question leaves the history and the file unchanged.
            if (!Alerts.Ask("Do you want to delete all history locations?")) return;

            history.Clear();
            history.Save();

            // The selected entry is no longer in the list, so the selection is reset.
            SelectedRecentLocation = null;

            NotifyPropertyChanged(nameof(RecentLocations));
            NotifyPropertyChanged(nameof(CanLoadRecent));

            ClearHistoryCommand.RaiseCanExecuteChanged();
        }

        public void Cleanup()
        {
            // After this the list properties can no longer be queried, so it must be the last
            // call.
            locations.Dispose();
        }
    }
}
