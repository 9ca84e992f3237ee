/*
 * Hosts the application's main WPF window and acts as the user-interface side of a core
 * application object, which the constructor creates and hands this window to. The core calls back
 * through the interface methods to set the title, report progress and waiting, show dialogs and
 * message boxes, and switch add-ins in and out. Add-ins are tracked by sort identifier in two
 * collections: m_UserControls maps an id to the add-in's control, and m_Buttons maps each switch
 * button back to its id. Only one add-in control sits in gridHostControl at a time. Menu handlers
 * mostly flip settings on the core, and some first pass a password check when protected mode is
 * on. Fullscreen mode combines WindowChrome, a Win32 message hook and DWM frame extension;
 * BeginWait/EndWait and ShowProgress share a single wait dialog field.
 */
namespace JaldeVia.FootSteps
{
    #region Uses

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shell;
    using System.Windows.Threading;

    using Microsoft.Win32;

    using CustomControls;

    using JaldeVia;
    using JaldeVia.TouchUI;
    using JaldeVia.FsApplicationCore;
    using JaldeVia.FsApplicationCore.AddIns;
    using JaldeVia.FsApplicationCore.Manager;
    using JaldeVia.FootSteps.Windows;

    #endregion
    
    #region Class MainWindow

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IFeetScanApplicationUI, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Der HighlightBrush für markierte Buttons.
        /// </summary>
        SolidColorBrush okHighlightBrush = System.Windows.Media.Brushes.Green;
        /// <summary>
        /// Glow colour given to an add-in button on mouse-over when that add-in's
        /// ValidateRequiredData fails for the current customer.
        /// </summary>
        SolidColorBrush redHighlightBrush = System.Windows.Media.Brushes.Red;
        /// <summary>
        /// Glow colour for the active add-in's button, and for any other add-in whose required data
        /// validates.
        /// </summary>
        SolidColorBrush stdHighlightBrush = Brushes.Yellow;
        

        /// <summary>
        /// Die Kern-Applikation.
        /// </summary>
        private FeetScanApplication m_CoreApp;

        /// <summary>
        /// Die Auflistung der eingeblendeten User-Controls.
        /// </summary>
        private SortedList<int, FrameworkElement> m_UserControls = new SortedList<int, FrameworkElement>();

        /// <summary>
        /// Die Liste der AddIn-Buttons.
        /// </summary>
        private Dictionary<XSButton, int> m_Buttons = new Dictionary<XSButton, int>();

        /// <summary>
        /// Die Liste der AddIn-MenuItems.
        /// </summary>
        private List<System.Windows.Controls.MenuItem> m_AddInMenuItems = new List<System.Windows.Controls.MenuItem>();

        /// <summary>
        /// Filled in the constructor from the application resources once the touch or standard
        /// resource dictionary has been merged, so they carry that mode's colours.
        /// </summary>
        private SolidColorBrush buttonInnerBorderBrush;
        private SolidColorBrush buttonOuterBorderBrush;
        private SolidColorBrush buttonForegroundBrush;
        private SolidColorBrush buttonBackgroundBrush;

        /// <summary>
        /// Font size of an add-in button that is not the active one; DeactivateAddInUserInterface
        /// restores it, and new button text blocks start with it.
        /// </summary>
        private const int standardButtonFontSize = 16;
        /// <summary>
        /// Font size that ActivateAddInUserInterface gives the active add-in's button, together
        /// with bold weight.
        /// </summary>
        private const int activeButtonFontSize = 18;

        /// <summary>
        /// One dialog shared by ShowProgress (modal, percentage mode) and BeginWait (modeless);
        /// null whenever no dialog is open, and whichever path finishes closes it and clears the
        /// field.
        /// </summary>
        private WaitDialog m_WaitDialog;
        /// <summary>
        /// Nesting depth of BeginWait calls. The dialog is created only when the depth goes up from
        /// zero and closed only when EndWait brings it back to zero, so nested waits show one
        /// dialog.
        /// </summary>
        private int m_WaitCnt;
        /// <summary>
        /// True only while MainForm_Closing is running QuitApplication; CloseUserInterface reads it
        /// so that it does not call Close again from inside the window's own Closing event.
        /// </summary>
        private bool m_Closing;
        #endregion

        #region Constructor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public MainWindow()
        {
            // Must run first: every named element used below (menu items, grids, taskbar info) is
            // created by the XAML here.
            InitializeComponent();

            // Title and icon are set before the core is created; the icon is loaded from a pack
            // URI into the application assembly's resources.
            this.Title = Global.ApplicationName;
            this.Icon = new BitmapImage(new Uri("pack://application:,,,/FootSteps;component/Images/FootSteps/FootSteps.ico"));

            // Die Kern-Applikation erzeugen und das View an die Kern-Applikation binden.
            this.m_CoreApp = new FootStepsCoreApplication(this);
            // Globale Applikationseinstellungen laden...
            this.m_CoreApp.LoadAllSettings();
            // Ersten Kunden laden...
            this.m_CoreApp.InitCustomer(FootStepsApplication.CommandLineArgs);

            // Derived from settings that LoadAllSettings has just read, so this has to come after
            // that call.
            OskManager.TouchUIMode = TouchUIHelper.GetTouchUiMode(m_CoreApp.IsTouchUIEnabled, m_CoreApp.TouchUIForceWin7OSK);

            // UIResources dynamisch einbinden.
            if (this.m_CoreApp.IsTouchUIEnabled)
            {
                // The chosen dictionary is merged into the application resources before the brush
                // lookups below and before CreateAddinButton looks up the button style, so both
                // see the touch or standard variant.
                Global.AddResourceDictionary(Application.Current.Resources, "ResourceDic FootSteps TouchUI.xaml");
            }
            else
            {
                Global.AddResourceDictionary(Application.Current.Resources, "ResourceDic FootSteps StandardUI.xaml");
            }

            // Looked up only after the merge above, so the brushes match the active touch or
            // standard dictionary.
            buttonInnerBorderBrush = (SolidColorBrush)Application.Current.Resources["XSButtonInnerBorderColor"];
            buttonOuterBorderBrush = (SolidColorBrush)Application.Current.Resources["XSButtonOuterBorderColor"];
            buttonForegroundBrush = (SolidColorBrush)Application.Current.Resources["XSButtonForeground"];
            buttonBackgroundBrush = (SolidColorBrush)Application.Current.Resources["XSButtonBackground"];

            // Language entries are added before the headers are translated. Their headers are
            // language names that come straight from the text provider.
            this.CreateLanguageMenuItems();
            LngTextMarkup.TranslateHeaders(this);
            // The two menus of the fullscreen buttons are held in a property, outside the logical tree.
            LngTextMarkup.TranslateHeaders(this.InfoMenu);
            // Passing the popup menus explicitly means their items get translated even though a
            // walk from the window would not reach them.
            LngTextMarkup.TranslateHeaders(this.FullscreenMenu);

            // TouchUI-Modus setzen.
            this.SetTouchUIMode(m_CoreApp.IsTouchUIEnabled, m_CoreApp.TouchUIForceWin7OSK);
            
            // Den Menüpunkt zur Bildschirmtastatur ausblenden.
            this.ShowOskMenuItem.Visibility = Visibility.Collapsed;
            
            // Die visuelle Darstellung der Einstellungen aktualisieren.
            this.AppModeFullscreenMenuItem.IsChecked = this.AppModeMenuItem.IsChecked = this.m_CoreApp.IsExpertModeActive;
            this.PrivacyModeFullscreenMenuItem.IsChecked = this.PrivacyModeMenuItem.IsChecked = this.m_CoreApp.PrivacyModeEnabled;
            // Each check mark mirrors one core setting. The matching click handler further down
            // copies the toggled IsChecked back into the core, so the menu and the settings stay
            // paired.
            this.ShowResultShoeSizeMenuItem.IsChecked = this.m_CoreApp.ShowResultShoeSize;
            this.ShowResultShoeTypeMenuItem.IsChecked = this.m_CoreApp.ShowResultShoeType;
            this.ShowResultPronationTypeMenuItem.IsChecked = this.m_CoreApp.ShowResultPronationType;
            this.ShowResultInsoleTypeMenuItem.IsChecked = this.m_CoreApp.ShowResultInsoleType;
            this.ShowResultFootTypeMenuItem.IsChecked = this.m_CoreApp.ShowResultFootType;
            this.ShowMPMenuItem.IsChecked = this.m_CoreApp.ShowShoeSizeMP;
            this.ShowEUMenuItem.IsChecked = this.m_CoreApp.ShowShoeSizeEU;
            this.ShowUKMenuItem.IsChecked = this.m_CoreApp.ShowShoeSizeUK;
            this.ShowUSMenMenuItem.IsChecked = this.m_CoreApp.ShowShoeSizeUSMen;
            this.ShowUSWomenMenuItem.IsChecked = this.m_CoreApp.ShowShoeSizeUSWomen;

            // AddIns initialisieren...
            this.m_CoreApp.InitializeAddIns();
            // UserControls initialisieren...
            this.InitializeAddInUserControls();

            // Die Datenbindungen aktualisieren
            this.DataContext = this;

            // Das Hauptfenster sichtbar machen.
            this.Visibility = Visibility.Visible;

            // MainWindow_Loaded restores the saved window geometry, and SetWindowPos applies
            // position and state only once IsLoaded is true, so that restore waits until this
            // event.
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Tritt nachdem eine Eigenschaft gesetzt wurde ein.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties
        #region IFeetScanApplicationUI Members

        /// <summary>
        /// Gibt den Namen des Applikationsherstellers zurück.
        /// </summary>
        public string ManufacturerName
        {
            // Pass-through to the application-wide static value.
            get { return FootStepsApplication.ManufacturerName; }
        }

        /// <summary>
        /// Gibt den Namen der Applikation zurück.
        /// </summary>
        public string ApplicationName
        {
            get { return FootStepsApplication.ApplicationName; }
        }

        /// <summary>
        /// Ruft das Standard-Datenbankverzeichnis ab.
        /// </summary>
        public string DefaultDataDirectory
        {
            // Builds <Personal documents folder>\<manufacturer name>\<application name> from the
            // two properties above; no directory is created here.
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), this.ManufacturerName, this.ApplicationName); }
        }

        /// <summary>
        /// Ruft den Name der Standard-Datenbank ab.
        /// </summary>
        public string DefaultDatabaseName
        {
            get { return FootStepsApplication.DefaultDatabaseName; }
        }

        /// <summary>
        /// Ruft den Name der Standard-Lizenzdatei ab.
        /// </summary>
        public string LicenseFileName
        {
            get { return FootStepsApplication.LicenseFileName; }
        }
        #endregion
        #endregion
        #region Methods
        #region IFeetScanApplication Members

        /// <summary>
        /// Fortschrittsanzeige.
        /// </summary>
        public void ShowProgress(int progress, bool finished, bool showProgressWindow)
        {
            // The localized label is used as a format pattern that gets the percentage as its
            // first argument.
            string txtProgress = LngTextProvider.GetText("LabelDownloadProgress");
            txtProgress = string.Format(txtProgress, progress);

            // With no customer loaded the title becomes "<app> - <progress text>"; otherwise it
            // becomes "<app> - <last> <first> - <progress text>".
            if (FsApplicationCore.Objects.Customer.IsEmpty(this.m_CoreApp.Customer))
            {
                this.SetWindowTitle(txtProgress);
            }
            else
            {
                this.SetWindowTitle(this.m_CoreApp.Customer.LastName, this.m_CoreApp.Customer.FirstName, txtProgress);
            }

            // Finished clears the taskbar indicator; any other call shows a normal, determinate
            // bar.
            TaskbarItemProgressState progressState = 
                finished ? TaskbarItemProgressState.None : TaskbarItemProgressState.Normal;

            // The state is written only when it changes.
            if (this.taskBarItemInfo.ProgressState != progressState)
            {
                this.taskBarItemInfo.ProgressState = progressState;
            }
            // Maps 0..100 onto the taskbar's 0.0..1.0 range, e.g. progress 45 gives 0.45; a
            // finished run resets it to 0.
            this.taskBarItemInfo.ProgressValue = finished ? 0 : progress / 100.0f;

            if (showProgressWindow)
            {
                // No dialog is open yet, so a percentage-mode dialog owned by this window is
                // opened modally and stored in the shared field.
                if (m_WaitDialog == null)
                {
                    m_WaitDialog = new WaitDialog(this);
                    m_WaitDialog.Owner = this;
                    m_WaitDialog.ProgressMode = WaitDialog.ProgressType.Percentage;
                    m_WaitDialog.ShowDialog();
                }
                // A finished run closes the dialog and clears the field, so the next BeginWait or
                // ShowProgress builds a new one. Otherwise only values from 0 to 100 reach the
                // dialog; -1 or 150, for example, are ignored.
                if (m_WaitDialog != null)
                {
                    if (finished)
                    {
                        m_WaitDialog.Close();
                        m_WaitDialog = null;
                    }
                    else
                    {
                        if (progress >= 0 && progress <= 100)
                        {
                            m_WaitDialog.UpdateProgress(progress);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Aktualisiert den Titel des Hauptfensters.
        /// </summary>
        /// <param name="lastName"></param>
        /// <param name="firstName"></param>
        /// <param name="text"></param>
        public void SetWindowTitle(string lastName, string firstName, string text)
        {
            // Produces "<last> <first> - <text>", which the single-argument overload then prefixes
            // with the application name.
            this.SetWindowTitle(string.Format("{0} {1} - {2}", lastName, firstName, text));
        }

        /// <summary>
        /// Aktualisiert den Titel des Hauptfensters.
        /// </summary>
        /// <param name="lastName"></param>
        /// <param name="firstName"></param>
        public void SetWindowTitle(string lastName, string firstName)
        {
            // Produces "<last> <first>" with a single space, even if one part is empty.
            this.SetWindowTitle(string.Format("{0} {1}", lastName, firstName));
        }

        /// <summary>
        /// Aktualisiert den Titel des Hauptfensters.
        /// </summary>
        /// <param name="windowTitle"></param>
        public void SetWindowTitle(string windowTitle)
        {
            // Null or empty leaves just the application name; otherwise the result is "<app> -
            // <text>", the shape every overload above ends up in.
            if (string.IsNullOrEmpty(windowTitle))
            {
                this.Title = this.ApplicationName;
            }
            else
            {
                this.Title = string.Format("{0} - {1}", this.ApplicationName, windowTitle);
            }
        }

        /// <summary>
        /// Überprüft bei Bedarf ob der Benutzer am Passwortgeschützten Modus weiter arbeiten darf.
        /// </summary>
        public bool CheckProtectedModePermission()
        {
            // With protected mode off, access is granted straight away. With it on, the user must
            // enter a password that the core accepts. Cancelling the dialog returns false
            // silently; a wrong password shows an error box and also returns false.
            if (Global.ProtectedModeEnabled)
            {
                bool isOk = false;
                // Mit Fenster-Info nach Passwort fragen.
                PasswordDialog pwdForm = new PasswordDialog(this);
                // ShowDialog returns a nullable bool, and a null result counts as cancelled.
                if (pwdForm.ShowDialog().GetValueOrDefault())
                {
                    if (this.m_CoreApp.CheckProtectedModePermission(pwdForm.Password))
                    {
                        isOk = true;
                    }
                    else
                    {
                        this.ShowMessageBox(LngTextProvider.GetText("MessagePasswordIncorrect"), MsgBoxButtons.OK, MsgBoxIcon.Error);
                    }
                }
                return isOk;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Schaltet die Vollbild-Darstellung in den gewünschten Modus.
        /// </summary>
        /// <param name="enableProtectedMode"></param>
        public void EnterFullscreenMode(bool enableProtectedMode)
        {
            // Does nothing before the window has loaded, so the message hook below is attached
            // only to a loaded window.
            if (!this.IsLoaded)
            {
                return;
            }
            // Calling this again while already fullscreen changes nothing, not even the
            // protected-mode flag.
            if (this.IsFullscreenWindow)
            {
                return;
            }

            // Settings are written only when the fullscreen or protected flag actually changes.
            // The windowed geometry is saved before the style and state change, so it is the
            // non-maximized size that gets stored.
            if (!Global.FullscreenEnabled || Global.ProtectedModeEnabled != enableProtectedMode)
            {
                // Aktuelle Fensterposition speichern, um sie später im Window-Modus wiederherstellen zu können.
                this.m_CoreApp.SaveWindowSettings();

                Global.FullscreenEnabled = true;
                Global.ProtectedModeEnabled = enableProtectedMode;

                this.m_CoreApp.SaveUISettings();
            }

            // The window is hidden while its style, chrome and state change, and shown again once
            // it is maximized.
            this.Visibility = Visibility.Collapsed;

            // These three settings plus the maximize below are exactly what IsFullscreenWindow
            // tests, so they must all be applied together.
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            // Removes the caption entirely and keeps a 1-pixel glass edge at the bottom. WndProc
            // and PaintNCArea then adjust that bottom edge.
            System.Windows.Shell.WindowChrome.SetWindowChrome(
                this, 
                new System.Windows.Shell.WindowChrome()
                {
                    ResizeBorderThickness = new Thickness(1),
                    NonClientFrameEdges = NonClientFrameEdges.Bottom,
                    GlassFrameThickness = new Thickness(0, 0, 0, 1),
                    CaptionHeight = 0,
                    UseAeroCaptionButtons = false
                });
            // The hook is attached before maximizing so that the WM_NCCALCSIZE sent for the
            // maximize already passes through WndProc.
            this.RegisterMessageHook();
            this.WindowState = WindowState.Maximized;

            this.Visibility = Visibility.Visible;

            // In fullscreen the normal menu bar, info button and exit button give way to two
            // buttons that open the InfoMenu and FullscreenMenu popups.
            infoButton.Visibility = mainMenu.Visibility = exitButton.Visibility = Visibility.Collapsed;
            infoMenuButton.Visibility = menuButton.Visibility = Visibility.Visible;

            OnPropertyChanged("IsFullscreenWindow"); // Trigger menu command refresh.

            // The active add-in refreshes its UI so it can adapt to the new layout.
            if (this.m_CoreApp.ActiveAddIn != null)
            {
                this.m_CoreApp.ActiveAddIn.UpdateUI();
            }
        }

        /// <summary>
        /// Schaltet die Vollbild-Darstellung aus.
        /// </summary>
        /// <param name="disableProtecedMode" />
        public void LeaveFullscreenMode(bool disableProtecedMode)
        {
            // The persisted flags are cleared when the core reports fullscreen enabled, or when
            // protected mode is on and should be dropped. Alt+Enter passes false here, so it
            // leaves protected mode set; only the protected-mode menu command clears it.
            if (this.m_CoreApp.IsFullscreenEnabled || (Global.ProtectedModeEnabled & disableProtecedMode))
            {
                Global.FullscreenEnabled = false;
                if (Global.ProtectedModeEnabled & disableProtecedMode)
                {
                    Global.ProtectedModeEnabled = false;
                }

                this.m_CoreApp.SaveUISettings();
            }

            // Only a window that really is fullscreen gets its chrome and style restored.
            // WindowState is not changed here, so the window stays maximized with a normal border.
            if (this.IsFullscreenWindow)
            {
                // Setting the chrome to null removes the custom WindowChrome set on entry, and the
                // hook added on entry is detached as well.
                System.Windows.Shell.WindowChrome.SetWindowChrome(this, null);
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.ResizeMode = ResizeMode.CanResize;
                this.UnregisterMessageHook();

                // Exact reverse of the visibility swap made when entering fullscreen.
                infoButton.Visibility = mainMenu.Visibility = exitButton.Visibility = Visibility.Visible;
                infoMenuButton.Visibility = menuButton.Visibility = Visibility.Collapsed;

                OnPropertyChanged("IsFullscreenWindow"); // Trigger menu command refresh.

                if (this.m_CoreApp.ActiveAddIn != null)
                {
                    this.m_CoreApp.ActiveAddIn.UpdateUI();
                }
            }
        }

        /// <summary>
        /// Gibt an ob das Hauptfenster im Fullscreen-Modus angezeigt wird.
        /// </summary>
        public bool IsFullscreenWindow 
        {
            get
            {
                // All three conditions must hold; an ordinary maximized window with a border is
                // therefore not counted as fullscreen.
                return this.WindowStyle == WindowStyle.None
                    && this.ResizeMode == ResizeMode.NoResize 
                    && this.WindowState == WindowState.Maximized;
            }
        }

        /// <summary>
        /// Positioniert das Fenster gemäß der vorgegebenen Parameter.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="state"></param>
        public void SetWindowPos(int left, int top, int width, int height, WndState state)
        {
            // Size is applied at once; position and state are applied only after the window has
            // loaded.
            this.Width = width;
            this.Height = height;

            if (this.IsLoaded)
            {
                // Sicherstellen dass das Fenster nicht außerhalb des Sichtbaren Bereiches wiederhergestellt wird (könnte vorkommen wenn ein Monitor entfernt wird).
                Point location = new Point(left, top);
                // Horizontal test: the window lies completely left of the virtual screen, or
                // starts right of its far edge. With a virtual screen spanning 0..1920, left=2500
                // and width=800 give 2500 > 1920, so X becomes NaN.
                if (left + width < SystemParameters.VirtualScreenLeft ||
                    left > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
                {
                    location.X = double.NaN;
                }
                // Same test on the vertical axis, using the virtual screen's top and height.
                if (top + height < SystemParameters.VirtualScreenTop ||
                    top > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
                {
                    location.Y = double.NaN;
                }
                // If either axis is off-screen, the window is asked to centre; otherwise the saved
                // coordinates are used.
                if (double.IsNaN(location.X) || double.IsNaN(location.Y))
                {
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                else
                {
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                }

                // Left and Top are assigned even when they are NaN, which matches the centred
                // startup location chosen above.
                this.Left = location.X;
                this.Top = location.Y;

                // Any WndState value other than these three leaves the current WindowState
                // unchanged.
                switch (state)
                {
                    case WndState.Normal:
                        this.WindowState = WindowState.Normal;
                        break;

                    case WndState.Maximized:
                        this.WindowState = WindowState.Maximized;
                        break;

                    case WndState.Minimized:
                        this.WindowState = WindowState.Minimized;
                        break;
                }
            }
        }

        /// <summary>
        /// Liefert die aktuelle Position und Größe des Fensters.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="state"></param>
        public void GetWindowPos(out int left, out int top, out int width, out int height, out WndState state)
        {
            // WPF positions are doubles; Math.Round uses banker's rounding, so 100.6 gives 101 and
            // 100.5 gives 100.
            left = (int)Math.Round(this.Left);
            top = (int)Math.Round(this.Top);
            width = (int)Math.Round(this.Width);
            height = (int)Math.Round(this.Height);
            
            // Minimized is reported as Normal, so a window restored from these values never starts
            // minimized.
            if (this.WindowState == WindowState.Maximized)
            {
                state = WndState.Maximized;
            }
            else
            {
                // Man speichert hier immer Normal.
                state = WndState.Normal;
            }
        }

        /// <summary>
        /// Versetzt die Benutzerschnittstelle des gewünschten Zusatzmoduls in den Aktivierten Modus.
        /// </summary>
        /// <param name="addIn"></param>
        public void ActivateAddInUserInterface(IFeetScanApplicationAddIn addIn)
        {
            if (addIn == null)
            {
                // A null add-in is rejected before its sort identifier is read.
                throw new ArgumentNullException("addIn");
            }
            // The sort identifier is the key into m_UserControls and the value stored in
            // m_Buttons, which ties the button and the control to this add-in.
            int sortId = addIn.GetSortIdentifier();

            // Buttons zurücksetzen...
            foreach (KeyValuePair<XSButton, int> kv in m_Buttons)
            {
                // Only the first button with this id is highlighted, in yellow, bold and the
                // larger font. The colour is also copied onto a TextBlock content, because that
                // text block sets its own properties.
                if (kv.Value == sortId)
                {
                    kv.Key.Foreground = Brushes.Yellow;
                    if (kv.Key.Content is TextBlock)
                    {
                        (kv.Key.Content as TextBlock).Foreground = kv.Key.Foreground;
                    }
                    kv.Key.FontWeight = FontWeights.Bold;
                    kv.Key.FontSize = activeButtonFontSize;
                    break;
                }
            }

            // The add-in updates its UI before its control is placed into the host grid and shown.
            addIn.UpdateUI();

            // User-Control im Hauptfenster in den aktivierten Modus bringen.
            FrameworkElement uc = this.m_UserControls[sortId];
            // Controls are created top-left aligned and hidden in InitializeAddInUserControls;
            // once active they stretch to fill the host. The indexer above throws
            // KeyNotFoundException for an id that has no registered control.
            uc.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            uc.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            // The host grid holds exactly one add-in control, so the previous one is removed
            // before this one is added.
            this.gridHostControl.Children.Clear();
            
            this.gridHostControl.Children.Add(uc);
            uc.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Deaktiviert die Benutzerschnittstelle des gewünschten Zusatzmoduls.
        /// </summary>
        /// <param name="addIn"></param>
        public void DeactivateAddInUserInterface(IFeetScanApplicationAddIn addIn)
        {
            // Works on the core's currently active add-in. It hides that add-in's control (Hidden,
            // which keeps its layout slot) and resets its button to white, normal weight and the
            // standard font size.
            if (this.m_CoreApp.ActiveAddIn != null)
            {
                int sortId = this.m_CoreApp.ActiveAddIn.GetSortIdentifier();
                if (this.m_UserControls.ContainsKey(sortId))
                {
                    this.m_UserControls[sortId].Visibility = System.Windows.Visibility.Hidden;

                    // Buttons zurücksetzen...
                    foreach (KeyValuePair<XSButton, int> kv in m_Buttons)
                    {
                        if (kv.Value == sortId)
                        {
                            kv.Key.Foreground = Brushes.White;
                            if (kv.Key.Content is TextBlock)
                            {
                                (kv.Key.Content as TextBlock).Foreground = kv.Key.Foreground;
                            }
                            kv.Key.FontWeight = FontWeights.Normal;
                            kv.Key.FontSize = standardButtonFontSize;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fügt die Zusatzmodulmenüpunkte der Benutzeroberfläche hinzu.
        /// </summary>
        /// <param name="menuActions"></param>
        public void AddMenuItems(IEnumerable<MenuAction> menuActions)
        {
            // Add-in menu entries go in just before the help menu, so help stays last.
            this.BuildMenuItemsFromMenuActions(this.mainMenu.Items, 
                this.mainMenu.Items.IndexOf(this.helpMenuItem), 
                menuActions);
        }

        /// <summary>
        /// Entfernt alle hinzugefügten Menüpunkte von der Benutzeroberfläche.
        /// </summary>
        public void RemoveMenuItems()
        {
            // Removes only the entries recorded in m_AddInMenuItems, including nested ones; the
            // window's own menu items stay.
            this.RemoveMenuActionsMenuItems(this.mainMenu.Items);
        }

        /// <summary>
        /// Gibt an dass die Anwendung bzw. der Benutzer auf einen Vorgang warten müssen.
        /// </summary>
        public void BeginWait()
        {
            // The wait cursor is set on every call, but EndWait clears it only when the nesting
            // count returns to zero.
            Mouse.OverrideCursor = Cursors.Wait;
            // Uses the indeterminate taskbar state only when no determinate progress is running,
            // so it never hides a ShowProgress bar.
            if (taskBarItemInfo.ProgressState == TaskbarItemProgressState.None)
            {
                taskBarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
            }
            // At the outermost level the counter is clamped to zero, and any dialog still open
            // (e.g. from ShowProgress) is closed before a new modeless one is shown.
            if (m_WaitCnt <= 0)
            {
                m_WaitCnt = 0;
                if (m_WaitDialog != null)
                {
                    m_WaitDialog.Close();
                }
                m_WaitDialog = new WaitDialog(this);
                m_WaitDialog.Show();
            }
            m_WaitCnt++;
        }

        /// <summary>
        /// Gibt an dass das Warten beendet ist.
        /// </summary>
        public void EndWait()
        {
            // The counter never drops below zero, so an extra EndWait runs the cleanup again
            // without leaving a negative count.
            if (m_WaitCnt > 0)
            {
                m_WaitCnt--;
            }
            // Cleanup runs only at depth zero: the dialog closes, the cursor override is released
            // and the window is reactivated. The taskbar is reset only if it was set to
            // Indeterminate, which leaves a running Normal progress bar alone.
            if (m_WaitCnt == 0)
            {
                // A finished progress run may have closed the shared dialog already.
                if (m_WaitDialog != null)
                {
                    m_WaitDialog.Close();
                    m_WaitDialog = null;
                }
                Mouse.OverrideCursor = null;
                if (!IsActive)
                {
                    Activate();
                }
                if (taskBarItemInfo.ProgressState == TaskbarItemProgressState.Indeterminate)
                {
                    taskBarItemInfo.ProgressState = TaskbarItemProgressState.None;
                }
            }
        }
        
        /// <summary>
        /// Anzeigen des Über-Dialoges.
        /// </summary>
        public void ShowAboutDialog()
        {
            // A modal About dialog. Afterwards the main window is reactivated if focus went
            // elsewhere.
            AboutDialog dlg = new AboutDialog(this.m_CoreApp);
            dlg.Owner = this;
            dlg.ShowDialog();
            
            if (!this.IsActive)
            {
                Activate();
            }
        }

        /// <summary>
        /// Anzeigen des Hilfe-Dialoges.
        /// </summary>
        /// <param name="screenX">X-Koordinate des Hilfe-Fensters.</param>
        /// <param name="screenY">Y-Koordinate des Hilfe-Fensters.</param>
        /// <param name="path">Pfad der anzuzeigenden RTF-Datei.</param>
        public void ShowHelpWindow(int screenX, int screenY, string path)
        {
            // Errors from loading or showing help are only logged, never shown. If LoadRTF does
            // not return true, the window is simply not shown.
            try
            {
                var hlpForm = new HelpWindow();
                if (hlpForm.LoadRTF(path) == true)
                {
                    hlpForm.Show(screenX, screenY);
                }
            }
            catch (Exception e)
            {
                FeetScanApplication.LogError(e);
            }
        }

        /// <summary>
        /// Spielt die gewünschte Mediendatei ab.
        /// </summary>
        /// <param name="fileName"></param>
        public void PlayMedia(string fileName)
        {
            // A single file is wrapped in a one-element array and goes through the same player
            // path.
            this.PlayMedia(new string[] { fileName });
        }

        /// <summary>
        /// Spielt die angegebenen Mediendateien ab.
        /// </summary>
        /// <param name="fileNames"></param>
        public void PlayMedia(IEnumerable<string> fileNames)
        {
            // The player window copies the main window's position, size and state, so it opens
            // right over it. Files are set and playback starts after Show.
            FsMediaPlayerWindow mediaPlayerWindow = new FsMediaPlayerWindow(this)
            {
                Owner = this,
                Top = this.Top,
                Left = this.Left,
                Width = this.Width,
                Height = this.Height,
                WindowState = this.WindowState
            };
            mediaPlayerWindow.Show();
            mediaPlayerWindow.MediaPlayer.SetMediaFiles(fileNames);
            mediaPlayerWindow.MediaPlayer.Play();
        }

        /// <summary>
        /// Schließt die Benutzerschnittstelle.
        /// </summary>
        public void CloseUserInterface()
        {
            // Buttons löschen
            this.m_Buttons.Clear();

            // UserControl aus dem Grid entfernen
            this.gridHostControl.Children.Clear();

            // UserControl löschen
            this.m_UserControls.Clear();

            // Anwendung beenden.
            if (!this.m_Closing)
            {
                // Im Fall einer System benötigten Anwendungsbeendigung hat dies bereits stattgefunden und
                // wire vermeiden daher einen nochmaligen Ablauf des Closing Events.
                // Das Closing Event des Fensters nach diesem temporär aushängen, um danach ohne Bestätigung nachfragen
                // das Fenster zu schließen zu können.
                this.Closing -= new CancelEventHandler(this.MainForm_Closing);
                // The Closing handler was detached just above and is not re-attached, so this
                // Close does not route through QuitApplication a second time.
                this.Close();
            }
        }

        /// <summary>
        /// Anzeige einer Messagebox.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="buttons"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public DlgResult ShowMessageBox(string text, MsgBoxButtons buttons, MsgBoxIcon icon)
        {
            // The message box caption defaults to the application name.
            return this.ShowMessageBox(text, this.ApplicationName, buttons, icon);
        }

        /// <summary>
        /// Anzeige einer Messagebox.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="buttons"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        public DlgResult ShowMessageBox(string text, string caption, MsgBoxButtons buttons, MsgBoxIcon icon)
        {
            // Owning the box by this window keeps it modal to the main window. The button and icon
            // enums are converted to and from WPF's types by extension methods.
            System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(
                this,
                text,
                caption,
                buttons.ToMessageBoxButton(),
                icon.ToMessageBoxImage());

            // Focus is given back to the main window after the box closes if the window is not
            // active.
            if (!this.IsActive)
            {
                this.Activate();
            }
            return result.ToDlgResult();
        }

        /// <summary>
        /// Anzeigen des Dialoges zur Eingabe des Lizenzschlüssels.
        /// </summary>
        public ILicenseDialog GetLicenseDialog()
        {
            // Each call creates a fresh key object and a new license dialog bound to it.
            IJaldeViaKey iJaldeViaKey = new FootStepsKey();
            return new LicenseDialog(this, iJaldeViaKey);
        }

        /// <summary>
        /// Each Get*Dialog call returns a new, unshown dialog tied to this window; the core decides
        /// when and how to show it.
        /// </summary>
        public ICustomerDialog GetCustomerDialog()
        {
            return new EditCustomerDialog(this);
        }

        public ISelectFeetDialog GetSelectFeetDialog()
        {
            return new SelectFeetDialog(this);
        }

        public IScannerSettingsDialog GetScannerSettingsDialog()
        {
            return new ScannerSettingsDialog(this);
        }

        public IProgramSettingsDialog GetDatabaseSettingsDialog()
        {
            return new ProgramSettingsDialog(this);
        }

        #endregion
        #region Event Handling

        /// <summary>
        /// Löst einen OnPropertyChagned Event aus.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Raised only when at least one handler is attached. The fullscreen methods raise it
            // for IsFullscreenWindow so that bound menu commands re-evaluate.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #region Overrides

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // While Alt is held, WPF reports the key as Key.System and puts the real key in
            // SystemKey, so Alt+Enter is detected through SystemKey.
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Return)
            {
                // In protected mode the password has to be entered first. The key is marked
                // handled only when the toggle actually ran.
                if (!this.m_CoreApp.IsProtectedModeEnabled || this.CheckProtectedModePermission())
                {
                    // A window style of None is taken to mean fullscreen here, rather than the
                    // full IsFullscreenWindow test.
                    if (this.WindowStyle == WindowStyle.None)
                    {
                        this.LeaveFullscreenMode(false);
                    }
                    else
                    {
                        this.EnterFullscreenMode(this.m_CoreApp.IsProtectedModeEnabled);
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Only passes on to the base class.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        #endregion
        #region Helper Methods

        protected void RegisterMessageHook()
        {
            // The window handle must already exist, which EnterFullscreenMode ensures by returning
            // early before Loaded.
            IntPtr handle = WindowHelper.GetWindowHandle(this);
            HwndSource source = HwndSource.FromHwnd(handle);

            source.AddHook(new HwndSourceHook(WndProc));
        }

        protected void UnregisterMessageHook()
        {
            IntPtr handle = WindowHelper.GetWindowHandle(this);
            HwndSource source = HwndSource.FromHwnd(handle);

            // A new delegate for the same target and method compares equal to the one added, so
            // RemoveHook finds and removes the registered hook.
            source.RemoveHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Handles two non-client messages for the fullscreen look; handled stays false in both, so
        /// WPF's default processing still runs.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Standard Win32 message and return-value identifiers for non-client size calculation
            // and painting.
            const int WM_NCCALCSIZE = 0x0083;
            const int WM_NCPAINT = 0x0085;
            const int WVR_REDRAW = 0x0300;

            IntPtr hResult = IntPtr.Zero;

            switch (msg)
            {
                case WM_NCCALCSIZE:
                    /* This hacks NC area bottom edge to go to screen space bounds.
                     */
                    if (this.IsFullscreenWindow)
                    {
                        handled = false;
                        // With wParam TRUE, lParam points to NCCALCSIZE_PARAMS, whose first member
                        // is the proposed window RECT; reading and writing a RECT changes that
                        // first rectangle.
                        RECT rect = (RECT)Marshal.PtrToStructure(lParam, typeof(RECT));
                        // Pushes the bottom edge down by half the resize border minus one; with an
                        // 8-pixel border, 8/2.0 = 4, minus 1 gives 3 pixels.
                        rect.Bottom += (int)(SystemParametersFix.WindowResizeBorderThickness.Bottom / 2.0) - 1;
                        Marshal.StructureToPtr(rect, lParam, false);

                        /* We need to indicate valid data from lParam, or bottom edge will not be resized to
                         * screen bounds after user click on taskbar.
                         */
                        if (wParam == new IntPtr(1))
                        {
                            hResult = new IntPtr(WVR_REDRAW);
                        }
                    }
                    break;

                case WM_NCPAINT:
                    /* With aero glass, we need to repaint the NC area on app startup.
                     */
                    this.PaintNCArea();
                    handled = false; // Leave default processing flow
                    break;
            }

            // Zero for every message except the redraw request above.
            return hResult;
        }

        private void PaintNCArea()
        {
            // Frame extension applies only in fullscreen.
            if (!this.IsFullscreenWindow)
            {
                return;
            }

            // Needs Vista or later with DWM available, composition enabled and drop shadows on;
            // otherwise the NC area is left alone.
            if (Environment.OSVersion.Version.Major >= 6 // Windows Vista or later
                && NativeMethods.IsDwmAvailable()
                && NativeMethods.DwmIsCompositionEnabled()
                && SystemParameters.DropShadow)
            {
                // A negative margin tells DWM to extend the frame over the whole client area,
                // which this uses to repaint the glass edge.
                NativeMethods.MARGINS margins = new NativeMethods.MARGINS();
                margins.bottomHeight = -1;
                margins.topHeight = margins.leftWidth = margins.rightWidth = 0;
                NativeMethods.DwmExtendFrameIntoClientArea(WindowHelper.GetWindowHandle(this), ref margins);
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Initialisiert die von den Add-Ins bereitgestellten Controls.
        /// </summary>
        private void InitializeAddInUserControls()
        {
            // Bestehende Buttons aus dem Grid entfernen
            this.AddInButtonsGrid.Children.Clear();
            // Buttons, grid columns, optional-add-in menu entries and both maps are cleared, so a
            // second call (e.g. after a mode change) rebuilds from scratch.
            this.AddInButtonsGrid.ColumnDefinitions.Clear();
            this.OptionalAddInsMenuItem.Items.Clear();

            // Die vorhandenen Einträge leeren
            this.m_UserControls.Clear();

            // Die vorhandenen Einträge leeren
            this.m_Buttons.Clear();

            // Only add-ins active in the current mode get a control and a button. Other methods
            // look controls and buttons up by GetSortIdentifier(), so the id used here must match
            // the add-in's sort identifier.
            foreach (int idx in this.m_CoreApp.AddInIds)
            {
                IFeetScanApplicationAddIn addIn = this.m_CoreApp.GetAddIn(idx);
                if (addIn.IsActive(this.m_CoreApp.Mode))
                {
                    // New controls are top-left aligned and hidden; ActivateAddInUserInterface
                    // stretches one and places it in the host grid.
                    FrameworkElement uc = addIn.GetUserControl();
                    uc.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    uc.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                    // UserControls erstmal verstecken
                    uc.Visibility = System.Windows.Visibility.Hidden;

                    // SortedList.Add throws an ArgumentException for a duplicate id.
                    this.m_UserControls.Add(idx, uc);

                    XSButton button = this.CreateAddinButton(idx, addIn);

                    this.m_Buttons.Add(button, idx);

                    // The button goes into a new column at the end: with two columns already
                    // present, it lands in column 2, and the grid then has three star-sized
                    // columns.
                    Grid.SetColumn(button, this.AddInButtonsGrid.ColumnDefinitions.Count);
                    this.AddInButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    this.AddInButtonsGrid.Children.Add(button);

                    // Optional add-ins also get a checkable menu entry. Their saved enabled state
                    // is applied right away, which collapses the button and control of a disabled
                    // one.
                    if (addIn.IsOptional())
                    {
                        this.InsertOptionalAddInMenuItem(addIn, addIn.IsEnabled);
                        this.SetAddInIsEnabled(addIn, addIn.IsEnabled);
                    }
                }
            }

            // Erste sichtbare AddIn-Seite anzeigen...
            foreach (IFeetScanApplicationAddIn addIn in this.m_CoreApp.AddIns)
            {
                // Switches to the first add-in in the core's list and stops; with an empty list
                // nothing is switched.
                this.m_CoreApp.SwitchToAddIn(addIn);
                break;
            }
        }

        /// <summary>
        /// Erstellt einen Button für das gewünschte Add-In.
        /// </summary>
        /// <param name="addInID"></param>
        /// <param name="addIn"></param>
        /// <returns></returns>
        private XSButton CreateAddinButton(int addInID, IFeetScanApplicationAddIn addIn)
        {
            if (addIn == null)
            {
                // Null is rejected before the display name is read.
                throw new ArgumentNullException("addIn");
            }

            TextBlock txtBlock = new TextBlock();
            // The display name wraps inside the button and is cut with an ellipsis when it is too
            // long.
            txtBlock.Text = addIn.GetDisplayName();

            txtBlock.TextWrapping = TextWrapping.Wrap;
            txtBlock.TextTrimming = TextTrimming.CharacterEllipsis;
            txtBlock.TextAlignment = TextAlignment.Center;
            txtBlock.FontSize = standardButtonFontSize;
            txtBlock.Margin = new Thickness(2);

            // Tag holds the id; Name is "btn" plus the add-in's name; Height NaN lets the button
            // size itself. FindResource throws if the style key is not in the merged resources.
            XSButton button = new XSButton
            {
                Tag = addInID,
                Content = txtBlock,
                Name = "btn" + addIn.GetName(),
                Height = Double.NaN,

                Style = (Style)this.FindResource("JaldeViaXsButtonStyle")
            };

            // Click switches the core to this add-in; MouseEnter sets the glow colour from the
            // add-in's data validation.
            button.Click += new RoutedEventHandler(this.SwitchAddInButton_Click);
            button.MouseEnter += new MouseEventHandler(button_MouseEnter);
            button.MouseLeave += new MouseEventHandler(button_MouseLeave);

            return button;
        }

        /// <summary>
        /// Fügt ein AddIn zu den Optionalen MenuItems hinzu.
        /// </summary>
        /// <param name="addIn"></param>
        /// <param name="isEnabled"></param>
        private void InsertOptionalAddInMenuItem(IFeetScanApplicationAddIn addIn, bool isEnabled)
        {
            string name = addIn.GetName();
            string displayName = addIn.GetDisplayName();
            // The name serves as the menu item's Name, as the config key and as the lookup key in
            // OptionalAddInMenuItem_Click, so a null or empty name throws.
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException(
                    string.Format("AddIn {0}.GetName() method must not return an empty string or null!", 
                        addIn.GetType().Name));
            }

            // A checkable item, so WPF toggles IsChecked before the click handler reads it.
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem()
            {
                Name = name,
                Header = displayName,
                IsChecked = isEnabled,
                IsCheckable = true
            };
            menuItem.Click += new RoutedEventHandler(this.OptionalAddInMenuItem_Click);

            this.OptionalAddInsMenuItem.Items.Add(menuItem);
        }

        /// <summary>
        /// Applies an optional add-in's enabled state everywhere at once: the add-in flag, the
        /// saved setting, the active add-in, the control, the button and its grid column. Every
        /// exception, including the ones thrown inside, is caught and logged, so callers never see
        /// a failure.
        /// </summary>
        private void SetAddInIsEnabled(IFeetScanApplicationAddIn addIn, bool isEnabled)
        {
            if (addIn == null)
            {
                throw new ArgumentNullException("addIn");
            }

            try
            {
                // The flag is written and persisted only when it actually changes.
                if (addIn.IsEnabled != isEnabled)
                {
                    // Methode zum Aktivieren/Deaktivieren aufrufen...
                    addIn.IsEnabled = isEnabled;

                    // Neuen Wert merken...
                    FeetScanApplication.SaveLocalConfigSetting(addIn.GetName(), isEnabled);
                }

                if (m_CoreApp == null) throw new InvalidOperationException("m_CoreApp is null!");

                // When the add-in being disabled is the active one, the core first moves to the
                // next add-in so that a hidden page is not left showing.
                if (!isEnabled && m_CoreApp.ActiveAddIn == addIn)
                {
                    m_CoreApp.SwitchToNextAddIn();
                }

                // Disabling uses Collapsed rather than Hidden, so the control and button give up
                // their space.
                Visibility newVisibility = isEnabled ? Visibility.Visible : Visibility.Collapsed;
                
                int key = addIn.GetSortIdentifier();
                FrameworkElement addInControl;
                // When no control is registered for the sort id, the exception below is caught and
                // logged, and the button is not updated.
                if (this.m_UserControls.TryGetValue(key, out addInControl))
                {
                    addInControl.Visibility = newVisibility;
                }
                if (addInControl == null)
                {
                    throw new InvalidOperationException(string.Format("Control for sort identifier '{0}' not found!", key));
                }

                if (AddInButtonsGrid == null) throw new InvalidOperationException("AddInButtonsGrid is null!");

                ///
                /// Dies ist die Stelle an der die Addin-Buttons ausgeblendet werden können.
                /// Es muss aber alle ColumnDefinitions überprüft werden, ob sie noch einen Button enthält.
                /// Ist kein Button enthalten auf GridLength.Auto set, damit die frei werdende Fläche aufgefüllt wird. 
                foreach (KeyValuePair<XSButton, int> kv in m_Buttons)
                {
                    // Only the first button with this id is changed. Its column becomes star-sized
                    // when enabled and Auto when disabled, so a collapsed button's column shrinks
                    // to zero; with three buttons and one disabled, the other two share the width
                    // evenly.
                    if (kv.Value == key)
                    {
                        if (kv.Key != null) kv.Key.Visibility = newVisibility;
                        int colIndex = Grid.GetColumn(kv.Key);
                        AddInButtonsGrid.ColumnDefinitions[colIndex].Width = isEnabled ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                FeetScanApplication.LogError(e);
            }
        }

        /// <summary>
        /// Erzeugt die Menüeinträge für die GUI-Sprachen.
        /// </summary>
        private void CreateLanguageMenuItems()
        {
            // Each language becomes a checkable item whose Tag and Header are the language name.
            // An item starts checked when it matches the current language, compared
            // case-insensitively.
            List<string> languages = new List<string>(LngTextProvider.GetLanguages());
            if (languages.Count > 0)
            {
                foreach (string lang in languages)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Tag = lang;
                    menuItem.Header = lang;
                    menuItem.IsCheckable = true;
                    menuItem.IsChecked = string.Compare(LngTextProvider.CurrentLanguage, lang, true) == 0;
                    menuItem.Click += new RoutedEventHandler(this.LanguageMenuItem_Click);

                    // Each item is inserted at index 0, so the list ends up reversed ahead of any
                    // existing entries: de, en, fr are shown as fr, en, de.
                    this.menuItemLanguages.Items.Insert(0, menuItem);
                }
            }
            else
            {
                // With no languages the whole submenu is hidden.
                this.menuItemLanguages.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Wird ausgeführt wenn der Benutzer auf einen der Buttons des Dialoges clickt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchAddInButton_Click(object sender, RoutedEventArgs e)
        {
            // int.MinValue is only a placeholder; the switch happens only for buttons recorded in
            // m_Buttons.
            int key = int.MinValue;
            if (sender is XSButton && this.m_Buttons.TryGetValue(sender as XSButton, out key))
            {
                this.m_CoreApp.SwitchToAddIn(key);
            }
        }

        /// <summary>
        /// Erzeugt die MenuItems aufgrund der übergegebenen MenuActions.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="insertIndex"></param>
        /// <param name="menuActions"></param>
        private void BuildMenuItemsFromMenuActions(ItemCollection items, int insertIndex, IEnumerable<MenuAction> menuActions)
        {
            // Every generated item is styled and recorded in m_AddInMenuItems, so RemoveMenuItems
            // can later find and remove it.
            foreach (System.Windows.Controls.MenuItem menuItem in MenuActionHelper.BuildMenuItemsFromMenuActions(menuActions))
            {
                this.SetMenuItemStyle(menuItem);

                this.m_AddInMenuItems.Add(menuItem);
                // All items go in at the same index, so they end up in reverse order: actions A
                // then B appear as B, A before help.
                items.Insert(insertIndex, menuItem);
            }
        }

        /// <summary>
        /// Legt den Menüpunktstil fest.
        /// </summary>
        /// <param name="item"></param>
        private void SetMenuItemStyle(System.Windows.Controls.MenuItem item)
        {
            // Copies the About item's style onto the item and all of its nested items.
            item.Style = aboutMenuItem.Style;
            foreach (System.Windows.Controls.MenuItem subMenuItem in item.Items)
            {
                this.SetMenuItemStyle(subMenuItem);
            }
        }

        /// <summary>
        /// Entfernt die von den Add-Ins hinzugefügten MenuItems.
        /// </summary>
        /// <param name="items"></param>
        private void RemoveMenuActionsMenuItems(ItemCollection items)
        {
            // The loop runs backwards so RemoveAt does not shift entries that are still unvisited.
            // Children are handled before the parent check, so tracked sub-items are removed even
            // under an untracked parent.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i] is System.Windows.Controls.MenuItem)
                {
                    this.RemoveMenuActionsMenuItems((items[i] as System.Windows.Controls.MenuItem).Items);
                    if (this.m_AddInMenuItems.Contains(items[i] as System.Windows.Controls.MenuItem))
                    {
                        this.m_AddInMenuItems.Remove(items[i] as System.Windows.Controls.MenuItem);
                        items.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Wechselt zum ersten AddIn welches in den gewünschten Ansichtsmodus zugelassen ist.
        /// </summary>
        /// <param name="mode"></param>
        private void SwitchToFirstAddIn(ApplicationMode mode)
        {
            // Picks the first add-in active in the given mode; if none is, null is passed to the
            // core.
            IFeetScanApplicationAddIn firstAddIn = null;
            foreach (IFeetScanApplicationAddIn addIn in this.m_CoreApp.AddIns)
            {
                if (addIn.IsActive(mode))
                {
                    firstAddIn = addIn;
                    break;
                }
            }
            this.m_CoreApp.SwitchToAddIn(firstAddIn);
        }
        #endregion
        #region Event Handler

        /// <summary>
        /// Wird ausgeführt wenn das Hauptfenster geladen wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ((FootStepsApplication)Application.Current).RegisterMainWindow(this);

            // Restored here because SetWindowPos applies position and state only once the window
            // is loaded.
            this.m_CoreApp.LoadWindowSettings();
        }

        /// <summary>
        /// Aktiviert/deaktiviert die Touch-Benutzeroberfläche.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseTouchUIMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Flips only the touch flag and keeps the on-screen keyboard setting.
            this.SetTouchUIMode(!this.m_CoreApp.IsTouchUIEnabled, this.m_CoreApp.TouchUIForceWin7OSK);
        }

        /// <summary>
        /// Aktiviert/deaktiviert die Verwendung der Win7 Bildschirmtastatur im TouchUI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseWin7OSKMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Flips only the keyboard flag and keeps the touch setting.
            this.SetTouchUIMode(this.m_CoreApp.IsTouchUIEnabled, !this.m_CoreApp.TouchUIForceWin7OSK);
        }

        /// <summary>
        /// Legt die geforderten Einstellungen für die Touch-Benutzeroberfläche fest.
        /// </summary>
        /// <param name="enableTouchUI"></param>
        /// <param name="forceWin7OSK"></param>
        private void SetTouchUIMode(bool enableTouchUI, bool forceWin7OSK)
        {
            // Einstellungen speichern.
            if (this.m_CoreApp.IsTouchUIEnabled != enableTouchUI ||
                this.m_CoreApp.TouchUIForceWin7OSK != forceWin7OSK)
            {
                // Saving and the restart notice happen only on a real change; the constructor
                // passes the current values, so nothing is shown at startup. The check marks are
                // refreshed in both cases.
                this.m_CoreApp.IsTouchUIEnabled = enableTouchUI;
                this.m_CoreApp.TouchUIForceWin7OSK = forceWin7OSK;
                this.m_CoreApp.SaveUISettings();

                // Dem Benutzer mitteilen dass ein Neustart erforderlich ist.
                string message = LngTextProvider.GetText("MessageChangeRequiresRestart");
                this.ShowMessageBox(message, Global.ApplicationName, MsgBoxButtons.OK, MsgBoxIcon.Information);
            }

            // Menüpunkte aktualisieren.
            this.UseTouchUIFullscreenMenuItem.IsChecked = this.UseTouchUIMenuItem.IsChecked = this.m_CoreApp.IsTouchUIEnabled;
            this.UseWin7OSKMenuItem.IsChecked = this.m_CoreApp.TouchUIForceWin7OSK;
        }

        /// <summary>
        /// Wird ausgeführt wenn der Vollbildmodus im Passwortgeschützten Modus aktiviert oder deaktiviert wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProtectedFullscreenModeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // In protected mode the password must be accepted before fullscreen can be toggled.
            if (this.m_CoreApp.IsProtectedModeEnabled && !this.CheckProtectedModePermission())
            {
                return;
            }

            if (!this.IsFullscreenWindow)
            {
                // Entering from here always turns protected mode on, and leaving from here turns
                // it off.
                this.EnterFullscreenMode(true);
            }
            else
            {
                this.LeaveFullscreenMode(true);
            }
        }

        /// <summary>
        /// Wird ausgeführt wenn der Experte-Modus im Menü gewünscht wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppModeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The target mode is the opposite of the current one.
            ApplicationMode mode = this.m_CoreApp.IsExpertModeActive ? 
                ApplicationMode.SimpleMode : ApplicationMode.ExpertMode;

            if (mode == ApplicationMode.ExpertMode)
            {
                // When expert mode is locked, the user is offered an unlock. An accepted password
                // unlocks it and the unlock is saved globally; a wrong one shows an error.
                if (!this.m_CoreApp.CanSwitchToExpertMode)
                {
                    string message = LngTextProvider.GetText("MessageExpertModeLocked");
                    // The localized message receives a line break as its first format argument.
                    if (this.ShowMessageBox(string.Format(message, Environment.NewLine), MsgBoxButtons.OKCancel, MsgBoxIcon.Information) == DlgResult.OK)
                    {
                        // Passwort aufrufen...
                        PasswordDialog pwdForm = new PasswordDialog(this);
                        if (pwdForm.ShowDialog().GetValueOrDefault())
                        {
                            if (this.m_CoreApp.UnlockExpertMode(true, pwdForm.Password))
                            {
                                // Freischaltung speichern...
                                FeetScanApplication.SaveGlobalConfigSetting<bool>("ExpertModeEnabled", true);
                            }
                            else
                            {
                                this.ShowMessageBox(LngTextProvider.GetText("MessagePasswordIncorrect"), MsgBoxButtons.OK, MsgBoxIcon.Error);
                            }
                        }
                    }
                }

                // If expert mode is still locked after the prompt (cancelled or wrong password),
                // the mode falls back to SimpleMode.
                if (!this.m_CoreApp.CanSwitchToExpertMode)
                {
                    mode = ApplicationMode.SimpleMode;
                }
            }

            // Add-In an den aktuellen Modus anpassen.
            if (!this.m_CoreApp.ActiveAddIn.IsActive(mode))
            {
                // When the active add-in is not available in the new mode, the first add-in that
                // is available becomes active before the mode switch.
                this.SwitchToFirstAddIn(mode);
            }

            // The mode is set before add-ins and buttons are rebuilt, because
            // InitializeAddInUserControls filters by m_CoreApp.Mode.
            this.m_CoreApp.Mode = mode;

            // AddIns neu initialisieren...
            this.m_CoreApp.ReInitializeAddIns();
            // UserControls neu initialisieren...
            this.InitializeAddInUserControls();

            // Menüpunkte aktualisieren.
            this.AppModeFullscreenMenuItem.IsChecked = this.AppModeMenuItem.IsChecked = this.m_CoreApp.IsExpertModeActive;
        }

        /// <summary>
        /// Verstellt die MenuItemes danach ob der PrivacyMode aktiviert worden ist oder nicht.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrivacyModeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Toggles privacy mode and has the active add-in redraw so the change shows at once.
            this.m_CoreApp.PrivacyModeEnabled = !this.m_CoreApp.PrivacyModeEnabled;
            this.m_CoreApp.ActiveAddIn.UpdateUI();

            this.PrivacyModeFullscreenMenuItem.IsChecked = this.PrivacyModeMenuItem.IsChecked = this.m_CoreApp.PrivacyModeEnabled;
        }

        /// <summary>
        /// Wird ausgeführt wenn sich die Sichtbarkeit des Menü-Eintrages zur Bildschirmtastatur ändert.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowOskMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The check mark shows whether an on-screen keyboard process is running at the moment
            // the item's visibility changes.
            Process oskProcess = OskManager.FindOskProcess();
            this.ShowOskMenuItem.IsChecked = oskProcess != null;
        }

        /// <summary>
        /// Wird ausgeführt wenn die OnScreenKeyboard-Funktion angezeigt oder ausgeblendet werden soll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void showOskMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is already toggled when the click arrives. Checking starts the keyboard;
            // unchecking stops the one the manager started, or otherwise ends any keyboard process
            // it can find.
            if (this.ShowOskMenuItem.IsChecked)
            {
                OskManager.StartOsk();
            }
            else
            {
                if (OskManager.IsOskStarted)
                {
                    OskManager.StopOsk();
                }
                else
                {
                    Process oskProcess = OskManager.FindOskProcess();
                    if (oskProcess != null)
                    {
                        oskProcess.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Setzt den ShowResultShoeSize.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowResultShoeSizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Each result and size option handler writes the menu item's toggled IsChecked
            // straight into the matching core setting, as below.
            this.m_CoreApp.ShowResultShoeSize = this.ShowResultShoeSizeMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt den ShowResultShoeType.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowResultShoeTypeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for the shoe type result.
            this.m_CoreApp.ShowResultShoeType = this.ShowResultShoeTypeMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt den ShowResultPronationType.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowResultPronationTypeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for the pronation type result.
            this.m_CoreApp.ShowResultPronationType = this.ShowResultPronationTypeMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt den ShowResultInsoleType.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowResultInsoleTypeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for the insole type result.
            this.m_CoreApp.ShowResultInsoleType = this.ShowResultInsoleTypeMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt den ShowResultFootType.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowResultFootTypeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for the foot type result.
            this.m_CoreApp.ShowResultFootType = this.ShowResultFootTypeMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt ShowShoeSizeMP.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowMPShoeSizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Shoe-size units follow the same pattern; this one turns the MP size column on or
            // off.
            this.m_CoreApp.ShowShoeSizeMP = this.ShowMPMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt ShowShoeSizeEU.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowEUShoeSizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for EU sizes.
            this.m_CoreApp.ShowShoeSizeEU = this.ShowEUMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt ShowShoeSizeUK.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowUKShoeSizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for UK sizes.
            this.m_CoreApp.ShowShoeSizeUK = this.ShowUKMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt ShowShoeSizeUSMen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowUSmShoeSizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for US men's sizes.
            this.m_CoreApp.ShowShoeSizeUSMen = this.ShowUSMenMenuItem.IsChecked;
        }

        /// <summary>
        /// Setzt ShowShoeSizeUSWomen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowUSfShoeSizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for US women's sizes.
            this.m_CoreApp.ShowShoeSizeUSWomen = this.ShowUSWomenMenuItem.IsChecked;
        }

        /// <summary>
        /// Wird ausgeführt wenn die Lizenzschlüssel-Verwaltung aufgerufen werden soll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void licenseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same password gate as the settings dialogs: it is skipped when protected mode is
            // off.
            if (!this.m_CoreApp.IsProtectedModeEnabled || this.CheckProtectedModePermission())
            {
                this.m_CoreApp.ShowLicenseDialog();
            }
        }

        /// <summary>
        /// Wird ausgeführt wenn der Über-Dialog aufgerufen werden soll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the core, which in turn calls ShowAboutDialog on this window.
            this.m_CoreApp.ShowAboutDialog();
        }

        /// <summary>
        /// Wird ausgeführt wenn das Programm beendet wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Passes false, the same value the Closing handler and the exit button use.
            this.m_CoreApp.QuitApplication(false);
        }

        private void infoButton_Click(object sender, RoutedEventArgs e)
        {
            // The fullscreen-less info button goes through the same core path as the About menu
            // item.
            this.m_CoreApp.ShowAboutDialog();
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Same call as the Quit menu item.
            this.m_CoreApp.QuitApplication(false);
        }

        private void InfoMenuButton_Click(object sender, RoutedEventArgs e)
        {
            // Each popup opens anchored under the button that opened it.
            this.InfoMenu.PlacementTarget = this.infoMenuButton;
            this.InfoMenu.IsOpen = true;
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            this.FullscreenMenu.PlacementTarget = this.menuButton;
            this.FullscreenMenu.IsOpen = true;
        }

    #region Create/Restore Backup
        private void createBackupMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Backup creation and restore are left entirely to the core.
            m_CoreApp.CreateBackup();
        }

        private void restoreBackupMenuItem_Click(object sender, RoutedEventArgs e)
        {
            m_CoreApp.RestoreBackup();
        }

    #endregion

        private void importDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The flag tells the core which kind of import to run; the other menu entry passes
            // true.
            this.m_CoreApp.ImportData(false);
        }

        private void importNewDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.m_CoreApp.ImportData(true);
        }

        /// <summary>
        /// Exportiert die Daten des aktuellen Kunden anhand des letzten Messwertes
        /// in eine CSV-Datei.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Export of the current customer is left entirely to the core.
            this.m_CoreApp.CsvExport();
        }

        /// <summary>
        /// Exportiert alle zum aktuellen Kunden gespeicherten Messwerte
        /// in eine CSV-Datei.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportAllCsvMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Needs a loaded customer with a positive id; otherwise a warning is shown and nothing
            // is exported.
            if (this.m_CoreApp.Customer == null || this.m_CoreApp.Customer.CustomerID <= 0)
            {
                this.ShowMessageBox(LngTextProvider.GetText("MessageNoCustomer"), MsgBoxButtons.OK, MsgBoxIcon.Warning);
                return;
            }
            var customerIds = new int[] { this.m_CoreApp.Customer.CustomerID };
            // The file name template is "<first> <last> (<id>)", e.g. "<first> <last> (42)" for
            // customer 42.
            var fileNameTemplate = string.Format("{0} {1} ({2})",
                this.m_CoreApp.Customer.FirstName,
                this.m_CoreApp.Customer.LastName,
                this.m_CoreApp.Customer.CustomerID);

            // Exports every stored measurement of this single customer.
            this.m_CoreApp.CsvExportCustomerTo(customerIds, fileNameTemplate, ExportMode.All);
        }

        /// <summary>
        /// Exportiert alle zum aktuellen Kunden gespeicherten Messwerte
        /// in eine CSV-Datei und lädt diese auf unseren Server.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportAllCsvAndUploadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same customer check as the plain export.
            if (this.m_CoreApp.Customer == null || this.m_CoreApp.Customer.CustomerID <= 0)
            {
                this.ShowMessageBox(LngTextProvider.GetText("MessageNoCustomer"), MsgBoxButtons.OK, MsgBoxIcon.Warning);
                return;
            }
            var customerIds = new int[] { this.m_CoreApp.Customer.CustomerID };
            var fileNameTemplate = string.Format("{0} {1} ({2})",
                this.m_CoreApp.Customer.FirstName,
                this.m_CoreApp.Customer.LastName,
                this.m_CoreApp.Customer.CustomerID);

            // Same export, but passed to the core overload that also takes the configured
            // destination URL.
            this.m_CoreApp.CsvExportCustomer(customerIds, fileNameTemplate, 
                ExportMode.All, Global.DataExportDestinationUrl);
        }

        /// <summary>
        /// Zeigt den Einstellungsdialog an.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScannerSettings_Click(object sender, RoutedEventArgs e)
        {
            // Scanner settings sit behind the protected-mode password.
            if (!this.m_CoreApp.IsProtectedModeEnabled || this.CheckProtectedModePermission())
            {
                this.m_CoreApp.ShowScannerSettingsDialog();
            }
        }

        /// <summary>
        /// Zeigt den Einstellungsdialog an.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (!this.m_CoreApp.IsProtectedModeEnabled || this.CheckProtectedModePermission())
            {
                // Program settings sit behind the same password gate.
                this.m_CoreApp.ShowDatabaseSettingsDialog();
            }
        }

        /// <summary>
        /// Führt die außerhalb des Experte-Modus einsehbaren Addins en- oder de-aktivieren aus.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionalAddInMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The item's Name is the add-in name set in InsertOptionalAddInMenuItem. The checked
            // state is saved before the lookup, and an unknown name throws here, outside
            // SetAddInIsEnabled's catch.
            var menuItem = (MenuItem)sender;

            FeetScanApplication.SaveLocalConfigSetting(menuItem.Name, menuItem.IsChecked);
            
            IFeetScanApplicationAddIn addIn = m_CoreApp.GetAddIn(menuItem.Name);
            if (addIn == null) throw new InvalidOperationException(string.Format("AddIn '{0}' not found!", menuItem.Name));
            
            SetAddInIsEnabled(addIn, menuItem.IsChecked);
        }

        /// <summary>
        /// Aktiviert die entsprechende GUI-Sprache.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LanguageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // The header text is the language name, because CreateLanguageMenuItems sets the
                // header to the plain language name.
                string language = menuItem.Header.ToString();
                if (!string.IsNullOrWhiteSpace(language))
                {
                    this.Cursor = Cursors.Wait;
                    try
                    {
                        // After the language changes, each add-in button's content is replaced by
                        // the plain display-name string instead of the text block.
                        LngTextProvider.CurrentLanguage = language;
                        // Buttontexte der Addins zurücksetzen
                        foreach (var element in m_Buttons.Keys)
                        {
                            IFeetScanApplicationAddIn addIn = m_CoreApp.GetAddIn(m_Buttons[element]);
                            element.Content = addIn.GetDisplayName();
                        }
                        // The new language is saved and the layout refreshed before the add-in
                        // menus are rebuilt.
                        this.m_CoreApp.SaveUISettings();
                        this.UpdateLayout();

                        // Add-in menus are rebuilt in the new language: the active add-in's
                        // actions, then the video actions, each inserted before help. Setting the
                        // same customer again lets the add-in redraw its texts.
                        this.RemoveMenuItems();
                        if (this.m_CoreApp.ActiveAddIn != null)
                        {
                            this.AddMenuItems(this.m_CoreApp.ActiveAddIn.GetMenuActions());
                            this.AddMenuItems(VideoMenuActionHelper.GetVideoMenuActions(this));
                            this.m_CoreApp.ActiveAddIn.SetCustomer(this.m_CoreApp.ActiveAddIn.GetCustomer());
                        }
                    }
                    finally
                    {
                        this.Cursor = Cursors.Arrow;
                    }

                    if (this.menuItemLanguages != null)
                    {
                        // The submenu header is re-translated and the check marks move to the new
                        // language; this comparison is case-sensitive.
                        this.menuItemLanguages.Header = LngTextProvider.GetText("MenuItemLanguages");
                        foreach (System.Windows.Controls.MenuItem lngItem in this.menuItemLanguages.Items)
                        {
                            lngItem.IsChecked = LngTextProvider.CurrentLanguage == lngItem.Header.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ruft im Close-Event des Hauptfensters die Closing-Methoden aller AddIns auf.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // The flag is set while QuitApplication runs so that CloseUserInterface skips its
                // own Close; closing is cancelled when the core returns false, and the flag is
                // reset in every case.
                m_Closing = true;
                e.Cancel = !this.m_CoreApp.QuitApplication(false);
            }
            finally
            {
                m_Closing = false;
            }
        }

        private void MainForm_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Contacts the license server only when a license file exists; the heartbeat runs
                // either way.
                if (File.Exists(Global.GetLicenseFilePath()))
                {
                    this.m_CoreApp.ContactLicenseServer();
                }
                this.m_CoreApp.ProcessHeartbeat();

                // Queued at background priority, so the expiry check runs after the window has
                // finished loading.
                this.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    int daysLeft = this.m_CoreApp.CheckLicenseDaysLeft();
                    // At 7 days or fewer, odd counts warn (7, 5, 3, 1 and negatives such as -1);
                    // from 8 to 15, multiples of 5 warn (10 and 15); above 15 nothing is shown. A
                    // count of 6 or 12 stays silent.
                    bool showExpireMessage = daysLeft <= 7 
                        ? daysLeft % 2 != 0 
                        : (daysLeft <= 15 ? daysLeft % 5 == 0 : false);
                    if (showExpireMessage)
                    {
                        string msg = string.Format(
                            LngTextProvider.GetText("MessageLicenseExpiringSoon"), Environment.NewLine, daysLeft);
                        this.ShowMessageBox(msg, MsgBoxButtons.OK, MsgBoxIcon.Warning);
                    }
                }), DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                // Any failure in the license steps is logged and ends the application with the
                // exception message.
                FeetScanApplication.LogError(ex);
                this.m_CoreApp.ForceQuitApplication(ex.Message);
            }
        }

        private void button_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void button_MouseEnter(object sender, MouseEventArgs e)
        {
            // The active add-in's button always gets the standard glow. Any other button turns
            // standard or red depending on whether its add-in accepts the active add-in's customer
            // (null when no add-in is active).
            if (sender is XSButton)
            {
                XSButton btn = (sender as XSButton);
                int id = m_Buttons[btn];

                if (m_CoreApp.ActiveAddIn != null && m_CoreApp.ActiveAddIn.GetSortIdentifier() == id)
                {
                    btn.GlowColor = stdHighlightBrush;
                }
                else
                {
                    FsApplicationCore.Objects.Customer customer = null;
                    if (m_CoreApp.ActiveAddIn != null)
                    {
                        customer = m_CoreApp.ActiveAddIn.GetCustomer();
                    }
                    string message;
                    if (m_CoreApp.GetAddIn(id).ValidateRequiredData(customer, out message))
                    {
                        btn.GlowColor = stdHighlightBrush;
                    }
                    else
                    {
                        btn.GlowColor = redHighlightBrush;
                    }
                }
            }
        }
        
        /// <summary>
        /// Show the help file of FootSteps.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgramManualMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Passing a null language opens the file straight from the help directory, with no
            // language subfolder.
            this.ExecuteHelpFile(null, "Manual.pdf");
        }

        /// <summary>
        /// Open the program Pointofix
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PointofixMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Starts a helper program through the wrapper below.
            ExecutePointofix();
        }

        /// <summary>
        /// Opens the anatomical reference book
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnatomyRunningMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opened like the manual, from the help directory.
            this.ExecuteHelpFile(null, "Anatomie.chm");
        }

        /// <summary>
        /// Opens the lexicon report.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LexiconRunningMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opened the same way as the other help files.
            this.ExecuteHelpFile(null, "Running.chm");
        }

        /// <summary>
        /// Convenient wrapper for the several starting methods.
        /// </summary>
        private void ExecutePointofix()
        {
            try
            {
                // Start existing pointofix
                ProcessStartInfo starter = new ProcessStartInfo();
                starter.WindowStyle = ProcessWindowStyle.Normal;
                // The executable is expected next to the application's own files. Any start
                // failure is shown to the user as a message box.
                starter.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pointofix.exe");
                Process process = new Process();
                process.StartInfo = starter;
                process.Start();
            }
            catch (Exception ex)
            {
                this.ShowMessageBox(ex.Message, MsgBoxButtons.OK, MsgBoxIcon.Error);
            }
        }

        /// <summary>
        /// Convenient method for starting a helpfile.
        /// </summary>
        /// <param name="language"></param>
        /// <param name="fileName"></param>
        private void ExecuteHelpFile(string language, string fileName)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                // With shell execute the file opens in its associated program, with a maximized
                // window requested.
                process.StartInfo.UseShellExecute = true;
                if (string.IsNullOrEmpty(language))
                {
                    process.StartInfo.FileName = Path.Combine(Global.GetHelpTemplateDirectory(false), fileName);
                }
                else
                {
                    process.StartInfo.FileName = Path.Combine(Global.GetHelpTemplateDirectory(false), language, fileName);
                }
                process.Start();
            }
            catch (Exception ex)
            {
                this.ShowMessageBox(ex.Message, MsgBoxButtons.OK, MsgBoxIcon.Error);
            }
        }

        private void MainForm_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (FootStepsApplication.SplashScreen != null)
            {
                // Runs only on the first visibility change after startup: the splash fades out
                // over 250 ms and is cleared, so the update check starts exactly once.
                FootStepsApplication.SplashScreen.Close(new TimeSpan(0, 0, 0, 0, 250));
                FootStepsApplication.SplashScreen = null;

                // Thread für die Prüfung auf eine verfügbare Aktualisierung erstellen und nach evtl. notwendigen
                // Aktualisierungen suchen.
                new Thread(new ThreadStart(delegate()
                {
                    // Suchen und aktualisieren...
                    bool isMandatoryVersion;
                    // The update check runs on a separate thread so it does not block the UI.
                    string setupFileUrl;

                    // Zusätzlich die Hauptanwendung aktualisieren lassen.
                    if (UpdateManager.CheckForUpdate(Global.CheckUpdateUrl, out setupFileUrl, out isMandatoryVersion))
                    {
                        // The prompt goes through the dispatcher because it shows a message box
                        // and touches the window from the worker thread.
                        Application.Current.Dispatcher.BeginInvoke(new Action(delegate()
                        {
                            string msg = LngTextProvider.GetText(
                                isMandatoryVersion ? "MessageMandatoryUpdateAvailable" : "MessageUpdateAvailable");
                            if (this.ShowMessageBox(msg, MsgBoxButtons.YesNo, MsgBoxIcon.Question) == DlgResult.Yes)
                            {
                                // Die Prozedur ruft selbst das Beenden der Anwendung auf.
                                UpdateManager.InstallUpdate(Global.ApplicationName, setupFileUrl, isMandatoryVersion, 
                                    force => m_CoreApp.QuitApplication(force));
                            }
                            else if (isMandatoryVersion)
                            {
                                // Declining a mandatory update forces the application to quit.
                                this.m_CoreApp.QuitApplication(true);
                            }
                        }));
                    }
                })).Start();
            }
        }

        private void MainForm_StateChanged(object sender, EventArgs e)
        {
        }

        private void MainForm_Deactivated(object sender, EventArgs e)
        {
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
        #endregion
    }
    #endregion
}
