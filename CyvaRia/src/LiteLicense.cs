/*
 * Stores a licensee name in a file under the machine-wide application data directory and reads it
 * back. The name is encrypted with TripleDES, using a key cycled from the executable name and an
 * IV from the entry assembly's GuidAttribute, then base64-encoded and followed by '-' and the
 * base64 MD5 of the plain name. The Name setter writes this file, the getter reads it through
 * ExtractName, and IsValid reports whether a name came back. Generate builds the same text from an
 * explicit application name and GUID, matching what the setter writes for that executable and
 * GUID.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;

namespace CyvaRia
{
    [Obsolete("Please use LiteLicense2")]
    public static class LiteLicense
    {
        public static readonly string LicenseFile;

        static LiteLicense()
        {
            LicenseFile = Misc.GetCommonPath("key");
        }

        private static Guid AppGuid
        {
            get
            {
                try
                {
                    // Throws InvalidOperationException when there is no entry assembly or it lacks
                    // a GuidAttribute; the GUID's 16 bytes serve as IV.
                    return new Guid(((GuidAttribute)Assembly.GetEntryAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0]).Value);
                }
                catch
                {
                    throw new InvalidOperationException("Can not find application GUID");
                }
            }
        }

        private static byte[] Key
        {
            get
            {
                // The key is designed to never be shorter than the key size on the host system
                int keysize;
                using (var tdes = new TripleDESCryptoServiceProvider())
                {
                    keysize = tdes.KeySize / 8;
                }

                var exe = Misc.ExeName;
                // With 24 key bytes, 'Tool' becomes 'Tool,' and the key reads 'Tool,Tool,...';
                // without the comma an eight-character name would give three identical 8-byte
                // parts, which TripleDES treats as a weak key. An empty name makes the modulo
                // throw.
                var source = new UTF8Encoding().GetBytes(exe + (keysize % exe.Length == 0 ? "," : ""));
                var key = new byte[keysize];
                for (var i = 0; i < key.Length; i++)
                {
                    key[i] = source[i % source.Length];
                }
                return key;
            }
        }
        public static string CalcMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = Encoding.UTF8.GetBytes(input);
                var hash = md5.ComputeHash(bytes);
                // Base64 of the 16-byte MD5 hash of the UTF-8 text.
                return Convert.ToBase64String(hash);
            }
        }

        public static string ExtractName(string cont)
        {
            var guid = AppGuid;
            var iv = guid.ToByteArray();
            try
            {
                // Base64 text holds no '-', so the first dash ends the encrypted part.
                int md5Idx = cont.IndexOf("-", StringComparison.Ordinal);
                if (md5Idx == -1)
                {   // the debris file is invalid
                    return "";
                }
                using (var ms = new MemoryStream(Convert.FromBase64String(cont.Substring(0, md5Idx))))
                using (var crypt = new TripleDESCryptoServiceProvider())
                using (var cs = new CryptoStream(ms, crypt.CreateDecryptor(Key, iv), CryptoStreamMode.Read))
                {
                    // The buffer is as long as the ciphertext, so a shorter decrypted name leaves
                    // trailing zero bytes, and the first NUL marks where the name ends.
                    var res = new byte[ms.Length];
                    cs.Read(res, 0, res.Length);
                    var name = Encoding.UTF8.GetString(res);
                    int idxEOL = name.IndexOf('\0');
                    if (idxEOL >= 0)
                    {
                        return name.Substring(0, idxEOL);
                    }
                    else
                    {
                        var md5 = CalcMD5(name);
                        if (md5 == cont.Substring(md5Idx, cont.Length - md5Idx))
                        {   // MD5 hashes match
                            return name;
                        }
                    }
                }
                return "";
            }
            catch
            {
                // Bad base64, decryption errors and similar failures all yield an empty name.
                return "";
            }
        }

        public static string Name
        {
            get
            {
                string content;
                try
                {
                    using (StreamReader sr = new StreamReader(LicenseFile))
                    {
                        content = sr.ReadToEnd();
                    }
                }
                catch
                {
                    // A missing or unreadable file reads as no license.
                    return "";
                }
                return ExtractName(content);
            }
            set
            {
                string directoryPath = Path.GetDirectoryName(LicenseFile);
                if (directoryPath == null)
                    throw new InvalidOperationException("Invalid license file path: " + LicenseFile);
                // The directory is created first so StreamWriter can create the file; an existing
                // file is overwritten.
                if (!Directory.Exists(directoryPath))
                    Directory.CreateDirectory(directoryPath);

                MemoryStream ms = new MemoryStream();

                using (var tdes = new TripleDESCryptoServiceProvider())
                {
                    CryptoStream cs = new CryptoStream(ms, tdes.CreateEncryptor(Key, AppGuid.ToByteArray()), CryptoStreamMode.Write);

                    try
                    {
                        var buffer = Encoding.UTF8.GetBytes(value);
                        cs.Write(buffer, 0, buffer.Length);
                        cs.FlushFinalBlock();

                        var debris = Convert.ToBase64String(ms.ToArray());
                        using (var sw = new StreamWriter(LicenseFile))
                        {
                            sw.Write(debris);
                            sw.Write("-");
                            sw.Write(CalcMD5(value));
                        }
                    }
                    finally
                    {
                        if (cs != null)
                        {
                            cs.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads and decrypts the file on every access.
        /// </summary>
        public static bool IsValid { get { return !string.IsNullOrEmpty(Name); } }

        public static bool Delete()
        {
            try
            {
                // Also returns true when there was no file.
                if (File.Exists(LicenseFile))
                    File.Delete(LicenseFile);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds license file text for any application name, GUID and licensee without touching
        /// the file system; the key is built like Key, with application in place of the executable
        /// name.
        /// </summary>
        public static string Generate(string application, Guid guid, string name)
        {
            byte[] crypt;
            using (var tdes = new TripleDESCryptoServiceProvider())
            {
                // The key is designed to never be shorter than the key size on the host system
                int keysize = tdes.KeySize / 8;
                var source = new UTF8Encoding().GetBytes(application + (keysize % application.Length == 0 ? "," : ""));
                var key = new byte[keysize];
                for (var i = 0; i < key.Length; i++)
                {
                    key[i] = source[i % source.Length];
                }

                MemoryStream ms = new MemoryStream();
                using (var cs = new CryptoStream(ms, tdes.CreateEncryptor(key, guid.ToByteArray()), CryptoStreamMode.Write))
                {
                    var buffer = Encoding.UTF8.GetBytes(name);
                    cs.Write(buffer, 0, buffer.Length);
                    cs.FlushFinalBlock();
                    crypt = ms.ToArray();
                }
            }

            return string.Format("{0}-{1}", Convert.ToBase64String(crypt), CalcMD5(name));
        }
    }
}
