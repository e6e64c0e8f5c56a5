/*
 * Starts the WinForms application and refuses to run a second instance. It makes sure a per-user
 * copy of the locations database exists and points the DataDirectory setting at that folder. It
 * then creates the shared LocationsEntities context and runs MainForm until the form closes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using CyvaRia;

namespace WeatherInfo
{
    static class Program
    {

        public const string DatabaseFile = "Locations.db";

        private static LocationsEntities geonames;
        /// <summary>
        /// This is null until Main assigns it, so forms can rely on it only after startup has
        /// created the context.
        /// </summary>
        public static LocationsEntities Geonames
        {
            get { return geonames; }
        }
        

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //Allow only one instance of application
            bool createdNew;
            // createdNew is false when another process already holds a mutex of this name. m is
            // closed only after Application.Run returns, which keeps the mutex reachable for the
            // whole session.
            System.Threading.Mutex m = new System.Threading.Mutex(true, @"BB_WeatherInfo_2010", out createdNew);
            if (!createdNew)
            {
                MessageBox.Show("Application already running", "WeatherInfo", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
  
                m.Close();
                return;
            }

            //Check if user directory exists. If not then create it
            if (!Directory.Exists(Misc.UserDirectory))
                Directory.CreateDirectory(Misc.UserDirectory);
            //Check if database exists. If not then copy it
            if (!File.Exists(Path.Combine(Misc.UserDirectory, DatabaseFile)))
                File.Copy(Path.Combine(Misc.ExeDirectory, DatabaseFile), Path.Combine(Misc.UserDirectory, DatabaseFile));

            // This is set before the context is built, so a |DataDirectory| placeholder in a
            // connection string resolves to the user folder. The bundled database was copied into
            // that folder above only if no copy already existed there.
            AppDomain.CurrentDomain.SetData("DataDirectory", Misc.UserDirectory);

            geonames = new LocationsEntities();

            Application.Run(new MainForm());

            m.Close();
        }
    }
}
