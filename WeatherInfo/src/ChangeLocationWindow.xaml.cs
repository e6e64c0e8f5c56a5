/*
 * Code-behind for the change-location dialog. It gives the current station to the view model, then
 * preselects the matching city row and recent entry by id. It closes with DialogResult true only
 * after a successful load and exposes the chosen station as Result. The view model's store is
 * disposed whenever the window closes.
 */
using System;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;

namespace WeatherInfo
{
    public partial class ChangeLocationWindow
    {
        public ChangeLocationViewModel ViewModel => DataContext as ChangeLocationViewModel;
        public WeatherStation Result => ViewModel.SelectedStation;

        public ChangeLocationWindow(WeatherStation weatherStation)
        {
            InitializeComponent();
            // The loops below need this first, since it fills the grid with the station's country.
            ViewModel.ActualWeatherStation = weatherStation;

            if (weatherStation != null)
            {
                // select city
                foreach (ChangeLocationViewModel.CityData cityData in cityGrid.Items)
                {
                    // Matched by Id because each read of the city list produces new row objects.
                    if (cityData.Id != weatherStation.Id) continue;

                    cityGrid.SelectedItem = cityData;
                    cityGrid.ScrollIntoView(cityData);
                    break;
                }

                // select recent location
                foreach (WeatherStation loc in recentCitiesCombo.Items)
                {
                    if (loc.Id != weatherStation.Id) continue;
                    recentCitiesCombo.SelectedItem = loc;

                    break;
                }
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LoadRecent_OnClick(object sender, RoutedEventArgs e)
        {
            // On false (nothing chosen or an unknown id) the dialog stays open.
            if (!ViewModel.LoadRecent()) return;
            DialogResult = true;
            Close();
        }

        private void LoadLocation_OnClick(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.LoadSelected()) return;
            DialogResult = true;
            Close();
        }

        private void ChangeLocationWindow_OnClosed(object sender, EventArgs e)
        {
            // Runs after Cancel and after a successful load alike.
            ViewModel.Cleanup();
        }

    }
}
