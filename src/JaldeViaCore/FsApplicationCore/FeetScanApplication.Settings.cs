using System;
using System.Globalization;
using System.IO;
using JaldeVia.FsApplicationCore.Data;

namespace JaldeVia.FsApplicationCore
{
    public abstract partial class FeetScanApplication
    {
        #region Private Fields

        private static readonly object m_LogLock = new object();

        #endregion

        #region Database Settings

        /// <summary>
        /// Loads the data directories and the database version from the local settings; what is
        /// not set keeps the defaults of <see cref="Global.Initialize"/>. On a machine without the
        /// database directory yet (the first start), it is made with an empty database; when that
        /// fails, the start asks for a database.
        /// </summary>
        public static void LoadDatabaseSettings()
        {
            Global.DatabaseDirectory = Global.ReadLocalConfigSetting("DatabaseDirectory", Global.DatabaseDirectory);
            Global.DataDirectory = Global.ReadLocalConfigSetting("DataDirectory", Global.DataDirectory);
            Global.Customer3DModelsDirectory = Global.ReadLocalConfigSetting("Customer3DModelsDirectory", Global.Customer3DModelsDirectory);
            Global.CustomerScansDirectory = Global.ReadLocalConfigSetting("CustomerScansDirectory", Global.CustomerScansDirectory);
            Global.OrdersStorageDirectory = Global.ReadLocalConfigSetting("OrdersStorageDirectory", Global.OrdersStorageDirectory);
            Global.BackupDirectory = Global.ReadLocalConfigSetting("BackupDirectory", Global.BackupDirectory);
            Global.DatabaseVersion = Global.ReadLocalConfigSetting("DatabaseVersion", Global.DatabaseVersion);

            try
            {
                Database.EnsureDefaultDatabase();
            }
            catch (Exception ex)
            {
                // The start then finds no database and asks for one.
                LogError(ex);
            }
        }

        /// <summary>
        /// Saves the data directories and the database version in the local settings.
        /// </summary>
        public static void SaveDatabaseSettings()
        {
            Global.SaveLocalConfigSetting("DatabaseDirectory", Global.DatabaseDirectory);
            Global.SaveLocalConfigSetting("DataDirectory", Global.DataDirectory);
            Global.SaveLocalConfigSetting("Customer3DModelsDirectory", Global.Customer3DModelsDirectory);
            Global.SaveLocalConfigSetting("CustomerScansDirectory", Global.CustomerScansDirectory);
            Global.SaveLocalConfigSetting("OrdersStorageDirectory", Global.OrdersStorageDirectory);
            Global.SaveLocalConfigSetting("BackupDirectory", Global.BackupDirectory);
            Global.SaveLocalConfigSetting("DatabaseVersion", Global.DatabaseVersion);
        }

        #endregion

        #region Config Settings

        /// <summary>
        /// Saves a setting in the local settings file; see <see cref="Global.SaveLocalConfigSetting"/>.
        /// </summary>
        public static void SaveLocalConfigSetting<T>(string name, T value)
        {
            Global.SaveLocalConfigSetting(name, value);
        }

        /// <summary>
        /// Saves a setting in the global settings file; see <see cref="Global.SaveGlobalConfigSetting"/>.
        /// </summary>
        public static void SaveGlobalConfigSetting<T>(string name, T value)
        {
            Global.SaveGlobalConfigSetting(name, value);
        }

        #endregion

        #region Logging

        /// <summary>
        /// Writes the exception, with its stack trace, to the log file.
        /// </summary>
        public static void LogError(Exception ex)
        {
            LogMessage("ERROR " + ex);
        }

        /// <summary>
        /// Appends a line with the time and the message to the log file,
        /// <c>&lt;Application&gt;.log</c> in <see cref="Global.DataDirectory"/>. Logging never throws:
        /// when the file cannot be written, the message is lost.
        /// </summary>
        public static void LogMessage(string message)
        {
            try
            {
                string fileName = Path.Combine(Global.DataDirectory, Global.ApplicationName + ".log");
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + message + Environment.NewLine;

                lock (m_LogLock)
                {
                    Directory.CreateDirectory(Global.DataDirectory);
                    File.AppendAllText(fileName, line);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the program.
            }
        }

        #endregion
    }
}
