/*
 * Tracks an installation date for an application ID in the Windows registry and derives an unlock
 * code from it. The date is kept as yyyyMMdd text, encrypted by Encode with TripleDES under a
 * 16-character key cut from the padded ID, and stored as value 'iid' under a per-ID subkey, read
 * from LocalMachine first and CurrentUser otherwise. Create must make the subkey before AddExp can
 * write to it; LoadExp decrypts the value into iid, which IID, CheckExp and GenCode use.
 * GetKeyChallenge hands out the stored ciphertext, and GenCode(string) turns such a ciphertext
 * into the matching code.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using Microsoft.Win32;

namespace CyvaRia
{
    public class License
    {
        private readonly string aid;
        /// <summary>
        /// Decrypted date as yyyyMMdd text; null until loaded, or after a failed load.
        /// </summary>
        private string iid;
        /// <summary>
        /// When set, LoadExp writes the current date instead of throwing if the subkey exists
        /// without an 'iid' value.
        /// </summary>
        public bool AcceptNullIID;

        public DateTime IID
        {
            get
            {
                if (iid == null) LoadExp();
                // While iid is null, each access reloads from the registry.
                return DateTime.Parse(FormatIid());
            }
        }

        private readonly RegistryKey regKeyU = Registry.CurrentUser;
        private readonly RegistryKey regKeyS = Registry.LocalMachine;

        private const string defaultIID = "20030617";
        private static readonly byte[] iv = { 84, 50, 118, 164, 183, 35, 152, 170, 17, 53, 123, 198, 102, 52, 152, 18 };

        private readonly string path;
        private readonly string key;
        private const char separator = '-';

        public License(string appid)
        {
            if (string.IsNullOrEmpty(appid))
                throw new NoNullAllowedException("Null or empty application ID not allowed");

            aid = appid;

            // IDs shorter than 16 are padded with 'x' to 17 characters, because the loop runs
            // through 16 inclusive; e.g. 'abc' gets 14. Longer IDs stay as given, so aid always
            // has at least the 16 characters the key and GenCode need.
            if (aid.Length < 16)
                for (var i = aid.Length; i <= 16; i++)
                    aid += "x";

            var sb = new StringBuilder("1234567");
            sb[0] = sb[2] = sb[5] = 'b';
            sb[1] = 'z';
            sb[3] = 's';
            sb[4] = 'a';
            sb[6] = '\\';

            // The subkey path is 'Software\\', then a fixed segment assembled in sb, then the
            // padded ID.
            path = "Software\\" + sb + aid;

            // Takes 16 characters from index min(3, length - 16): a padded 17-character ID starts
            // at 1, a 16-character ID at 0, a 20-character ID at 3.
            key = aid.Substring(Math.Min(3, aid.Length - 16), 16);
        }

        private bool IsKey(bool user)
        {
            try
            {
                // Opened read-only just to test existence; any exception counts as absent.
                var key = user ? regKeyU.OpenSubKey(path) : regKeyS.OpenSubKey(path);

                if (key == null)
                    return false;

                key.Close();
                return true;
            }
            catch (Exception e)
            {
                Alerts.Debug(e);
                return false;
            }
        }

        public bool IsUPresent()
        {
            return IsKey(true);
        }

        public bool IsSPresent()
        {
            return IsKey(false);
        }

        public bool IsPresent()
        {
            return IsSPresent() || IsUPresent();
        }

        private string FormatIid()
        {
            var sb = new StringBuilder();
            // Inserts dashes after the fourth and sixth characters so DateTime.Parse reads
            // yyyy-MM-dd; throws if iid is null or too short.
            sb.AppendFormat("{0}-{1}-{2}", iid.Substring(0, 4), iid.Substring(4, 2), iid.Substring(6, 2));
            return sb.ToString();
        }

        public bool CheckExp(int validDays)
        {
            // Outside the try, so a missing subkey or damaged value still throws
            // NoNullAllowedException to the caller.
            LoadExp();
            try
            {
                if (validDays <= 0)
                    return false;
                var curTime = DateTime.Now;

                // Other load failures leave iid null, so FormatIid throws here; that is caught
                // below and returns false.
                var ts = curTime - DateTime.Parse(FormatIid());

                // TimeSpan.Days truncates: with validDays 30, an age of 30 days and 23 hours
                // passes but 31 days fails; a future date gives a negative span and passes.
                if (ts.Days <= validDays)
                    return true;

                return false;
            }
            catch (Exception e)
            {
                Alerts.Debug(e);
                return false;
            }
        }

        private void LoadExp()
        {
            iid = null;

            try
            {
                var key = regKeyS.OpenSubKey(path);
                if (key == null)
                {
                    key = regKeyU.OpenSubKey(path);
                    if (key == null)
                        throw new NoNullAllowedException("Installation information must exists");
                }

                var crypted = (string)key.GetValue("iid");
                key.Close();
                if (crypted == null)
                {
                    if (AcceptNullIID)
                        AddExp();
                    else
                        throw new NoNullAllowedException("Damaged installation");
                }
                else
                {
                    iid = Decode(this.key, crypted);
                    // The EncodeDefault placeholder is swapped for the current date on first load.
                    if (iid == defaultIID)
                        AddExp();
                }
            }
            catch (NoNullAllowedException)
            {
                // Rethrown so missing or damaged installation data reaches the caller instead of
                // only being logged.
                throw;
            }
            catch (Exception e)
            {
                Alerts.Debug(e);
            }
        }

        public bool AddExp()
        {
            return AddExp(DateTime.Now);
        }

        public bool AddExp(DateTime dtIid)
        {
            // Set before writing, so the in-memory date changes even when the registry write fails
            // and false is returned.
            iid = dtIid.ToString("yyyyMMdd");

            try
            {
                RegistryKey key;
                try
                {
                    key = regKeyS.OpenSubKey(path, true);
                }
                catch (SecurityException)
                {
                    // Opening LocalMachine for writing without rights throws SecurityException;
                    // the user hive is tried instead.
                    key = null;
                }

                if (key == null)
                {
                    key = regKeyU.OpenSubKey(path, true);
                    if (key == null)
                        throw new NoNullAllowedException("Installation information must exists");
                }

                key.SetValue("iid", Encode(this.key, iid));
                key.Close();
                return true;
            }
            catch (NoNullAllowedException)
            {
                throw;
            }
            catch (Exception e)
            {
                Alerts.Debug(e);
                return false;
            }
        }

        public bool CheckCode(string code)
        {
            return GenCode() == code;
        }

        public string GenCode()
        {
            if (iid == null)
            {
                LoadExp();
                if (iid == null)
                    throw new NoNullAllowedException("Null or empty installation ID not allowed");
            }

            var sb = new StringBuilder(16);
            // Interleaves aid's characters at odd indices 1 to 15 with iid read backwards; e.g.
            // aid 'abcdefghijklmnop' and iid '12345678' give 'b8d7f6h5j4l3n2p1'.
            for (var i = 0; i < 8; i++)
                sb.AppendFormat("{0}{1}", aid[2 * i + 1], iid[7 - i]);
            return sb.ToString();
        }

        public string GenCode(string encIID)
        {
            // Replaces the cached iid with the decrypted challenge, leaving the registry
            // untouched, so later IID and GenCode calls use it.
            iid = Decode(key, encIID);
            return GenCode();
        }

        public bool Delete()
        {
            try
            {
                try
                {
                    regKeyS.DeleteSubKeyTree(path);
                }
                catch (SecurityException)
                {
                }
                // A SecurityException on LocalMachine is ignored, but this call throws when the
                // CurrentUser subkey is absent, which returns false.
                regKeyU.DeleteSubKeyTree(path);
                return true;
            }
            catch (Exception e)
            {
                Alerts.Debug(e);
                return false;
            }
        }

        public bool Create()
        {
            try
            {
                var sep = path.LastIndexOf("\\", StringComparison.InvariantCultureIgnoreCase);
                var regPath = path.Substring(0, sep);
                var regName = path.Substring(sep + 1, path.Length - sep - 1);

                RegistryKey tempKey;
                RegistryKey sysKey;

                try
                {
                    tempKey = regKeyS.OpenSubKey(regPath, true);
                    sysKey = regKeyS;
                }
                catch (SecurityException)
                {
                    // Only a SecurityException switches to CurrentUser; if LocalMachine merely
                    // lacks the parent key, it is created there.
                    tempKey = regKeyU.OpenSubKey(regPath, true);
                    sysKey = regKeyU;
                }


                RegistryKey default_key;
                if (tempKey == null)
                {
                    tempKey = sysKey.CreateSubKey(regPath);

                    if (tempKey == null)
                        throw new InvalidOperationException("Can not create registry key");

                    default_key = tempKey.CreateSubKey(regName);
                }
                else
                    default_key = tempKey.OpenSubKey(regName, true) ?? tempKey.CreateSubKey(regName);

                default_key?.Close();
                tempKey.Close();
            }
            catch (Exception e)
            {
                Alerts.Debug(e);
                return false;
            }

            return true;
        }

        public string GetKeyChallenge()
        {
            var key = regKeyS.OpenSubKey(path);
            if (key == null)
            {
                key = regKeyU.OpenSubKey(path);
                if (key == null)
                    throw new NoNullAllowedException("Installation information must exists");
            }

            var challenge = (string)key.GetValue("iid");
            key.Close();

            if (challenge == null)
                throw new NoNullAllowedException("Installation information must exists");

            return challenge;
        }

        public string EncodeDefault()
        {
            // Placeholder ciphertext that LoadExp recognizes and replaces with the current date.
            return Encode(key, defaultIID);
        }

        public static string InvertString(string txt)
        {
            var len = txt.Length;
            var sb = new StringBuilder(len);
            for (var i = len - 1; i >= 0; i--)
                sb.Append(txt[i]);
            return sb.ToString();
        }

        /// <summary>
        /// Encrypts the UTF-8 text of str with pass's UTF-8 bytes as key and the static iv, writing
        /// each ciphertext byte in decimal joined by '-', e.g. bytes 12, 200, 7 become '12-200-7'.
        /// </summary>
        public static string Encode(string pass, string str)
        {
            byte[] keyb = new UTF8Encoding().GetBytes(pass);

            var sb = new StringBuilder();
            var ms = new MemoryStream();
            using (var tdes = new TripleDESCryptoServiceProvider())
            {
                var cs = new CryptoStream(ms, tdes.CreateEncryptor(keyb, iv), CryptoStreamMode.Write);

                using (var sw = new StreamWriter(cs))
                {
                    sw.Write(str);
                    sw.Flush();
                    // Writes the padded final block into ms before ms is read back.
                    cs.FlushFinalBlock();

                    var buffer = new byte[ms.Length];
                    ms.Position = 0;
                    ms.Read(buffer, 0, buffer.Length);

                    foreach (byte b in buffer)
                        sb.AppendFormat("{0}{1}", b, separator);
                    sb.Remove(sb.Length - 1, 1);
                }
            }

            return sb.ToString();
        }

        public static string Decode(string pass, string str)
        {
            byte[] keyb = new UTF8Encoding().GetBytes(pass);

            // Reverses Encode; a part that is not a number from 0 to 255 makes Convert.ToByte
            // throw, and no error is caught here.
            var splt = str.Split(separator);
            var buffer = new Byte[splt.Length];
            for (var i = 0; i < splt.Length; i++)
                buffer[i] = Convert.ToByte(splt[i]);

            var ms = new MemoryStream(buffer);
            ms.Position = 0;

            using (var tdes = new TripleDESCryptoServiceProvider())
            using (var sr = new StreamReader(new CryptoStream(ms, tdes.CreateDecryptor(keyb, iv), CryptoStreamMode.Read)))
                return sr.ReadToEnd();
        }
    }
}
