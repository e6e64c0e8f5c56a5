/*
 * Stores a licensee name in a file as TripleDES-encrypted text plus an MD5 digest, and reads it
 * back. The constructor derives the key from the executable's file name and the IV from the
 * assembly's GuidAttribute. The Name setter writes "<Base64 ciphertext>-<Base64 MD5 of name>". The
 * getter reads the file, and ExtractName decrypts it, checks the digest and applies BlackList and
 * GreyList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace CyvaRia
{
  public class LiteLicense2
  {
    #region Fields

    readonly byte[] key;
    readonly byte[] iv;

    #endregion

    public List<string> BlackList { get; } = new List<string>();
    public List<string> GreyList { get; } = new List<string>();

    public String LicenseFile { get; }
    public string ExePath     { get; }
    /// <summary>
    /// Set only by a successful ExtractName; a rejected or failed read leaves the previous value.
    /// </summary>
    public bool   IsGreyListed { get; private set; }

    /// <summary>
    /// Without exeFile, the entry assembly is used; otherwise the file must exist and is loaded
    /// with Assembly.LoadFile. The license file's directory is created if missing. A missing
    /// GuidAttribute throws InvalidOperationException.
    /// </summary>
    public LiteLicense2(string exeFile = null, string keyFile = null)
    {
      Assembly asm;

      if (string.IsNullOrEmpty(exeFile)) {
        asm     = Assembly.GetEntryAssembly();
        ExePath = asm.Location;
      } else {
        if (!File.Exists(exeFile)) {
          throw new FileNotFoundException($"Can not find {exeFile}");
        }

        ExePath = exeFile;
        asm     = Assembly.LoadFile(ExePath);
      }

      LicenseFile = string.IsNullOrEmpty(keyFile) ? Misc.GetCommonPath("key") : keyFile;
      string licenseDir = Path.GetDirectoryName(LicenseFile);

      if (licenseDir == null) {
        throw new InvalidOperationException($"Invalid license file path: {LicenseFile}");
      }

      if (!Directory.Exists(licenseDir)) {
        Directory.CreateDirectory(licenseDir);
      }

      int keySize;

      // Extracting the 16 bytes guid of the application for the IV
      try {
        object[]        attrArray = asm.GetCustomAttributes(typeof (GuidAttribute), true);
        Guid g = new Guid(((GuidAttribute) attrArray[0]).Value);
        iv = g.ToByteArray();
      } catch {
        throw new InvalidOperationException($"Can not find application GUID in {ExePath}");
      }

      //I did not find a way in c# to determine the actual key size
      using (TripleDESCryptoServiceProvider des3Provider = new TripleDESCryptoServiceProvider()) {
        keySize = des3Provider.KeySize / 8;
      }

      string appName = Path.GetFileNameWithoutExtension(ExePath);

      if (string.IsNullOrEmpty(appName)) {
        throw new InvalidOperationException($"Can not extract filename from {ExePath}");
      }

      // The file name, with a comma appended when the key size is a multiple of its length, is
      // repeated to fill the key. For example, a 24-byte key and the name "App" give "App," cycled
      // six times.
      byte[] tmpKey = new UTF8Encoding().GetBytes($"{appName}{(keySize % appName.Length == 0 ? "," : "")}");

      key = new byte[keySize];

      for (int i = 0; i < key.Length; i += 1) {
        key[i] = tmpKey[i % tmpKey.Length];
      }
    }

    static string CalcMD5(String input)
    {
      using (MD5 md5 = MD5.Create()) {
        return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
      }
    }

    public string ExtractName(string cont)
    {
      if (string.IsNullOrEmpty(cont)) {
        return "";
      }

      try {
        // Base64 never contains '-', so the first '-' separates the ciphertext from the digest.
        int md5Sep = cont.IndexOf("-", StringComparison.Ordinal);

        if (md5Sep == -1) {
          return "";
        }

        /*
         * https://msdn.microsoft.com/en-us/library/system.security.cryptography.cryptostreammode.aspx
         * http://stackoverflow.com/questions/3396157/decoding-an-encrypted-string-with-net
         * http://stackoverflow.com/questions/13425697/padding-is-invalid-and-cannot-be-removed
         */
        MemoryStream mem = new MemoryStream(Convert.FromBase64String(cont.Substring(0, md5Sep)));

        using (TripleDESCryptoServiceProvider des3Provider = new TripleDESCryptoServiceProvider()) {
          using (CryptoStream cs = new CryptoStream(mem, des3Provider.CreateDecryptor(key, iv), CryptoStreamMode.Read)) {
            // The buffer is as long as the ciphertext, which padding makes longer than the
            // plaintext, so the name ends at the first zero byte.
            byte[] data = new byte[mem.Length];
            cs.Read(data, 0, data.Length);
            string name = Encoding.UTF8.GetString(data);
            int trimInd = name.IndexOf('\0');
            name = name.Substring(0, trimInd);

            // A digest mismatch, a decryption error or bad Base64 all yield an empty string.
            if (CalcMD5(name) != cont.Substring(md5Sep + 1, cont.Length - md5Sep - 1)) {
              return "";
            }

            if (BlackList.Contains(name)) {
              return "";
            }

            IsGreyListed = GreyList.Contains(name);
            return name;
          }
        }
      } catch {
        return "";
      }
    }

    public string Name {
      get {
        string lic;

        try {
          using (StreamReader sr = new StreamReader(LicenseFile)) {
            lic = sr.ReadToEnd();
          }
        } catch {
          return "";
        }

        return ExtractName(lic);
      }

      set {
        MemoryStream mem = new MemoryStream();

        using (TripleDESCryptoServiceProvider des3Provider = new TripleDESCryptoServiceProvider()) {
          using (CryptoStream cs = new CryptoStream(mem, des3Provider.CreateEncryptor(key, iv), CryptoStreamMode.Write)) {
            byte[] nameArray = Encoding.UTF8.GetBytes(value);
            cs.Write(nameArray, 0, nameArray.Length);
            // FlushFinalBlock writes the padded last block before mem.ToArray reads the
            // ciphertext; exceptions here are not caught.
            cs.FlushFinalBlock();
            string encName = Convert.ToBase64String(mem.ToArray());

            using (StreamWriter sw = new StreamWriter(LicenseFile)) {
              sw.Write(encName);
              sw.Write("-");
              sw.Write(CalcMD5(value));
            }
          }
        }
      }
    }

    /// <summary>
    /// Reads and decrypts the license file on every access.
    /// </summary>
    public Boolean IsValid => !string.IsNullOrEmpty(Name);

    /// <summary>
    /// Also returns true when there is no file.
    /// </summary>
    public bool Delete()
    {
      try {
        if (File.Exists(LicenseFile)) {
          File.Delete(LicenseFile);
        }

        return true;
      } catch {
        return false;
      }
    }
  }
}
