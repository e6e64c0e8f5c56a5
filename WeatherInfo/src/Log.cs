/*
 * Appends valid weather readings to a text file, each followed by a blank line, and skips a
 * reading equal to the last one written.
 */
using System.IO;
using CyvaRia;

namespace WeatherInfo
{
    class Log
    {
        WeatherData lastWd;

        public string Path { get; set; }
        
        public bool IsPathValid
        {
            get
            {
                if (string.IsNullOrEmpty(this.Path) || !this.Path.IsValidPath()) return false;
                // Opening for append creates the file if it is missing, so this check can leave an
                // empty file behind.
                try { File.Open(this.Path, FileMode.Append, FileAccess.Write).Close(); }
                catch { return false; }
                return true;
            }
        }

        public bool Enable { get; set; }

        public bool Write(WeatherData wd)
        {
            if ((wd == null) || (!wd.IsValid) || (string.IsNullOrEmpty(this.Path))) return false;
            // Disabled logging and repeated data both count as success. lastWd changes only after
            // a successful write.
            if (!this.Enable) return true;
            if (wd.SameData(this.lastWd)) return true;
            try
            {
                using (StreamWriter w = new StreamWriter(this.Path, true))
                {
                    w.WriteLine(wd.ToString());
                    w.WriteLine();
                }
            }
            catch (System.Exception ex)
            {
                Alerts.Debug(ex);
                return false;
            }
            this.lastWd = wd;
            return true;
        }
    }
}
