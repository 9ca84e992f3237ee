using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace JaldeVia.FsApplicationCore.Data
{
    /// <summary>
    /// The program's SQLite database: <see cref="Global.GetDataDBFile"/> of the current
    /// <see cref="Global.DatabaseVersion"/>. It holds the customers, their scan data and their
    /// order documents.
    /// </summary>
    public static class Database
    {
        #region Constants

        /// <summary>
        /// The schema. Every statement may run again on a database that has it already.
        /// </summary>
        private static readonly string[] s_Schema = new string[]
        {
            @"CREATE TABLE IF NOT EXISTS Customers (
                CustomerID INTEGER PRIMARY KEY AUTOINCREMENT,
                FirstName TEXT, LastName TEXT, Title TEXT, Gender INTEGER NOT NULL DEFAULT 0,
                DateOfBirth TEXT, Weight TEXT, Size TEXT, ShoeSize TEXT,
                Street TEXT, ZipCode TEXT, City TEXT, Province TEXT, Country TEXT,
                Career TEXT, Doctor TEXT, Insurance TEXT, PatID TEXT,
                Phone TEXT, Cellular TEXT, Fax TEXT, eMail TEXT, HomePage TEXT,
                Annotations TEXT, CustomerNoExt TEXT, Flex INTEGER NOT NULL DEFAULT 0,
                IsVisibleInPrivacyMode INTEGER NOT NULL DEFAULT 0)",
            @"CREATE INDEX IF NOT EXISTS IX_Customers_Name ON Customers (LastName, FirstName)",
            @"CREATE TABLE IF NOT EXISTS ScanData (
                ScanDataID INTEGER PRIMARY KEY AUTOINCREMENT,
                CustomerID INTEGER NOT NULL REFERENCES Customers (CustomerID),
                CreationUtc TEXT NOT NULL,
                OriginalImage TEXT, LeftFootImage TEXT, RightFootImage TEXT,
                LeftFootOverrideImage TEXT, RightFootOverrideImage TEXT,
                Annotations TEXT, Saturation REAL, Gamma REAL,
                HasPressureAnalysis INTEGER NOT NULL DEFAULT 0,
                FootType INTEGER NOT NULL DEFAULT 0, ShoeSize REAL NOT NULL DEFAULT 0,
                ShoeSizeUnit INTEGER NOT NULL DEFAULT 0)",
            @"CREATE INDEX IF NOT EXISTS IX_ScanData_Customer ON ScanData (CustomerID, CreationUtc)",
            @"CREATE TABLE IF NOT EXISTS CustomerDocuments (
                DocumentID INTEGER PRIMARY KEY AUTOINCREMENT,
                CustomerID INTEGER NOT NULL REFERENCES Customers (CustomerID),
                FilePath TEXT NOT NULL, CreationUtc TEXT NOT NULL,
                IsDone INTEGER NOT NULL DEFAULT 0)",
        };

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the program's database. The file must exist.
        /// </summary>
        public static SqliteConnection Open()
        {
            return Open(Global.GetDataDBFile(Global.DatabaseVersion));
        }

        /// <summary>
        /// Opens a database file, for example one to import from. The file must exist.
        /// </summary>
        public static SqliteConnection Open(string fileName)
        {
            return Open(fileName, SqliteOpenMode.ReadWrite);
        }

        /// <summary>
        /// Creates a database file with the schema, or brings an existing one to the schema, and
        /// marks it with the version.
        /// </summary>
        public static void CreateDatabase(string fileName, int version)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(directory);

            using (SqliteConnection connection = Open(fileName, SqliteOpenMode.ReadWriteCreate))
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                foreach (string sql in s_Schema)
                {
                    Execute(connection, sql);
                }
                // PRAGMA takes no parameters; the version is an int.
                Execute(connection, "PRAGMA user_version = " + version.ToString(System.Globalization.CultureInfo.InvariantCulture));
                transaction.Commit();
            }
        }

        /// <summary>
        /// The first start (the installer's work): on a machine that has no database directory
        /// yet, and none set in the local settings, creates it with an empty database, so that the
        /// start finds one. A database that has gone missing from an existing or a set directory is
        /// not made again: the start then asks for the file.
        /// </summary>
        /// <returns>True when the database was created.</returns>
        public static bool EnsureDefaultDatabase()
        {
            if (Directory.Exists(Global.DatabaseDirectory) || Global.ReadLocalConfigSetting<string>("DatabaseDirectory", null) != null)
            {
                return false;
            }

            CreateDatabase(Global.GetDataDBFile(Global.DatabaseVersion), Global.DatabaseVersion);
            return true;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Makes a command whose values are the parameters @p0, @p1, ... in the order given. A null
        /// value is stored as NULL.
        /// </summary>
        internal static SqliteCommand CreateCommand(SqliteConnection connection, string sql, params object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i.ToString(System.Globalization.CultureInfo.InvariantCulture), values[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed.
        /// </summary>
        internal static int Execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (SqliteCommand command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs an INSERT and returns the row id it gave.
        /// </summary>
        internal static int Insert(SqliteConnection connection, string sql, params object[] values)
        {
            Execute(connection, sql, values);
            using (SqliteCommand command = CreateCommand(connection, "SELECT last_insert_rowid()"))
            {
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        #endregion

        #region Private Methods

        private static SqliteConnection Open(string fileName, SqliteOpenMode mode)
        {
            // Without pooling the file is closed with the connection, so it can be copied, backed
            // up or replaced right after.
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = fileName;
            builder.Mode = mode;
            builder.Pooling = false;

            SqliteConnection connection = new SqliteConnection(builder.ToString());
            connection.Open();
            return connection;
        }

        #endregion
    }
}
