/*
 * Shows and edits the program's settings in a modal WPF dialog. The constructor records the
 * current UnitConversion size modifiers and fills the text boxes, and the CoreApp setter must run
 * before ShowDialog to load values from the FeetScanApplication and Global into the controls.
 * While the dialog is open, the size-modifier boxes change UnitConversion immediately, and the
 * shoe-size boxes keep one millimetre value in step across four units. On Save, btnSave_Click may
 * copy existing data to changed directories, then writes every group back through a series of save
 * calls. Any close without Save restores the recorded size modifiers, and editing the vendor
 * e-mail requires a password once per dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.Manager;

namespace JaldeVia.FootSteps.Windows {
    public partial class ProgramSettingsDialog : Window, IProgramSettingsDialog {

        private const int CsvSeparatorIndexComma = 0;
        private const int CsvSeparatorIndexSemicolon = 1;
        private const int CsvSeparatorIndexTabulator = 2;
        private const string DummyPassword = "DummyPassword";

        /// <summary>
        /// Assigned only through the CoreApp setter; ShowDialog refuses to run while it is null,
        /// and btnSave_Click and CopyProgramData use it without a further check.
        /// </summary>
        FeetScanApplication m_CoreApp;
        /// <summary>
        /// One folder browser instance is shared by all six directory browse buttons.
        /// </summary>
        System.Windows.Forms.FolderBrowserDialog m_FolderDlg;
        /// <summary>
        /// Shoe-size correction in whole millimetres; SetShoesizeCorrectionValues is its only
        /// writer, and btnSave_Click stores it in Global.ShoesizeCorrection.
        /// </summary>
        int m_ShoeSizeCorrection;
        FsPadding m_MeasuringCorrection2D;
        FsPadding m_MeasuringCorrection3D;
        /// <summary>
        /// The three orig* fields record UnitConversion's size modifiers before
        /// sizeModifierTextBox_KeyUp can change them, so Window_Closed can put them back when the
        /// dialog is not saved.
        /// </summary>
        float origSizeModifierUK;
        float origSizeModifierUSAMen;
        float origSizeModifierUSAWomen;
        /// <summary>
        /// Becomes true after one correct vendor e-mail password and stays true for the life of the
        /// dialog.
        /// </summary>
        bool m_CanChangeVendorEMail;
        bool m_ResettingVendorEMail;
        /// <summary>
        /// Tells btnSave_Click whether the user touched the export password box; only then is the
        /// password written.
        /// </summary>
        bool m_ExportPasswordChanged;

        public ProgramSettingsDialog(Window owner) {
            InitializeComponent();
            WpfHelper.SetOwnerOrMainWindow(this, owner, true);
            m_FolderDlg = new System.Windows.Forms.FolderBrowserDialog();
            m_FolderDlg.ShowNewFolderButton = true;

            // The originals are recorded before the boxes are filled, so the recorded values are
            // the ones that were in force when the dialog opened.
            origSizeModifierUK = UnitConversion.SizeModifierUK;
            origSizeModifierUSAMen = UnitConversion.SizeModifierUSAMen;
            origSizeModifierUSAWomen = UnitConversion.SizeModifierUSAWomen;
            // string.Format uses the current culture, the same culture Single.TryParse uses in
            // sizeModifierTextBox_KeyUp, so the displayed value parses back unchanged.
            sizeModifierUKTextBox.Text = string.Format("{0}", UnitConversion.SizeModifierUK);
            sizeModifierUSMenTextBox.Text = string.Format("{0}", UnitConversion.SizeModifierUSAMen);
            sizeModifierUSWomenTextBox.Text = string.Format("{0}", UnitConversion.SizeModifierUSAWomen);

            Global.AddControlStyle(this, typeof(TouchUI.OskComboBox), "JaldeViaComboBoxStyle");
            Global.AddControlStyle(this, typeof(TouchUI.OskTextBox), "JaldeViaTextBoxStyle");

            // Fills the customizable text boxes from LngTextProvider; GetCustomizableTextValue
            // reads the same boxes back on Save.
            UpdateCustomizableTextValues();
        }

        /// <summary>
        /// Write-only property that loads every control from the application and Global; null
        /// throws ArgumentNullException before any control is touched.
        /// </summary>
        public FeetScanApplication CoreApp
        {
            set {
                if (value == null) {
                    throw new ArgumentNullException("CoreApp");
                }
                m_CoreApp = value;

                // server id
                clientNameTextBox.Text = m_CoreApp.ClientName;
                clientDescTextBox.Text = m_CoreApp.ClientDescription;
                clientIkNoTextBox.Text = m_CoreApp.ClientIKNo;

                // address settings
                billingNameTxtBox.Text = m_CoreApp.BillingAddress.Name;
                billingAddress1TxtBox.Text = m_CoreApp.BillingAddress.Address1;
                billingAddress2TxtBox.Text = m_CoreApp.BillingAddress.Address2;
                billingZipCodeTxtBox.Text = m_CoreApp.BillingAddress.ZipCode;
                billingCityTxtBox.Text = m_CoreApp.BillingAddress.City;

                siteInfoTxtBox.Text = m_CoreApp.SiteInfo;

                shippingNameTxtBox.Text = m_CoreApp.ShippingAddress.Name;
                shippingAddress1TxtBox.Text = m_CoreApp.ShippingAddress.Address1;
                shippingAddress2TxtBox.Text = m_CoreApp.ShippingAddress.Address2;
                shippingZipCodeTxtBox.Text = m_CoreApp.ShippingAddress.ZipCode;
                shippingCityTxtBox.Text = m_CoreApp.ShippingAddress.City;

                vendorEMailTextBox.Text = Global.VendorEMail;

                // folders
                analyzerPathTextBox.Text = m_CoreApp.FsAnalyzerPath;

                // csv export
                csvExportWithColumnNames.IsChecked = Global.CsvExportWithColumnNames;

                // A separator other than these three characters leaves no box checked;
                // btnSave_Click then falls through to ';'.
                switch (Global.CsvExportSeparatorChar) {
                    case ',':
                        csvExportSeparatorComma.IsChecked = true;
                        break;
                    case '\t':
                        csvExportSeparatorTabulator.IsChecked = true;
                        break;
                    case ';':
                        csvExportSeparatorSemicolon.IsChecked = true;
                        break;
                }

                // data selective transfer export

                exportDestinationTextBox.Text = Global.DataExportDestinationUrl;
                exportDestinationUsernameTextBox.Text = Global.DataExportUserName;
                // Setting Password raises PasswordChanged, which sets m_ExportPasswordChanged; the
                // next line clears the flag, so only a later edit by the user counts as a change.
                exportDestinationPasswordTextBox.Password = DummyPassword;
                m_ExportPasswordChanged = false;


                // background image display time
                backgroundImageDisplayTime.Text = Global.BackgroundImageDisplayTime.ToString();
                switchToScanAddInTime.Text = Global.SwitchToHomeAddinTime.ToString();
                startupKioskMode.IsChecked = Global.StartupKioskMode;

                // directories
                databaseDirTextBox.Text = Global.DatabaseDirectory;
                modelDirTextBox.Text = Global.Customer3DModelsDirectory;
                scanDirTextBox.Text = Global.CustomerScansDirectory;
                dataDirTextBox.Text = Global.DataDirectory;
                backupDirTextBox.Text = Global.BackupDirectory;
                ordersDirTextBox.Text = Global.OrdersStorageDirectory;

                // correction values tab
                archColorLimitSlider.Value = (int)Math.Round(Global.ArchColorLimitFactor * 100.0f);

                // The single-argument overload passes a null sender, so all four unit boxes are
                // filled.
                SetShoesizeCorrectionValues(Global.ShoesizeCorrection);

                m_MeasuringCorrection2D = Global.MeasuringCorrection2D;
                m_MeasuringCorrection3D = Global.MeasuringCorrection3D;

                homeLinkTitle.Text = m_CoreApp.HomeLinkTitle ?? String.Empty;
                homeLinkTarget.Text = m_CoreApp.HomeLinkUrl ?? String.Empty;

                // Set last, so the bindings to the MeasuringCorrection properties read the
                // paddings that were just loaded.
                DataContext = this;
            }
        }

        /// <summary>
        /// Returns OK only when DialogResult was set to true, which only btnSave_Click does; Cancel
        /// or closing the window (DialogResult false or null) gives Cancel.
        /// </summary>
        public JaldeVia.FsApplicationCore.DlgResult ShowDialog() {
            if (m_CoreApp == null) {
                throw new System.InvalidOperationException("CoreApp property not set.");
            }

            if (!(base.ShowDialog() ?? false)) {
                return JaldeVia.FsApplicationCore.DlgResult.Cancel;
            }

            return JaldeVia.FsApplicationCore.DlgResult.OK;
        }

        #region Measuring corrections properties

        /// <summary>
        /// These eight properties are bound from XAML through DataContext = this and read and write
        /// the padding fields directly; nothing reaches Global until Save.
        /// </summary>
        public int MeasuringCorrection2DTop { 
            get { return m_MeasuringCorrection2D.Top; } 
            set { m_MeasuringCorrection2D.Top = value; }
        }
        public int MeasuringCorrection2DLeft { 
            get { return m_MeasuringCorrection2D.Left; } 
            set { m_MeasuringCorrection2D.Left = value; }
        }
        public int MeasuringCorrection2DRight { 
            get { return m_MeasuringCorrection2D.Right; } 
            set { m_MeasuringCorrection2D.Right = value; }
        }
        public int MeasuringCorrection2DBottom { 
            get { return m_MeasuringCorrection2D.Bottom; } 
            set { m_MeasuringCorrection2D.Bottom = value; }
        }

        public int MeasuringCorrection3DTop { 
            get { return m_MeasuringCorrection3D.Top; } 
            set { m_MeasuringCorrection3D.Top = value; }
        }
        public int MeasuringCorrection3DLeft { 
            get { return m_MeasuringCorrection3D.Left; } 
            set { m_MeasuringCorrection3D.Left = value; }
        }
        public int MeasuringCorrection3DRight { 
            get { return m_MeasuringCorrection3D.Right; } 
            set { m_MeasuringCorrection3D.Right = value; }
        }
        public int MeasuringCorrection3DBottom { 
            get { return m_MeasuringCorrection3D.Bottom; } 
            set { m_MeasuringCorrection3D.Bottom = value; }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Each browse button changes only its own text box; the Global directory is compared and
        /// replaced only in btnSave_Click.
        /// </summary>
        void databaseDirBrowseButton_Click(object sender, RoutedEventArgs e) {
            if(m_FolderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                databaseDirTextBox.Text = m_FolderDlg.SelectedPath;
            }
        }
        void modelDirBrowseButton_Click(object sender, RoutedEventArgs e) {
            if(m_FolderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                modelDirTextBox.Text = m_FolderDlg.SelectedPath;
            }
        }
        void scanDirBrowseButton_Click(object sender, RoutedEventArgs e) {
            if(m_FolderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                scanDirTextBox.Text = m_FolderDlg.SelectedPath;
            }
        }
        private void databaseDirTextBox_TextChanged(object sender, TextChangedEventArgs e) {
        }
        void dataDirBrowseButton_Click(object sender, RoutedEventArgs e) {
            if(m_FolderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                dataDirTextBox.Text = m_FolderDlg.SelectedPath;
            }
        }
        void backupDirBrowseButton_Click(object sender, RoutedEventArgs e) {
            if(m_FolderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                backupDirTextBox.Text = m_FolderDlg.SelectedPath;
            }
        }
        void ordersDirBrowseButton_Click(object sender, RoutedEventArgs e) {
            if(m_FolderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                ordersDirTextBox.Text = m_FolderDlg.SelectedPath;
            }
        }
        /// <summary>
        /// Converts the entry in any of the four unit boxes to whole millimetres and refreshes the
        /// other three. Rounding happens on the millimetre value: 4.6 typed in the mm box stores 5,
        /// while the box being typed in keeps showing 4.6 because the sender is skipped. Text that
        /// does not parse is cleared and leaves the stored value unchanged.
        /// </summary>
        void shoesizeCorrectionTextBox_KeyUp(object sender, KeyEventArgs e) {
            TextBox txtBox = sender as TextBox;
            // allow reset of value by entering a +/- without a number
            if(txtBox.Text == "-" || txtBox.Text == "+") {
                return;
            }
            if(txtBox != null && !string.IsNullOrEmpty(txtBox.Text)) {
                float value;
                if(Single.TryParse(txtBox.Text, out value)) {
                    int correctionMm = 0;
                    if(txtBox == shoesizeCorrectionMondo) {
                        correctionMm = (int)Math.Round(UnitConversion.MondoPointToMm(value));
                    } else if(txtBox == shoesizeCorrectionMm) {
                        correctionMm = (int)Math.Round(value);
                    } else if(txtBox == shoesizeCorrectionEU) {
                        correctionMm = (int)Math.Round(UnitConversion.EuropeanToMmRaw(value));
                    } else if(txtBox == shoesizeCorrectionUK) {
                        correctionMm = (int)Math.Round(UnitConversion.UsaAndUKToMmRaw(value));
                    }
                    // Passing the sender keeps its text, and therefore the caret, untouched while
                    // the user types.
                    SetShoesizeCorrectionValues(txtBox, correctionMm);
                } else {
                    txtBox.Text = String.Empty;
                }
            }
        }
        /// <summary>
        /// Writes the parsed modifier straight into UnitConversion, so it takes effect
        /// application-wide while the dialog is still open; Window_Closed undoes this unless Save
        /// was pressed. Unparsable text is cleared and the modifier keeps its last value.
        /// </summary>
        void sizeModifierTextBox_KeyUp(object sender, KeyEventArgs e) {
            TextBox txtBox = sender as TextBox;

            if(txtBox != null && !string.IsNullOrEmpty(txtBox.Text)) {
                float value;
                if(Single.TryParse(txtBox.Text, out value)) {
                    if(txtBox == sizeModifierUKTextBox) {
                        UnitConversion.SizeModifierUK = value;
                    } else if(txtBox == sizeModifierUSMenTextBox) {
                        UnitConversion.SizeModifierUSAMen = value;
                    } else if(txtBox == sizeModifierUSWomenTextBox) {
                        UnitConversion.SizeModifierUSAWomen = value;
                    }
                } else {
                    txtBox.Text = String.Empty;
                }
            }
        }
        void measCorrectionTextBox_KeyUp(object sender, KeyEventArgs e) {
        }
        /// <summary>
        /// Only validates the text: anything that is neither a lone sign nor an integer is cleared.
        /// No value is stored here.
        /// </summary>
        void crop3DCorrectionTextBox_KeyUp(object sender, KeyEventArgs e) {
            TextBox txtBox = sender as TextBox;
            if(txtBox != null && !string.IsNullOrEmpty(txtBox.Text)) {
                // allow reset of value by entering a +/- without a number
                bool valid = txtBox.Text == "-" || txtBox.Text == "+";
                int value;
                valid = valid || Int32.TryParse(txtBox.Text, out value);
                if(!valid) {
                    txtBox.Text = string.Empty;
                }
            }
        }
        /// <summary>
        /// ValueChanged can fire while InitializeComponent is still building the window, before the
        /// named elements exist; the null checks skip that case.
        /// </summary>
        void archColorLimitSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // XAML loaded check
            if(archColorLimitValueLabel != null && archColorLimitSlider != null) {
                // limit value to integer
                int value = (int)Math.Round(archColorLimitSlider.Value);
                // Snaps the slider to whole percents. For example, 34.6 is set to 35, which raises
                // ValueChanged again; that call finds an integer and only updates the label.
                if(archColorLimitSlider.Value != value) {
                    archColorLimitSlider.Value = value;
                }
                archColorLimitValueLabel.Content = string.Format("{0}%", value);
            }
        }
        void archColorLimitDownBtn_Click(object sender, RoutedEventArgs e) {
            // Steps by SmallChange; the slider itself keeps Value within its Minimum and Maximum.
            archColorLimitSlider.Value -= archColorLimitSlider.SmallChange;
        }
        void archColorLimitUpBtn_Click(object sender, RoutedEventArgs e) {
            archColorLimitSlider.Value += archColorLimitSlider.SmallChange;
        }

        /// <summary>
        /// Lets the user pick the analyzer executable, starting in the 32-bit Program Files folder.
        /// </summary>
        void analyzerBrowseButton_Click(object sender, RoutedEventArgs e) {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();
            try {
                // If the localized filter text cannot be fetched, the fixed executable filter
                // below is used instead.
                openFileDialog.Filter = LngTextProvider.GetText("FileFilterExecutables");
            } catch(Exception) {
                openFileDialog.Filter = "Executable Files|*.exe|All Files|*.*";
            }
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            if(openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                analyzerPathTextBox.Text = openFileDialog.FileName;
            }
        }

        #region Buttons on the ProgramSettingsEingabeDialog

        /// <summary>
        /// Empty directory boxes first fall back to the current Global values, so an empty box
        /// counts as unchanged and is never saved as empty.
        /// </summary>
        void btnSave_Click(object sender, RoutedEventArgs e) {
            if(string.IsNullOrEmpty(databaseDirTextBox.Text)) {
                databaseDirTextBox.Text = Global.DatabaseDirectory;
            }
            if(string.IsNullOrEmpty(modelDirTextBox.Text)) {
                modelDirTextBox.Text = Global.Customer3DModelsDirectory;
            }
            if(string.IsNullOrEmpty(scanDirTextBox.Text)) {
                scanDirTextBox.Text = Global.CustomerScansDirectory;
            }
            if(string.IsNullOrEmpty(dataDirTextBox.Text)) {
                dataDirTextBox.Text = Global.DataDirectory;
            }
            if(string.IsNullOrEmpty(backupDirTextBox.Text)) {
                backupDirTextBox.Text = Global.BackupDirectory;
            }
            if(string.IsNullOrEmpty(ordersDirTextBox.Text)) {
                ordersDirTextBox.Text = Global.OrdersStorageDirectory;
            }

            // Starts as the current version, so declining the copy, or a copy that creates no new
            // database, keeps the version unchanged.
            int newDatabaseVersion;

            // does the user really want to overwrite his data?
            if(Global.DatabaseDirectory != databaseDirTextBox.Text || Global.Customer3DModelsDirectory != modelDirTextBox.Text ||
                Global.CustomerScansDirectory != scanDirTextBox.Text || Global.DataDirectory != dataDirTextBox.Text ||
                Global.BackupDirectory != backupDirTextBox.Text || Global.OrdersStorageDirectory != ordersDirTextBox.Text) {
                // has the user chosen to copy from the changed dir to the new one?
                
                newDatabaseVersion = Global.DatabaseVersion;
                string message = LngTextProvider.GetText("MessageDatabaseDirChanged");

                // The answer decides only whether data is copied. With OK or Cancel, the new
                // directories are stored either way.
                if (MessageBox.Show(this, message, Global.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK) {
                    CopyProgramData(out newDatabaseVersion);
                }
                
                Global.DatabaseDirectory = databaseDirTextBox.Text;
                Global.Customer3DModelsDirectory = modelDirTextBox.Text;
                Global.CustomerScansDirectory = scanDirTextBox.Text;
                Global.DataDirectory = dataDirTextBox.Text;
                Global.BackupDirectory = backupDirTextBox.Text;
                // The version comes from CopyProgramData: MaxDatabaseVersion if a new database
                // file was created, otherwise the previous version.
                Global.DatabaseVersion = newDatabaseVersion;
                Global.OrdersStorageDirectory = ordersDirTextBox.Text;
                FeetScanApplication.SaveDatabaseSettings();
            }

            // store server id
            m_CoreApp.ClientName = clientNameTextBox.Text;
            m_CoreApp.ClientDescription = clientDescTextBox.Text;
            m_CoreApp.ClientIKNo = clientIkNoTextBox.Text;

            // address settings
            m_CoreApp.BillingAddress.Name = billingNameTxtBox.Text;
            m_CoreApp.BillingAddress.Address1 = billingAddress1TxtBox.Text;
            m_CoreApp.BillingAddress.Address2 = billingAddress2TxtBox.Text;
            m_CoreApp.BillingAddress.ZipCode = billingZipCodeTxtBox.Text;
            m_CoreApp.BillingAddress.City = billingCityTxtBox.Text;

            m_CoreApp.SiteInfo = siteInfoTxtBox.Text;

            m_CoreApp.ShippingAddress.Name = shippingNameTxtBox.Text;
            m_CoreApp.ShippingAddress.Address1 = shippingAddress1TxtBox.Text;
            m_CoreApp.ShippingAddress.Address2 = shippingAddress2TxtBox.Text;
            m_CoreApp.ShippingAddress.ZipCode = shippingZipCodeTxtBox.Text;
            m_CoreApp.ShippingAddress.City = shippingCityTxtBox.Text;

            Global.VendorEMail = vendorEMailTextBox.Text;

            m_CoreApp.SaveStoreSettings();

            // store the FS Analyzer path
            m_CoreApp.FsAnalyzerPath = analyzerPathTextBox.Text;

            // Checks comma, then tab, then semicolon. When no box is checked, the final else still
            // stores ';'.
            if(csvExportSeparatorComma.IsChecked ?? false) {
                Global.CsvExportSeparatorChar = ',';
            } else if(csvExportSeparatorTabulator.IsChecked ?? false) {
                Global.CsvExportSeparatorChar = '\t';
            } else if(csvExportSeparatorSemicolon.IsChecked ?? true) {
                Global.CsvExportSeparatorChar = ';';
            } else {
                Global.CsvExportSeparatorChar = ';';
            }
            // An indeterminate check box counts as exporting with column names.
            Global.CsvExportWithColumnNames = csvExportWithColumnNames.IsChecked ?? true;

            // data export
            Global.DataExportDestinationUrl = exportDestinationTextBox.Text;
            Global.DataExportUserName = exportDestinationUsernameTextBox.Text;
            // Skipped when the box was never edited, so the text loaded in the CoreApp setter
            // never replaces the stored password.
            if(m_ExportPasswordChanged) {
                Global.DataExportPassword = exportDestinationPasswordTextBox.SecurePassword;
            }

            // background image display time
            int backgroundImageDisplayTimeS;
            // Non-numeric or empty input keeps the previous Global value instead of storing zero.
            if(int.TryParse(backgroundImageDisplayTime.Text, out backgroundImageDisplayTimeS)) {
                Global.BackgroundImageDisplayTime = backgroundImageDisplayTimeS;
            }
            int homeAddInScanTimeS;
            if(Int32.TryParse(switchToScanAddInTime.Text, out homeAddInScanTimeS)) {
                Global.SwitchToHomeAddinTime = homeAddInScanTimeS;
            }

            Global.StartupKioskMode = startupKioskMode.IsChecked ?? false;

            m_CoreApp.SaveProgramSettings();

            // The correction values are assigned before SaveGlobalConfigSettings; the arch limit
            // converts back from percent, so 35 becomes 0.35.
            Global.ShoesizeCorrection = m_ShoeSizeCorrection;
            Global.MeasuringCorrection2D = m_MeasuringCorrection2D;
            Global.MeasuringCorrection3D = m_MeasuringCorrection3D;
            Global.ArchColorLimitFactor = (float)(archColorLimitSlider.Value / 100.0);
            m_CoreApp.SaveGlobalConfigSettings();

            // An empty box is stored as null. A name is saved and applied only when
            // GetText(textName) differs from textName itself. A name with no box in
            // GetCustomizableTextValue yields null and is saved as null.
            foreach(string textName in LngTextProvider.GetCustomizableTextNames()) {
                string textValue = GetCustomizableTextValue(textName);
                if(string.IsNullOrEmpty(textValue)) {
                    textValue = null;
                }
                if(textName != LngTextProvider.GetText(textName)) {
                    Global.SaveGlobalConfigSetting<string>(textName, textValue);
                    LngTextProvider.SetCustomizableText(textName, textValue);
                }
            }

            // Empty title or URL becomes null, the reverse of the ?? String.Empty used when
            // loading.
            m_CoreApp.HomeLinkTitle = !String.IsNullOrEmpty(homeLinkTitle.Text) ? homeLinkTitle.Text : null;
            m_CoreApp.HomeLinkUrl = !String.IsNullOrEmpty(homeLinkTarget.Text) ? homeLinkTarget.Text : null;

            // Setting DialogResult closes the window and makes ShowDialog report OK.
            DialogResult = true;
        }

        void btnCancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }
        #endregion

        /// <summary>
        /// Runs on every close. When DialogResult is false or null (Cancel or the window's close
        /// button), the live size-modifier edits are rolled back to the values recorded in the
        /// constructor.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            if(!(DialogResult ?? false)) {
                UnitConversion.SizeModifierUK = origSizeModifierUK;
                UnitConversion.SizeModifierUSAMen = origSizeModifierUSAMen;
                UnitConversion.SizeModifierUSAWomen = origSizeModifierUSAWomen;
            }
        }

        #endregion

        /// <summary>
        /// Set the values for the correction of shoesize.
        /// </summary>
        /// <param name="txtBox"> every other textboxes than this one are updated. null updates all textboxes </param> 
        /// <param name="correctionValueMm"> the correction value in mm </param>
        private void SetShoesizeCorrectionValues(int correctionValueMm) {
            // A null sender never equals any box, so all four boxes are refreshed.
            SetShoesizeCorrectionValues(null, correctionValueMm);
        }
        /// <summary>
        /// Stores the millimetre value, then rewrites each unit box except the sender. A box is
        /// assigned only when its text differs, which avoids needless TextChanged events. A unit
        /// whose converted value is negative gets an empty box: for -3 mm the mm box shows -3,
        /// while any unit that converts it below zero is cleared. Sizes are shown with two decimals
        /// in the current culture.
        /// </summary>
        private void SetShoesizeCorrectionValues(TextBox sender, int correctionValueMm) {
            m_ShoeSizeCorrection = correctionValueMm;
            String correctionStr;	

            if(sender != shoesizeCorrectionMm) {
                correctionStr = correctionValueMm.ToString();
                if(shoesizeCorrectionMm.Text != correctionStr) {
                    shoesizeCorrectionMm.Text = correctionStr;
                }
            }
            float correctionSize;
            if(sender != shoesizeCorrectionMondo) {
                correctionSize = UnitConversion.MmToMondoPoint(correctionValueMm);
                if(correctionSize < 0) {
                    shoesizeCorrectionMondo.Text = String.Empty;
                } else {
                    correctionStr = string.Format("{0:F2}", correctionSize);
                    if(shoesizeCorrectionMondo.Text != correctionStr) {
                        shoesizeCorrectionMondo.Text = correctionStr;
                    }
                }
            }
            if(sender != shoesizeCorrectionEU) {
                correctionSize = UnitConversion.MmToEuropeanRaw(correctionValueMm);
                if(correctionSize < 0) {
                    shoesizeCorrectionEU.Text = String.Empty;
                } else {
                    correctionStr = string.Format("{0:F2}", correctionSize);
                    if(shoesizeCorrectionEU.Text != correctionStr) {
                        shoesizeCorrectionEU.Text = correctionStr;
                    }
                }
            }
            correctionSize = UnitConversion.MmToUsaAndUKRaw(correctionValueMm);
            if(sender != shoesizeCorrectionUK) {
                if(correctionSize < 0) {
                    shoesizeCorrectionUK.Text = String.Empty;
                } else {
                    correctionStr = string.Format("{0:F2}", correctionSize);
                    if(shoesizeCorrectionUK.Text != correctionStr) {
                        shoesizeCorrectionUK.Text = correctionStr;
                    }
                }
            }
        }
        /// <summary>
        /// Maps a customizable text name to its box. It must list the same names as
        /// UpdateCustomizableTextValues, and an unlisted name returns null.
        /// </summary>
        private string GetCustomizableTextValue(String textName) {
            switch(textName) {
                case "TextCushion":
                    return TextCushionTxtBox.Text;
                case "TextSupport":
                    return TextSupportTxtBox.Text;
                case "TextControl":
                    return TextControlTxtBox.Text;

                case "TextShoeCushion":
                    return TextShoeCushionTxtBox.Text;
                case "TextShoeSupport":
                    return TextShoeSupportTxtBox.Text;
                case "TextShoeControl":
                    return TextShoeControlTxtBox.Text;

                case "TextPronationTypeNeutral":
                    return TextPronationTypeNeutralTxtBox.Text;
                case "TextPronationTypeSupination":
                    return TextPronationTypeSupinationTxtBox.Text;
                case "TextPronationTypeOverPronation":
                    return TextPronationTypeOverPronationTxtBox.Text;
                case "TextPronationTypeLightSupination":
                    return TextPronationTypeLightSupinationTxtBox.Text;
                case "TextPronationTypeModerateSupination":
                    return TextPronationTypeModerateSupinationTxtBox.Text;
                case "TextPronationTypeStrongSupination":
                    return TextPronationTypeStrongSupinationTxtBox.Text;
                case "TextPronationTypeLightOverpronation":
                    return TextPronationTypeLightOverpronationTxtBox.Text;
                case "TextPronationTypeModerateOverpronation":
                    return TextPronationTypeModerateOverpronationTxtBox.Text;
                case "TextPronationTypeStrongOverpronation":
                    return TextPronationTypeStrongOverpronationTxtBox.Text;
                case "TextTendencySupination":
                    return TextTendencySupinationTxtBox.Text;
                case "TextTendencySupinationNeutral":
                    return TextTendencySupinationNeutralTxtBox.Text;
                case "TextTendencyNeutral":
                    return TextTendencyNeutralTxtBox.Text;
                case "TextTendencyNeutralOverpronation":
                    return TextTendencyNeutralOverpronationTxtBox.Text;
                case "TextTendencyMediumOverpronation":
                    return TextTendencyMediumOverpronationTxtBox.Text;
                case "TextTendencyStrongOverpronation":
                    return TextTendencyStrongOverpronationTxtBox.Text;
                case "TextTendencyOverpronation":
                    return TextTendencyOverpronationTxtBox.Text;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Loads the current text for each customizable name into its box; names without a case
        /// here are ignored.
        /// </summary>
        private void UpdateCustomizableTextValues() {
            foreach(string textName in LngTextProvider.GetCustomizableTextNames()) {
                string value = LngTextProvider.GetText(textName);
                switch(textName) {
                    case "TextCushion":
                        TextCushionTxtBox.Text = value;
                        break;
                    case "TextSupport":
                        TextSupportTxtBox.Text = value;
                        break;
                    case "TextControl":
                        TextControlTxtBox.Text = value;
                        break;

                    case "TextShoeCushion":
                        TextShoeCushionTxtBox.Text = value;
                        break;
                    case "TextShoeSupport":
                        TextShoeSupportTxtBox.Text = value;
                        break;
                    case "TextShoeControl":
                        TextShoeControlTxtBox.Text = value;
                        break;

                    case "TextPronationTypeNeutral":
                        TextPronationTypeNeutralTxtBox.Text = value;
                        break;
                    case "TextPronationTypeSupination":
                        TextPronationTypeSupinationTxtBox.Text = value;
                        break;
                    case "TextPronationTypeOverPronation":
                        TextPronationTypeOverPronationTxtBox.Text = value;
                        break;
                    case "TextPronationTypeLightSupination":
                        TextPronationTypeLightSupinationTxtBox.Text = value;
                        break;
                    case "TextPronationTypeModerateSupination":
                        TextPronationTypeModerateSupinationTxtBox.Text = value;
                        break;
                    case "TextPronationTypeStrongSupination":
                        TextPronationTypeStrongSupinationTxtBox.Text = value;
                        break;
                    case "TextPronationTypeLightOverpronation":
                        TextPronationTypeLightOverpronationTxtBox.Text = value;
                        break;
                    case "TextPronationTypeModerateOverpronation":
                        TextPronationTypeModerateOverpronationTxtBox.Text = value;
                        break;
                    case "TextPronationTypeStrongOverpronation":
                        TextPronationTypeStrongOverpronationTxtBox.Text = value;
                        break;
                    case "TextTendencySupination":
                        TextTendencySupinationTxtBox.Text = value;
                        break;
                    case "TextTendencySupinationNeutral":
                        TextTendencySupinationNeutralTxtBox.Text = value;
                        break;
                    case "TextTendencyNeutral":
                        TextTendencyNeutralTxtBox.Text = value;
                        break;
                    case "TextTendencyNeutralOverpronation":
                        TextTendencyNeutralOverpronationTxtBox.Text = value;
                        break;
                    case "TextTendencyMediumOverpronation":
                        TextTendencyMediumOverpronationTxtBox.Text = value;
                        break;
                    case "TextTendencyStrongOverpronation":
                        TextTendencyStrongOverpronationTxtBox.Text = value;
                        break;
                    case "TextTendencyOverpronation":
                        TextTendencyOverpronationTxtBox.Text = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Copies existing data to each changed target directory while the application shows its
        /// wait state, which EndWait ends in the finally block.
        /// </summary>
        private void CopyProgramData(out int databaseVersion) {
            // Preset so that every path out of this method, including an exception, leaves a
            // defined version.
            databaseVersion = Global.DatabaseVersion;

            m_CoreApp.BeginWait();

            try {
                string oldDb = Global.GetDataDBFile(Global.DatabaseVersion);
                // The database is copied only if its directory changed and the current file
                // exists.
                if(Global.DatabaseDirectory != databaseDirTextBox.Text && System.IO.File.Exists(oldDb)) {
                    // The target file takes the file name of the newest database version, and
                    // CopyDatabase is given the old and new versions. An existing target file is
                    // never overwritten, and in that case the version stays as it was.
                    string newDb = System.IO.Path.Combine(databaseDirTextBox.Text, System.IO.Path.GetFileName(Global.GetDataDBFile(Global.MaxDatabaseVersion)));
                    if(!System.IO.Directory.Exists(databaseDirTextBox.Text)) {
                        System.IO.Directory.CreateDirectory(databaseDirTextBox.Text);
                    }
                    if(!System.IO.File.Exists(newDb)) {
                        DatabaseManager.CopyDatabase(DatabaseType.Data, oldDb, Global.DatabaseVersion, newDb, Global.MaxDatabaseVersion, true);
                        databaseVersion = Global.MaxDatabaseVersion;
                    }
                }

                // Each directory is copied only when it changed and the old one exists.
                if(Global.Customer3DModelsDirectory != modelDirTextBox.Text && System.IO.Directory.Exists(Global.Customer3DModelsDirectory)) {
                    DatabaseManager.CopyDirectory(Global.Customer3DModelsDirectory, modelDirTextBox.Text, true, false);
                }

                if(Global.CustomerScansDirectory != scanDirTextBox.Text && System.IO.Directory.Exists(Global.CustomerScansDirectory)) {
                    DatabaseManager.CopyDirectory(Global.CustomerScansDirectory, scanDirTextBox.Text, true, false);
                }

                // For the data directory, only the customer documents and shape data subfolders
                // are copied, each under its own folder name inside the new data directory.
                if(Global.DataDirectory != dataDirTextBox.Text && System.IO.Directory.Exists(Global.DataDirectory)) {
                    string docDir = Global.GetCustomerDocumentsDirectory(false);
                    if(System.IO.Directory.Exists(docDir)) {
                        DatabaseManager.CopyDirectory(docDir, System.IO.Path.Combine(dataDirTextBox.Text, System.IO.Path.GetFileName(docDir)), true, false);
                    }
                    string shapeDir = Global.GetShapeDataDirectory(false);
                    if(System.IO.Directory.Exists(shapeDir)) {
                        DatabaseManager.CopyDirectory(shapeDir, System.IO.Path.Combine(dataDirTextBox.Text, System.IO.Path.GetFileName(shapeDir)), true, false);
                    }
                }

                if(Global.BackupDirectory != backupDirTextBox.Text && System.IO.Directory.Exists(Global.BackupDirectory)) {
                    DatabaseManager.CopyDirectory(Global.BackupDirectory, backupDirTextBox.Text, true, false);
                }
				
				if(Global.OrdersStorageDirectory != ordersDirTextBox.Text && System.IO.Directory.Exists(Global.OrdersStorageDirectory)) {
                    DatabaseManager.CopyDirectory(Global.OrdersStorageDirectory, ordersDirTextBox.Text, true, false);
                }
			
            } catch(Exception ex) {
                FeetScanApplication.LogError(ex);
                MessageBox.Show(this, ex.Message, Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            } finally {
                m_CoreApp.EndWait();
            }
        }

        /// <summary>
        /// Makes the three separator check boxes exclusive: checking one unchecks the others.
        /// Unchecking raises Unchecked rather than Checked, so this handler does not run again for
        /// them.
        /// </summary>
        void csvCheckBox_Checked(object sender, RoutedEventArgs e) {
            if(sender != csvExportSeparatorSemicolon) {
                csvExportSeparatorSemicolon.IsChecked = false;
            }
            if(sender != csvExportSeparatorComma) {
                csvExportSeparatorComma.IsChecked = false;
            }
            if(sender != csvExportSeparatorTabulator) {
                csvExportSeparatorTabulator.IsChecked = false;
            }
        }

        /// <summary>
        /// Delete and Backspace raise no PreviewTextInput, so this handler is where those edits
        /// reach the password gate, which puts the stored text back when access is refused.
        /// </summary>
        void vendorEMailTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            if(!CanChangeVendorEMail()) {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Marking the event handled stops typed characters from reaching the box when access is
        /// refused.
        /// </summary>
        void vendorEMailTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            if (!CanChangeVendorEMail()) {
                e.Handled = true;
            }
        }
        private bool CanChangeVendorEMail() {
            
            // The text is also set while loading, before the window is visible, and that must not
            // prompt. m_ResettingVendorEMail stops the reset below from re-entering this check
            // and asking a second time.
            if(IsVisible && !m_ResettingVendorEMail) {
                // password protected
                if(m_CanChangeVendorEMail == false) {
                    // ask for password
                    PasswordDialog pwDlg = new PasswordDialog();
                    pwDlg.Owner = this;
                    // Access is granted only when the dialog returns true and the password
                    // matches the global setting VendorEMailPassword; while that is not set, it is
                    // refused. Once granted, it holds for the rest of this dialog's life, so the
                    // prompt appears at most once per granted session.
                    if((pwDlg.ShowDialog() ?? false) && m_CoreApp.CheckVendorEMailPermission(pwDlg.Password)) {
                        m_CanChangeVendorEMail = true;
                    }
                }
                if (!m_CanChangeVendorEMail) {
                    try {
                        m_ResettingVendorEMail = true;
                        vendorEMailTextBox.Text = Global.VendorEMail;
                    } finally {
                        m_ResettingVendorEMail = false;
                    }
                }
            }
            return m_CanChangeVendorEMail;
        }
        /// <summary>
        /// Cut and Paste are always disabled in the vendor e-mail box, so its text changes only
        /// through the keyboard paths guarded above.
        /// </summary>
        void vendorEMailTextBox_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            if(e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste) {
                e.CanExecute = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any edit after the CoreApp setter has cleared the flag marks the export password for
        /// saving.
        /// </summary>
        private void ExportDestinationPasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e) {
            if (!m_ExportPasswordChanged) {
                m_ExportPasswordChanged = true;
            }
        }
    }
}
