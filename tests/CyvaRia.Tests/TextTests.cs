/*
 * Tests the CyvaRia helper library with xUnit: text transforms, filename and path checks, file
 * listing by extension, settings backup and restore, regex capture lists, rational numbers, object
 * dumps, property-to-dictionary conversion, observable string wrappers and map distances. Every
 * test builds on TestBase, so it gets its own temporary folder Dir (deleted on Dispose), the
 * invariant culture, and a message-box hook that records alerts instead of showing them. Theories
 * run the pure functions over tables of inputs. Facts create files or objects and check round
 * trips and edge cases.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace CyvaRia.Tests
{
    /// <summary>
    /// A small ApplicationSettingsBase with one string and one int user setting, so backup and
    /// restore run without the program's own settings. The indexer holds plain objects, so each
    /// getter casts, and the text defaults are converted to the property type.
    /// </summary>
    public class TestSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("none")]
        public string Name { get => (string)this["Name"]; set => this["Name"] = value; }
        [UserScopedSetting, DefaultSettingValue("1")]
        public int Count { get => (int)this["Count"]; set => this["Count"] = value; }
    }

    public class TextTests : TestBase
    {
        /// <summary>
        /// Attribute arguments must be constants and cannot hold delegates, so the theory below
        /// passes a name and looks the function up here. A new case needs its name in this table.
        /// </summary>
        static readonly Dictionary<string, Func<string, string>> Fn = new Dictionary<string, Func<string, string>>
        {
            ["Capitalize"] = ExtensionMethods.Capitalize, ["PascalCase"] = ExtensionMethods.PascalCase,
            ["TitleCase"] = ExtensionMethods.TitleCase, ["RemoveDiacritics"] = ExtensionMethods.RemoveDiacritics,
            ["Reverse"] = ExtensionMethods.Reverse, ["ReduceText"] = ExtensionMethods.ReduceText,
        };

        /// <summary>
        /// Capitalize upper-cases the first letter, lower-cases the rest and passes null through.
        /// TitleCase also capitalizes after an apostrophe ("o'neil" becomes "O'Neil"). Reverse
        /// keeps a letter and its combining accent together, so "e" plus U+0301 stays in front of
        /// "ba". ReduceText trims, collapses inner spaces, drops punctuation and accents, and
        /// lower-cases.
        /// </summary>
        [Theory]
        [InlineData("Capitalize", "hELLO wORLD", "Hello world")]
        [InlineData("Capitalize", "x", "X")]
        [InlineData("Capitalize", null, null)]
        [InlineData("PascalCase", "hello_big wORLD", "HelloBigWorld")]
        [InlineData("TitleCase", "the qUICK o'neil", "The Quick O'Neil")]
        [InlineData("RemoveDiacritics", "Árvíztűrő tükörfúrógép", "Arvizturo tukorfurogep")]
        [InlineData("Reverse", "abe\u0301", "e\u0301ba")]
        [InlineData("ReduceText", "  Héllo,   Wörld!  ", "hello world")]
        public void StringTransforms(string fn, string input, string expected) => Assert.Equal(expected, Fn[fn](input));

        /// <summary>
        /// The name is the part repeated the given number of times. 248 "x" characters are expected
        /// to pass and 249 to fail, which tests the length limit at its edge. An empty name, a
        /// slash and a NUL are all rejected.
        /// </summary>
        [Theory]
        [InlineData("x", 248, true)]
        [InlineData("x", 249, false)]
        [InlineData("", 1, false)]
        [InlineData("a/b", 1, false)]
        [InlineData("a\0b", 1, false)]
        public void IsValidFilename(string part, int repeat, bool ok) =>
            Assert.Equal(ok, string.Concat(Enumerable.Repeat(part, repeat)).IsValidFilename());

        /// <summary>
        /// An ordinary absolute path passes, while an empty path or one containing NUL fails.
        /// </summary>
        [Theory]
        [InlineData("/tmp/dir/file.txt", true)]
        [InlineData("", false)]
        [InlineData("/tmp/a\0b", false)]
        public void IsValidPath(string p, bool ok) => Assert.Equal(ok, p.IsValidPath());

        /// <summary>
        /// Paths are compared after resolving ".." and ignoring a trailing separator, so
        /// "/tmp/y/../x/" equals "/tmp/x". The comparison is case-sensitive here ("/tmp/X"
        /// differs). An empty or null side gives false rather than throwing.
        /// </summary>
        [Theory]
        [InlineData(true, "/tmp/x", "/tmp/y/../x/", true)]
        [InlineData(true, "/tmp/x", "/tmp/X", false)]
        [InlineData(true, "", "/tmp", false)]
        [InlineData(false, "/tmp/a/../f.txt", "/tmp/f.txt", true)]
        [InlineData(false, "/tmp/f.txt", "/tmp/g.txt", false)]
        [InlineData(false, null, "/tmp/f.txt", false)]
        public void SameDirectoriesAndFiles(bool dirs, string a, string b, bool same) =>
            Assert.Equal(same, dirs ? ExtensionMethods.AreDirectoriesTheSame(a, b) : ExtensionMethods.AreFilesTheSame(a, b));

        [Fact]
        public void EnumerateFilesByExtension()
        {
            // Write creates the "sub" folder as needed, so one loop makes files at both levels.
            foreach (var f in new[] { "a.txt", "b.LOG", "c.bin", "sub/d.txt" }) Write(f, "");
            // Cutting off the Dir prefix and sorting keeps the assertions independent of the
            // temporary folder's name and of the order files are listed in.
            string[] Names(IEnumerable<string> files) => files.Select(f => f.Substring(Dir.Length)).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "a.txt" }, Names(ExtensionMethods.EnumerateFiles(Dir, new[] { ".txt" })));
            // Only the top folder is searched by default, and passing true adds sub/d.txt.
            Assert.Equal(new[] { "a.txt", "sub/d.txt" }, Names(ExtensionMethods.EnumerateFiles(Dir, new[] { ".txt" }, true)));
            // Extensions match regardless of case (".log" finds "b.LOG"), and a StringCollection
            // also works as the list. An empty list yields no files rather than all of them.
            Assert.Equal(new[] { "a.txt", "b.LOG" }, Names(ExtensionMethods.EnumerateFiles(Dir, new StringCollection { ".txt", ".log" })));
            Assert.Empty(ExtensionMethods.EnumerateFiles(Dir, new string[0]));
        }

        [Fact]
        public void SettingsBackupAndRestoreRoundTrip()
        {
            var f = Path.Combine(Dir, "settings.bak");
            // The value holds CR, LF and leading spaces, so the round trip shows that line breaks
            // and whitespace survive the backup file.
            var s = new TestSettings { Name = "Anna\r\n\n  Karenina", Count = 7 };
            Assert.True(s.BackupSettings(f));
            // With the file already present, the call with false as its second argument returns
            // false.
            Assert.False(s.BackupSettings(f, false));
            // Starting from different values makes the restore visible in the check below.
            var r = new TestSettings { Name = "x", Count = 0 };
            Assert.True(r.RestoreSettings(f, false));
            Assert.Equal(("Anna\r\n\n  Karenina", 7), (r.Name, r.Count));
            // A missing backup file makes the restore return false instead of throwing.
            Assert.False(r.RestoreSettings(Path.Combine(Dir, "missing"), false));
        }

        [Fact]
        public void RegexCapturesCollectsAllGroupsOfAllMatches()
        {
            // The groups of every match are flattened in order. Two groups over two matches give
            // A, 1, b, 22, so the count is 4 and index 2 is "b".
            var rc = new RegexCaptures(@"(\w+)=(\d+)", "A=1, b=22");
            Assert.True(rc.IsMatched);
            Assert.Equal(new[] { "A", "1", "b", "22" }, rc);
            Assert.Equal((4, "b"), (rc.NrOfCaptures, rc[2]));
            Assert.Throws<IndexOutOfRangeException>(() => rc[4]);
            // Matching new input replaces the earlier result. With no match the call returns null
            // and the list is empty, while the count and the indexer throw CyvaRiaException rather
            // than giving 0.
            Assert.Null(rc.Match("nothing"));
            Assert.False(rc.IsMatched);
            Assert.Empty(rc);
            Assert.Throws<CyvaRiaException>(() => rc.NrOfCaptures);
            Assert.Throws<CyvaRiaException>(() => rc[0]);
        }

        [Fact]
        public void RegexCapturesStaticExtract()
        {
            // Extract returns the first group of each match, and an empty result when nothing
            // matches.
            Assert.Equal(new[] { "x", "y" }, RegexCaptures.Extract(@"<(\w)>", "<x><y>"));
            Assert.Empty(RegexCaptures.Extract(@"<(\w)>", "none"));
            // ExtractOne is case-sensitive unless IgnoreCase is passed, and gives "" on a miss. A
            // pattern without a group returns the whole match, here "42".
            Assert.Equal("B", RegexCaptures.ExtractOne(@"id:(b)", "ID:B", RegexCaptures.IgnoreCase));
            Assert.Equal("", RegexCaptures.ExtractOne(@"id:(b)", "ID:B"));
            Assert.Equal("42", RegexCaptures.ExtractOne(@"\d+", "temp 42"));
        }

        /// <summary>
        /// FromString trims the text, reads a fraction or a decimal, reduces it by the GCD and
        /// keeps the sign on the numerator. For example "0.75" becomes 75/100, which reduces to
        /// 3/4. A whole number gets denominator 1, and empty or unreadable text becomes 0/1 instead
        /// of throwing.
        /// </summary>
        [Theory]
        [InlineData(" 6 / 8 ", "3/4")]
        [InlineData("0.75", "3/4")]
        [InlineData("-6/8", "-3/4")]
        [InlineData("-0.75", "-3/4")]
        [InlineData("5000", "5000/1")]
        [InlineData("", "0/1")]
        [InlineData("abc", "0/1")]
        public void RationalFromStringReduces(string s, string expected) => Assert.Equal(expected, Rational.FromString(s).ToString());

        /// <summary>
        /// 0.25 and -0.5 are written as fractions with spaces around the slash, while 2.5 is
        /// written as a decimal with two places.
        /// </summary>
        [Theory]
        [InlineData(0.25, "1 / 4")]
        [InlineData(-0.5, "-1 / 2")]
        [InlineData(2.5, "2.50")]
        public void RationalAdaptativeFormat(double d, string expected) => Assert.Equal(expected, Rational.AdaptativeFormat(d));

        [Fact]
        public void RationalValues()
        {
            Assert.Equal(0.333, new Rational(1, 3).ToDouble(3));
            Assert.Equal(0.0, new Rational(1, 0).ToDouble());
            Assert.Equal(0.25, Rational.AdaptativeParse("2/8"));
            // Formatting -0.25 and parsing the text back returns the same value.
            Assert.Equal(-0.25, Rational.AdaptativeParse(Rational.AdaptativeFormat(-0.25)));
            // German culture uses a comma as the decimal separator, so this checks that FromString
            // still reads "0.75" with a point. The TestBase constructor sets the invariant culture
            // again for the next test.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("3/4", Rational.FromString("0.75").ToString());
            Assert.Equal(6, Rational.GCD(12, 18));
            // The unsigned constructor reduces 6/8 to 3/4, and the argument to ToString replaces
            // the slash.
            Assert.Equal("3:4", new Rational(6u, 8u).ToString(":"));
        }

        /// <summary>
        /// Holds a field, a property, an array, a DateTime, a dictionary and a self-reference, so
        /// the dumper meets each kind of member. The inner instance's Next stays null.
        /// </summary>
        public class Point
        {
            public int X = 1;
            public string Name { get; set; } = "p";
            public int[] Tags = { 1, 2 };
            public DateTime When = new DateTime(2020, 1, 2, 3, 4, 5);
            public Dictionary<string, int> Map = new Dictionary<string, int> { ["k"] = 5 };
            public Point Next;
        }

        [Fact]
        public void ObjectDumperWritesMembersRecursively()
        {
            var nl = Environment.NewLine;
            var s = ObjectDumper.Dump(new Point { Next = new Point { X = 2 } });
            // The expected pieces fix the format. An array is "[1 2 ] ", with a space after each
            // item, and a dictionary opens with "[[". A DateTime is in sortable form, a nested
            // object starts a "{" line, and the inner Next prints null.
            foreach (var part in new[] { "X = 1", "X = 2", "Name = p", "Tags = [1 2 ] ", "When = 2020-01-02T03:04:05", "Map = [[k = 5] ", "Next = {" + nl, "Next = null" })
                Assert.Contains(part, s);
            // A plain value and null are each wrapped in braces on their own lines.
            Assert.Equal("{" + nl + "5" + nl + "}", ObjectDumper.Dump(5));
            Assert.Equal("{" + nl + "null" + nl + "}", ObjectDumper.Dump(null));
        }

        /// <summary>
        /// Secret is hidden by the ignore attribute, and Code is formatted with "{0:000}" into
        /// "007". Blank and None test how whitespace and null values are filtered.
        /// </summary>
        public class Row
        {
            [PropertiesToCollectionIgnore] public int Secret { get; set; } = 1;
            [PropertiesToCollectionFormat("{0:000}")] public int Code { get; set; } = 7;
            public string Blank { get; set; } = " ";
            public string None { get; set; }
            public string Name { get; set; } = "n";
        }

        [Fact]
        public void PropertiesToCollectionConvert()
        {
            // By default, properties whose value is null or whitespace are left out. Passing false
            // keeps Blank and None, and a null object gives an empty dictionary.
            Assert.Equal(new Dictionary<string, object> { ["Code"] = "007", ["Name"] = "n" }, PropertiesToCollection.Convert(new Row()));
            Assert.Equal(new Dictionary<string, object> { ["Code"] = "007", ["Blank"] = " ", ["None"] = null, ["Name"] = "n" },
                PropertiesToCollection.Convert(new Row(), false));
            Assert.Empty(PropertiesToCollection.Convert(null));
        }

        [Fact]
        public void ObservableStringNotifiesAndConverts()
        {
            // The implicit conversion from string wraps the value. Setting S raises
            // PropertyChanged with the name "S", and ToString returns the current value.
            ObservableString s = "a";
            string changed = null;
            s.PropertyChanged += (o, e) => changed = e.PropertyName;
            s.S = "b";
            Assert.Equal(("S", "b"), (changed, s.ToString()));

            // The collection converts implicitly from a List, an array or a StringCollection, and
            // back to a StringCollection.
            ObservableStringCollection c = new List<string> { "x", "y" };
            Assert.Equal(new[] { "x", "y" }, c.Select(o => o.S));
            c = new[] { "z" };
            Assert.Equal("z", c.Single().S);
            c = new StringCollection { "q", "r" };
            StringCollection back = c;
            Assert.Equal(new[] { "q", "r" }, back.Cast<string>());
            // The cast chooses the List conversion, since a bare null would match several of them.
            // A null list becomes an empty collection.
            c = (List<string>)null;
            Assert.Empty(c);
        }

        [Fact]
        public void LocationDistance()
        {
            var paris = new Location { Latitude = 48.8566, Longitude = 2.3522 };
            var london = new Location { Latitude = 51.5074, Longitude = -0.1278 };
            // DistanceTo returns metres, and these two cities are expected between 343 and 344.5
            // km apart.
            Assert.InRange(paris.DistanceTo(london), 343000, 344500);
            // A null target gives positive infinity, and a clone, even at negative coordinates,
            // gives exactly 0.
            Assert.Equal(double.PositiveInfinity, paris.DistanceTo(null));
            var south = new Location { Latitude = -12, Longitude = -77 };
            Assert.Equal(0, south.DistanceTo(south.Clone()));
        }

        [Fact]
        public void LocationIsCloserThan()
        {
            var paris = new Location { Latitude = 48.8566, Longitude = 2.3522 };
            var london = new Location { Latitude = 51.5074, Longitude = -0.1278 };
            // The limit is in metres, so the same pair is closer than 350000 but not than 300000.
            // A clone is within 1 m, a null target gives false, and a negative limit throws
            // ArgumentException.
            Assert.Equal((true, false), (paris.IsCloserThan(london, 350000), paris.IsCloserThan(london, 300000)));
            Assert.True(paris.IsCloserThan(paris.Clone(), 1));
            Assert.False(paris.IsCloserThan(null, 1));
            Assert.Throws<ArgumentException>(() => paris.IsCloserThan(london, -1));
        }
    }
}
