using System;
using System.IO;
using Microsoft.Win32;

namespace CyvaRia
{
    /// <summary>
    /// This class encapsulates the creation and modification of a Windows Registry ODBC (32bits) entry.
    /// </summary>
    public class OdbcEntry
    {
        private readonly string dsn;
        private readonly string host ;
        private readonly string database ;
        private readonly string user ;
        private readonly string passwd ;
        private readonly string type ;

        // access to the odbc config keys
        private const string odbcRegKey = @"Software\ODBC\ODBC.INI\";

        /// <summary>
        /// Types of servers for which we can make a registry entry in this package.
        /// </summary>
        public enum ServerType { MySQL, PostgreSQL };

        /// <summary>
        /// Construct an Odbc registry entry;
        /// </summary>
        /// <param name="dsn">Name of the new entry to be created.</param>
        /// <param name="host">Host name of the server.</param>
        /// <param name="database">Database name on the server.</param>
        /// <param name="user">User name with access to the database.</param>
        /// <param name="passwd">Password that grants access to the database.</param>
        /// <param name="type">Type of the database server (just MySQL or PostgreSQL for later).</param>
        public OdbcEntry(string dsn, string host, string database, string user, string passwd, ServerType type)
        {
            this.dsn = dsn;
            this.host = host;
            this.database = database;
            this.user = user;
            this.passwd = passwd;
            string rootPath;
            switch (type)
            {
                case ServerType.MySQL:
                    // find the location of the driver; use specific versions, if available
                    rootPath = Environment.GetFolderPath (Environment.SpecialFolder.System);
                    if (File.Exists(rootPath + @"\myodbc.dll")) {
                        this.type = rootPath + @"\myodbc.dll";
                    } else if (File.Exists(rootPath + @"\myodbc3.dll")) {
                        this.type = rootPath + @"\myodbc3.dll";
                    } else {
                        Alerts.Error("No suitable ODBC driver found");
                    }

                    break;
                case ServerType.PostgreSQL:
                    // find the location of the driver; use specific versions, if available
                    rootPath = Environment.GetFolderPath (Environment.SpecialFolder.System);
                    if (File.Exists (rootPath + @"\psqlodbc.dll")) {
                        this.type = rootPath + @"\psqlodbc.dll";
                    } else {
                        Alerts.Error ("No suitable ODBC driver found");
                    }
                    break;
            }
        }


        /// <summary>
        /// Checks if the recorded registry entry is already present on the system.
        /// </summary>
        /// <returns>
        /// True if present, or false with the error displayed.
        /// </returns>
        public bool IsPresent()
        {
            try
            {
                RegistryKey odbcConfigKey = Registry.CurrentUser.OpenSubKey(odbcRegKey + dsn);
                if (odbcConfigKey == null)
                    return false;

                odbcConfigKey.Close();
            }
            catch (Exception ex)
            {
                Alerts.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds all the configuration parameters to the registry.
        /// </summary>
        /// <returns>
        /// True on success, or false with the error displayed.
        /// </returns>
        public bool Add()
        {
            try
            {
                using RegistryKey entryKey = Registry.CurrentUser.CreateSubKey (odbcRegKey + dsn);
                if (entryKey == null)
                {
                    throw new InvalidOperationException ("Failed to create registry key " + dsn);
                }
                entryKey.SetValue("Driver", type);
                entryKey.SetValue("Description", "");
                entryKey.SetValue("Database", database);
                entryKey.SetValue("Server", host);
                entryKey.SetValue("User", user);
                entryKey.SetValue("Password", passwd);
                entryKey.SetValue("Port", "");
                entryKey.SetValue("Option", "0");
                entryKey.SetValue("Stmt", "");
                entryKey.Close();
            }
            catch (Exception ex)
            {
                Alerts.Error(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Delete the registry entry from the system.
        /// </summary>
        /// <returns>
        /// True on success, or false with the error displayed.
        /// </returns>
        public bool Delete()
        {
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(odbcRegKey + dsn);
            }
            catch (Exception ex)
            {
                Alerts.Error(ex);
                return false;
            }

            return true;
        }
    }
}
