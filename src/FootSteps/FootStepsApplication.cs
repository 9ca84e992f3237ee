/*
 * Starts a WPF desktop application that allows only one running instance. The static constructor
 * fills the public read-only settings and shows a splash screen, then OnStartup passes those
 * settings to Global, claims a named mutex and registers a window message under the same name. An
 * instance that finds the mutex already taken broadcasts that message and shuts down. The first
 * instance restores its main window when the broadcast arrives, once RegisterMainWindow has hooked
 * that window. It also makes sure a database file exists, loads language and help text and
 * collects "addnew" arguments, while OnExit releases the mutex and dispatcher exceptions are
 * logged and offered to the user.
 */
namespace JaldeVia.FootSteps
{
    using JaldeVia.FsApplicationCore;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Interop;

    /// <summary>
    /// Interaction logic for FootStepsApp.xaml
    /// </summary>
    public partial class FootStepsApplication : Application
    {
        #region Constants
        private const string applicationName = "FootSteps";
        private const string manufacturerName = "Northwind Labs";
        private const string vendorHomepage = "http://www.northwind-labs.example";
        private const string vendorEMail = "sales@northwind-labs.example";
        private const string checkForUpdatesUrl = "www.northwind-labs.example/download/FootStepsVersionInfo.txt";
        private const string licenseFileName = "fslc";
        internal const string changeVendorPassword = "CHANGE_VENDOR_PASSWORD_PLACEHOLDER";
        private const string defaultDataDirectory = "Data";
        private const string defaultDatabaseName = "data.db";
        #endregion

        #region Static Fields
        public static readonly string ManufacturerName;
        public static readonly string VendorHomepage;
        public static readonly string VendorEMail;
        public static readonly string ApplicationName;
        public static readonly string DefaultDataDirectory;
        public static readonly string DefaultDatabaseName;
        public static readonly string LicenseFileName;
        public static readonly string CheckForUpdatesUrl;
        /// <summary>
        /// Filled by OnStartup: an argument starting with "addnew" adds "addnew" plus the rest of
        /// that argument, and each later argument is appended to the last entry without a space.
        /// </summary>
        public static List<string> CommandLineArgs = new List<string>();

        public static SplashScreen SplashScreen = null;

        /// <summary>
        /// Runs before the type is first used, so every public static field below is set and the
        /// splash screen is visible before OnStartup runs.
        /// </summary>
        static FootStepsApplication()
        {
            ManufacturerName = manufacturerName;
            VendorHomepage = vendorHomepage;
            VendorEMail = vendorEMail;
            CheckForUpdatesUrl = checkForUpdatesUrl;
            ApplicationName = applicationName;

            DefaultDataDirectory = GetDefaultDataDirectory(ManufacturerName, applicationName);
            DefaultDatabaseName = defaultDatabaseName;
            LicenseFileName = licenseFileName;

            SplashScreen = new SplashScreen("Images/FootSteps/SplashScreen.png");
            // With false the splash screen is not closed automatically when the application
            // finishes loading; it stays until its Close method is called.
            SplashScreen.Show(false);
        }
        #endregion Static Fields

        #region Fields
        /// <summary>
        /// Id returned by RegisterWindowMessage for the instance name; it stays zero until
        /// OnStartup, and HandleMessages compares incoming messages against it.
        /// </summary>
        uint m_Message = 0;
        /// <summary>
        /// Non-null only in the first instance, which owns the mutex from creation until Dispose
        /// releases it.
        /// </summary>
        Mutex m_Mutex = null;
        #endregion Fields

        #region Methods
        /// <summary>
        /// Uses the per-user Documents folder plus manufacturer and application names if that
        /// folder already exists, otherwise the same subpath under the public documents folder; the
        /// returned folder is neither checked again nor created.
        /// </summary>
        public static string GetDefaultDataDirectory(string manufacturerName, string applicationName)
        {
            string defaultDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), manufacturerName, applicationName);
            if (!Directory.Exists(defaultDataDirectory))
            {
                defaultDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), manufacturerName, applicationName);
            }
            return defaultDataDirectory;
        }

        /// <summary>
        /// The hook added here is what lets a broadcast from a second instance reach
        /// HandleMessages, so the main window must be registered for activation to work.
        /// </summary>
        public void RegisterMainWindow( Window mainWindow )
        {
            if (mainWindow == null)
                throw new ArgumentNullException("mainWindow");

            HwndSource source = HwndSource.FromHwnd(WindowHelper.GetWindowHandle(mainWindow));
            source.AddHook(new HwndSourceHook(HandleMessages));
        }

        /// <summary>
        /// Releases only while the mutex is held; setting it to null makes a second call, or a call
        /// in an instance that lost the race, do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && m_Mutex != null)
            {
                m_Mutex.ReleaseMutex();
                m_Mutex.Close();
                m_Mutex = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Global.Initialize(
                        ManufacturerName,
                        ApplicationName,
                        DefaultDataDirectory,
                        DefaultDatabaseName,
                        LicenseFileName,
                        VendorHomepage, VendorEMail,
                        CheckForUpdatesUrl);

            Assembly lAssembly = Assembly.GetExecutingAssembly();
            // The same string names both the window message and the mutex, so every copy of this
            // executable computes the same values; the Local prefix limits the mutex to the
            // current session.
            string name = string.Format(CultureInfo.InvariantCulture,
                                        "Local\\{{{0}}}{{{1}}}",
                                        lAssembly.GetType().GUID, lAssembly.GetName().Name);

            // register window message
            m_Message = NativeMethods.RegisterWindowMessage(name);

            // try to create
            bool mutexCreated;
            // Requests initial ownership; mutexCreated comes back false when a mutex with this
            // name already exists, which marks this as a second instance.
            m_Mutex = new Mutex(true, name, out mutexCreated);

            if (!mutexCreated)
            {
                // Cleared so that Dispose on exit does not try to release a mutex this instance
                // never owned.
                m_Mutex = null;

                // broadcast the message to any instances that did make it
                NativeMethods.PostMessage(NativeMethods.HWND_BROADCAST, m_Message, IntPtr.Zero, IntPtr.Zero);

                // there is another one running, so shutdown
                Application.Current.Shutdown();
            }
            else
            {
                base.OnStartup(e);
                // Only the first instance loads the main window, once this method has returned.
                this.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);

                // The database path is read from Global, so the settings must be loaded before the
                // file check below.
                FeetScanApplication.LoadDatabaseSettings();

                if (!System.IO.File.Exists(Global.GetDataDBFile(Global.DatabaseVersion)))
                {
                    if (MessageBox.Show(
                            "Program database not found. Please select a database file.",
                            ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                    {
                        OpenFileDialog ofd = new OpenFileDialog();
                        ofd.Filter = string.Format("{0} Database|*.{1}|All Files|*.*", applicationName, "db");
                        ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); ;
                        ofd.Multiselect = false;
                        ofd.CheckFileExists = true;
                        ofd.CheckPathExists = true;
                        if (ofd.ShowDialog() == true)
                        {
                            // The old directory is kept so that each stored directory beginning
                            // with it can be moved by string replacement; for example,
                            // "C:\A\Data\Scans" becomes "D:\B\Scans" when "C:\A\Data" is replaced
                            // by a chosen "D:\B".
                            var dbDir = Global.DatabaseDirectory;

                            Global.DatabaseDirectory = Path.GetDirectoryName(ofd.FileName);

                            Global.Customer3DModelsDirectory = Global.Customer3DModelsDirectory.Replace(dbDir, Global.DatabaseDirectory);
                            Global.CustomerScansDirectory = Global.CustomerScansDirectory.Replace(dbDir, Global.DatabaseDirectory);
                            Global.DataDirectory = Global.DataDirectory.Replace(dbDir, Global.DatabaseDirectory);
                            Global.OrdersStorageDirectory = Global.OrdersStorageDirectory.Replace(dbDir, Global.DatabaseDirectory);
                            Global.BackupDirectory = Global.BackupDirectory.Replace(dbDir, Global.DatabaseDirectory);

                            // Saving and then reloading makes Global hold the persisted values
                            // rather than only the edited ones.
                            FeetScanApplication.SaveDatabaseSettings();
                            FeetScanApplication.LoadDatabaseSettings();
                        }
                    }
                }
                // Checked again because the user may have cancelled or picked a folder without the
                // expected file; the process then ends at once with code -1.
                if (!System.IO.File.Exists(Global.GetDataDBFile(Global.DatabaseVersion)))
                {
                    Environment.Exit(-1);
                }

                XmlDataProvider lngProvider = TryFindResource("LngDataProvider") as XmlDataProvider;
                LngTextProvider.Initialize(AppDomain.CurrentDomain.BaseDirectory, lngProvider);
                string language = Global.ReadLocalConfigSetting<string>("Language", string.Empty);
                // A missing or unknown saved language keeps the current language, falling back to
                // English only when none is set; a known saved language replaces the current one.
                if (string.IsNullOrEmpty(language) || !LngTextProvider.Contains(language))
                {
                    if (string.IsNullOrEmpty(LngTextProvider.CurrentLanguage))
                        LngTextProvider.CurrentLanguage = "English";
                }
                else
                {
                    if (LngTextProvider.CurrentLanguage != language)
                        LngTextProvider.CurrentLanguage = language;
                }

                XmlDataProvider helpProvider = TryFindResource("HelpTxtProvider") as XmlDataProvider;
                FsHelpProvider.Initialize(Global.GetHelpTemplateDirectory(false), helpProvider);

                // Example: the arguments "addnewJohn" and "Smith" give the list "addnew",
                // "JohnSmith"; arguments seen before any "addnew" are dropped because the list is
                // still empty.
                if (e.Args.Length > 0)
                {
                    try
                    {
                        foreach (var item in e.Args)
                        {
                            if (item.StartsWith("addnew", StringComparison.InvariantCultureIgnoreCase))
                            {
                                CommandLineArgs.Add("addnew");
                                CommandLineArgs.Add(item.Substring("addnew".Length));
                            }
                            else
                            {
                                if (CommandLineArgs.Count > 0)
                                {
                                    CommandLineArgs[CommandLineArgs.Count - 1] += item;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A parsing failure is only logged and startup continues with whatever was
                        // collected.
                        FeetScanApplication.LogError(ex);
                    }
                }
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // close the mutex
            base.OnExit(e);

            // Releases and closes the instance mutex after the base exit handling has run.
            Dispose();
        }

        /// <summary>
        /// Leaves handled false and returns zero, so the message still passes on to other hooks and
        /// default processing.
        /// </summary>
        private IntPtr HandleMessages(IntPtr handle, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            unchecked
            {
                if (message == m_Message)
                {
                    if (MainWindow.WindowState == WindowState.Minimized)
                    {
                        // A minimized window is maximized, not returned to its previous normal
                        // size.
                        MainWindow.WindowState = WindowState.Maximized;
                    }
                    MainWindow.Show();
                    MainWindow.Activate();
                }
            }

            return IntPtr.Zero;
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            FeetScanApplication.LogError(e.Exception);

            // The localized text is formatted with a line break as argument 0 and the exception
            // message as argument 1.
            string msg = String.Format(LngTextProvider.GetText("MessageUnhandledThreadException"), System.Environment.NewLine, e.Exception.Message);

            MessageBoxResult mbRes;
            // When a main window exists it owns the message box, so the box stays in front of that
            // window.
            if (this.MainWindow != null)
            {
                mbRes = MessageBox.Show(this.MainWindow, msg, ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Error);
            }
            else
            {
                mbRes = MessageBox.Show(msg, ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Error);
            }

            // Yes marks the exception handled and the application keeps running; any other answer
            // leaves it unhandled and shuts the application down.
            e.Handled = mbRes == MessageBoxResult.Yes;
            if (!e.Handled)
                Shutdown();
        }
        #endregion Methods
    }
}
