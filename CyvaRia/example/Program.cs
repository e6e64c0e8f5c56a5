/*
 * Calls several CyvaRia helpers on fixed inputs and prints each result on its own labelled console
 * line: reshaped text, fractions and exposure times, regex captures, query text and the distance
 * between two coordinates.
 */
using System;
using System.Collections;
using System.Globalization;

namespace CyvaRia.Example
{
    /// <summary>A few calls of the CyvaRia library.</summary>
    internal static class Program
    {
        private static void Main()
        {
            // Set first so that every number printed below, including the F1 distance, uses a dot
            // as decimal separator whatever the machine's culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Console.WriteLine("ReduceText: " + "  Héllo,   Wörld!  ".ReduceText());
            Console.WriteLine("TitleCase:  " + "the quick brown fox".TitleCase());
            Console.WriteLine("PascalCase: " + "weather_info service".PascalCase());

            Console.WriteLine($"Rational:   6/8 = {Rational.FromString("6/8")}, 0.125 = {new Rational(0.125)}, 1/3 = {new Rational(1, 3).ToDouble(3)}");
            Console.WriteLine("Exposure:   " + Rational.AdaptativeFormat(0.004) + " s, " + Rational.AdaptativeFormat(2.5) + " s");

            var rc = new RegexCaptures(@"(\w+)=(\d+)", "temp=21, wind=7");
            Console.WriteLine($"Regex:      {rc.NrOfCaptures} captures: {string.Join(" ", rc)}");

            var q = new QueryGenerator("cities", "name, country", "id") { QuotaUsage = QueryGenerator.QuotaUsageType.AUTO };
            Console.WriteLine("Select:     " + q.Select(new Hashtable { ["id"] = 42 }));
            Console.WriteLine("Update:     " + q.Update(new Hashtable { ["name"] = "L'Aquila", ["id"] = 42 }));

            var rome = new Location { Latitude = 41.9028, Longitude = 12.4964 };
            var milan = new Location { Latitude = 45.4642, Longitude = 9.1900 };
            // The code treats DistanceTo's result as metres: it divides by 1000 for the km label
            // and passes 500 km as 500000.
            Console.WriteLine($"Distance:   Rome-Milan {rome.DistanceTo(milan) / 1000:F1} km, closer than 500 km: {rome.IsCloserThan(milan, 500000)}");
        }
    }
}
