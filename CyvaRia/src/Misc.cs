/*
 * Static helpers describing the running application through its entry assembly: paths, names,
 * version data, culture details, IDE detection, the settings file location and a WMI hardware
 * summary. The assembly is looked up once and cached in asm; most properties recompute from it on
 * each access. Per-user and machine-wide paths are composed as special folder, then
 * TxtCompanyName, then ProjectName, which defaults to ExeName.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;

namespace CyvaRia
{
    public static class Misc
    {
        private static Assembly asm = null;
        private static Assembly Asm
        {
            get
            {
                // Cached after the first lookup; with no entry assembly, every access throws
                // CyvaRiaException.
                if (asm == null)
                    asm = Assembly.GetEntryAssembly();

                if (asm == null)
                    throw new CyvaRiaException("Can not load the entry assembly");

                return asm;
            }
        }

        /// <summary>
        /// These fields are captured once at class initialization, so later culture changes,
        /// including through CurrentCultureName, leave them unchanged.
        /// </summary>
        public static readonly string DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        public static readonly string GroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;

        public static readonly string InstalledLanguage = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
        public static readonly string CurrentLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
        public static readonly CultureInfo CurrentCulture = Thread.CurrentThread.CurrentUICulture;
        private static string projectName = "";
        private static bool? isCaseSensitiveFileSystem = null;

        public static string ProjectName
        {
            get
            {
                // Null or empty falls back to ExeName on each read until a non-empty name is set.
                if (string.IsNullOrEmpty(projectName))
                    projectName = ExeName;
                return projectName;
            }
            set { projectName = value; }
        }
        public static string ExePath { get { return Asm.Location; } }
        public static string ExeName { get { return Path.GetFileNameWithoutExtension(Asm.Location); } }
        /// <summary>
        /// Ends with a directory separator, unlike Path.GetDirectoryName.
        /// </summary>
        public static string ExeDirectory { get { return Path.GetDirectoryName(Asm.Location) + Path.DirectorySeparatorChar; } }
        public static string ProductName { get { return FileVersionInfo.GetVersionInfo(Asm.Location).ProductName; } }
        public static Version AppVersion { get { return Asm.GetName().Version; } }
        /// <summary>
        /// Null when the entry assembly has no GuidAttribute.
        /// </summary>
        public static Guid? AppGuid { get { var a = Asm.GetCustomAttributes(typeof(GuidAttribute), true); return a.Length > 0 ? new Guid(((GuidAttribute)a[0]).Value) : (Guid?)null; } }
        public static string RuntimeVersion { get { return Asm.ImageRuntimeVersion; } }
        public static string CommonDirectory { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + TxtCompanyName + Path.DirectorySeparatorChar + ProjectName + Path.DirectorySeparatorChar; } }
        public static string UserDirectory { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + TxtCompanyName + Path.DirectorySeparatorChar + ProjectName + Path.DirectorySeparatorChar; } }
        /// <summary>
        /// e.g. ProjectName 'Tool' and ext 'key' give the roaming app data folder, then the company
        /// folder, then 'Tool\\Tool.key'; GetCommonPath builds the same under the machine-wide
        /// folder.
        /// </summary>
        public static string GetUserPath(string ext) { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + TxtCompanyName + Path.DirectorySeparatorChar + ProjectName + Path.DirectorySeparatorChar + ProjectName + "." + ext; }
        public static string GetCommonPath(string ext) { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + TxtCompanyName + Path.DirectorySeparatorChar + ProjectName + Path.DirectorySeparatorChar + ProjectName + "." + ext; }
        /// <summary>
        /// Swaps the executable's extension, e.g. Tool.exe with 'cfg' becomes Tool.cfg in the same
        /// folder.
        /// </summary>
        public static string GetSysPath(string ext) { return Path.ChangeExtension(Asm.Location, "." + ext); }

        public static string CreateTempDir()
        {
            string temppath;
            do
            {
                // Retries random names until one is unused, then creates it; the path returned
                // ends with a separator.
                temppath = Path.GetTempPath() + Path.DirectorySeparatorChar + Path.GetRandomFileName() + Path.DirectorySeparatorChar;
            } while (Directory.Exists(temppath));
            Directory.CreateDirectory(temppath);
            return temppath;
        }

        /// <summary>
        /// Keeps only word characters, '-', '_' and '.', so the company name fits in a path; e.g.
        /// 'My Co, Ltd' becomes 'MyCoLtd'.
        /// </summary>
        public static string TxtCompanyName { get { return Regex.Replace(FileVersionInfo.GetVersionInfo(Asm.Location).CompanyName, @"[^\w\-_\.]", "", RegexOptions.IgnoreCase); } }
        /// <summary>
        /// Counts the version's Build as days and Revision as two-second steps after a fixed base
        /// date; e.g. Build 100 and Revision 1800 add 100 days and one hour.
        /// </summary>
        public static DateTime BuildDate { get { var ver = AppVersion; return new DateTime(2000, 1, 1).AddDays(ver.Build).AddSeconds(ver.Revision * 2); } }

        public static string AppAboutTxt { get { var fvi = FileVersionInfo.GetVersionInfo(Asm.Location); return string.Format("{0} {1} ({2}) - {3}{4}{5}", fvi.ProductName, fvi.ProductVersion, AppVersion, BuildDate.ToShortDateString(), Environment.NewLine, fvi.LegalCopyright); } }

        public static string DetectConfPath(bool acceptMissingConfFile = false)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TxtCompanyName);
            if (!Directory.Exists(path)) return "";
            // Needs exactly one '<exe>.exe_StrongName_*' folder under LocalApplicationData and the
            // company name, then a folder named for the full AppVersion, then user.config; any
            // other outcome returns an empty string.
            var dirs = Directory.GetDirectories(path, ExeName + ".exe_StrongName_*");
            if (dirs.Length != 1) return "";
            var versionDir = Path.Combine(dirs[0], AppVersion.ToString());
            if (!Directory.Exists(versionDir)) return "";
            var ret = Path.Combine(versionDir, "user.config");
            // With acceptMissingConfFile, the path is returned even if the file does not exist
            // yet.
            return (acceptMissingConfFile || File.Exists(ret)) ? ret : "";
        }

        public static string CurrentCultureName
        {
            get { return Thread.CurrentThread.CurrentUICulture.Name; }
            set { Thread.CurrentThread.CurrentUICulture = new CultureInfo(value); }
        }

        /// <summary>
        /// Builds a new array on each access; codes may repeat because several cultures share one
        /// two-letter name.
        /// </summary>
        public static Language[] InstalledLanguages => CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures).Select(x => new Language
        {
            Code = x.TwoLetterISOLanguageName,
            Name = x.EnglishName,
            NativeName = x.NativeName
        }).ToArray();

        public static bool IsExecutedByIde
        {
            get
            {
                string procName;
                using (var curProc = Process.GetCurrentProcess())
                    procName = curProc.ProcessName;
                // Compares the process name, ignoring case, against three IDE and designer process
                // names.
                return string.Equals(procName, "devenv", StringComparison.OrdinalIgnoreCase)
                       || string.Equals(procName, "WDExpress", StringComparison.OrdinalIgnoreCase)
                       || string.Equals(procName, "XDesProc", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool IsStartedInIde {
            get
            {
                using (var curProc = Process.GetCurrentProcess())
                    return curProc.ProcessName.ToUpperInvariant().EndsWith(".VSHOST");
            }
        }

        public static bool IsCaseSensitiveFileSystem
        {
            get
            {
                // Decided once from the OS platform alone: Unix and MacOSX count as
                // case-sensitive, all others not; the file system itself is not probed.
                if (!isCaseSensitiveFileSystem.HasValue)
                {
                    PlatformID osPlatform = Environment.OSVersion.Platform;
                    if (osPlatform == PlatformID.Unix || osPlatform == PlatformID.MacOSX)
                        isCaseSensitiveFileSystem = true;
                    else
                        isCaseSensitiveFileSystem = false;
                }
                return isCaseSensitiveFileSystem.Value;
            }
        }

        /// <summary>
        /// WMI class names mapped to the properties SysInfo reports for each.
        /// </summary>
        static readonly Dictionary<string, List<string>> fields = new Dictionary<string, List<string>>
        {
            { "Win32_DiskDrive", new List<string>() { "DeviceID", "Model", "Size" } },
            { "Win32_OperatingSystem", new List<string>() { "BuildNumber", "Caption", "OSArchitecture", "TotalVisibleMemorySize" } },
            { "Win32_Processor", new List<string>() { "Manufacturer", "MaxClockSpeed", "Name", "NumberOfCores", "NumberOfLogicalProcessors" } }
        };

        public static string SysInfo
        {
            get
            {
                var ret = new StringBuilder();

                try
                {
                    foreach (var field in fields.Keys)
                    {
                        // Every instance of a class is read, so several disks or processors each
                        // add their own lines.
                        using (var searcher = new ManagementObjectSearcher("SELECT * FROM " + field))
                        {
                            foreach (var item in searcher.Get())
                            {
                                foreach (var prop in item.Properties)
                                {
                                    // Only listed properties are written, one 'Name: Value' line
                                    // each.
                                    if (fields[field].Contains(prop.Name))
                                        ret.AppendFormat("{0}: {1}{2}", prop.Name, prop.Value, Environment.NewLine);
                                }
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    // Any failure stops the scan, but lines gathered so far are still returned.
                    Alerts.Debug(x);
                }

                return ret.ToString();
            }
        }
    }
}
