/*
 * A modal dialog that lists the countries from Program.Geonames and, for the chosen country, that
 * country's cities sorted by name. Choosing a country refills the city list, and OK stays disabled
 * until a city is selected. The constructor preselects the given country and city, and the caller
 * reads SelectedCountry and SelectedCity after the dialog closes with OK.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WeatherInfo {
    /// <summary>
    /// Chooses a country and one of its cities from the location database. OK returns them in
    /// SelectedCountry and SelectedCity.
    /// </summary>
    public class ChangeLocation : Form {
        private readonly ComboBox countryList = new ComboBox {DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Size = new Size(260, 21)};
        private readonly ListBox cityList = new ListBox {Location = new Point(12, 42), Size = new Size(260, 238)};
        private readonly Button ok = new Button {Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 290)};

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public string SelectedCountry => countryList.SelectedItem as string;
        public string SelectedCity => cityList.SelectedItem as string;

        public ChangeLocation(string country, string city) {
            Text = "Set location";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(284, 325);
            var cancel = new Button {Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 290)};
            Controls.AddRange(new Control[] {countryList, cityList, ok, cancel});
            AcceptButton = ok;
            CancelButton = cancel;

            // Both handlers are attached before the lists are filled, so that setting the country
            // below already fills in its cities.
            countryList.SelectedIndexChanged += (sender, e) => {
                cityList.Items.Clear();
                cityList.Items.AddRange(Program.Geonames.Cities.Where(x => x.Country.Name==SelectedCountry)
                    .OrderBy(x => x.Name).Select(x => x.Name).ToArray());
            };
            // A country without a chosen city can not be taken.
            cityList.SelectedIndexChanged += (sender, e) => ok.Enabled = SelectedCity!=null;
            countryList.Items.AddRange(Program.Geonames.Countries.OrderBy(x => x.Name).Select(x => x.Name).ToArray());
            countryList.SelectedItem = country;
            // This works only because the country handler has already filled cityList, so the city
            // must belong to that country.
            cityList.SelectedItem = city;
            // Set explicitly because the city handler runs only on a change; if no city is found,
            // OK would otherwise stay enabled.
            ok.Enabled = SelectedCity!=null;
        }
    }
}
