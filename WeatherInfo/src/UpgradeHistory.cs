/*
 * Converts an older history file that stores city names into one that stores city ids, resolving
 * each name against the locations store. A missing file is left alone, and an empty one is
 * deleted. Entries are processed oldest first, so they are added in date order, and entries that
 * cannot be resolved are dropped. Any exception is logged for debugging and the old file stays as
 * it was.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CyvaRia;
using Newtonsoft.Json;

namespace WeatherInfo
{
    public static class UpgradeHistory
    {
        public static void TryUpgradeToV4(string path)
        {
            try
            {
                if (!File.Exists(path)) return;
                var history = History<string>.Load(path);
                if (history.Size == 0)
                {
                    File.Delete(path);
                    return;
                }

                // The new history keeps the old one's MaxSize.
                var newHistory = new History<long>(history.MaxSize);
                using (var locations = new LocationsEntities())
                {
                    foreach (var item in history.Items.OrderBy(x => x.date))
                    {
                        var geoName = WeatherStation.SplitGeoName(item.val);
                        // Entries that cannot be split are skipped. Item1 is compared with the
                        // country name, and Item2, after ReduceText, with the city's ReducedName.
                        if (geoName == null) continue;
                        var redCity = geoName.Item2.ReduceText();
                        var city = locations.Cities.FirstOrDefault(x => x.ReducedName == redCity && x.Country.Name == geoName.Item1);
                        if (city == null) continue;
                        newHistory.Add(city.Id);
                    }
                }

                // The new history is written beside the old file, which it replaces only once the
                // write succeeded.
                if (!newHistory.Save(path + ".new")) return;
                File.Delete(path);
                File.Move(path + ".new", path);
            }
            catch (Exception e)
            {
                Alerts.Debug($"Can not convert history file: {e.Message}");
            }
        }
    }
}
