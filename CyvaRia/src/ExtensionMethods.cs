/*
 * General helpers: string casing and normalization, StringCollection conversion, saving and
 * reloading SettingsBase values, flattened exception messages, tolerant double comparison and path
 * checks. BackupSettings and RestoreSettings share one file format. Each property is a name line
 * followed by one line of XML from ObjToXml, which XmlToObj reads back. The path comparisons share
 * strCmpOpt, which is case-sensitive only when Misc.IsCaseSensitiveFileSystem is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Regex = System.Text.RegularExpressions.Regex;

namespace CyvaRia
{
  // https://docs.microsoft.com/it-it/dotnet/csharp/programming-guide/statements-expressions-operators/how-to-implement-and-call-a-custom-extension-method
  public static class ExtensionMethods
  {
    /// <summary>
    /// IsValidFilename enforces MaxFilenameLength. MaxPathLength is checked only when GetFullPath
    /// throws SecurityException inside IsValidPath.
    /// </summary>
    public const int MaxFilenameLength = 248;
    public const int MaxPathLength     = 260;

    private static readonly StringComparison strCmpOpt =
      Misc.IsCaseSensitiveFileSystem
        ? StringComparison.Ordinal
        : StringComparison.OrdinalIgnoreCase;

    private static readonly Lazy<Regex> nonWReg =
      new Lazy<Regex>(() => new Regex(@"[^\w\s]", RegexOptions.Compiled));

    private static readonly Lazy<Regex> extraSpaceReg =
      new Lazy<Regex>(() => new Regex(@"\s{2,}", RegexOptions.Compiled));

    /// <summary>
    /// Default tolerance for Equals when no epsilon is passed. It is a public mutable static, so
    /// changing it affects every such call.
    /// </summary>
    public static Double Epsilon = 1e-6;

    #region String

    public static string Capitalize(this string s)
    {
      if (string.IsNullOrEmpty(s)) {
        return s;
      }

      if (s.Length == 1) {
        return s.ToUpper();
      }

      return $"{s.Substring(0, 1).ToUpper()}{s.Substring(1, s.Length - 1).ToLower()}";
    }

    /// <summary>
    /// Lower-cases all but the first character. Each underscore or whitespace followed by a
    /// lower-case letter then becomes that letter upper-cased, so "my_var name" gives "M" +
    /// "yVarName". A separator before a digit or another separator stays.
    /// </summary>
    public static string PascalCase(this string s)
    {
      if (string.IsNullOrEmpty(s)) {
        return s;
      }

      if (s.Length == 1) {
        return s.ToUpper();
      }

      return s.Substring(0, 1).ToUpper() +
             Regex.Replace(s.Substring(1).ToLower(),
               @"[_\s]\p{Ll}", m => m.ToString().Substring(1).ToUpper()
             );
    }

    public static string TitleCase(this string s)
    {
      if (string.IsNullOrEmpty(s)) {
        return s;
      }

      if (s.Length == 1) {
        return s.ToUpper();
      }

      return Regex.Replace(s.ToLower(),
        @"\b\p{Ll}", m => m.ToString().ToUpper()
      );
    }

    public static string RemoveDiacritics(this string s)
    {
      if (string.IsNullOrEmpty(s)) {
        return s;
      }

      // FormD splits an accented letter into its base letter plus combining marks. Dropping the
      // NonSpacingMark characters and recomposing with FormC turns "café" into "cafe".
      string norm = s.Normalize(NormalizationForm.FormD);
      StringBuilder sb = new StringBuilder();

      foreach (char c in norm)
        if (char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) {
          sb.Append(c);
        }

      return sb.ToString().Normalize(NormalizationForm.FormC);
    }

    public static IEnumerable<String> GraphemeClusters(this string s)
    {
      TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(s);

      while (enumerator.MoveNext()) {
        yield return (String) enumerator.Current;
      }
    }

    /// <summary>
    /// The inner Reverse binds to Enumerable.Reverse on the clusters, not to this method. Reversing
    /// whole clusters keeps combining marks on their letters.
    /// </summary>
    public static string Reverse(this string s) =>
      String.Join("", s.GraphemeClusters().Reverse().ToArray());

    /// <summary>
    /// Example: "  Héllo,   World! " is trimmed and its space run collapsed to "Héllo, World!".
    /// Punctuation stripping then gives "Héllo World", accent removal "Hello World", and invariant
    /// lower-casing "hello world".
    /// </summary>
    public static string ReduceText(this string s)
    {
      string rs = extraSpaceReg.Value.Replace(s.Trim(), " ");
      rs = nonWReg.Value.Replace(rs, "").RemoveDiacritics();
      return rs.ToLowerInvariant();
    }

    #endregion

    #region Collections

    public static List<string> ToList(this StringCollection sc)
    {
      List<string> l = new List<string>();

      foreach (string s in sc) {
        l.Add(s);
      }

      return l;
    }

    public static Dictionary<string, string> ToDictionary(this StringCollection sc)
    {
      Dictionary<string, string> d = new Dictionary<string, string>();

      // Dictionary.Add throws ArgumentException when the collection holds the same string twice.
      foreach (string s in sc) {
        d.Add(s, "");
      }

      return d;
    }

    #endregion

    #region Object

    private static string ObjToXml(object o, Type t)
    {
      // The result starts with "<", which is how RestoreSettings tells value lines from name
      // lines.
      XmlSerializer ser            = new XmlSerializer(t);
      using StringWriter sw = new StringWriter();
      
      // One line for each value, as RestoreSettings reads it: no indenting, and the line breaks of
      // a value are written as character references.
      using (XmlWriter xw = XmlWriter.Create(sw, new XmlWriterSettings { NewLineHandling = NewLineHandling.Entitize })) {
        ser.Serialize(xw, o);
      }
      return sw.ToString().Replace("\n", "&#xA;");
    }

    private static object XmlToObj(string xml, Type t)
    {
      XmlSerializer ser            = new XmlSerializer(t);
      using StringReader sr = new StringReader(xml);
      
      return ser.Deserialize(sr);
    }

    /// <summary>
    /// Writes a name line and a value line for each property. With overwrite false, an existing
    /// file is left alone and false is returned. Any exception goes to Alerts.Debug and yields
    /// false.
    /// </summary>
    public static bool BackupSettings(this SettingsBase settings, String path, bool overwrite = true)
    {
      try {
        if (!overwrite && File.Exists(path)) {
          return false;
        }

        using (StreamWriter sw = new StreamWriter(path)) {
          foreach (SettingsProperty sp in settings.Properties) {
            sw.WriteLine(sp.Name);
            sw.WriteLine(ObjToXml(settings[sp.Name], sp.PropertyType));
          }
        }

        return true;
      } catch (Exception xcp) {
        Alerts.Debug(xcp);
        return false;
      }
    }

    /// <summary>
    /// Only properties found both in the file and in settings are assigned; the rest keep their
    /// values. A missing file or any exception returns false, and properties assigned before a
    /// failure stay changed.
    /// </summary>
    public static bool RestoreSettings(this SettingsBase settings, string path,
                                       bool                                saveLoaded = true)
    {
      try {
        if (!File.Exists(path)) {
          return false;
        }

        Dictionary<string, string> dict = new Dictionary<string, string>();

        using (StreamReader sr = new StreamReader(path)) {
          string propName      = null;
          string propTextValue = null;

          while (!sr.EndOfStream) {
            string line = sr.ReadLine();

            // A blank line ends parsing; nothing after it is restored.
            if (string.IsNullOrEmpty(line)) {
              break;
            }

            line = line.Trim();

            // Value lines are joined without a separator, rebuilding XML that spans several lines.
            if (line.StartsWith("<")) {
              if (propTextValue == null) {
                propTextValue = line;
              } else {
                propTextValue += line;
              }
            } else {
              // A name line first stores the value gathered for the previous name. A name with no
              // value lines is dropped, and a repeated name overwrites the earlier value.
              if (propTextValue != null && !string.IsNullOrEmpty(propName)) {
                dict[propName]  = propTextValue;
                propTextValue = null;
              }

              propName = line;
            }
          }

          if (propTextValue != null && !string.IsNullOrEmpty(propName)) {
            dict[propName] = propTextValue;
          }
        }

        foreach (SettingsProperty sp in settings.Properties) {
          if (dict.ContainsKey(sp.Name)) {
            settings[sp.Name] = XmlToObj(dict[sp.Name], sp.PropertyType);
          }
        }

        if (saveLoaded) {
          settings.Save();
        }

        return true;
      } catch (Exception xcp) {
        Alerts.Debug(xcp);
        return false;
      }
    }

    #endregion

    #region Exception

    /// <summary>
    /// Outer messages come first, one per line: outer "A" with inner "B" gives "A", newline, "B",
    /// newline. Without an inner exception, only the bare message is returned.
    /// </summary>
    public static String GetFullMessage(this Exception xcp)
    {
      if (xcp.InnerException == null) {
        return xcp.Message;
      }

      StringBuilder sb = new StringBuilder();
      sb.AppendLine(xcp.Message);
      sb.AppendLine(xcp.InnerException.GetFullMessage());
      return sb.ToString();
    }

    #endregion
    
    #region Numeric
    
    /// <summary>
    /// Not an extension method; call it as ExtensionMethods.Equals. The test is strict, so with the
    /// default 1e-6, 1.0 equals 1.0000005 but 0 does not equal 1e-6.
    /// </summary>
    public static bool Equals(double d1, double d2, double? epsilon = null)
    {
      return Math.Abs(d1 - d2) < (epsilon ?? Epsilon);
    }

    #endregion

    #region Path

    public static IEnumerable<string> EnumerateFiles(string dir, IEnumerable extensions, bool recursive = false)
    {
      return EnumerateFiles(dir, extensions.OfType<string>(), recursive);
    }
    
    /// <summary>
    /// Extensions need their leading dot. A single extension becomes a pattern such as "*.txt",
    /// while several are compared case-insensitively with Path.GetExtension, which keeps the dot.
    /// No extensions yields nothing, and as an iterator the method touches the disk only once
    /// enumerated.
    /// </summary>
    public static IEnumerable<string> EnumerateFiles(string dir, IEnumerable<string> extensions, bool recursive = false)
    {
      string[] extArray = extensions as string[] ?? extensions.ToArray();

      if (extArray.Length == 0) {
        yield break;
      }

      if (extArray.Length == 1) {
        const string searchPattern = "*";
        string       extPattern    = $"{searchPattern}{extArray[0]}";

        var gen = Directory.EnumerateFiles(dir, extPattern,
          recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly
        );

        foreach (string file in gen) {
          yield return file;
        }
      } else {
        var gen = Directory.EnumerateFiles(dir, "*.*",
          recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly
        );

        foreach (string file in gen) {
          if (extArray.Any(x => x.Equals(Path.GetExtension(file), StringComparison.OrdinalIgnoreCase))) {
            yield return file;
          }
        }
      }
    }

    public static bool IsValidFilename(this string f)
    {
      if (string.IsNullOrEmpty(f) || f.Length > MaxFilenameLength) {
        return false;
      }

      if (f.Contains(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture))) {
        return false;
      }

      return !Path.GetInvalidFileNameChars().Any(x => f.Contains(x.ToString(CultureInfo.InvariantCulture)));
    }

    // https://docs.microsoft.com/en-us/windows/desktop/FileIO/naming-a-file
    public static bool IsValidPath(this string p)
    {
      if (string.IsNullOrEmpty(p)) {
        return false;
      }

      try {
        p = Path.GetFullPath(p);
      } catch (SecurityException) {
        if (p.Length > MaxPathLength) {
          return false;
        }

        if (Path.GetInvalidPathChars().Any(x => p.Contains(x.ToString(CultureInfo.InvariantCulture)))) {
          return false;
        }

        if (!Regex.IsMatch(p, "^[a-z]:", RegexOptions.IgnoreCase) && !p.StartsWith(@"\\")) {
          return false;
        }
      } catch {
        return false;
      }

      // Drops the two-character prefix, such as "C:" or "\\". Each non-empty segment must then
      // pass IsValidFilename, so "C:\temp\a.txt" leaves "temp" and "a.txt".
      p = p.Remove(0, 2);
      return p.Split(new[] {Path.DirectorySeparatorChar}, StringSplitOptions.RemoveEmptyEntries).All(IsValidFilename);
    }

    /// <summary>
    /// Compares full path strings without checking that they exist. Appending a separator makes
    /// "C:\a" and "C:\a\" match. Exceptions from GetFullPath reach the caller.
    /// </summary>
    public static bool AreDirectoriesTheSame(string d1, string d2)
    {
      if (string.IsNullOrEmpty(d1) || string.IsNullOrEmpty(d2)) {
        return false;
      }

      d1 = Path.GetFullPath(d1);
      d2 = Path.GetFullPath(d2);

      if (!d1.EndsWith(Path.DirectorySeparatorChar.ToString())) {
        d1 += Path.DirectorySeparatorChar;
      }

      if (!d2.EndsWith(Path.DirectorySeparatorChar.ToString())) {
        d2 += Path.DirectorySeparatorChar;
      }

      return d1.Equals(d2, strCmpOpt);
    }

    public static bool AreFilesTheSame(string f1, string f2)
    {
      if (string.IsNullOrEmpty(f1) || string.IsNullOrEmpty(f2)) {
        return false;
      }

      f1 = Path.GetFullPath(f1);
      f2 = Path.GetFullPath(f2);
      return f1.Equals(f2, strCmpOpt);
    }

    /// <summary>
    /// Checks dir, then each parent in turn: for "C:\a\b\c" where only "C:\a" exists, it returns
    /// "C:\a". Empty input or no existing parent gives the first logical drive, and any exception
    /// gives an empty string.
    /// </summary>
    public static string TryFindFirstExistingParent(string dir)
    {
      try {
        string rootDir = Directory.GetLogicalDrives().First();

        if (string.IsNullOrEmpty(dir)) {
          return rootDir;
        }
        
        if (Directory.Exists(dir)) {
          return dir;
        }
        
        string p = dir;

        while (!string.IsNullOrEmpty(p = Path.GetDirectoryName(p))) {
          if (Directory.Exists(p)) {
            return p;
          }
        }

        return rootDir;
      } catch {
        return "";
      }
    }

    #endregion
  }
}
