using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeVia.FsApplicationCore.Data;
using Microsoft.Data.Sqlite;

namespace JaldeVia.FsApplicationCore.Objects
{
    /// <summary>
    /// A customer of the shop, with the scan data of their feet and their order documents, kept in
    /// the program's database (<see cref="Database"/>). A customer whose <see cref="CustomerID"/> is
    /// 0 or less is not saved yet.
    /// </summary>
    public partial class Customer
    {
        #region Fields

        private bool m_IsTemporary;
        private ScanData m_CurrentScanData;

        #endregion

        #region Properties

        /// <summary>
        /// The id in the database; 0 or less while not saved.
        /// </summary>
        public int CustomerID { get; internal set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public Gender Gender { get; set; }

        /// <summary>
        /// The date of birth as typed.
        /// </summary>
        public string DateOfBirth { get; set; }
        public string Weight { get; set; }

        /// <summary>
        /// The body height as typed.
        /// </summary>
        public string Size { get; set; }
        public string ShoeSize { get; set; }
        public string Street { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// The customer's occupation.
        /// </summary>
        public string Career { get; set; }
        public string Doctor { get; set; }
        public string Insurance { get; set; }

        /// <summary>
        /// The patient number with the insurance.
        /// </summary>
        public string PatID { get; set; }
        public string Phone { get; set; }
        public string Cellular { get; set; }
        public string Fax { get; set; }
        public string eMail { get; set; }
        public string HomePage { get; set; }
        public string Annotations { get; set; }

        /// <summary>
        /// The customer number in another system.
        /// </summary>
        public string CustomerNoExt { get; set; }

        /// <summary>
        /// The flex level: 0 none, 1 starter, 2 allrounder, 3 professional.
        /// </summary>
        public int Flex { get; set; }

        /// <summary>
        /// The customer is listed while the program is in privacy mode.
        /// </summary>
        public bool IsVisibleInPrivacyMode { get; set; }

        /// <summary>
        /// First and last name.
        /// </summary>
        public string FullName
        {
            get { return string.Format("{0} {1}", this.FirstName, this.LastName).Trim(); }
        }

        /// <summary>
        /// The latest scan data of the customer, or new scan data when there is none. Assign new
        /// scan data for a new scan; <see cref="SaveScanData"/> saves it.
        /// </summary>
        public ScanData CurrentScanData
        {
            get
            {
                if (this.m_CurrentScanData == null)
                {
                    this.m_CurrentScanData = this.GetAllScanData().LastOrDefault() ?? new ScanData();
                }
                return this.m_CurrentScanData;
            }
            set { this.m_CurrentScanData = value; }
        }

        /// <summary>
        /// Where the images of customers not saved yet are kept until
        /// <see cref="CopyTemporaryFilesToDataDir"/>.
        /// </summary>
        internal static string TemporaryDirectory
        {
            get { return Path.Combine(Path.GetTempPath(), Global.ApplicationName ?? string.Empty, "Scans"); }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// A customer to scan before the real one is entered: not saved, its names are
        /// placeholders the customer dialog does not show.
        /// </summary>
        public static Customer CreateTemporary(string firstName, string lastName)
        {
            Customer customer = new Customer();
            customer.FirstName = firstName;
            customer.LastName = lastName;
            customer.m_IsTemporary = true;
            return customer;
        }

        /// <summary>
        /// Null, or a customer not saved, not temporary and without a name.
        /// </summary>
        public static bool IsEmpty(Customer customer)
        {
            return customer == null
                || (customer.CustomerID <= 0 && !customer.m_IsTemporary
                    && string.IsNullOrWhiteSpace(customer.FirstName) && string.IsNullOrWhiteSpace(customer.LastName));
        }

        /// <summary>
        /// A temporary customer (<see cref="CreateTemporary"/>) not saved yet.
        /// </summary>
        public static bool IsTemporary(Customer customer)
        {
            return customer != null && customer.m_IsTemporary && customer.CustomerID <= 0;
        }

        /// <summary>
        /// A customer not saved yet.
        /// </summary>
        public static bool IsNewCustomer(Customer customer)
        {
            return customer != null && customer.CustomerID <= 0;
        }

        /// <summary>
        /// Whether a saved customer has this name (case and surrounding spaces ignored).
        /// </summary>
        public static bool CustomerExists(string firstName, string lastName)
        {
            using (SqliteConnection connection = Database.Open())
            using (SqliteCommand command = Database.CreateCommand(connection,
                "SELECT COUNT(*) FROM Customers WHERE trim(FirstName) = @p0 COLLATE NOCASE AND trim(LastName) = @p1 COLLATE NOCASE",
                (firstName ?? string.Empty).Trim(), (lastName ?? string.Empty).Trim()))
            {
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Decides whether a customer may be saved. An empty customer may not.
        /// </summary>
        /// <param name="customer">The customer to save.</param>
        /// <param name="checkDuplicateName">Not read: the customer dialog asks about a duplicate
        /// name itself before it saves.</param>
        /// <param name="checkRequiredNames">Refuse, with a message, a customer without first or
        /// last name.</param>
        public static bool ProceedWithSavingCustomer(Customer customer, bool checkDuplicateName, bool checkRequiredNames)
        {
            if (IsEmpty(customer))
            {
                return false;
            }

            if (checkRequiredNames && (string.IsNullOrWhiteSpace(customer.FirstName) || string.IsNullOrWhiteSpace(customer.LastName)))
            {
                ShowMessage(LngTextProvider.GetText("MessageCustomerDataIncomplete"), MsgBoxButtons.OK, MsgBoxIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a customer's scan data may be saved: not for an empty customer. The scan
        /// data of a customer not saved yet is kept in the temporary folder until the customer is
        /// saved.
        /// </summary>
        public static bool ProceedWithSavingScanData(Customer customer)
        {
            return !IsEmpty(customer);
        }

        /// <summary>
        /// The file name of a foot image: "&lt;id&gt;_&lt;side&gt;_&lt;time&gt;.png" in the directory.
        /// For a customer not saved yet it is "&lt;side&gt;_&lt;time&gt;.png" in the temporary folder,
        /// whatever the directory.
        /// </summary>
        public static string GetImageFileName(string directory, Customer customer, Side side, DateTime creationUtc)
        {
            return BuildImageFileName(directory, customer, side.ToString(), creationUtc);
        }

        /// <summary>
        /// The file name of the whole scan, named as <see cref="GetImageFileName"/> names the feet.
        /// </summary>
        public static string GetOriginalImageFileName(string directory, Customer customer, DateTime creationUtc)
        {
            return BuildImageFileName(directory, customer, "Original", creationUtc);
        }

        /// <summary>
        /// Loads a customer; null when there is none with this id.
        /// </summary>
        public static Customer Load(int customerId)
        {
            using (SqliteConnection connection = Database.Open())
            {
                return CustomerData.LoadCustomers(connection, "CustomerID = @p0", customerId).FirstOrDefault();
            }
        }

        /// <summary>
        /// All customers sorted by name; in privacy mode only those visible in it.
        /// </summary>
        public static IList<Customer> GetCustomers(bool privacyMode)
        {
            using (SqliteConnection connection = Database.Open())
            {
                return CustomerData.LoadCustomers(connection, privacyMode ? "IsVisibleInPrivacyMode = 1" : null);
            }
        }

        /// <summary>
        /// The customers whose first name, last name, or first and last name in either order
        /// contain the text (case ignored); in privacy mode only those visible in it. A blank text
        /// finds all.
        /// </summary>
        public static IList<Customer> Search(string text, bool privacyMode)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return GetCustomers(privacyMode);
            }

            string pattern = "%" + text.Trim().Replace(@"\", @"\\").Replace("%", @"\%").Replace("_", @"\_") + "%";
            string where = @"(FirstName LIKE @p0 ESCAPE '\' OR LastName LIKE @p0 ESCAPE '\'
                OR (FirstName || ' ' || LastName) LIKE @p0 ESCAPE '\' OR (LastName || ' ' || FirstName) LIKE @p0 ESCAPE '\')"
                + (privacyMode ? " AND IsVisibleInPrivacyMode = 1" : string.Empty);

            using (SqliteConnection connection = Database.Open())
            {
                return CustomerData.LoadCustomers(connection, where, pattern);
            }
        }

        /// <summary>
        /// Deletes a customer with their scan data and order documents from the database.
        /// </summary>
        public static void Delete(int customerId)
        {
            using (SqliteConnection connection = Database.Open())
            {
                CustomerData.DeleteCustomer(connection, customerId);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the customer's record; a new customer gets its <see cref="CustomerID"/>.
        /// </summary>
        /// <returns>False for an empty customer, which is not saved.</returns>
        public bool SaveCustomer()
        {
            if (IsEmpty(this))
            {
                return false;
            }

            using (SqliteConnection connection = Database.Open())
            {
                CustomerData.SaveCustomer(connection, this);
            }
            return true;
        }

        /// <summary>
        /// Saves the customer's record and, when it holds anything, the current scan data.
        /// </summary>
        /// <returns>False for an empty customer, which is not saved.</returns>
        public bool Save()
        {
            if (!this.SaveCustomer())
            {
                return false;
            }

            if (this.m_CurrentScanData != null && this.m_CurrentScanData.HasContent)
            {
                this.SaveScanData();
            }
            return true;
        }

        /// <summary>
        /// Writes the images of the current scan data that have no file yet and, for a saved
        /// customer, saves the scan data.
        /// </summary>
        public void SaveScanData()
        {
            ScanData scan = this.CurrentScanData;
            if (scan.HasUnwrittenImages)
            {
                scan.WriteImageFiles();
            }

            if (this.CustomerID > 0)
            {
                scan.CustomerID = this.CustomerID;
                using (SqliteConnection connection = Database.Open())
                {
                    CustomerData.SaveScanData(connection, scan);
                }
            }
        }

        /// <summary>
        /// After a customer made in the temporary folder is saved: copies the images of its scan
        /// data into <see cref="Global.CustomerScansDirectory"/>, named with its id, and points the
        /// scan data at the copies. <see cref="Save"/> then saves them.
        /// </summary>
        public void CopyTemporaryFilesToDataDir()
        {
            ScanData scan = this.m_CurrentScanData;
            if (scan == null)
            {
                return;
            }

            if (scan.HasUnwrittenImages)
            {
                scan.WriteImageFiles();
            }

            string temporaryDirectory = Path.GetFullPath(TemporaryDirectory).TrimEnd(Path.DirectorySeparatorChar);
            string[] fileNames = scan.GetFileNames();
            for (int i = 0; i < fileNames.Length; i++)
            {
                if (string.IsNullOrEmpty(fileNames[i]) || !File.Exists(fileNames[i])
                    || !string.Equals(Path.GetDirectoryName(Path.GetFullPath(fileNames[i])), temporaryDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                Directory.CreateDirectory(Global.CustomerScansDirectory);
                string target = Path.Combine(Global.CustomerScansDirectory, this.CustomerID.ToString() + "_" + Path.GetFileName(fileNames[i]));
                File.Copy(fileNames[i], target, true);
                scan.SetFileNameAt(i, target);
            }
        }

        /// <summary>
        /// All saved scan data of the customer, the oldest first (the measurements the CSV export
        /// writes). Empty for a customer not saved yet.
        /// </summary>
        public IList<ScanData> GetAllScanData()
        {
            if (this.CustomerID <= 0)
            {
                return new List<ScanData>();
            }

            using (SqliteConnection connection = Database.Open())
            {
                return CustomerData.LoadScanData(connection, this.CustomerID);
            }
        }

        /// <summary>
        /// Keeps an order document file as a document of the customer (saved for a saved
        /// customer).
        /// </summary>
        public CustomerDocument AddDocument(string filePath)
        {
            CustomerDocument document = new CustomerDocument(this.CustomerID, filePath, DateTime.UtcNow);
            if (this.CustomerID > 0)
            {
                using (SqliteConnection connection = Database.Open())
                {
                    CustomerData.SaveDocument(connection, document);
                }
            }
            return document;
        }

        /// <summary>
        /// Marks an order document as done, after asking the user when <paramref name="askUser"/>
        /// is true. A document that is done already stays so without a question.
        /// </summary>
        /// <returns>Whether the document is done.</returns>
        public bool AskForSettingDocumentIsDone(IFeetScanApplicationAddInHost host, CustomerDocument document, bool askUser)
        {
            if (document.IsDone)
            {
                return true;
            }

            if (askUser)
            {
                string text = string.Format(LngTextProvider.GetText("MessageSetDocumentIsDone"), Path.GetFileName(document.FilePath), Environment.NewLine);
                if (host.ShowMessageBox(text, MsgBoxButtons.YesNo, MsgBoxIcon.Question) != DlgResult.Yes)
                {
                    return false;
                }
            }

            document.IsDone = true;
            if (document.DocumentID > 0)
            {
                using (SqliteConnection connection = Database.Open())
                {
                    CustomerData.SaveDocument(connection, document);
                }
            }
            return true;
        }

        #endregion

        #region Private Methods

        private static string BuildImageFileName(string directory, Customer customer, string part, DateTime creationUtc)
        {
            string time = creationUtc.ToString("yyyyMMdd_HHmmss_fff", System.Globalization.CultureInfo.InvariantCulture);
            if (customer == null || customer.CustomerID <= 0)
            {
                return Path.Combine(TemporaryDirectory, string.Format("{0}_{1}.png", part, time));
            }
            return Path.Combine(directory, string.Format("{0}_{1}_{2}.png", customer.CustomerID, part, time));
        }

        /// <summary>
        /// Asks through the running program's window.
        /// </summary>
        private static DlgResult ShowMessage(string text, MsgBoxButtons buttons, MsgBoxIcon icon)
        {
            return FeetScanApplication.Current.ShowMessageBox(text, buttons, icon);
        }

        #endregion
    }
}
