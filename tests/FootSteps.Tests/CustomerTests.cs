/*
 * Exercises Customer storage against a fresh SQLite database for each test: saving and loading
 * every field, search, the duplicate-name check, copying a temporary customer's scans, the
 * privacy-mode filter, first-start creation of the database, and a database copied to another
 * folder. Global is static, so the class sits in the shared Global collection, whose tests xUnit
 * runs one after another.
 */
using System;
using System.IO;
using System.Linq;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.Data;
using JaldeVia.FsApplicationCore.Manager;
using JaldeVia.FsApplicationCore.Objects;
using Microsoft.Data.Sqlite;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// Customers in the database, as the customer dialog, the views and the settings dialog use
    /// them. Each test has its own data folder in the temporary folder.
    /// </summary>
    [Collection("Global")]
    public class CustomerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the Guid gives every test its own folder.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "CustomerTests_" + Guid.NewGuid().ToString("N"));

        public CustomerTests()
        {
            Global.Initialize("Maker", "FootSteps", Path.Combine(m_Folder, "Data"), "data.db", "fslc", null, null, null);
            Global.LocalSettingsDirectory = Path.Combine(m_Folder, "Local");
            // GetDataDBFile picks the file name from the version, so setting the version first
            // creates the file the later calls open.
            Global.DatabaseVersion = Global.MaxDatabaseVersion;
            Database.CreateDatabase(Global.GetDataDBFile(Global.DatabaseVersion), Global.DatabaseVersion);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        private static Customer SaveNew(string firstName, string lastName, bool visibleInPrivacyMode)
        {
            Customer customer = new Customer { FirstName = firstName, LastName = lastName, IsVisibleInPrivacyMode = visibleInPrivacyMode };
            Assert.True(customer.SaveCustomer());
            return customer;
        }

        [Fact]
        public void NewCustomerIsFoundByNameAndLoadedBackWithEveryField()
        {
            // Reflection picks every public writable string property, so a new text field is
            // covered without changing the test; the count checked below must still be raised with
            // it.
            var textFields = typeof(Customer).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite).ToList();
            Customer customer = new Customer { Gender = Gender.Female, Flex = 2, IsVisibleInPrivacyMode = true };
            // Each field holds its own name plus " value", so two fields swapped while saving or
            // loading show up as a mismatch.
            textFields.ForEach(p => p.SetValue(customer, p.Name + " value"));
            Assert.True(Customer.IsNewCustomer(customer));

            Assert.True(customer.SaveCustomer());

            Assert.True(customer.CustomerID > 0);
            // The search words are lower case and give the last name before the first, so the test
            // expects a match that ignores case and word order.
            Customer found = Customer.Search("lastname value firstname", false).Single();
            Customer loaded = Customer.Load(found.CustomerID);
            Assert.Equal(23, textFields.Count);
            textFields.ForEach(p => Assert.Equal(p.Name + " value", p.GetValue(loaded)));
            Assert.Equal(Gender.Female, loaded.Gender);
            Assert.Equal(2, loaded.Flex);
            Assert.True(loaded.IsVisibleInPrivacyMode);
            Assert.False(Customer.IsNewCustomer(loaded));
        }

        [Fact]
        public void DuplicateNameIsFound()
        {
            SaveNew("Anna", "Berg", false);

            // Extra spaces and a different case still count as the same name, but a longer name
            // that only starts with the saved last name does not.
            Assert.True(Customer.CustomerExists(" anna", "BERG "));
            Assert.False(Customer.CustomerExists("Anna", "Bergmann"));
        }

        [Fact]
        public void TemporaryCustomersScansAreCopiedIntoTheDataFolder()
        {
            Customer customer = Customer.CreateTemporary("New", "Customer");
            DateTime scanned = DateTime.UtcNow;
            string left = Customer.GetImageFileName(Global.CustomerScansDirectory, customer, Side.Left, scanned);
            string right = Customer.GetImageFileName(Global.CustomerScansDirectory, customer, Side.Right, scanned);
            // GetImageFileName only builds a path, so the test creates its folder before writing
            // the two image files.
            Directory.CreateDirectory(Path.GetDirectoryName(left));
            File.WriteAllText(left, "left foot");
            File.WriteAllText(right, "right foot");
            customer.CurrentScanData.LeftFootImageFileName = left;
            customer.CurrentScanData.RightFootImageFileName = right;
            Assert.False(Customer.IsEmpty(customer));
            Assert.True(Customer.IsTemporary(customer));

            // As the customer dialog saves a temporary customer.
            customer.FirstName = "Carl";
            customer.LastName = "Dorn";
            // SaveCustomer runs before the copy and Save after it, so the scan loaded below holds
            // the copied paths.
            customer.SaveCustomer();
            customer.CopyTemporaryFilesToDataDir();
            customer.Save();

            ScanData scan = Customer.Load(customer.CustomerID).CurrentScanData;
            Assert.True(scan.HasLeftAndRightImages);
            // GetFullPath makes the comparison independent of how the scans directory was written.
            Assert.Equal(Path.GetFullPath(Global.CustomerScansDirectory), Path.GetDirectoryName(scan.LeftFootImageFileName));
            Assert.Equal("left foot", File.ReadAllText(scan.LeftFootImageFileName));
            Assert.Equal("right foot", File.ReadAllText(scan.RightFootImageFileName));
            Assert.False(Customer.IsTemporary(customer));
            File.Delete(left);
            File.Delete(right);
        }

        [Fact]
        public void PrivacyModeListsOnlyCustomersVisibleInIt()
        {
            Customer visible = SaveNew("Eva", "Fink", true);
            Customer hidden = SaveNew("Eva", "Gold", false);

            // With privacy mode on, both the full list and the search return only the customer
            // marked visible; with it off, the search finds both.
            Assert.Equal(new[] { visible.CustomerID }, Customer.GetCustomers(true).Select(c => c.CustomerID));
            Assert.Equal(new[] { visible.CustomerID }, Customer.Search("eva", true).Select(c => c.CustomerID));
            Assert.Equal(2, Customer.Search("eva", false).Count);
            Assert.False(Customer.Load(hidden.CustomerID).IsVisibleInPrivacyMode);
        }

        [Fact]
        public void FirstStartCreatesTheDatabaseButAMissingOneIsNotReplaced()
        {
            Global.DatabaseDirectory = Path.Combine(m_Folder, "New machine");

            Assert.True(Database.EnsureDefaultDatabase());

            string file = Global.GetDataDBFile(Global.DatabaseVersion);
            Assert.True(File.Exists(file));
            Assert.Empty(Customer.GetCustomers(false));

            // A database gone from its directory, or a directory set in the settings that is gone:
            // the start asks for the file.
            File.Delete(file);
            // Deleting only the file is enough for the call to return false.
            Assert.False(Database.EnsureDefaultDatabase());
            // A directory saved in the local settings and then deleted: the call returns false and
            // does not make the directory again.
            Global.SaveLocalConfigSetting("DatabaseDirectory", Global.DatabaseDirectory);
            Directory.Delete(Global.DatabaseDirectory, true);
            Assert.False(Database.EnsureDefaultDatabase());
            Assert.False(Directory.Exists(Global.DatabaseDirectory));
        }

        [Fact]
        public void DatabaseCopiedToAnotherFolderOpensThere()
        {
            Customer customer = SaveNew("Hans", "Iske", true);
            customer.CurrentScanData.LeftFootImageFileName = Customer.GetImageFileName(Global.CustomerScansDirectory, customer, Side.Left, DateTime.UtcNow);
            customer.SaveScanData();
            string newDirectory = Path.Combine(m_Folder, "Moved");
            // The copy gets the file name GetDataDBFile gives for the highest version, so after
            // the switch below it is found under its usual name.
            string newDb = Path.Combine(newDirectory, Path.GetFileName(Global.GetDataDBFile(Global.MaxDatabaseVersion)));
            Directory.CreateDirectory(newDirectory);

            // Copies the data database from the current version's file to the new file at the
            // highest version.
            DatabaseManager.CopyDatabase(DatabaseType.Data, Global.GetDataDBFile(Global.DatabaseVersion), Global.DatabaseVersion, newDb, Global.MaxDatabaseVersion, true);
            Global.DatabaseDirectory = newDirectory;
            Global.CustomerScansDirectory = Path.Combine(newDirectory, "Scans");

            Assert.Equal(newDb, Global.GetDataDBFile(Global.DatabaseVersion));
            Customer loaded = Customer.Load(customer.CustomerID);
            Assert.Equal("Iske", loaded.LastName);
            // The test expects the loaded image path to sit in the new scans directory, not the
            // one it was saved under.
            Assert.Equal(Global.CustomerScansDirectory, Path.GetDirectoryName(loaded.CurrentScanData.LeftFootImageFileName));
            using (SqliteConnection connection = Database.Open())
            using (SqliteCommand command = new SqliteCommand("PRAGMA user_version", connection))
            {
                // user_version holds the database's version number, and the copy is expected to
                // carry the highest one.
                Assert.Equal(Global.MaxDatabaseVersion, Convert.ToInt32(command.ExecuteScalar()));
            }
        }
    }
}
