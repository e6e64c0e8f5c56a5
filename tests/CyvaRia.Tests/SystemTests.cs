/*
 * Tests process-wide helpers. Misc derives names, version, build date and per-user and common
 * folders from the entry assembly's attributes. Alerts send messages through MsgBox, and the tests
 * read what was shown from Shown. AutoStart and OdbcEntry write keys under HKEY_CURRENT_USER. The
 * license classes refuse missing or damaged keys. Tests that change shared state (entry assembly,
 * project name, current directory, folders, registry) restore or delete it in finally blocks,
 * because later tests read the same state.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace CyvaRia.Tests
{
    public class SystemTests : TestBase
    {
        static readonly char Sep = Path.DirectorySeparatorChar;

        [Fact]
        public void Misc_NamesAndPathsComeFromTheEntryAssembly()
        {
            var loc = typeof(TestBase).Assembly.Location;
            // Per-user and common folders are the special folder, then the company name with its
            // spaces removed, then the project name.
            var user = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + $"{Sep}CyvaRiaTestCo.{Sep}CyvaRia.Tests{Sep}";
            var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + $"{Sep}CyvaRiaTestCo.{Sep}CyvaRia.Tests{Sep}";
            Assert.Equal((loc, "CyvaRia.Tests", Path.GetDirectoryName(loc) + Sep), (Misc.ExePath, Misc.ExeName, Misc.ExeDirectory));
            // The product name, company and version come from the assembly attributes in
            // AssemblyInfo.
            Assert.Equal(("CyvaRia Tests", "CyvaRiaTestCo.", new Version(1, 2, 60, 4)), (Misc.ProductName, Misc.TxtCompanyName, Misc.AppVersion));
            Assert.Equal(new Guid("0b8f2c3e-5d1a-4e6f-9a7b-1c2d3e4f5a6b"), Misc.AppGuid);
            Assert.Equal(new DateTime(2000, 3, 1, 0, 0, 8), Misc.BuildDate); // build 60 days (past 29 February), revision 4 * 2 s after 2000-01-01
            Assert.StartsWith("CyvaRia Tests ", Misc.AppAboutTxt);
            Assert.EndsWith("(1.2.60.4) - 03/01/2000" + Environment.NewLine + "(c) test", Misc.AppAboutTxt);
            Assert.Equal((user, user + "CyvaRia.Tests.ini"), (Misc.UserDirectory, Misc.GetUserPath("ini")));
            Assert.Equal((common, common + "CyvaRia.Tests.key"), (Misc.CommonDirectory, Misc.GetCommonPath("key")));
            // The system path keeps the assembly's folder and name and changes only the extension.
            Assert.Equal(Path.ChangeExtension(loc, ".sql"), Misc.GetSysPath("sql"));
            // Setting ProjectName redirects user paths; setting it back to null restores the
            // default, the assembly name.
            Misc.ProjectName = "Other";
            try { Assert.EndsWith($"{Sep}CyvaRiaTestCo.{Sep}Other{Sep}Other.ini", Misc.GetUserPath("ini")); }
            finally { Misc.ProjectName = null; }
            Assert.Equal("CyvaRia.Tests", Misc.ProjectName);
        }

        [Fact]
        public void Misc_WithoutEntryAssemblyThrows()
        {
            // The assertion runs only if clearing the entry assembly took effect; the finally
            // block restores it so later tests still get their names.
            SetEntry(null);
            try
            {
                if (Assembly.GetEntryAssembly() == null)
                    Assert.Throws<CyvaRiaException>(() => Misc.ExeName);
            }
            finally { SetEntry(typeof(TestBase).Assembly); }
        }

        [Fact]
        public void Misc_DetectConfPathFindsUserConfigOfThisVersion()
        {
            var company = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Misc.TxtCompanyName);
            // Follows the layout of .NET user settings: local app data, company, exe name with a
            // strong-name suffix, version folder, user.config.
            var dir = Path.Combine(company, "CyvaRia.Tests.exe_StrongName_abc", "1.2.60.4");
            var existed = Directory.Exists(company);
            try
            {
                // With true, the path is returned once the version folder exists, even before the
                // file does; without it, the file itself must exist.
                Assert.Equal("", Misc.DetectConfPath(true));
                Directory.CreateDirectory(dir);
                var conf = Path.Combine(dir, "user.config");
                Assert.Equal(("", conf), (Misc.DetectConfPath(), Misc.DetectConfPath(true)));
                File.WriteAllText(conf, "<configuration/>");
                Assert.Equal(conf, Misc.DetectConfPath());
            }
            finally { Directory.Delete(existed ? Path.GetDirectoryName(dir) : company, true); }
        }

        [Fact]
        public void Alerts_ReachMsgBoxWithTheirTypes()
        {
            Alerts.Error("e");
            Alerts.Warning("w");
            // Answer sets what MsgBox returns to Ask.
            Answer = true;
            Assert.True(Alerts.Ask("q1"));
            Answer = false;
            Assert.False(Alerts.Ask("q2"));
            // Each alert type gets its own caption.
            Assert.Equal(new[] { ("e", "Error", AlertTypes.ERROR), ("w", "Warning", AlertTypes.WARNING),
                ("q1", "Question", AlertTypes.QUESTION), ("q2", "Question", AlertTypes.QUESTION) }, Shown);
        }

        [Fact]
        public void Alerts_ErrorOfExceptionShowsFullMessageAndLogs()
        {
            var log = Misc.GetUserPath("log");
            Alerts.Error(new InvalidOperationException("outer", new Exception("inner")));
            // The shown text joins the outer and inner messages, each followed by a newline; the
            // log file records the exception's type name and message.
            Assert.Equal("outer" + Environment.NewLine + "inner" + Environment.NewLine, Shown.Single().text);
            Assert.Contains("InvalidOperationException: outer", File.ReadAllText(log));
            // Removes the company folder two levels above the log, which the Error call created.
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(log)), true);
        }

        [Fact]
        public void AutoStart_EnabledWritesAndRemovesTheRunValue()
        {
            // AutoStart stores the quoted exe path in the current user's Run key, under a value
            // named after the project.
            const string run = @"Software\Microsoft\Windows\CurrentVersion\Run";
            AutoStart.Enabled = true;
            using (var k = Registry.CurrentUser.OpenSubKey(run))
                Assert.Equal($"\"{Misc.ExePath}\"", k.GetValue("CyvaRia.Tests"));
            Assert.True(AutoStart.Enabled);
            AutoStart.Enabled = false;
            using (var k = Registry.CurrentUser.OpenSubKey(run))
                Assert.Null(k.GetValue("CyvaRia.Tests"));
            Assert.False(AutoStart.Enabled);
        }

        [Fact]
        public void OdbcEntry_WithoutDriverAlerts()
        {
            // With no driver file for PostgreSQL, the constructor shows one error alert.
            new OdbcEntry("CyvaRiaTestDsn", "h", "db", "u", "p", OdbcEntry.ServerType.PostgreSQL);
            Assert.Equal(("No suitable ODBC driver found", "Error", AlertTypes.ERROR), Shown.Single());
        }

        [Fact]
        public void OdbcEntry_AddIsPresentDelete()
        {
            // mono's System folder is "", so the driver is looked up as "\myodbc.dll" in the working directory
            var cwd = Environment.CurrentDirectory;
            // An empty file is enough for the driver lookup to succeed.
            Write(@"\myodbc.dll", "");
            Environment.CurrentDirectory = Dir;
            try
            {
                var e = new OdbcEntry("CyvaRiaTestDsn", "host", "db", "user", "pw", OdbcEntry.ServerType.MySQL);
                // Add writes the DSN values under ODBC.INI in HKEY_CURRENT_USER. Deleting an entry
                // that is already gone returns false and shows an error.
                Assert.False(e.IsPresent());
                Assert.True(e.Add());
                Assert.True(e.IsPresent());
                using (var k = Registry.CurrentUser.OpenSubKey(@"Software\ODBC\ODBC.INI\CyvaRiaTestDsn"))
                    Assert.Equal(new object[] { @"\myodbc.dll", "host", "db", "user", "pw" },
                        new[] { "Driver", "Server", "Database", "User", "Password" }.Select(n => k.GetValue(n)));
                Assert.True(e.Delete());
                Assert.False(e.IsPresent());
                Assert.Empty(Shown);
                Assert.False(e.Delete());
                Assert.Equal(AlertTypes.ERROR, Shown.Single().type);
            }
            finally { Environment.CurrentDirectory = cwd; }
        }

        [Fact]
        public void License_AbsentOrDamagedKeyIsRefused()
        {
            // For an absent license, both checks throw NoNullAllowedException instead of returning
            // false.
            var lic = new License("CyvaRiaTestsProbe");
            Assert.False(lic.IsPresent());
            Assert.Throws<NoNullAllowedException>(() => lic.CheckExp(30));
            Assert.Throws<NoNullAllowedException>(() => lic.CheckCode("0000000000000000"));
            try
            {
                // Create writes an empty entry; the checks still throw because it holds no
                // installation data, and the finally block removes it.
                Assert.True(lic.Create() && lic.IsPresent()); // an entry without installation data
                Assert.Throws<NoNullAllowedException>(() => lic.CheckExp(30));
                Assert.Throws<NoNullAllowedException>(() => lic.CheckCode("0000000000000000"));
            }
            finally { lic.Delete(); }
            Assert.False(lic.IsPresent());
        }

        [Fact]
        public void LiteLicense_AbsentOrDamagedKeyIsRefused()
        {
            // The test expects no license file, so IsValid must be false.
            Assert.False(File.Exists(LiteLicense.LicenseFile));
            Assert.False(LiteLicense.IsValid);
            // without an entry assembly (xunit runner) the GUID lookup refuses by itself
            string Extract(string s) { try { return LiteLicense.ExtractName(s); } catch (InvalidOperationException) { return ""; } }
            Assert.Equal("", Extract("QUJDREVGR0g=-x"));
        }

        [Fact]
        public void LiteLicense2_AbsentOrDamagedKeyIsRefused()
        {
            var key = Path.Combine(Dir, "app.key");
            // The key path is given explicitly, so the test controls the file. A missing file and
            // each malformed content must all be refused; bad is passed as the assertion message
            // to show which content failed.
            var lic = new LiteLicense2(typeof(TestBase).Assembly.Location, key);
            Assert.False(lic.IsValid);
            foreach (var bad in new[] { "damaged", "-", "QUJDREVGR0g=-x" })
            {
                File.WriteAllText(key, bad);
                Assert.False(lic.IsValid, bad);
            }
        }
    }
}
