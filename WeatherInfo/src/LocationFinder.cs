/*
 * Finds the user's country, city and coordinates by trying three sources in turn. TryFindLocation
 * starts the device location watcher and waits up to five seconds for Watcher_StatusChanged to
 * release the semaphore. If that gave no position, it asks the web service at geomapUrl for JSON.
 * As a last step it takes the country from the current regional settings. Results stay in the
 * public properties, and IsFound reports whether a position or country was set.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CyvaRia;
using Newtonsoft.Json.Linq;

namespace WeatherInfo
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class LocationFinder : IDisposable
    {
        public bool IsFound { get; private set; }
        public string Country { get; private set; }
        public string City { get; private set; }
        public double? Latitude { get; private set; }
        public double? Longitude { get; private set; }

        private readonly string geomapUrl;
        private readonly GeoCoordinateWatcher watcher = new GeoCoordinateWatcher();
        /// <summary>
        /// Starts at zero, so WaitOne blocks until the status handler releases it once the watcher
        /// reports Ready.
        /// </summary>
        private readonly Semaphore semaphore = new Semaphore(0, 1);

        public LocationFinder(string geomapUrl)
        {
            this.geomapUrl = geomapUrl;
            watcher.StatusChanged += Watcher_StatusChanged;
        }

        public async Task<bool> TryFindLocation()
        {
            try
            {
                watcher.Start();
                // The five-second timeout lets the method go on when the watcher never becomes
                // Ready. The wait result is not used; only IsFound decides.
                await Task.Run(() => semaphore.WaitOne(5000));
                if (IsFound)
                    return true;

                if (!string.IsNullOrEmpty(geomapUrl))
                {
                    string json = null;
                    using (var response = (HttpWebResponse) WebRequest.Create(geomapUrl).GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var stream = response.GetResponseStream();
                            if (stream != null)
                                using (var reader = new StreamReader(stream))
                                    json = reader.ReadToEnd();
                        }
                    }

                    if (!string.IsNullOrEmpty(json))
                    {
                        var jObj = JObject.Parse(json);
                        // The response is read for status, country, city, lat and lon fields. A
                        // missing or non-success status skips to the regional fallback.
                        if (string.Equals(jObj["status"]?.Value<string>(), "success",
                            StringComparison.InvariantCultureIgnoreCase))
                        {
                            Country = jObj["country"].Value<string>().RemoveDiacritics();
                            City = jObj["city"].Value<string>().RemoveDiacritics();
                            Latitude = jObj["lat"].Value<double>();
                            Longitude = jObj["lon"].Value<double>();
                            if (!string.IsNullOrEmpty(Country))
                                return IsFound = true;
                        }
                    }
                }

                // City and the coordinates keep whatever earlier steps set; only the country comes
                // from the region settings.
                Country = RegionInfo.CurrentRegion.EnglishName;
                return IsFound = !string.IsNullOrEmpty(Country);
            }
            catch (Exception ex)
            {
                // Any failure, such as a network error, ends the search with false, even if the
                // watcher or the web step already set some values.
                Alerts.Debug(ex);
                return false;
            }
        }

        private void Watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            if (e.Status != GeoPositionStatus.Ready)
                return;
            var loc = watcher.Position.Location;
            // The watcher stops once Ready arrives. IsFound is set from the position alone, so it
            // stays true even when resolving the address fails and leaves Country and City unset.
            watcher.Stop();
            if (!loc.IsUnknown)
            {
                IsFound = true;
                Latitude = loc.Latitude;
                Longitude = loc.Longitude;
                try
                {
                    var resolver = new CivicAddressResolver();
                    var address = resolver.ResolveAddress(loc);
                    Country = address.CountryRegion;
                    City = address.City;
                }
                catch (Exception ex)
                {
                    Alerts.Debug($"Can not resolve civic address: {ex.Message}");
                }
            }

            semaphore.Release();
        }

        public void Dispose()
        {
            watcher.Dispose();
        }
    }
}
