using System.IO;
using JaldeVia.FsApplicationCore.Data;

namespace JaldeVia.FsApplicationCore.Manager
{
    /// <summary>
    /// Copies the program's data to other folders, as when the data directories are moved.
    /// </summary>
    public static class DatabaseManager
    {
        #region Public Methods

        /// <summary>
        /// Copies a database file, with the global settings file beside it, and brings the copy to
        /// the target version.
        /// </summary>
        /// <param name="type">The kind of database (the program has one: Data).</param>
        /// <param name="sourceFile">The database to copy.</param>
        /// <param name="sourceVersion">The version of the source.</param>
        /// <param name="targetFile">The copy, in an existing folder.</param>
        /// <param name="targetVersion">The version of the copy.</param>
        /// <param name="overwrite">Replace an existing target file.</param>
        public static void CopyDatabase(DatabaseType type, string sourceFile, int sourceVersion, string targetFile, int targetVersion, bool overwrite)
        {
            File.Copy(sourceFile, targetFile, overwrite);

            // The global settings (store data, passwords, licence server) belong to the database.
            string settingsFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sourceFile)), "settings.xml");
            string targetSettingsFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(targetFile)), "settings.xml");
            if (File.Exists(settingsFile) && !File.Exists(targetSettingsFile))
            {
                File.Copy(settingsFile, targetSettingsFile);
            }

            // Every version has the one schema, so adding what is missing brings the copy up to date.
            Database.CreateDatabase(targetFile, targetVersion);
        }

        /// <summary>
        /// Copies the files of a directory into another, which is created when missing.
        /// </summary>
        /// <param name="sourceDirectory">The directory to copy.</param>
        /// <param name="targetDirectory">Where the files go.</param>
        /// <param name="recursive">Copy the subdirectories too.</param>
        /// <param name="overwrite">Replace existing files; otherwise they are kept.</param>
        public static void CopyDirectory(string sourceDirectory, string targetDirectory, bool recursive, bool overwrite)
        {
            Directory.CreateDirectory(targetDirectory);

            foreach (string file in Directory.GetFiles(sourceDirectory))
            {
                string target = Path.Combine(targetDirectory, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, overwrite);
                }
            }

            if (recursive)
            {
                foreach (string directory in Directory.GetDirectories(sourceDirectory))
                {
                    CopyDirectory(directory, Path.Combine(targetDirectory, Path.GetFileName(directory)), true, overwrite);
                }
            }
        }

        #endregion
    }
}
