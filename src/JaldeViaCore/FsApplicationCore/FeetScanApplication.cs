using System;
using System.Collections.Generic;
using System.IO;

using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Objects;
using JaldeVia.ImageAcquisition;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The program's kernel: it keeps the settings, the current customer and the add-ins, and
    /// shows them through the main window (<see cref="IFeetScanApplicationUI"/>). The program
    /// derives it to bring its licence key.
    /// </summary>
    /// <remarks>
    /// Settings of the workstation (UI, window, program, scanner) are kept in the local settings,
    /// those of the store (store data, measuring corrections, passwords) in the global settings
    /// beside the database.
    /// </remarks>
    public abstract partial class FeetScanApplication : IFeetScanApplicationAddInHost
    {
        #region Private Fields

        private static FeetScanApplication m_Current;

        private readonly IFeetScanApplicationUI m_UserInterface;
        private Customer m_Customer;
        private ApplicationMode m_Mode;
        private bool m_ExpertModeUnlocked;
        private bool m_PrivacyModeEnabled;

        private string m_ClientName;
        private string m_ClientDescription;
        private string m_ClientIKNo;
        private Address m_BillingAddress = new Address();
        private Address m_ShippingAddress = new Address();
        private string m_SiteInfo;
        private string m_FsAnalyzerPath;
        private string m_HomeLinkTitle;
        private string m_HomeLinkUrl;

        private ScannerDriverInfo m_ScannerDriver1 = ScannerDriverInfo.Empty;
        private ScannerDriverInfo m_ScannerDriver2 = ScannerDriverInfo.Empty;
        private bool m_SinglePassScanning = true;
        private FsImageFilterSettings m_ImageFilterSettings = FsImageFilterSettings.Default;
        private float m_DefaultPressureValue = 50f;
        private float m_DefaultContrastValue = 1f;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the kernel of the program's main window; it becomes <see cref="Current"/>.
        /// </summary>
        /// <param name="userInterface">The main window.</param>
        protected FeetScanApplication(IFeetScanApplicationUI userInterface)
        {
            m_UserInterface = userInterface;
            m_Current = this;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the running kernel.
        /// </summary>
        public static FeetScanApplication Current
        {
            get { return m_Current; }
        }

        /// <summary>
        /// Gets the main window.
        /// </summary>
        public IFeetScanApplicationUI UserInterface
        {
            get { return m_UserInterface; }
        }

        /// <summary>
        /// Gets the current customer; may be null.
        /// </summary>
        public Customer Customer
        {
            get { return m_Customer; }
        }

        /// <summary>
        /// Gets or sets the mode, which decides the add-ins shown.
        /// </summary>
        public ApplicationMode Mode
        {
            get { return m_Mode; }
            set
            {
                m_Mode = value;
                Global.SaveLocalConfigSetting("ApplicationMode", value);
            }
        }

        /// <summary>
        /// Gets whether the expert mode is on.
        /// </summary>
        public bool IsExpertModeActive
        {
            get { return m_Mode == ApplicationMode.ExpertMode; }
        }

        /// <summary>
        /// Gets whether the expert mode is unlocked (<see cref="UnlockExpertMode"/>).
        /// </summary>
        public bool CanSwitchToExpertMode
        {
            get { return m_ExpertModeUnlocked; }
        }

        /// <summary>
        /// Gets whether protected mode is on: settings and licence need its password.
        /// </summary>
        public bool IsProtectedModeEnabled
        {
            get { return Global.ProtectedModeEnabled; }
        }

        /// <summary>
        /// Gets whether the window is to be shown full screen.
        /// </summary>
        public bool IsFullscreenEnabled
        {
            get { return Global.FullscreenEnabled; }
        }

        /// <summary>
        /// Gets or sets whether only the customers visible in privacy mode are shown.
        /// </summary>
        public bool PrivacyModeEnabled
        {
            get { return m_PrivacyModeEnabled; }
            set
            {
                m_PrivacyModeEnabled = value;
                Global.SaveLocalConfigSetting("PrivacyModeEnabled", value);
            }
        }

        /// <summary>
        /// Gets or sets whether the touch UI is on; <see cref="SaveUISettings"/> keeps it.
        /// </summary>
        public bool IsTouchUIEnabled
        {
            get { return Global.IsTouchUIEnabled; }
            set { Global.IsTouchUIEnabled = value; }
        }

        /// <summary>
        /// Gets or sets whether the touch UI uses the Windows 7 on-screen keyboard;
        /// <see cref="SaveUISettings"/> keeps it.
        /// </summary>
        public bool TouchUIForceWin7OSK
        {
            get { return Global.TouchUIForceWin7OSK; }
            set { Global.TouchUIForceWin7OSK = value; }
        }

        /// <summary>
        /// Gets or sets whether the shoe size recommendation is shown.
        /// </summary>
        public bool ShowResultShoeSize
        {
            get { return Global.ShowResultShoeSize; }
            set
            {
                Global.ShowResultShoeSize = value;
                Global.SaveLocalConfigSetting("ShowResultShoeSize", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether the shoe type recommendation is shown.
        /// </summary>
        public bool ShowResultShoeType
        {
            get { return Global.ShowResultShoeType; }
            set
            {
                Global.ShowResultShoeType = value;
                Global.SaveLocalConfigSetting("ShowResultShoeType", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether the pronation type is shown.
        /// </summary>
        public bool ShowResultPronationType
        {
            get { return Global.ShowResultPronationType; }
            set
            {
                Global.ShowResultPronationType = value;
                Global.SaveLocalConfigSetting("ShowResultPronationType", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether the insole recommendation is shown.
        /// </summary>
        public bool ShowResultInsoleType
        {
            get { return Global.ShowResultInsoleType; }
            set
            {
                Global.ShowResultInsoleType = value;
                Global.SaveLocalConfigSetting("ShowResultInsoleType", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether the foot type is shown.
        /// </summary>
        public bool ShowResultFootType
        {
            get { return Global.ShowResultFootType; }
            set
            {
                Global.ShowResultFootType = value;
                Global.SaveLocalConfigSetting("ShowResultFootType", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in Mondopoint.
        /// </summary>
        public bool ShowShoeSizeMP
        {
            get { return Global.ShowShoeSizeMP; }
            set
            {
                Global.ShowShoeSizeMP = value;
                Global.SaveLocalConfigSetting("ShowShoeSizeMP", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in EU sizes.
        /// </summary>
        public bool ShowShoeSizeEU
        {
            get { return Global.ShowShoeSizeEU; }
            set
            {
                Global.ShowShoeSizeEU = value;
                Global.SaveLocalConfigSetting("ShowShoeSizeEU", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in UK sizes.
        /// </summary>
        public bool ShowShoeSizeUK
        {
            get { return Global.ShowShoeSizeUK; }
            set
            {
                Global.ShowShoeSizeUK = value;
                Global.SaveLocalConfigSetting("ShowShoeSizeUK", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in US men's sizes.
        /// </summary>
        public bool ShowShoeSizeUSMen
        {
            get { return Global.ShowShoeSizeUSMen; }
            set
            {
                Global.ShowShoeSizeUSMen = value;
                Global.SaveLocalConfigSetting("ShowShoeSizeUSMen", value);
                this.UpdateActiveAddIn();
            }
        }

        /// <summary>
        /// Gets or sets whether shoe sizes are shown in US women's sizes.
        /// </summary>
        public bool ShowShoeSizeUSWomen
        {
            get { return Global.ShowShoeSizeUSWomen; }
            set
            {
                Global.ShowShoeSizeUSWomen = value;
                Global.SaveLocalConfigSetting("ShowShoeSizeUSWomen", value);
                this.UpdateActiveAddIn();
            }
        }

        #endregion

        #region Store Properties

        /// <summary>
        /// Gets or sets the store's name; <see cref="SaveStoreSettings"/> keeps it.
        /// </summary>
        public string ClientName
        {
            get { return m_ClientName; }
            set { m_ClientName = value; }
        }

        /// <summary>
        /// Gets or sets the store's description; <see cref="SaveStoreSettings"/> keeps it.
        /// </summary>
        public string ClientDescription
        {
            get { return m_ClientDescription; }
            set { m_ClientDescription = value; }
        }

        /// <summary>
        /// Gets or sets the store's IK number (health insurance id); <see cref="SaveStoreSettings"/>
        /// keeps it.
        /// </summary>
        public string ClientIKNo
        {
            get { return m_ClientIKNo; }
            set { m_ClientIKNo = value; }
        }

        /// <summary>
        /// Gets the store's billing address; <see cref="SaveStoreSettings"/> keeps it.
        /// </summary>
        public Address BillingAddress
        {
            get { return m_BillingAddress; }
        }

        /// <summary>
        /// Gets the store's shipping address; <see cref="SaveStoreSettings"/> keeps it.
        /// </summary>
        public Address ShippingAddress
        {
            get { return m_ShippingAddress; }
        }

        /// <summary>
        /// Gets or sets the store's site information; <see cref="SaveStoreSettings"/> keeps it.
        /// </summary>
        public string SiteInfo
        {
            get { return m_SiteInfo; }
            set { m_SiteInfo = value; }
        }

        /// <summary>
        /// Gets or sets the path of the analyzer program; <see cref="SaveProgramSettings"/> keeps it.
        /// </summary>
        public string FsAnalyzerPath
        {
            get { return m_FsAnalyzerPath; }
            set { m_FsAnalyzerPath = value; }
        }

        /// <summary>
        /// Gets or sets the title of the store's home link (null for none); kept at once.
        /// </summary>
        public string HomeLinkTitle
        {
            get { return m_HomeLinkTitle; }
            set
            {
                m_HomeLinkTitle = value;
                Global.SaveGlobalConfigSetting("HomeLinkTitle", value);
            }
        }

        /// <summary>
        /// Gets or sets the address of the store's home link (null for none); kept at once.
        /// </summary>
        public string HomeLinkUrl
        {
            get { return m_HomeLinkUrl; }
            set
            {
                m_HomeLinkUrl = value;
                Global.SaveGlobalConfigSetting("HomeLinkUrl", value);
            }
        }

        #endregion

        #region Scanner Properties

        /// <summary>
        /// Gets the number of scanners set (0, 1 or 2).
        /// </summary>
        public int ScannerDriverCount
        {
            get { return !m_ScannerDriver2.IsEmpty ? 2 : (m_ScannerDriver1.IsEmpty ? 0 : 1); }
        }

        /// <summary>
        /// Gets whether a single scanner scans both feet in one pass.
        /// </summary>
        public bool SinglePassScanning
        {
            get { return m_SinglePassScanning; }
        }

        /// <summary>
        /// Gets or sets the settings that cut the feet out of a scan;
        /// <see cref="SaveScannerSettings"/> keeps them.
        /// </summary>
        public FsImageFilterSettings ImageFilterSettings
        {
            get { return m_ImageFilterSettings; }
            set { m_ImageFilterSettings = value; }
        }

        /// <summary>
        /// Gets or sets the default saturation (0–100) of the pressure view; kept at once.
        /// </summary>
        public float DefaultPressureValue
        {
            get { return m_DefaultPressureValue; }
            set
            {
                m_DefaultPressureValue = value;
                Global.SaveLocalConfigSetting("DefaultPressureValue", value);
            }
        }

        /// <summary>
        /// Gets or sets the default gamma (0.1–5) of the pressure view; kept at once.
        /// </summary>
        public float DefaultContrastValue
        {
            get { return m_DefaultContrastValue; }
            set
            {
                m_DefaultContrastValue = value;
                Global.SaveLocalConfigSetting("DefaultContrastValue", value);
            }
        }

        #endregion

        #region Licence Members

        /// <summary>
        /// Makes the trial licence file of this machine; returns its key.
        /// </summary>
        public abstract string CreateTrialLicense();

        /// <summary>
        /// Renews the licence in the file for a year; returns the new key.
        /// </summary>
        public abstract string LimitLicense(string fileName);

        /// <summary>
        /// Gets the id of this machine that licences are bound to.
        /// </summary>
        public abstract string GetHardwareId();

        /// <summary>
        /// Reads a licence file.
        /// </summary>
        public abstract void LoadLicenseFromFile(string fileName, out string firstName, out string lastName, out string eMail, out string hardwareId, out string key);

        /// <summary>
        /// Reads a licence file from a stream.
        /// </summary>
        public abstract void LoadLicenseFromStream(Stream stream, out string firstName, out string lastName, out string eMail, out string hardwareId, out string key);

        /// <summary>
        /// Gets the days a licence has left (below zero when expired).
        /// </summary>
        public abstract int GetDaysLeft(string firstName, string lastName, string eMail, string hardwareId, string key);

        /// <summary>
        /// Gets whether a licence is a full licence.
        /// </summary>
        public abstract bool IsFullLicense(string firstName, string lastName, string eMail, string hardwareId, string key);

        /// <summary>
        /// Gets whether a licence is a trial licence.
        /// </summary>
        public abstract bool IsTrialLicense(string firstName, string lastName, string eMail, string hardwareId, string key);

        /// <summary>
        /// Gets the format version of a licence file read from a stream.
        /// </summary>
        public abstract int GetVersion(Stream stream);

        /// <summary>
        /// Gets the format version of a licence file.
        /// </summary>
        public abstract int GetVersion(string fileName);

        #endregion

        #region Settings

        /// <summary>
        /// Loads every setting but the database settings and the window's place.
        /// </summary>
        public void LoadAllSettings()
        {
            // UI
            Global.IsTouchUIEnabled = Global.ReadLocalConfigSetting("IsTouchUIEnabled", Global.IsTouchUIEnabled);
            Global.TouchUIForceWin7OSK = Global.ReadLocalConfigSetting("TouchUIForceWin7OSK", Global.TouchUIForceWin7OSK);
            Global.FullscreenEnabled = Global.ReadLocalConfigSetting("FullscreenEnabled", Global.FullscreenEnabled);
            Global.ProtectedModeEnabled = Global.ReadLocalConfigSetting("ProtectedModeEnabled", Global.ProtectedModeEnabled);
            m_PrivacyModeEnabled = Global.ReadLocalConfigSetting("PrivacyModeEnabled", false);
            Global.ShowResultShoeSize = Global.ReadLocalConfigSetting("ShowResultShoeSize", Global.ShowResultShoeSize);
            Global.ShowResultShoeType = Global.ReadLocalConfigSetting("ShowResultShoeType", Global.ShowResultShoeType);
            Global.ShowResultPronationType = Global.ReadLocalConfigSetting("ShowResultPronationType", Global.ShowResultPronationType);
            Global.ShowResultInsoleType = Global.ReadLocalConfigSetting("ShowResultInsoleType", Global.ShowResultInsoleType);
            Global.ShowResultFootType = Global.ReadLocalConfigSetting("ShowResultFootType", Global.ShowResultFootType);
            Global.ShowShoeSizeMP = Global.ReadLocalConfigSetting("ShowShoeSizeMP", Global.ShowShoeSizeMP);
            Global.ShowShoeSizeEU = Global.ReadLocalConfigSetting("ShowShoeSizeEU", Global.ShowShoeSizeEU);
            Global.ShowShoeSizeUK = Global.ReadLocalConfigSetting("ShowShoeSizeUK", Global.ShowShoeSizeUK);
            Global.ShowShoeSizeUSMen = Global.ReadLocalConfigSetting("ShowShoeSizeUSMen", Global.ShowShoeSizeUSMen);
            Global.ShowShoeSizeUSWomen = Global.ReadLocalConfigSetting("ShowShoeSizeUSWomen", Global.ShowShoeSizeUSWomen);
            // A locked expert mode starts in simple mode whatever was left.
            m_ExpertModeUnlocked = Global.ReadGlobalConfigSetting("ExpertModeEnabled", false);
            m_Mode = m_ExpertModeUnlocked ? Global.ReadLocalConfigSetting("ApplicationMode", ApplicationMode.SimpleMode) : ApplicationMode.SimpleMode;

            // Program
            m_FsAnalyzerPath = Global.ReadLocalConfigSetting("FsAnalyzerPath", string.Empty);
            Global.CsvExportSeparatorChar = Global.ReadLocalConfigSetting("CsvExportSeparatorChar", Global.CsvExportSeparatorChar);
            Global.CsvExportWithColumnNames = Global.ReadLocalConfigSetting("CsvExportWithColumnNames", Global.CsvExportWithColumnNames);
            Global.DataExportDestinationUrl = Global.ReadLocalConfigSetting("DataExportDestinationUrl", Global.DataExportDestinationUrl);
            Global.DataExportUserName = Global.ReadLocalConfigSetting("DataExportUserName", Global.DataExportUserName);
            Global.BackgroundImageDisplayTime = Global.ReadLocalConfigSetting("BackgroundImageDisplayTime", Global.BackgroundImageDisplayTime);
            Global.SwitchToHomeAddinTime = Global.ReadLocalConfigSetting("SwitchToHomeAddinTime", Global.SwitchToHomeAddinTime);
            Global.StartupKioskMode = Global.ReadLocalConfigSetting("StartupKioskMode", Global.StartupKioskMode);

            // Store
            m_ClientName = Global.ReadGlobalConfigSetting("ClientName", string.Empty);
            m_ClientDescription = Global.ReadGlobalConfigSetting("ClientDescription", string.Empty);
            m_ClientIKNo = Global.ReadGlobalConfigSetting("ClientIKNo", string.Empty);
            LoadAddress("BillingAddress", m_BillingAddress);
            LoadAddress("ShippingAddress", m_ShippingAddress);
            m_SiteInfo = Global.ReadGlobalConfigSetting("SiteInfo", string.Empty);
            Global.VendorEMail = Global.ReadGlobalConfigSetting("VendorEMail", Global.VendorEMail);
            m_HomeLinkTitle = Global.ReadGlobalConfigSetting<string>("HomeLinkTitle", null);
            m_HomeLinkUrl = Global.ReadGlobalConfigSetting<string>("HomeLinkUrl", null);

            // Measuring corrections
            Global.ShoesizeCorrection = Global.ReadGlobalConfigSetting("ShoesizeCorrection", Global.ShoesizeCorrection);
            UnitConversion.SizeModifierUK = Global.ReadGlobalConfigSetting("SizeModifierUK", UnitConversion.SizeModifierUK);
            UnitConversion.SizeModifierUSAMen = Global.ReadGlobalConfigSetting("SizeModifierUSAMen", UnitConversion.SizeModifierUSAMen);
            UnitConversion.SizeModifierUSAWomen = Global.ReadGlobalConfigSetting("SizeModifierUSAWomen", UnitConversion.SizeModifierUSAWomen);
            Global.MeasuringCorrection2D = Global.ReadGlobalConfigSetting("MeasuringCorrection2D", Global.MeasuringCorrection2D);
            Global.MeasuringCorrection3D = Global.ReadGlobalConfigSetting("MeasuringCorrection3D", Global.MeasuringCorrection3D);
            Global.ArchColorLimitFactor = Global.ReadGlobalConfigSetting("ArchColorLimitFactor", Global.ArchColorLimitFactor);

            this.LoadScannerSettings();
        }

        /// <summary>
        /// Saves the UI settings: language, touch UI, full screen and protected mode.
        /// </summary>
        public void SaveUISettings()
        {
            Global.SaveLocalConfigSetting("Language", LngTextProvider.CurrentLanguage);
            Global.SaveLocalConfigSetting("IsTouchUIEnabled", Global.IsTouchUIEnabled);
            Global.SaveLocalConfigSetting("TouchUIForceWin7OSK", Global.TouchUIForceWin7OSK);
            Global.SaveLocalConfigSetting("FullscreenEnabled", Global.FullscreenEnabled);
            Global.SaveLocalConfigSetting("ProtectedModeEnabled", Global.ProtectedModeEnabled);
        }

        /// <summary>
        /// Saves the window's place, as the window gives it.
        /// </summary>
        public void SaveWindowSettings()
        {
            int left, top, width, height;
            WndState state;
            m_UserInterface.GetWindowPos(out left, out top, out width, out height, out state);
            Global.SaveLocalConfigSetting("WindowLeft", left);
            Global.SaveLocalConfigSetting("WindowTop", top);
            Global.SaveLocalConfigSetting("WindowWidth", width);
            Global.SaveLocalConfigSetting("WindowHeight", height);
            Global.SaveLocalConfigSetting("WindowState", state);
        }

        /// <summary>
        /// Puts the loaded window where it was left and, as it was left or in kiosk mode, full
        /// screen; from now on it goes back to the first add-in after the idle time.
        /// </summary>
        public void LoadWindowSettings()
        {
            m_UserInterface.SetWindowPos(
                Global.ReadLocalConfigSetting("WindowLeft", 0),
                Global.ReadLocalConfigSetting("WindowTop", 0),
                Global.ReadLocalConfigSetting("WindowWidth", 1024),
                Global.ReadLocalConfigSetting("WindowHeight", 768),
                Global.ReadLocalConfigSetting("WindowState", WndState.Maximized));
            if (Global.FullscreenEnabled || Global.StartupKioskMode)
            {
                m_UserInterface.EnterFullscreenMode(Global.ProtectedModeEnabled || Global.StartupKioskMode);
            }
            this.StartSwitchToHomeAddInTimer();
        }

        /// <summary>
        /// Saves the program settings the settings dialog edits.
        /// </summary>
        public void SaveProgramSettings()
        {
            Global.SaveLocalConfigSetting("FsAnalyzerPath", m_FsAnalyzerPath);
            Global.SaveLocalConfigSetting("CsvExportSeparatorChar", Global.CsvExportSeparatorChar);
            Global.SaveLocalConfigSetting("CsvExportWithColumnNames", Global.CsvExportWithColumnNames);
            Global.SaveLocalConfigSetting("DataExportDestinationUrl", Global.DataExportDestinationUrl);
            Global.SaveLocalConfigSetting("DataExportUserName", Global.DataExportUserName);
            Global.SaveLocalConfigSetting("BackgroundImageDisplayTime", Global.BackgroundImageDisplayTime);
            Global.SaveLocalConfigSetting("SwitchToHomeAddinTime", Global.SwitchToHomeAddinTime);
            Global.SaveLocalConfigSetting("StartupKioskMode", Global.StartupKioskMode);
        }

        /// <summary>
        /// Saves the store data.
        /// </summary>
        public void SaveStoreSettings()
        {
            Global.SaveGlobalConfigSetting("ClientName", m_ClientName);
            Global.SaveGlobalConfigSetting("ClientDescription", m_ClientDescription);
            Global.SaveGlobalConfigSetting("ClientIKNo", m_ClientIKNo);
            SaveAddress("BillingAddress", m_BillingAddress);
            SaveAddress("ShippingAddress", m_ShippingAddress);
            Global.SaveGlobalConfigSetting("SiteInfo", m_SiteInfo);
            Global.SaveGlobalConfigSetting("VendorEMail", Global.VendorEMail);
        }

        /// <summary>
        /// Saves the measuring corrections and the size modifiers.
        /// </summary>
        public void SaveGlobalConfigSettings()
        {
            Global.SaveGlobalConfigSetting("ShoesizeCorrection", Global.ShoesizeCorrection);
            Global.SaveGlobalConfigSetting("SizeModifierUK", UnitConversion.SizeModifierUK);
            Global.SaveGlobalConfigSetting("SizeModifierUSAMen", UnitConversion.SizeModifierUSAMen);
            Global.SaveGlobalConfigSetting("SizeModifierUSAWomen", UnitConversion.SizeModifierUSAWomen);
            Global.SaveGlobalConfigSetting("MeasuringCorrection2D", Global.MeasuringCorrection2D);
            Global.SaveGlobalConfigSetting("MeasuringCorrection3D", Global.MeasuringCorrection3D);
            Global.SaveGlobalConfigSetting("ArchColorLimitFactor", Global.ArchColorLimitFactor);
        }

        /// <summary>
        /// Saves the scanners, the scanner settings and the image filter settings.
        /// </summary>
        public void SaveScannerSettings()
        {
            SaveScannerDriver("ScannerDriver1", m_ScannerDriver1);
            SaveScannerDriver("ScannerDriver2", m_ScannerDriver2);
            Global.SaveLocalConfigSetting("SinglePassScanning", m_SinglePassScanning);
            Global.SaveLocalConfigSetting("ScannerResolution", GlobalScannerSettings.Resolution);
            Global.SaveLocalConfigSetting("ScannerBrightness", GlobalScannerSettings.Brightness);
            Global.SaveLocalConfigSetting("ScannerContrast", GlobalScannerSettings.Contrast);
            Global.SaveLocalConfigSetting("ScannerRotateImage180Deg", GlobalScannerSettings.RotateImage180Deg);
            Global.SaveLocalConfigSetting("ScannerMirrorImage", GlobalScannerSettings.MirrorImage);
            SaveImageFilterSettings("ImageFilter", m_ImageFilterSettings);
        }

        /// <summary>
        /// Saves the image filter settings and the preprocessing corrections as the defaults.
        /// </summary>
        public void SaveDefaultFilterSettings()
        {
            SaveImageFilterSettings("DefaultImageFilter", m_ImageFilterSettings);
        }

        /// <summary>
        /// Makes the default image filter settings and preprocessing corrections the current ones.
        /// </summary>
        public void LoadDefaultFilterSettings()
        {
            m_ImageFilterSettings = LoadImageFilterSettings("DefaultImageFilter", FsImageFilterSettings.Default);
        }

        /// <summary>
        /// Unlocks (or locks) the expert mode with its password.
        /// </summary>
        /// <returns>False, changing nothing, for a wrong or empty password.</returns>
        public bool UnlockExpertMode(bool unlock, string password)
        {
            if (!IsPasswordCorrect("ExpertModePassword", password))
            {
                return false;
            }
            m_ExpertModeUnlocked = unlock;
            return true;
        }

        /// <summary>
        /// Gets whether the password is the one that leaves protected mode.
        /// </summary>
        public bool CheckProtectedModePermission(string password)
        {
            return IsPasswordCorrect("ProtectedModePassword", password);
        }

        /// <summary>
        /// Gets whether the password is the one that unlocks the vendor e-mail address.
        /// </summary>
        public bool CheckVendorEMailPermission(string password)
        {
            return IsPasswordCorrect("VendorEMailPassword", password);
        }

        #endregion

        #region Scanner

        /// <summary>
        /// Gets the scanner when one is set.
        /// </summary>
        public void GetScannerDriver(out ScannerDriverInfo driver)
        {
            driver = m_ScannerDriver1;
        }

        /// <summary>
        /// Gets the scanners of the left and the right foot when two are set.
        /// </summary>
        public void GetScannerDriver(out ScannerDriverInfo driver1, out ScannerDriverInfo driver2)
        {
            driver1 = m_ScannerDriver1;
            driver2 = m_ScannerDriver2;
        }

        /// <summary>
        /// Sets one scanner for both feet (<see cref="ScannerDriverInfo.Empty"/> for none).
        /// </summary>
        public void SetScannerDriver(ScannerDriverInfo driver, bool singlePass)
        {
            m_ScannerDriver1 = driver;
            m_ScannerDriver2 = ScannerDriverInfo.Empty;
            m_SinglePassScanning = singlePass;
        }

        /// <summary>
        /// Sets a scanner for the left and one for the right foot.
        /// </summary>
        public void SetScannerDriver(ScannerDriverInfo driver1, ScannerDriverInfo driver2)
        {
            m_ScannerDriver1 = driver1;
            m_ScannerDriver2 = driver2;
        }

        #endregion

        #region Customer

        /// <summary>
        /// Makes the customer the program starts with: a new temporary one, named from an
        /// "addnew" argument pair (see FootStepsApplication) when there is one.
        /// </summary>
        public void InitCustomer(IList<string> commandLineArgs)
        {
            int index = commandLineArgs.IndexOf("addnew");
            this.SetCustomer(Customer.CreateTemporary(string.Empty, index >= 0 ? commandLineArgs[index + 1] : string.Empty));
        }

        /// <summary>
        /// Makes the customer the current one, hands it to the active add-in (the others get it
        /// when they are switched to) and shows its name in the window title.
        /// </summary>
        public void SetCustomer(Customer customer)
        {
            m_Customer = customer;
            if (m_ActiveAddIn != null)
            {
                m_ActiveAddIn.SetCustomer(customer);
            }
            m_UserInterface.SetWindowTitle(customer == null ? null : customer.FullName);
        }

        #endregion

        #region User Interface

        /// <summary>
        /// Shows that the user has to wait; calls nest.
        /// </summary>
        public void BeginWait()
        {
            m_UserInterface.BeginWait();
        }

        /// <summary>
        /// Ends a <see cref="BeginWait"/>.
        /// </summary>
        public void EndWait()
        {
            m_UserInterface.EndWait();
        }

        /// <summary>
        /// Shows a message box with the program name as caption.
        /// </summary>
        public DlgResult ShowMessageBox(string text, MsgBoxButtons buttons, MsgBoxIcon icon)
        {
            return m_UserInterface.ShowMessageBox(text, buttons, icon);
        }

        /// <summary>
        /// Shows the about dialog.
        /// </summary>
        public void ShowAboutDialog()
        {
            m_UserInterface.ShowAboutDialog();
        }

        /// <summary>
        /// Shows the scanner settings dialog; when it is cancelled, the saved scanner settings
        /// are taken again.
        /// </summary>
        public void ShowScannerSettingsDialog()
        {
            IScannerSettingsDialog dialog = m_UserInterface.GetScannerSettingsDialog();
            dialog.CoreApp = this;
            if (dialog.ShowDialog() != DlgResult.OK)
            {
                this.LoadScannerSettings();
            }
        }

        /// <summary>
        /// Shows the program settings dialog.
        /// </summary>
        public void ShowDatabaseSettingsDialog()
        {
            IProgramSettingsDialog dialog = m_UserInterface.GetDatabaseSettingsDialog();
            dialog.CoreApp = this;
            dialog.ShowDialog();
            // The open add-in shows its customer again, measured with the settings saved.
            if (m_ActiveAddIn != null)
            {
                m_ActiveAddIn.SetCustomer(m_ActiveAddIn.GetCustomer());
            }
        }

        /// <summary>
        /// Quits the program: asks first unless forced, then saves the UI settings and the
        /// window's place, deactivates the add-ins and closes the window.
        /// </summary>
        /// <returns>False when the user chose to go on.</returns>
        public bool QuitApplication(bool force)
        {
            if (!force && m_UserInterface.ShowMessageBox(LngTextProvider.GetText("MessageQuitApplication"), MsgBoxButtons.YesNo, MsgBoxIcon.Question) != DlgResult.Yes)
            {
                return false;
            }
            this.SaveUISettings();
            // A full-screen window is not where the window is to be put back.
            if (!m_UserInterface.IsFullscreenWindow)
            {
                this.SaveWindowSettings();
            }
            foreach (IFeetScanApplicationAddIn addIn in m_AllAddIns)
            {
                addIn.Deactivate();
            }
            m_UserInterface.CloseUserInterface();
            return true;
        }

        /// <summary>
        /// Shows the message and quits the program without asking, once the event that called
        /// this is over: the window's Loaded event calls it and has a further handler that needs
        /// the window open.
        /// </summary>
        public void ForceQuitApplication(string message)
        {
            m_UserInterface.ShowMessageBox(message, MsgBoxButtons.OK, MsgBoxIcon.Error);
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => this.QuitApplication(true)));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the scanners, the scanner settings and the image filter settings.
        /// </summary>
        private void LoadScannerSettings()
        {
            m_ScannerDriver1 = LoadScannerDriver("ScannerDriver1");
            m_ScannerDriver2 = LoadScannerDriver("ScannerDriver2");
            m_SinglePassScanning = Global.ReadLocalConfigSetting("SinglePassScanning", true);
            GlobalScannerSettings.Resolution = Global.ReadLocalConfigSetting("ScannerResolution", GlobalScannerSettings.Resolution);
            GlobalScannerSettings.Brightness = Global.ReadLocalConfigSetting("ScannerBrightness", GlobalScannerSettings.Brightness);
            GlobalScannerSettings.Contrast = Global.ReadLocalConfigSetting("ScannerContrast", GlobalScannerSettings.Contrast);
            GlobalScannerSettings.RotateImage180Deg = Global.ReadLocalConfigSetting("ScannerRotateImage180Deg", GlobalScannerSettings.RotateImage180Deg);
            GlobalScannerSettings.MirrorImage = Global.ReadLocalConfigSetting("ScannerMirrorImage", GlobalScannerSettings.MirrorImage);
            m_ImageFilterSettings = LoadImageFilterSettings("ImageFilter", FsImageFilterSettings.Default);
            m_DefaultPressureValue = Global.ReadLocalConfigSetting("DefaultPressureValue", m_DefaultPressureValue);
            m_DefaultContrastValue = Global.ReadLocalConfigSetting("DefaultContrastValue", m_DefaultContrastValue);
        }

        /// <summary>
        /// Gets whether the password is the non-empty one kept in the global setting.
        /// </summary>
        private static bool IsPasswordCorrect(string settingName, string password)
        {
            return !string.IsNullOrEmpty(password) && password == Global.ReadGlobalConfigSetting<string>(settingName, null);
        }

        private static void LoadAddress(string name, Address address)
        {
            address.Name = Global.ReadGlobalConfigSetting(name + "Name", string.Empty);
            address.Address1 = Global.ReadGlobalConfigSetting(name + "Address1", string.Empty);
            address.Address2 = Global.ReadGlobalConfigSetting(name + "Address2", string.Empty);
            address.ZipCode = Global.ReadGlobalConfigSetting(name + "ZipCode", string.Empty);
            address.City = Global.ReadGlobalConfigSetting(name + "City", string.Empty);
        }

        private static void SaveAddress(string name, Address address)
        {
            Global.SaveGlobalConfigSetting(name + "Name", address.Name);
            Global.SaveGlobalConfigSetting(name + "Address1", address.Address1);
            Global.SaveGlobalConfigSetting(name + "Address2", address.Address2);
            Global.SaveGlobalConfigSetting(name + "ZipCode", address.ZipCode);
            Global.SaveGlobalConfigSetting(name + "City", address.City);
        }

        private static ScannerDriverInfo LoadScannerDriver(string name)
        {
            return new ScannerDriverInfo(
                Global.ReadLocalConfigSetting(name + "Interface", string.Empty),
                Global.ReadLocalConfigSetting(name + "Id", string.Empty),
                Global.ReadLocalConfigSetting(name + "Name", string.Empty));
        }

        private static void SaveScannerDriver(string name, ScannerDriverInfo driver)
        {
            Global.SaveLocalConfigSetting(name + "Interface", driver.Interface);
            Global.SaveLocalConfigSetting(name + "Id", driver.Id);
            Global.SaveLocalConfigSetting(name + "Name", driver.Name);
        }

        /// <summary>
        /// Loads image filter settings and, with them, the preprocessing corrections of
        /// <see cref="FsImageFilter"/>.
        /// </summary>
        private static FsImageFilterSettings LoadImageFilterSettings(string name, FsImageFilterSettings defaultValue)
        {
            FsImageFilter.PreprocessingBrightnessCorrection = Global.ReadLocalConfigSetting(name + "PreprocessingBrightness", FsImageFilter.PreprocessingBrightnessCorrection);
            FsImageFilter.PreprocessingContrastCorrection = Global.ReadLocalConfigSetting(name + "PreprocessingContrast", FsImageFilter.PreprocessingContrastCorrection);
            FsImageFilter.PreprocessingSaturationCorrection = Global.ReadLocalConfigSetting(name + "PreprocessingSaturation", FsImageFilter.PreprocessingSaturationCorrection);
            return new FsImageFilterSettings()
            {
                ColorFilterBrightness = Global.ReadLocalConfigSetting(name + "ColorFilterBrightness", defaultValue.ColorFilterBrightness),
                ColorFilterLowValue = Global.ReadLocalConfigSetting(name + "ColorFilterLowValue", defaultValue.ColorFilterLowValue),
                ExtractionTreshold = Global.ReadLocalConfigSetting(name + "ExtractionTreshold", defaultValue.ExtractionTreshold),
                Gamma = Global.ReadLocalConfigSetting(name + "Gamma", defaultValue.Gamma),
                GammaCorrection = Global.ReadLocalConfigSetting(name + "GammaCorrection", defaultValue.GammaCorrection)
            };
        }

        /// <summary>
        /// Saves image filter settings and, with them, the preprocessing corrections of
        /// <see cref="FsImageFilter"/>.
        /// </summary>
        private static void SaveImageFilterSettings(string name, FsImageFilterSettings settings)
        {
            Global.SaveLocalConfigSetting(name + "PreprocessingBrightness", FsImageFilter.PreprocessingBrightnessCorrection);
            Global.SaveLocalConfigSetting(name + "PreprocessingContrast", FsImageFilter.PreprocessingContrastCorrection);
            Global.SaveLocalConfigSetting(name + "PreprocessingSaturation", FsImageFilter.PreprocessingSaturationCorrection);
            Global.SaveLocalConfigSetting(name + "ColorFilterBrightness", settings.ColorFilterBrightness);
            Global.SaveLocalConfigSetting(name + "ColorFilterLowValue", settings.ColorFilterLowValue);
            Global.SaveLocalConfigSetting(name + "ExtractionTreshold", settings.ExtractionTreshold);
            Global.SaveLocalConfigSetting(name + "Gamma", settings.Gamma);
            Global.SaveLocalConfigSetting(name + "GammaCorrection", settings.GammaCorrection);
        }

        #endregion
    }
}
