/*
 * Loads a table of key/value strings for one language from a text file named after the executable
 * and a two-letter code, and looks up text by key. Setting Language or LanguageFilesDirectory goes
 * through SetLang, which picks the language, falls back to the UI culture or DefaultLang when the
 * file is missing, and then calls Load to refill the table. The indexer returns the key itself for
 * unknown keys, so untranslated text still shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CyvaRia
{
    public class LangStringTable
    {
        public const string DefaultLang = "en";

        private string language;
        private string path;

        private string languageFilesDirectory;

        private readonly Dictionary<string, string> table = new Dictionary<string, string>();

        /// <summary>
        /// Splits a line at its first '=' into a trimmed key without '=' and a trimmed, non-empty
        /// value that may contain '='; e.g. '  title = A = B ' gives key 'title' and value 'A = B',
        /// while 'title =' does not match.
        /// </summary>
        private readonly RegexCaptures rc = new RegexCaptures(@"^\s*([^=]*[^\s=])\s*=\s*(.*[^\s])\s*$", RegexOptions.None);

        public string Language
        {
            get { return language; }
            set { SetLang(value); }
        }

        public string LanguageFilesDirectory
        {
            get { return languageFilesDirectory; }
            set
            {
                languageFilesDirectory = value;
                // Reloads the current language from the new directory, so it may switch language,
                // or throw if the default file is missing there.
                SetLang(language);
            }
        }

        public bool AlertOnMissingKeys { get; set; }

        public LangStringTable(string lang = null, string dir = null)
        {
            AlertOnMissingKeys = false;
            languageFilesDirectory = string.IsNullOrEmpty(dir) ? Path.Combine(Misc.ExeDirectory, "lang") : dir;
            SetLang(lang);
        }

        private string BuildFilePath(string lang)
        {
            // e.g. executable 'Tool' and code 'de' give 'Tool.de.txt' inside the language
            // directory.
            return Path.Combine(LanguageFilesDirectory, string.Format("{0}.{1}.txt", Misc.ExeName, lang));
        }

        private void SetLang(string lang)
        {
            if (string.IsNullOrEmpty(lang))
            {
                language = File.Exists(BuildFilePath(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName))
                    ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
                    : DefaultLang;
            }
            else
            {
                if (lang.Length != 2)
                    throw new ArgumentException("Language must be the TwoLetterISOLanguageName");
                // Lowercased after the length check, so 'DE' loads the same file as 'de'.
                language = lang.ToLower();
            }

            path = BuildFilePath(language);

            if (!File.Exists(path))
            {
                // Only a missing default file is fatal; any other missing file warns and retries
                // with null, which ends at the UI culture's existing file or DefaultLang, so at
                // most one more call follows.
                if (language == DefaultLang)
                    throw new FileNotFoundException("Can not found language file: ", path);

                Alerts.Warning(string.Format("Can not find language file: {0}, try to load default language", path));
                SetLang(null);
                return;
            }

            Load();
        }

        private void Load()
        {
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(path);
                // Cleared only after the file opened, so a file that cannot be opened leaves the
                // previous table; a read error midway leaves a partial one.
                table.Clear();
                string txt;
                while ((txt = sr.ReadLine()) != null)
                {
                    rc.Match(txt);
                    // Lines that don't match and keys starting with '#' are skipped; a repeated
                    // key keeps its last value.
                    if (!rc.IsMatched || rc[0].StartsWith("#")) continue;
                    table[rc[0]] = rc[1];
                }
            }
            catch (Exception e)
            {
                Alerts.Error(e);
            }
            finally
            {
                sr?.Close();
            }
        }

        public string this[string index]
        {
            get
            {
                if (table.ContainsKey(index))
                    return table[index];
                if (AlertOnMissingKeys)
                    Alerts.Warning("Key missing " + index);
                return index;
            }
        }

        public List<Language> GetAvailableLanguages()
        {
            var ret = new List<Language>();
            var langRx = new RegexCaptures(string.Format(@"{0}\.(\w{{2}})\.txt", Misc.ExeName), RegexOptions.IgnoreCase);
            var allLangs = CultureInfo.GetCultures(CultureTypes.NeutralCultures);

            // A file counts only if its name holds the executable name, a dot, two word characters
            // and '.txt', and its code matches a neutral culture.
            foreach (var fp in Directory.EnumerateFiles(languageFilesDirectory))
            {
                langRx.Match(Path.GetFileName(fp));
                if (!langRx.IsMatched) continue;

                var langCode = langRx[0].ToLower();
                var ci = allLangs.FirstOrDefault(x => x.TwoLetterISOLanguageName == langCode);
                if (ci != null)
                    ret.Add(new Language {Code = langCode, Name = ci.EnglishName, NativeName = ci.NativeName});
            }
            return ret;
        }


        /// <summary>
        /// Checks the loaded table only, without the missing-key warning.
        /// </summary>
        public bool Exists(string index)
        {
            return table.ContainsKey(index);
        }
    }
}
