/*
 * Runs the data jobs (CSV export with either separator, backup and restore, import from a second
 * database, upload) and the update check against folders in the temporary directory.
 * VendorServerFixture is created once for the class and shared by its tests; it gives the base
 * address and the folders where uploads land and downloads are served from. SaveNew can add one
 * scan per annotation string.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.Data;
using JaldeVia.FsApplicationCore.Manager;
using JaldeVia.FsApplicationCore.Objects;
using Microsoft.Data.Sqlite;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The data jobs of the main window's menu (CSV export and upload, backup, import) and the
    /// update check, through the workers the kernel's menu methods call once the user has picked
    /// the file. Each test has its own data folders in the temporary folder.
    /// </summary>
    [Collection("Global")]
    public class DataJobTests : IClassFixture<VendorServerFixture>, IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "DataJobTests_" + Guid.NewGuid().ToString("N"));
        private readonly VendorServerFixture m_Server;

        public DataJobTests(VendorServerFixture server)
        {
            m_Server = server;
            // Every folder the jobs read or write lies under the test folder, so backup, restore
            // and import stay inside it.
            Global.LocalSettingsDirectory = Path.Combine(m_Folder, "Local");
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Data", "Database");
            Global.DataDirectory = Path.Combine(m_Folder, "Data");
            Global.CustomerScansDirectory = Path.Combine(m_Folder, "Data", "Scans");
            Global.Customer3DModelsDirectory = Path.Combine(m_Folder, "Data", "3D");
            Global.OrdersStorageDirectory = Path.Combine(m_Folder, "Orders");
            Global.BackupDirectory = Path.Combine(m_Folder, "Data", "Backup");
            Global.DatabaseVersion = Global.MaxDatabaseVersion;
            Database.EnsureDefaultDatabase();
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
            // CurrentVersion is static and the update test sets it, so it is put back to null for
            // later tests.
            UpdateManager.CurrentVersion = null;
        }

        private static Customer SaveNew(string firstName, string lastName, params string[] scanAnnotations)
        {
            Customer customer = new Customer { FirstName = firstName, LastName = lastName };
            customer.SaveCustomer();
            foreach (string annotations in scanAnnotations)
            {
                // A new ScanData for each annotation makes each save a separate scan, so the
                // export below has one row per annotation.
                customer.CurrentScanData = new ScanData { Annotations = annotations };
                customer.SaveScanData();
            }
            return customer;
        }

        [Theory]
        [InlineData(';', true)]
        [InlineData('\t', false)]
        public void CsvExportWritesEveryMeasurementWithTheChosenSeparator(char separator, bool withColumnNames)
        {
            Customer customer = SaveNew("Anna", "Berg", "first scan", "second; scan");
            SaveNew("Carl", "Dorn", "other customer");
            // The separator and header switch are Global settings that WriteCsv reads; the two
            // cases try a semicolon with column names and a tab without.
            Global.CsvExportSeparatorChar = separator;
            Global.CsvExportWithColumnNames = withColumnNames;
            string file = Path.Combine(m_Folder, "export.csv");

            // Only the first customer's ID is passed, so the other customer's scan must not
            // appear.
            FeetScanApplication.WriteCsv(new[] { customer.CustomerID }, file);

            string[] lines = File.ReadAllLines(file);
            // Two scans give two data rows, plus the header row when column names are on.
            Assert.Equal(withColumnNames ? 3 : 2, lines.Length);
            Assert.Equal(withColumnNames, lines[0].StartsWith("CustomerID" + separator + "FirstName" + separator + "LastName"));
            // Every row starts with the ID, first name and last name, and the last row belongs to
            // the second scan.
            Assert.Equal(new[] { customer.CustomerID.ToString(), "Anna", "Berg" }, lines.Last().Split(separator).Take(3));
            // A value holding the separator is quoted.
            Assert.EndsWith(separator == ';' ? ";\"second; scan\"" : "\tsecond; scan", lines.Last());
        }

        [Fact]
        public void RestoredBackupGivesBackTheCustomersAndTheGlobalSettings()
        {
            // The database and its settings file outside the data folders, as the program keeps them.
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Database");
            Database.EnsureDefaultDatabase();
            Global.SaveGlobalConfigSetting("ClientName", "Stride Shop");
            SaveNew("Anna", "Berg");
            Customer removed = SaveNew("Carl", "Dorn");
            string scan = Path.Combine(Global.CustomerScansDirectory, "1_Left.png");
            Directory.CreateDirectory(Global.CustomerScansDirectory);
            File.WriteAllText(scan, "left foot");

            // The archive is taken here; every change below must be undone by restoring it.
            string archive = FeetScanApplication.CreateBackupArchive();
            Customer.Delete(removed.CustomerID);
            SaveNew("Eva", "Fink");
            File.Delete(scan);
            Global.SaveGlobalConfigSetting("ClientName", "Other Shop");
            FeetScanApplication.RestoreBackupArchive(archive);

            // Only the two backed-up customers come back: the deleted one returns and the one
            // added after the backup is gone.
            Assert.Equal(new[] { "Berg", "Dorn" }, Customer.GetCustomers(false).Select(c => c.LastName));
            Assert.Equal("left foot", File.ReadAllText(scan));
            // The global setting changed after the backup reads back its earlier value, so the
            // archive carries it too.
            Assert.Equal("Stride Shop", Global.ReadGlobalConfigSetting("ClientName", ""));
        }

        [Fact]
        public void ImportOfNewDataAddsOnlyCustomersNotPresentWithTheirScans()
        {
            SaveNew("Anna", "Berg");
            // The source has a Database folder and a Scans folder side by side under one parent.
            string sourceDb = Path.Combine(m_Folder, "Other", "Database", "data.db");
            string sourceScans = Path.Combine(m_Folder, "Other", "Scans");
            Directory.CreateDirectory(sourceScans);
            File.WriteAllText(Path.Combine(sourceScans, "7_Left.png"), "left foot");
            Database.CreateDatabase(sourceDb, Global.DatabaseVersion);
            using (SqliteConnection connection = Database.Open(sourceDb))
            {
                // Same name as the local customer in a different case, which the import counts as
                // already present.
                CustomerData.SaveCustomer(connection, new Customer { FirstName = "anna", LastName = "BERG" });
                Customer newCustomer = new Customer { FirstName = "Carl", LastName = "Dorn" };
                CustomerData.SaveCustomer(connection, newCustomer);
                // The stored path names the local scans folder, while the file exists only in the
                // source's Scans folder, so the import has to take it from there by name.
                ScanData scan = new ScanData { LeftFootImageFileName = Path.Combine(Global.CustomerScansDirectory, "7_Left.png") };
                scan.CustomerID = newCustomer.CustomerID;
                CustomerData.SaveScanData(connection, scan);
            }

            // One customer is added, since the case-different duplicate is skipped.
            Assert.Equal(1, FeetScanApplication.ImportCustomers(sourceDb, true));

            Assert.Equal(new[] { "Berg", "Dorn" }, Customer.GetCustomers(false).Select(c => c.LastName));
            Customer imported = Customer.GetCustomers(false).Last();
            Assert.Equal("left foot", File.ReadAllText(imported.CurrentScanData.LeftFootImageFileName));
        }
    
        [Fact]
        public void UploadedCsvFileReachesTheServer()
        {
            Customer customer = SaveNew("Anna", "Berg", "first scan");
            Global.CsvExportSeparatorChar = ';';
            Global.DataExportUserName = "shop1";
            // NetworkCredential turns the plain string into the SecureString the password setting
            // holds.
            Global.DataExportPassword = new NetworkCredential(string.Empty, "secret").SecurePassword;
            string file = Path.Combine(m_Folder, "Anna Berg (1).csv");
            FeetScanApplication.WriteCsv(new[] { customer.CustomerID }, file);

            FeetScanApplication.UploadFile(file, m_Server.BaseUrl + "/upload");

            // The server keeps the upload in a folder named after the user name, with the file
            // name unchanged.
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(m_Server.UploadDirectory, "shop1", "Anna Berg (1).csv")));
        }

        [Fact]
        public void UpdateIsFoundWhenTheVersionFileIsNewerOnly()
        {
            // The version file gives the version, the setup file name and the mandatory flag as
            // key=value lines.
            File.WriteAllText(Path.Combine(m_Server.DownloadDirectory, "FootStepsVersionInfo.txt"), "Version=2.1.0.0\nSetup=FootStepsSetup.exe\nMandatory=true\n");
            string url = m_Server.BaseUrl + "/download/FootStepsVersionInfo.txt";
            string setupFileUrl;
            bool isMandatory;

            UpdateManager.CurrentVersion = new Version(2, 0, 5, 0);
            Assert.True(UpdateManager.CheckForUpdate(url, out setupFileUrl, out isMandatory));
            Assert.Equal(m_Server.BaseUrl + "/download/FootStepsSetup.exe", setupFileUrl);
            Assert.True(isMandatory);

            UpdateManager.CurrentVersion = new Version(2, 1, 0, 0);
            // An equal version is not an update, and the setup URL is then null.
            Assert.False(UpdateManager.CheckForUpdate(url, out setupFileUrl, out isMandatory));
            Assert.Null(setupFileUrl);
        }
    }
}
