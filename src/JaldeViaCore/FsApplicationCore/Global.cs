using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Windows;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The program's names, folders and settings, and the two settings files:
    /// <list type="bullet">
    /// <item>the local settings, <c>%LOCALAPPDATA%/&lt;Manufacturer&gt;/&lt;Application&gt;/settings.xml</c>,
    /// of this user and workstation (window, UI, program settings, the data directories);</item>
    /// <item>the global settings, <c>settings.xml</c> beside the database in
    /// <see cref="DatabaseDirectory"/>, shared by every workstation on that database (store data,
    /// measuring corrections, customised texts).</item>
    /// </list>
    /// The setting properties hold the values in memory; the kernel loads and saves them.
    /// </summary>
    public static partial class Global
    {
        #region Constants

        private const string SettingsFileName = "settings.xml";
        private const string TemplatesDirectoryName = "Templates";

        #endregion

        #region Private Fields

        private static string m_ManufacturerName;
        private static string m_ApplicationName;
        private static string m_VendorHomepage = String.Empty;
        private static string m_CheckUpdateUrl = String.Empty;
        private static string m_DatabaseName = "data.db";
        private static string m_LicenseFileName = "license";
        private static string m_LocalSettingsDirectory;

        #endregion

        #region Initialization

        /// <summary>
        /// Sets the program's names and addresses, and the data directories to their defaults
        /// under the default data directory, before any setting is read.
        /// </summary>
        /// <param name="manufacturerName">The maker's name.</param>
        /// <param name="applicationName">The program's name.</param>
        /// <param name="defaultDataDirectory">The default database directory; the other data
        /// directories lie in it.</param>
        /// <param name="defaultDatabaseName">The file name of the database.</param>
        /// <param name="licenseFileName">The file name of the licence file.</param>
        /// <param name="vendorHomepage">The maker's homepage.</param>
        /// <param name="vendorEMail">The maker's e-mail address.</param>
        /// <param name="checkForUpdatesUrl">The address of the maker's version file.</param>
        public static void Initialize(string manufacturerName, string applicationName, string defaultDataDirectory,
            string defaultDatabaseName, string licenseFileName, string vendorHomepage, string vendorEMail,
            string checkForUpdatesUrl)
        {
            m_ManufacturerName = manufacturerName;
            m_ApplicationName = applicationName;
            m_DatabaseName = defaultDatabaseName;
            m_LicenseFileName = licenseFileName;
            m_VendorHomepage = vendorHomepage;
            VendorEMail = vendorEMail;
            m_CheckUpdateUrl = checkForUpdatesUrl;

            DatabaseDirectory = defaultDataDirectory;
            DataDirectory = Path.Combine(defaultDataDirectory, "Data");
            CustomerScansDirectory = Path.Combine(defaultDataDirectory, "Scans");
            Customer3DModelsDirectory = Path.Combine(defaultDataDirectory, "3DModels");
            OrdersStorageDirectory = Path.Combine(defaultDataDirectory, "Orders");
            BackupDirectory = Path.Combine(defaultDataDirectory, "Backup");
        }

        #endregion

        #region Names and Addresses

        /// <summary>
        /// Gets the maker's name.
        /// </summary>
        public static string ManufacturerName
        {
            get { return m_ManufacturerName; }
        }

        /// <summary>
        /// Gets the program's name.
        /// </summary>
        public static string ApplicationName
        {
            get { return m_ApplicationName; }
        }

        /// <summary>
        /// Gets the maker's homepage.
        /// </summary>
        public static string VendorHomepage
        {
            get { return m_VendorHomepage; }
        }

        /// <summary>
        /// Gets or sets the vendor's e-mail address; the store may change it (global setting).
        /// </summary>
        public static string VendorEMail { get; set; }

        /// <summary>
        /// Gets the vendor's e-mail address (<see cref="VendorEMail"/>), to which licence requests
        /// and orders go.
        /// </summary>
        public static string ContactEMail
        {
            get { return VendorEMail; }
        }

        /// <summary>
        /// Gets the address of the maker's version file, which tells of updates: the local setting
        /// <c>CheckUpdateUrl</c>, else the address the program starts with.
        /// </summary>
        public static string CheckUpdateUrl
        {
            get { return ReadLocalConfigSetting<string>("CheckUpdateUrl", m_CheckUpdateUrl); }
        }

        #endregion

        #region Folders and Files

        /// <summary>
        /// Gets or sets the directory of the database and the global settings.
        /// </summary>
        public static string DatabaseDirectory { get; set; }

        /// <summary>
        /// Gets or sets the directory of the customers' documents and shape data.
        /// </summary>
        public static string DataDirectory { get; set; }

        /// <summary>
        /// Gets or sets the directory of the customers' 3D models.
        /// </summary>
        public static string Customer3DModelsDirectory { get; set; }

        /// <summary>
        /// Gets or sets the directory of the customers' scans.
        /// </summary>
        public static string CustomerScansDirectory { get; set; }

        /// <summary>
        /// Gets or sets the directory of the orders.
        /// </summary>
        public static string OrdersStorageDirectory { get; set; }

        /// <summary>
        /// Gets or sets the directory of the backups.
        /// </summary>
        public static string BackupDirectory { get; set; }

        /// <summary>
        /// Gets the newest database version, the one the program creates.
        /// </summary>
        public static int MaxDatabaseVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets or sets the version of the database in <see cref="DatabaseDirectory"/>.
        /// </summary>
        public static int DatabaseVersion { get; set; } = MaxDatabaseVersion;

        /// <summary>
        /// Gets or sets the directory of the local settings file and the licence file; by default
        /// <c>%LOCALAPPDATA%/&lt;Manufacturer&gt;/&lt;Application&gt;</c>.
        /// </summary>
        public static string LocalSettingsDirectory
        {
            get
            {
                return m_LocalSettingsDirectory ?? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    m_ManufacturerName, m_ApplicationName);
            }
            internal set { m_LocalSettingsDirectory = value; }
        }

        /// <summary>
        /// Gets the directory of the templates and media the program ships: Templates in the
        /// program directory.
        /// </summary>
        private static string TemplatesBaseDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TemplatesDirectoryName); }
        }

        /// <summary>
        /// Gets the database file of a database version in <see cref="DatabaseDirectory"/>: the
        /// default name for version 1, the name with "_v" and the version after it for later ones.
        /// </summary>
        public static string GetDataDBFile(int databaseVersion)
        {
            string fileName = m_DatabaseName;

            if (databaseVersion > 1)
            {
                fileName = Path.GetFileNameWithoutExtension(m_DatabaseName) + "_v" + databaseVersion + Path.GetExtension(m_DatabaseName);
            }
            return Path.Combine(DatabaseDirectory, fileName);
        }

        /// <summary>
        /// Gets the path of the licence file of this workstation.
        /// </summary>
        public static string GetLicenseFilePath()
        {
            return Path.Combine(LocalSettingsDirectory, m_LicenseFileName);
        }

        /// <summary>
        /// Gets the folder of the help pages and manuals the program ships.
        /// </summary>
        /// <param name="create">Create the folder when it is missing.</param>
        public static string GetHelpTemplateDirectory(bool create)
        {
            return GetDirectory(TemplatesBaseDirectory, "Help", create);
        }

        /// <summary>
        /// Gets the folder of the shape templates the program ships; each subfolder is a group.
        /// </summary>
        /// <param name="create">Create the folder when it is missing.</param>
        public static string GetShapeTemplateDirectory(bool create)
        {
            return GetDirectory(TemplatesBaseDirectory, "Shapes", create);
        }

        /// <summary>
        /// Gets the folder of the insole templates the program ships; each subfolder is a
        /// category.
        /// </summary>
        /// <param name="create">Create the folder when it is missing.</param>
        public static string GetInsoleTemplateDirectory(bool create)
        {
            return GetDirectory(TemplatesBaseDirectory, "Insoles", create);
        }

        /// <summary>
        /// Gets the folder of the lasts the program ships.
        /// </summary>
        /// <param name="create">Create the folder when it is missing.</param>
        public static string GetLastTemplateDirectory(bool create)
        {
            return GetDirectory(TemplatesBaseDirectory, "Lasts", create);
        }

        /// <summary>
        /// Gets the folder of the background images the scan view shows.
        /// </summary>
        /// <param name="create">Create the folder when it is missing.</param>
        public static string GetBackgroundImagesDirectory(bool create)
        {
            return GetDirectory(TemplatesBaseDirectory, "BackgroundImages", create);
        }

        /// <summary>
        /// Gets the folder of the customers' documents, in <see cref="DataDirectory"/>.
        /// </summary>
        /// <param name="create">Create the folder when it is missing.</param>
        public static string GetCustomerDocumentsDirectory(bool create)
        {
            return GetDirectory(DataDirectory, "CustomerDocuments", create);
        }

        /// <summary>
        /// Gets the folder of the customers' shape data, in <see cref="DataDirectory"/>.
        /// </summary>
        /// <param name="create">Create the folder when it is missing.</param>
        public static string GetShapeDataDirectory(bool create)
        {
            return GetDirectory(DataDirectory, "ShapeData", create);
        }

        #endregion

        #region UI Settings

        /// <summary>
        /// Gets or sets whether the main window fills the screen.
        /// </summary>
        public static bool FullscreenEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether leaving full screen asks for the password.
        /// </summary>
        public static bool ProtectedModeEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the touch UI is on.
        /// </summary>
        public static bool IsTouchUIEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the touch UI always uses the Windows 7 on-screen keyboard.
        /// </summary>
        public static bool TouchUIForceWin7OSK { get; set; }

        /// <summary>
        /// Gets or sets whether the analysis shows the shoe size.
        /// </summary>
        public static bool ShowResultShoeSize { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the analysis shows the recommended shoe type.
        /// </summary>
        public static bool ShowResultShoeType { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the analysis shows the pronation type.
        /// </summary>
        public static bool ShowResultPronationType { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the analysis shows the recommended insole type.
        /// </summary>
        public static bool ShowResultInsoleType { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the analysis shows the foot type.
        /// </summary>
        public static bool ShowResultFootType { get; set; } = true;

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in Mondopoint.
        /// </summary>
        public static bool ShowShoeSizeMP { get; set; } = true;

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in European sizes.
        /// </summary>
        public static bool ShowShoeSizeEU { get; set; } = true;

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in UK sizes.
        /// </summary>
        public static bool ShowShoeSizeUK { get; set; }

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in US men's sizes.
        /// </summary>
        public static bool ShowShoeSizeUSMen { get; set; }

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in US women's sizes.
        /// </summary>
        public static bool ShowShoeSizeUSWomen { get; set; }

        #endregion

        #region Program Settings

        /// <summary>
        /// Gets or sets the separator of the CSV export: ',', ';' or a tab.
        /// </summary>
        public static char CsvExportSeparatorChar { get; set; } = ';';

        /// <summary>
        /// Gets or sets whether the CSV export writes a line of column names first.
        /// </summary>
        public static bool CsvExportWithColumnNames { get; set; } = true;

        /// <summary>
        /// Gets or sets the address the CSV export is uploaded to.
        /// </summary>
        public static string DataExportDestinationUrl { get; set; } = String.Empty;

        /// <summary>
        /// Gets or sets the user name of the upload.
        /// </summary>
        public static string DataExportUserName { get; set; } = String.Empty;

        /// <summary>
        /// Gets or sets the password of the upload; null when none is set. It is kept at once in
        /// the local settings (<c>DataExportPassword</c>), as plain text in that per-user file.
        /// </summary>
        public static SecureString DataExportPassword
        {
            get
            {
                string password = ReadLocalConfigSetting<string>("DataExportPassword", null);
                return password == null ? null : new NetworkCredential(String.Empty, password).SecurePassword;
            }
            set
            {
                SaveLocalConfigSetting("DataExportPassword", value == null ? null : new NetworkCredential(String.Empty, value).Password);
            }
        }

        /// <summary>
        /// Gets or sets the seconds each background image of the scan view is shown.
        /// </summary>
        public static int BackgroundImageDisplayTime { get; set; } = 10;

        /// <summary>
        /// Gets or sets the idle seconds after which the program goes back to the first add-in;
        /// 0 never.
        /// </summary>
        public static int SwitchToHomeAddinTime { get; set; }

        /// <summary>
        /// Gets or sets whether the program starts in protected full screen.
        /// </summary>
        public static bool StartupKioskMode { get; set; }

        #endregion

        #region Measuring Settings

        /// <summary>
        /// Gets or sets the millimetres added to the foot length for the shoe size.
        /// </summary>
        public static int ShoesizeCorrection { get; set; }

        /// <summary>
        /// Gets or sets the correction of the 2D measures, in millimetres at each edge.
        /// </summary>
        public static FsPadding MeasuringCorrection2D { get; set; }

        /// <summary>
        /// Gets or sets the correction of the 3D measures, in millimetres at each edge.
        /// </summary>
        public static FsPadding MeasuringCorrection3D { get; set; }

        /// <summary>
        /// Gets or sets the limit of the arch colouring, a fraction from 0 to 1.
        /// </summary>
        public static float ArchColorLimitFactor { get; set; } = 0.35f;

        #endregion

        #region Settings Files

        /// <summary>
        /// Reads a setting of the local settings file.
        /// </summary>
        /// <param name="name">The name of the setting.</param>
        /// <param name="defaultValue">The value when the setting is missing.</param>
        public static T ReadLocalConfigSetting<T>(string name, T defaultValue)
        {
            return LocalSettings.Read(name, defaultValue);
        }

        /// <summary>
        /// Reads a setting of the global settings file.
        /// </summary>
        /// <param name="name">The name of the setting.</param>
        /// <param name="defaultValue">The value when the setting is missing.</param>
        public static T ReadGlobalConfigSetting<T>(string name, T defaultValue)
        {
            return GlobalSettings.Read(name, defaultValue);
        }

        /// <summary>
        /// Saves a setting in the local settings file; null removes it.
        /// </summary>
        public static void SaveLocalConfigSetting<T>(string name, T value)
        {
            LocalSettings.Save(name, value);
        }

        /// <summary>
        /// Saves a setting in the global settings file; null removes it.
        /// </summary>
        public static void SaveGlobalConfigSetting<T>(string name, T value)
        {
            GlobalSettings.Save(name, value);
        }

        private static ConfigSettingsFile LocalSettings
        {
            get { return new ConfigSettingsFile(Path.Combine(LocalSettingsDirectory, SettingsFileName)); }
        }

        private static ConfigSettingsFile GlobalSettings
        {
            get { return new ConfigSettingsFile(Path.Combine(DatabaseDirectory, SettingsFileName)); }
        }

        #endregion

        #region Resources and Shell

        /// <summary>
        /// Merges a resource dictionary into the resources. A name like
        /// "ResourceDic FootSteps TouchUI.xaml" is a XAML file of the program's assembly;
        /// "/Assembly;component/File.xaml" names one of another assembly.
        /// </summary>
        public static void AddResourceDictionary(ResourceDictionary target, string dictionaryFileName)
        {
            target.MergedDictionaries.Add(new ResourceDictionary { Source = GetResourceUri(dictionaryFileName) });
        }

        /// <summary>
        /// Merges a resource dictionary into the element's resources; see
        /// <see cref="AddResourceDictionary(ResourceDictionary, string)"/>.
        /// </summary>
        public static void AddResourceDictionary(FrameworkElement target, string dictionaryFileName)
        {
            AddResourceDictionary(target.Resources, dictionaryFileName);
        }

        /// <summary>
        /// Gives every control of the type within the element the style of the key.
        /// </summary>
        /// <param name="target">The element, e.g. a window.</param>
        /// <param name="controlType">The type of the controls.</param>
        /// <param name="styleKey">The key of a style for the type or a base type of it.</param>
        public static void AddControlStyle(FrameworkElement target, Type controlType, string styleKey)
        {
            target.Resources[controlType] = new Style(controlType, (Style)target.FindResource(styleKey));
        }

        /// <summary>
        /// Opens a file or an address (such as mailto:) with the program Windows has for it.
        /// </summary>
        public static void ExecuteFile(string fileOrUri)
        {
            using (Process.Start(new ProcessStartInfo(fileOrUri) { UseShellExecute = true }))
            {
            }
        }

        private static Uri GetResourceUri(string dictionaryFileName)
        {
            if (!dictionaryFileName.StartsWith("/", StringComparison.Ordinal))
            {
                dictionaryFileName = "/" + Assembly.GetEntryAssembly().GetName().Name + ";component/" + dictionaryFileName;
            }
            return new Uri("pack://application:,,," + dictionaryFileName, UriKind.Absolute);
        }

        #endregion

        #region Private Methods

        private static string GetDirectory(string baseDirectory, string name, bool create)
        {
            string directory = Path.Combine(baseDirectory, name);

            if (create)
            {
                Directory.CreateDirectory(directory);
            }
            return directory;
        }

        #endregion
    }
}
