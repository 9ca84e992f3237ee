/*
 * Maps rows of the Customers, ScanData and CustomerDocuments tables to Customer, ScanData and
 * CustomerDocument objects on a connection the caller opens and owns. Each column array drives
 * both the SELECT list and, through BuildInsert and BuildUpdate, the statements whose parameters
 * @p0, @p1, ... are bound by position from a values array built in the same order. An update
 * appends the row's key as one extra, last parameter. The save methods insert when the object's id
 * is 0 or less and write the new row id back into it. Image paths pass through ToStoredName on
 * save and FromStoredName on load, so images in the scans folder are stored by file name alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using JaldeVia.FsApplicationCore.Objects;
using Microsoft.Data.Sqlite;

namespace JaldeVia.FsApplicationCore.Data
{
    /// <summary>
    /// Reads and writes the customers, their scan data and their order documents on an open
    /// connection, so that the same code serves the program's database and one to import from.
    /// </summary>
    internal static class CustomerData
    {
        #region Constants

        private static readonly string[] s_CustomerColumns = new string[]
        {
            "FirstName", "LastName", "Title", "Gender", "DateOfBirth", "Weight", "Size", "ShoeSize",
            "Street", "ZipCode", "City", "Province", "Country", "Career", "Doctor", "Insurance", "PatID",
            "Phone", "Cellular", "Fax", "eMail", "HomePage", "Annotations", "CustomerNoExt", "Flex",
            "IsVisibleInPrivacyMode",
        };

        /// <summary>
        /// CustomerID is one of the 14 columns, so an update also rewrites the owning customer. The
        /// positions must match the values array in SaveScanData.
        /// </summary>
        private static readonly string[] s_ScanDataColumns = new string[]
        {
            "CustomerID", "CreationUtc", "OriginalImage", "LeftFootImage", "RightFootImage",
            "LeftFootOverrideImage", "RightFootOverrideImage", "Annotations", "Saturation", "Gamma",
            "HasPressureAnalysis", "FootType", "ShoeSize", "ShoeSizeUnit",
        };

        /// <summary>
        /// Customers sorted as lists show them.
        /// </summary>
        private const string OrderByName = " ORDER BY LastName COLLATE NOCASE, FirstName COLLATE NOCASE, CustomerID";

        #endregion

        #region Customers

        /// <summary>
        /// Loads the customers a WHERE clause selects (null: all), sorted by name. The clause takes
        /// its values as the parameters @p0, @p1, ...
        /// </summary>
        internal static IList<Customer> LoadCustomers(SqliteConnection connection, string where, params object[] values)
        {
            List<Customer> customers = new List<Customer>();
            // The caller's clause and values go in unchanged. For example, where "LastName = @p0"
            // with values { "Smith" } loads every Smith. CustomerID ends the sort, so customers
            // with equal names keep a fixed order.
            string sql = "SELECT CustomerID, " + string.Join(", ", s_CustomerColumns) + " FROM Customers"
                + (string.IsNullOrEmpty(where) ? string.Empty : " WHERE " + where) + OrderByName;

            // CreateCommand binds values[i] as @pi and stores a null as NULL.
            using (SqliteCommand command = Database.CreateCommand(connection, sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    customers.Add(ReadCustomer(reader));
                }
            }
            return customers;
        }

        /// <summary>
        /// Inserts a customer not saved yet (CustomerID 0 or less; it then gets its id) or updates
        /// a saved one.
        /// </summary>
        internal static void SaveCustomer(SqliteConnection connection, Customer customer)
        {
            object[] values = new object[]
            {
                customer.FirstName, customer.LastName, customer.Title, (int)customer.Gender, customer.DateOfBirth,
                customer.Weight, customer.Size, customer.ShoeSize, customer.Street, customer.ZipCode, customer.City,
                customer.Province, customer.Country, customer.Career, customer.Doctor, customer.Insurance,
                customer.PatID, customer.Phone, customer.Cellular, customer.Fax, customer.eMail, customer.HomePage,
                customer.Annotations, customer.CustomerNoExt, customer.Flex, customer.IsVisibleInPrivacyMode ? 1 : 0,
            };

            // Database.Insert runs the INSERT and then reads last_insert_rowid() on the same
            // connection, which becomes the customer's id.
            if (customer.CustomerID <= 0)
            {
                customer.CustomerID = Database.Insert(connection, BuildInsert("Customers", s_CustomerColumns), values);
            }
            else
            {
                // The 26 field values are @p0 to @p25, so the key appended after them is @p26, the
                // index BuildUpdate gives the WHERE clause.
                Database.Execute(connection, BuildUpdate("Customers", s_CustomerColumns, "CustomerID"),
                    values.Concat(new object[] { customer.CustomerID }).ToArray());
            }
        }

        /// <summary>
        /// Deletes a customer with its scan data and order documents. The image and document files
        /// stay on disk.
        /// </summary>
        internal static void DeleteCustomer(SqliteConnection connection, int customerId)
        {
            // The three deletes are committed together. If one of them throws, Commit is never
            // reached and disposing the transaction rolls them back. The rows that refer to the
            // customer go before the customer's own row.
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                Database.Execute(connection, "DELETE FROM ScanData WHERE CustomerID = @p0", customerId);
                Database.Execute(connection, "DELETE FROM CustomerDocuments WHERE CustomerID = @p0", customerId);
                Database.Execute(connection, "DELETE FROM Customers WHERE CustomerID = @p0", customerId);
                transaction.Commit();
            }
        }

        #endregion

        #region Scan Data

        /// <summary>
        /// Loads a customer's scan data, the oldest first.
        /// </summary>
        internal static IList<ScanData> LoadScanData(SqliteConnection connection, int customerId)
        {
            List<ScanData> scans = new List<ScanData>();
            // CreationUtc is stored as round-trip ("o") text and sorted as text. ScanDataID breaks
            // ties between equal times.
            string sql = "SELECT ScanDataID, " + string.Join(", ", s_ScanDataColumns)
                + " FROM ScanData WHERE CustomerID = @p0 ORDER BY CreationUtc, ScanDataID";

            using (SqliteCommand command = Database.CreateCommand(connection, sql, customerId))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    ScanData scan = new ScanData();
                    scan.ScanDataID = reader.GetInt32(reader.GetOrdinal("ScanDataID"));
                    scan.CustomerID = reader.GetInt32(reader.GetOrdinal("CustomerID"));
                    // RoundtripKind restores the DateTimeKind written by the "o" format, so a UTC
                    // time is read back as UTC and not converted to local time.
                    scan.CreationUtc = DateTime.Parse(reader.GetString(reader.GetOrdinal("CreationUtc")), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    // Plain file names become full paths in the current scans folder. Rooted paths
                    // come back unchanged.
                    scan.OriginalImageFileName = FromStoredName(GetString(reader, "OriginalImage"));
                    scan.LeftFootImageFileName = FromStoredName(GetString(reader, "LeftFootImage"));
                    scan.RightFootImageFileName = FromStoredName(GetString(reader, "RightFootImage"));
                    scan.LeftFootOverrideImageFileName = FromStoredName(GetString(reader, "LeftFootOverrideImage"));
                    scan.RightFootOverrideImageFileName = FromStoredName(GetString(reader, "RightFootOverrideImage"));
                    scan.Annotations = GetString(reader, "Annotations");
                    // Saturation and Gamma may be NULL and load as null. ShoeSize is NOT NULL in
                    // the schema and is read directly.
                    scan.Saturation = GetSingle(reader, "Saturation");
                    scan.Gamma = GetSingle(reader, "Gamma");
                    scan.HasPressureAnalysis = reader.GetInt32(reader.GetOrdinal("HasPressureAnalysis")) != 0;
                    scan.FootType = (FootType)reader.GetInt32(reader.GetOrdinal("FootType"));
                    scan.ShoeSize = reader.GetFloat(reader.GetOrdinal("ShoeSize"));
                    scan.ShoeSizeUnit = (ShoeSizeUnit)reader.GetInt32(reader.GetOrdinal("ShoeSizeUnit"));
                    scans.Add(scan);
                }
            }
            return scans;
        }

        /// <summary>
        /// Inserts scan data not saved yet (ScanDataID 0 or less; it then gets its id) or updates
        /// saved scan data. Its CustomerID must be set.
        /// </summary>
        internal static void SaveScanData(SqliteConnection connection, ScanData scan)
        {
            // The order matches s_ScanDataColumns. The time is written with "o" so that
            // LoadScanData can parse it back with RoundtripKind.
            object[] values = new object[]
            {
                scan.CustomerID, scan.CreationUtc.ToString("o", CultureInfo.InvariantCulture),
                ToStoredName(scan.OriginalImageFileName), ToStoredName(scan.LeftFootImageFileName),
                ToStoredName(scan.RightFootImageFileName), ToStoredName(scan.LeftFootOverrideImageFileName),
                ToStoredName(scan.RightFootOverrideImageFileName), scan.Annotations,
                scan.Saturation, scan.Gamma, scan.HasPressureAnalysis ? 1 : 0, (int)scan.FootType,
                scan.ShoeSize, (int)scan.ShoeSizeUnit,
            };

            if (scan.ScanDataID <= 0)
            {
                // The new row id is set on the object, so a second save of the same object updates
                // the row instead of inserting it.
                scan.ScanDataID = Database.Insert(connection, BuildInsert("ScanData", s_ScanDataColumns), values);
            }
            else
            {
                // With 14 columns, the appended ScanDataID is @p14.
                Database.Execute(connection, BuildUpdate("ScanData", s_ScanDataColumns, "ScanDataID"),
                    values.Concat(new object[] { scan.ScanDataID }).ToArray());
            }
        }

        #endregion

        #region Documents

        /// <summary>
        /// Inserts an order document not saved yet (it then gets its id) or updates its done state.
        /// </summary>
        internal static void SaveDocument(SqliteConnection connection, CustomerDocument document)
        {
            // After the insert only IsDone can change. CustomerID, FilePath and CreationUtc keep
            // the values they were inserted with.
            if (document.DocumentID <= 0)
            {
                document.DocumentID = Database.Insert(connection,
                    "INSERT INTO CustomerDocuments (CustomerID, FilePath, CreationUtc, IsDone) VALUES (@p0, @p1, @p2, @p3)",
                    document.CustomerID, document.FilePath, document.CreationUtc.ToString("o", CultureInfo.InvariantCulture),
                    document.IsDone ? 1 : 0);
            }
            else
            {
                Database.Execute(connection, "UPDATE CustomerDocuments SET IsDone = @p0 WHERE DocumentID = @p1",
                    document.IsDone ? 1 : 0, document.DocumentID);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each column is found by name through GetOrdinal, so the SELECT list may be in any order.
        /// Gender, Flex and IsVisibleInPrivacyMode are NOT NULL integer columns and are read
        /// without a null check. A Gender value is cast to the enum as stored.
        /// </summary>
        private static Customer ReadCustomer(SqliteDataReader reader)
        {
            Customer customer = new Customer();
            customer.CustomerID = reader.GetInt32(reader.GetOrdinal("CustomerID"));
            customer.FirstName = GetString(reader, "FirstName");
            customer.LastName = GetString(reader, "LastName");
            customer.Title = GetString(reader, "Title");
            customer.Gender = (Gender)reader.GetInt32(reader.GetOrdinal("Gender"));
            customer.DateOfBirth = GetString(reader, "DateOfBirth");
            customer.Weight = GetString(reader, "Weight");
            customer.Size = GetString(reader, "Size");
            customer.ShoeSize = GetString(reader, "ShoeSize");
            customer.Street = GetString(reader, "Street");
            customer.ZipCode = GetString(reader, "ZipCode");
            customer.City = GetString(reader, "City");
            customer.Province = GetString(reader, "Province");
            customer.Country = GetString(reader, "Country");
            customer.Career = GetString(reader, "Career");
            customer.Doctor = GetString(reader, "Doctor");
            customer.Insurance = GetString(reader, "Insurance");
            customer.PatID = GetString(reader, "PatID");
            customer.Phone = GetString(reader, "Phone");
            customer.Cellular = GetString(reader, "Cellular");
            customer.Fax = GetString(reader, "Fax");
            customer.eMail = GetString(reader, "eMail");
            customer.HomePage = GetString(reader, "HomePage");
            customer.Annotations = GetString(reader, "Annotations");
            customer.CustomerNoExt = GetString(reader, "CustomerNoExt");
            customer.Flex = reader.GetInt32(reader.GetOrdinal("Flex"));
            customer.IsVisibleInPrivacyMode = reader.GetInt32(reader.GetOrdinal("IsVisibleInPrivacyMode")) != 0;
            return customer;
        }

        /// <summary>
        /// An image in <see cref="Global.CustomerScansDirectory"/> is stored by its file name alone,
        /// so that the database and the scans can move to other folders.
        /// </summary>
        private static string ToStoredName(string fileName)
        {
            // The scans folder is read on every call, so a changed folder applies to the next
            // save.
            string directory = Global.CustomerScansDirectory;
            // Only a file directly in the scans folder is shortened, compared ignoring case. With
            // the folder "C:\Scans\", the file "C:\Scans\a.png" has the directory "C:\Scans",
            // which equals the trimmed folder, so "a.png" is stored. "C:\Scans\old\a.png" has the
            // directory "C:\Scans\old" and keeps its full path.
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(directory)
                || !string.Equals(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar),
                    StringComparison.OrdinalIgnoreCase))
            {
                // Null and empty names, and any name when no scans folder is set, are stored as
                // given.
                return fileName;
            }
            return Path.GetFileName(fileName);
        }

        /// <summary>
        /// The full name of an image stored by <see cref="ToStoredName"/>.
        /// </summary>
        private static string FromStoredName(string storedName)
        {
            // Only relative names need the folder. Null, empty and rooted names are returned as
            // stored.
            if (string.IsNullOrEmpty(storedName) || Path.IsPathRooted(storedName))
            {
                return storedName;
            }
            // "a.png" becomes "C:\Scans\a.png" when the scans folder is "C:\Scans", even if the
            // image was saved while another folder was set.
            return Path.Combine(Global.CustomerScansDirectory, storedName);
        }

        private static string GetString(SqliteDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            // A NULL column gives null instead of the exception GetString would throw.
            return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
        }

        private static float? GetSingle(SqliteDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            // A NULL column gives null. A stored REAL is returned as a float.
            return reader.IsDBNull(ordinal) ? (float?)null : reader.GetFloat(ordinal);
        }

        /// <summary>
        /// INSERT INTO table (a, b) VALUES (@p0, @p1).
        /// </summary>
        private static string BuildInsert(string table, string[] columns)
        {
            // The index from Select makes @pN match column N. Columns { "A", "B" } give VALUES
            // (@p0, @p1).
            return string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, string.Join(", ", columns),
                string.Join(", ", columns.Select((column, i) => "@p" + i.ToString(CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// UPDATE table SET a = @p0, b = @p1 WHERE key = @p2.
        /// </summary>
        private static string BuildUpdate(string table, string[] columns, string keyColumn)
        {
            // The key parameter takes the index columns.Length, one past the last column. Two
            // columns give "A = @p0, B = @p1 WHERE key = @p2", so callers append the key last.
            return string.Format("UPDATE {0} SET {1} WHERE {2} = @p{3}", table,
                string.Join(", ", columns.Select((column, i) => column + " = @p" + i.ToString(CultureInfo.InvariantCulture))),
                keyColumn, columns.Length);
        }

        #endregion
    }
}
