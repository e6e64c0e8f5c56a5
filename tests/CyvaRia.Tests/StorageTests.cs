/*
 * Tests History, a capped list ordered by last access and saved as XML; HistoryWalker, a cursor
 * over it; SettingsHandler, which saves and loads a settings object as XML; and LangStringTable,
 * which reads key = value language files named after the test assembly plus a language code.
 * History orders values by access time, so Make sleeps between adds to keep the times distinct.
 * Tests that set the culture restore it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace CyvaRia.Tests
{
    /// <summary>
    /// Settings type whose defaults appear when no settings file exists yet.
    /// </summary>
    public class Cfg
    {
        public string Host { get; set; } = "localhost";
        public int Port { get; set; } = 80;
    }

    public class StorageTests : TestBase
    {
        History Make(params string[] values)
        {
            var h = new History(Path.Combine(Dir, "h.xml"), 3);
            foreach (var v in values) { h.Add(v); Thread.Sleep(5); } // distinct access times
            return h;
        }

        [Fact]
        public void HistoryAddAndTouchOrderNewestFirst()
        {
            var h = Make("a", "b", "c");
            Assert.Equal(new[] { "c", "b", "a" }, h.GetValues());
            // Newest is the value added or touched last, and Oldest the one touched longest ago.
            Assert.Equal(("c", "a"), (h.Newest(), h.Oldest()));
            Assert.True(h.Touch("a"));
            Assert.False(h.Touch("zz"));
            Thread.Sleep(5);
            h.Add("b"); // a known value is touched, not added twice
            // Touching a and then re-adding b moved both to the front in that order, leaving c
            // last.
            Assert.Equal(new[] { "b", "a", "c" }, h.GetValues());
        }

        [Fact]
        public void HistoryMaxSizeDropsTheOldest()
        {
            var h = Make("a", "b", "c", "d");
            // A capacity of 3 drops a, the oldest. Lowering MaxSize to 1 trims the list at once
            // down to the newest value.
            Assert.Equal(new[] { "d", "c", "b" }, h.GetValues());
            h.MaxSize = 1;
            Assert.Equal(new[] { "d" }, h.GetValues());
        }

        [Fact]
        public void HistoryRemoveClearAndChangeEvents()
        {
            var h = Make("a", "b");
            var n = 0;
            h.OnHistoryChanged += () => n++;
            // Removing an unknown value raises no event, so n counts only a's removal. AddRange
            // then raises one event for two values, and Clear raises one more.
            h.Remove("zz");
            h.Remove("a");
            Assert.Equal((1, false, 1), (n, h.Contains("a"), h.Size));
            h.AddRange(new[] { "x", "y" });
            Assert.Equal((2, 3), (n, h.Size));
            h.Clear();
            Assert.Equal((3, 0), (n, h.Size));
        }

        [Fact]
        public void HistorySaveLoadRoundTrip()
        {
            var h = Make("a", "b", "c");
            var f = Path.Combine(Dir, "sub", "hist.xml");
            // Save succeeds even though the "sub" folder did not exist beforehand.
            Assert.True(h.Save(f));
            var l = History.Load(f);
            Assert.Equal(h.GetValues(), l.GetValues());
            // Load restores the capacity and remembers the file path.
            Assert.Equal((3, f), (l.MaxSize, l.Path));
            // A missing file gives an empty history bound to that path, not an exception.
            var none = History.Load(Path.Combine(Dir, "none.xml"));
            Assert.Equal((0, Path.Combine(Dir, "none.xml")), (none.Size, none.Path));
        }

        [Fact]
        public void HistoryWalkerGoesFromNewestToOldest()
        {
            var h = Make("a", "b", "c");
            var w = new HistoryWalker(h);
            var seen = new List<string>();
            while (w.MoveNext()) seen.Add(w.Current);
            Assert.Equal(new[] { "c", "b", "a" }, seen);
            Assert.True(w.CurrentIsTheOldest);
            // MoveToNewer steps back from the oldest value to b.
            Assert.True(w.MoveToNewer());
            Assert.Equal("b", w.Current);
            h.Add("d"); // a change resets the walker
            // After the reset, Current throws until the walker is moved again.
            Assert.Throws<InvalidOperationException>(() => w.Current);
            w.Dispose();
            // A fresh enumerator starts at the new newest value, d.
            var e = h.GetEnumerator();
            Assert.True(e.MoveNext());
            Assert.Equal("d", e.Current);
        }

        [Fact]
        public void SettingsHandlerSaveAndLoad()
        {
            var f = Path.Combine(Dir, "cfg", "app.xml");
            // Passing true requires the file to exist. Without it, defaults are used, and Save
            // creates the missing "cfg" folder.
            Assert.Throws<FileNotFoundException>(() => new SettingsHandler<Cfg>(f, true));
            var h = new SettingsHandler<Cfg>(f);
            Assert.Equal("localhost", h.Settings.Host);
            h.Settings.Port = 8080;
            h.Save();
            Assert.Equal(8080, new SettingsHandler<Cfg>(f, true).Settings.Port);
        }

        void LangFiles(bool italian = true)
        {
            // Of these lines, only hello and bye become keys, with spaces trimmed; the commented
            // line and the line without '=' are ignored.
            Write("CyvaRia.Tests.en.txt", "# comment\nhello = Hello\n  bye=Good bye  \n#hidden = x\nno separator\n");
            if (italian) Write("CyvaRia.Tests.it.txt", "hello = Ciao\n");
        }

        [Fact]
        public void LangStringTableReadsLanguageFiles()
        {
            LangFiles();
            // The code is lowercased, so "IT" selects the it file.
            var t = new LangStringTable("IT", Dir);
            Assert.Equal(("it", "Ciao"), (t.Language, t["hello"]));
            t.Language = "en";
            Assert.Equal(("Hello", "Good bye"), (t["hello"], t["bye"]));
            Assert.False(t.Exists("#hidden") || t.Exists("no separator"));
            // Available languages are the codes of the language files that exist.
            Assert.Equal(new[] { "en", "it" }, t.GetAvailableLanguages().Select(l => l.Code).OrderBy(c => c));
            Assert.Empty(Shown);
        }

        [Fact]
        public void LangStringTableDefaultLanguage()
        {
            LangFiles();
            var ui = Misc.CurrentCultureName;
            try
            {
                Misc.CurrentCultureName = "it-IT";
                // With no language given, the culture's two-letter code is used when a file for it
                // exists; otherwise English is chosen without an alert.
                Assert.Equal("it", new LangStringTable(null, Dir).Language);
                Misc.CurrentCultureName = "de-DE";
                Assert.Equal("en", new LangStringTable(null, Dir).Language);
                Assert.Empty(Shown);
                // An explicit language that has no file falls back to English and shows exactly
                // one warning.
                Assert.Equal("en", new LangStringTable("fr", Dir).Language);
                Assert.Equal(AlertTypes.WARNING, Shown.Single().type);
            }
            finally { Misc.CurrentCultureName = ui; }
        }

        [Fact]
        public void LangStringTableMissingKeyReturnsTheKey()
        {
            LangFiles(false);
            var t = new LangStringTable("en", Dir);
            // A missing key returns the key itself; a warning appears only once AlertOnMissingKeys
            // is set.
            Assert.Equal("nope", t["nope"]);
            Assert.Empty(Shown);
            t.AlertOnMissingKeys = true;
            Assert.Equal("nope", t["nope"]);
            Assert.Equal(("Key missing nope", AlertTypes.WARNING), (Shown.Single().text, Shown.Single().type));
        }

        [Fact]
        public void LangStringTableErrors()
        {
            // With no language files at all, construction throws FileNotFoundException, and the
            // three-letter code "eng" throws ArgumentException.
            Assert.Throws<FileNotFoundException>(() => new LangStringTable("en", Dir));
            Assert.Throws<ArgumentException>(() => new LangStringTable("eng", Dir));
        }
    }
}
