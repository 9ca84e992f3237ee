using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using Microsoft.Data.Sqlite;
using Microsoft.Win32;

using JaldeVia.FsApplicationCore.Data;
using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore
{
    public abstract partial class FeetScanApplication
    {
        #region Data Jobs Constants

        /// <summary>
        /// The folder of the database file in a backup archive.
        /// </summary>
        private const string BackupDatabaseFolder = "Database";

        /// <summary>
        /// The global settings file beside the database, kept in the archive's database folder.
        /// </summary>
        private const string BackupSettingsFile = "settings.xml";

        #endregion

        #region Data Jobs

        /// <summary>
        /// Exports the current customer with the latest measurement to a CSV file the user picks.
        /// </summary>
        public void CsvExport()
        {
            Customer customer = this.Customer;

            if (Customer.IsEmpty(customer))
            {
                this.ShowMessageBox(LngTextProvider.GetText("MessageNoCustomer"), MsgBoxButtons.OK, MsgBoxIcon.Warning);
                return;
            }

            string fileName = this.AskForCsvFile(customer.FullName);

            if (fileName == null) return;

            this.RunDataJob(() => WriteCsv(new Tuple<Customer, ScanData>[] { Tuple.Create(customer, customer.CurrentScanData) }, fileName),
                "MessageCsvExportFailed");
        }

        /// <summary>
        /// Exports the customers with their measurements to a CSV file the user picks.
        /// </summary>
        /// <param name="customerIds">The customers.</param>
        /// <param name="fileNameTemplate">The proposed file name, without extension.</param>
        /// <param name="mode">The measurements written: all (<see cref="ExportMode.All"/>).</param>
        public void CsvExportCustomerTo(int[] customerIds, string fileNameTemplate, ExportMode mode)
        {
            string fileName = this.AskForCsvFile(fileNameTemplate);

            if (fileName == null) return;

            this.RunDataJob(() => WriteCsv(customerIds, fileName), "MessageCsvExportFailed");
        }

        /// <summary>
        /// Exports the customers with their measurements to a CSV file and uploads it with the export
        /// user name and password (<see cref="Global.DataExportUserName"/>, <see cref="Global.DataExportPassword"/>).
        /// </summary>
        /// <param name="customerIds">The customers.</param>
        /// <param name="fileNameTemplate">The file name, without extension.</param>
        /// <param name="mode">The measurements written: all (<see cref="ExportMode.All"/>).</param>
        /// <param name="destinationUrl">The address the file is uploaded to.</param>
        public void CsvExportCustomer(int[] customerIds, string fileNameTemplate, ExportMode mode, string destinationUrl)
        {
            bool uploaded = this.RunDataJob(() =>
            {
                string directory = Path.Combine(Path.GetTempPath(), Global.ApplicationName + " Export");
                Directory.CreateDirectory(directory);

                string fileName = Path.Combine(directory, ToFileName(fileNameTemplate) + ".csv");

                try
                {
                    WriteCsv(customerIds, fileName);
                    UploadFile(fileName, destinationUrl);
                }
                finally
                {
                    File.Delete(fileName);
                }
            }, "MessageCsvUploadFailed");

            if (uploaded)
            {
                this.ShowMessageBox(LngTextProvider.GetText("MessageCsvUploaded"), MsgBoxButtons.OK, MsgBoxIcon.Information);
            }
        }

        /// <summary>
        /// Puts the database and the data folders into a new archive in <see cref="Global.BackupDirectory"/>.
        /// </summary>
        public void CreateBackup()
        {
            string archive = null;

            if (this.RunDataJob(() => archive = CreateBackupArchive(), "MessageBackupFailed"))
            {
                this.ShowMessageBox(String.Format(LngTextProvider.GetText("MessageBackupCreated"), archive), MsgBoxButtons.OK, MsgBoxIcon.Information);
            }
        }

        /// <summary>
        /// Restores a backup archive the user picks, after asking; the current customer is then
        /// taken from the restored database and the active add-in's view shown again.
        /// </summary>
        public void RestoreBackup()
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = LngTextProvider.GetText("FileFilterBackupFiles");
            if (Directory.Exists(Global.BackupDirectory)) dialog.InitialDirectory = Global.BackupDirectory;
            if (dialog.ShowDialog() != true) return;

            if (this.ShowMessageBox(LngTextProvider.GetText("MessageRestoreBackupQuestion"), MsgBoxButtons.YesNo, MsgBoxIcon.Warning) != DlgResult.Yes) return;

            if (!this.RunDataJob(() => RestoreBackupArchive(dialog.FileName), "MessageRestoreBackupFailed")) return;

            // The current customer may have changed or be gone with the restored database.
            Customer customer = this.Customer != null && this.Customer.CustomerID > 0 ? Customer.Load(this.Customer.CustomerID) : null;

            this.SetCustomer(customer ?? Customer.CreateTemporary(String.Empty, String.Empty));
            this.UpdateActiveAddIn();
            this.ShowMessageBox(LngTextProvider.GetText("MessageBackupRestored"), MsgBoxButtons.OK, MsgBoxIcon.Information);
        }

        /// <summary>
        /// Imports the customers and their scans from another database the user picks; the active
        /// add-in's view is then shown again.
        /// </summary>
        /// <param name="newDataOnly">Only customers whose first and last name are not present yet.</param>
        public void ImportData(bool newDataOnly)
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = LngTextProvider.GetText("FileFilterDatabaseFiles");
            if (dialog.ShowDialog() != true) return;

            int count = 0;

            if (this.RunDataJob(() => count = ImportCustomers(dialog.FileName, newDataOnly), "MessageImportFailed"))
            {
                this.ShowMessageBox(String.Format(LngTextProvider.GetText("MessageDataImported"), count), MsgBoxButtons.OK, MsgBoxIcon.Information);
            }
            this.UpdateActiveAddIn();
        }

        #endregion

        #region Data Job Workers

        /// <summary>
        /// Writes the customers with all their measurements to a CSV file.
        /// </summary>
        internal static void WriteCsv(int[] customerIds, string fileName)
        {
            List<Tuple<Customer, ScanData>> rows = new List<Tuple<Customer, ScanData>>();

            foreach (int id in customerIds)
            {
                Customer customer = Customer.Load(id);

                if (customer == null) continue;

                foreach (ScanData scan in customer.GetAllScanData())
                {
                    rows.Add(Tuple.Create(customer, scan));
                }
            }

            WriteCsv(rows, fileName);
        }

        /// <summary>
        /// Writes one line a measurement, with <see cref="Global.CsvExportSeparatorChar"/> and, when
        /// <see cref="Global.CsvExportWithColumnNames"/> is set, a line of column names first.
        /// </summary>
        internal static void WriteCsv(IEnumerable<Tuple<Customer, ScanData>> rows, string fileName)
        {
            char separator = Global.CsvExportSeparatorChar;
            StringBuilder text = new StringBuilder();

            if (Global.CsvExportWithColumnNames)
            {
                AppendCsvLine(text, separator, "CustomerID", "FirstName", "LastName", "Title", "Gender", "DateOfBirth",
                    "Weight", "Size", "CustomerShoeSize", "ZipCode", "City", "Country", "CustomerNoExt", "ScanDate",
                    "LeftFootImage", "RightFootImage", "FootType", "ShoeSize", "ShoeSizeUnit", "HasPressureAnalysis",
                    "Annotations");
            }

            foreach (Tuple<Customer, ScanData> row in rows)
            {
                Customer customer = row.Item1;
                ScanData scan = row.Item2;

                AppendCsvLine(text, separator, customer.CustomerID.ToString(CultureInfo.InvariantCulture),
                    customer.FirstName, customer.LastName, customer.Title, customer.Gender.ToString(), customer.DateOfBirth,
                    customer.Weight, customer.Size, customer.ShoeSize, customer.ZipCode, customer.City, customer.Country,
                    customer.CustomerNoExt, scan.CreationUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    Path.GetFileName(scan.LeftFootImageFileName), Path.GetFileName(scan.RightFootImageFileName),
                    scan.FootType.ToString(), scan.ShoeSize.ToString(CultureInfo.InvariantCulture), scan.ShoeSizeUnit.ToString(),
                    scan.HasPressureAnalysis.ToString(), scan.Annotations);
            }

            File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(true));
        }

        /// <summary>
        /// Uploads a file (HTTP PUT to the address followed by "/" and the file name) with the export
        /// user name and password as basic authentication.
        /// </summary>
        internal static void UploadFile(string fileName, string url)
        {
            string password = Global.DataExportPassword == null ? String.Empty : new NetworkCredential(String.Empty, Global.DataExportPassword).Password;
            string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(Global.DataExportUserName + ":" + password));

            using (HttpClient client = new HttpClient())
            using (FileStream stream = File.OpenRead(fileName))
            using (StreamContent content = new StreamContent(stream))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);

                using (HttpResponseMessage response = client.PutAsync(url.TrimEnd('/') + "/" + Uri.EscapeDataString(Path.GetFileName(fileName)), content).GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        /// <summary>
        /// Writes the database with the global settings file beside it (folder "Database") and the
        /// data folders (each under its own name; a folder inside another goes with that one) into
        /// a new archive in
        /// <see cref="Global.BackupDirectory"/>. Files lying in the backup folder itself are left out.
        /// </summary>
        /// <returns>The archive's path.</returns>
        internal static string CreateBackupArchive()
        {
            string databaseFile = Path.GetFullPath(Global.GetDataDBFile(Global.DatabaseVersion));
            string settingsFile = Path.Combine(Path.GetDirectoryName(databaseFile), BackupSettingsFile);
            string backupDirectory = Path.GetFullPath(Global.BackupDirectory);

            Directory.CreateDirectory(backupDirectory);

            string archive = Path.Combine(backupDirectory,
                String.Format(CultureInfo.InvariantCulture, "{0} Backup {1:yyyy-MM-dd HH-mm-ss}.zip", Global.ApplicationName, DateTime.Now));

            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(databaseFile, BackupDatabaseFolder + "/" + Path.GetFileName(databaseFile));
                if (File.Exists(settingsFile)) zip.CreateEntryFromFile(settingsFile, BackupDatabaseFolder + "/" + BackupSettingsFile);

                List<KeyValuePair<string, string>> folders = GetBackupFolders().ToList();

                for (int i = 0; i < folders.Count; i++)
                {
                    KeyValuePair<string, string> folder = folders[i];

                    // A folder inside another one, or named before, is archived with that one.
                    if (!Directory.Exists(folder.Value)
                        || folders.Where((other, j) => SamePath(other.Value, folder.Value) ? j < i : IsInFolder(folder.Value, other.Value)).Any()) continue;

                    foreach (string file in Directory.EnumerateFiles(folder.Value, "*", SearchOption.AllDirectories))
                    {
                        string fullName = Path.GetFullPath(file);

                        if (SamePath(fullName, databaseFile) || SamePath(fullName, settingsFile) || SamePath(Path.GetDirectoryName(fullName), backupDirectory)) continue;

                        zip.CreateEntryFromFile(fullName, folder.Key + "/" + Path.GetRelativePath(folder.Value, fullName).Replace('\\', '/'));
                    }
                }
            }

            return archive;
        }

        /// <summary>
        /// Restores a backup archive: the database replaces the current one, the global settings
        /// file the one beside it, the files go into the current data folders (files of the same
        /// name are replaced).
        /// </summary>
        internal static void RestoreBackupArchive(string archive)
        {
            Dictionary<string, string> folders = GetBackupFolders();

            using (ZipArchive zip = ZipFile.OpenRead(archive))
            {
                if (!zip.Entries.Any(entry => entry.FullName.StartsWith(BackupDatabaseFolder + "/", StringComparison.Ordinal)))
                {
                    throw new InvalidDataException(String.Format(LngTextProvider.GetText("MessageNoBackupArchive"), archive));
                }

                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    int separator = entry.FullName.IndexOf('/');

                    if (separator <= 0 || entry.FullName.EndsWith("/", StringComparison.Ordinal)) continue;

                    string key = entry.FullName.Substring(0, separator);
                    string target;

                    if (key == BackupDatabaseFolder)
                    {
                        target = Path.GetFullPath(Global.GetDataDBFile(Global.DatabaseVersion));
                        if (entry.Name == BackupSettingsFile) target = Path.Combine(Path.GetDirectoryName(target), BackupSettingsFile);
                    }
                    else
                    {
                        string folder;

                        if (!folders.TryGetValue(key, out folder)) continue;

                        target = Path.GetFullPath(Path.Combine(folder, entry.FullName.Substring(separator + 1)));
                        if (!IsInFolder(target, folder)) continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }

        /// <summary>
        /// Adds the customers of another database, with their scan data and scan images, to the
        /// program's database. The images are looked for where the other database keeps them: the
        /// scans folder placed to it as <see cref="Global.CustomerScansDirectory"/> is placed to the
        /// program's database; images not found are left out.
        /// </summary>
        /// <param name="sourceDbFile">The other database.</param>
        /// <param name="newDataOnly">Only customers whose first and last name are not present yet.</param>
        /// <returns>The number of customers added.</returns>
        internal static int ImportCustomers(string sourceDbFile, bool newDataOnly)
        {
            string scansDirectory = Path.GetFullPath(Global.CustomerScansDirectory);
            string sourceScansDirectory = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sourceDbFile)),
                Path.GetRelativePath(Path.GetDirectoryName(Path.GetFullPath(Global.GetDataDBFile(Global.DatabaseVersion))), scansDirectory)));
            int count = 0;

            using (SqliteConnection source = Database.Open(sourceDbFile))
            using (SqliteConnection target = Database.Open())
            {
                foreach (Customer customer in CustomerData.LoadCustomers(source, null))
                {
                    if (newDataOnly && Customer.CustomerExists(customer.FirstName, customer.LastName)) continue;

                    int sourceId = customer.CustomerID;
                    IList<ScanData> scans = CustomerData.LoadScanData(source, sourceId);

                    customer.CustomerID = 0;
                    CustomerData.SaveCustomer(target, customer);

                    foreach (ScanData scan in scans)
                    {
                        string[] fileNames = scan.GetFileNames();

                        for (int i = 0; i < fileNames.Length; i++)
                        {
                            // Names kept relative to the scans folder are read as names in the program's scans folder.
                            if (String.IsNullOrEmpty(fileNames[i]) || !SamePath(Path.GetDirectoryName(Path.GetFullPath(fileNames[i])), scansDirectory)) continue;

                            string name = Path.GetFileName(fileNames[i]);
                            string sourceFile = Path.Combine(sourceScansDirectory, name);
                            string prefix = sourceId.ToString(CultureInfo.InvariantCulture) + "_";
                            string targetFile = Path.Combine(scansDirectory, customer.CustomerID.ToString(CultureInfo.InvariantCulture) + "_"
                                + (name.StartsWith(prefix, StringComparison.Ordinal) ? name.Substring(prefix.Length) : name));

                            if (File.Exists(sourceFile))
                            {
                                Directory.CreateDirectory(scansDirectory);
                                File.Copy(sourceFile, targetFile, true);
                                scan.SetFileNameAt(i, targetFile);
                            }
                            else
                            {
                                scan.SetFileNameAt(i, null);
                            }
                        }

                        scan.ScanDataID = 0;
                        scan.CustomerID = customer.CustomerID;
                        CustomerData.SaveScanData(target, scan);
                    }

                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Appends one CSV line; a value holding the separator, a quote or a line break is quoted.
        /// </summary>
        internal static void AppendCsvLine(StringBuilder text, char separator, params string[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i] ?? String.Empty;
                if (i > 0)
                {
                    text.Append(separator);
                }
                if (value.IndexOfAny(new char[] { separator, '"', '\r', '\n' }) >= 0)
                {
                    value = "\"" + value.Replace("\"", "\"\"") + "\"";
                }
                text.Append(value);
            }
            text.Append("\r\n");
        }

        #endregion

        #region Data Job Private Methods

        /// <summary>
        /// Runs a job while the program shows that it works; an error is logged and shown with the
        /// text of the key ({0}: the error).
        /// </summary>
        /// <returns>False when the job failed.</returns>
        private bool RunDataJob(Action job, string errorTextKey)
        {
            this.BeginWait();
            try
            {
                job();
            }
            catch (Exception ex)
            {
                LogError(ex);
                this.EndWait();
                this.ShowMessageBox(String.Format(LngTextProvider.GetText(errorTextKey), ex.Message), MsgBoxButtons.OK, MsgBoxIcon.Error);
                return false;
            }
            this.EndWait();
            return true;
        }

        /// <summary>
        /// Asks for the CSV file to write.
        /// </summary>
        /// <returns>The file, or null when the user cancelled.</returns>
        private string AskForCsvFile(string fileNameTemplate)
        {
            SaveFileDialog dialog = new SaveFileDialog();

            dialog.Filter = LngTextProvider.GetText("FileFilterCsvFiles");
            dialog.DefaultExt = "csv";
            dialog.FileName = ToFileName(fileNameTemplate) + ".csv";
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// The text with the characters a file name can't hold replaced by '_'.
        /// </summary>
        private static string ToFileName(string text)
        {
            char[] invalid = Path.GetInvalidFileNameChars();

            return new string(text.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// The data folders a backup holds, by their name in the archive.
        /// </summary>
        private static Dictionary<string, string> GetBackupFolders()
        {
            Dictionary<string, string> folders = new Dictionary<string, string>();

            AddBackupFolder(folders, "Data", Global.DataDirectory);
            AddBackupFolder(folders, "Scans", Global.CustomerScansDirectory);
            AddBackupFolder(folders, "3DModels", Global.Customer3DModelsDirectory);
            AddBackupFolder(folders, "Orders", Global.OrdersStorageDirectory);
            return folders;
        }

        private static void AddBackupFolder(Dictionary<string, string> folders, string name, string folder)
        {
            if (!String.IsNullOrEmpty(folder)) folders.Add(name, Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }

        /// <summary>
        /// Whether the path is the folder or lies inside it (full paths).
        /// </summary>
        private static bool IsInFolder(string path, string folder)
        {
            return SamePath(path, folder) || path.StartsWith(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static bool SamePath(string path1, string path2)
        {
            return String.Equals(path1.TrimEnd(Path.DirectorySeparatorChar), path2.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
