/*
 * Lets the user enter or load a license. It shows the machine's hardware id from the supplied
 * IJaldeViaKey, validates the name, e-mail and key fields, and asks the key object whether the
 * combination is valid and how long it lasts. GetFirstName, GetLastName, GetEmail and GetKey trim
 * the field text and show a message box on bad input; GetLicenseInfo chains them, and CheckKey
 * adds the key checks on top. Save accepts only after CheckKey passes, while LoadLicense and
 * SaveLicense move the same five values between a file and the fields through the key object. A
 * request link builds a mailto address carrying the entered data and the hardware id.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using JaldeVia.FsApplicationCore;
using JaldeVia.TouchUI;

namespace JaldeVia
{
    /// <summary>
    /// Interaction logic for LicenseDialog.xaml
    /// </summary>
    public partial class LicenseDialog : Window, ILicenseDialog
    {
        /// <summary>
        /// Cached hardware id shown in CpuIdLabel. It is set in the constructor and used directly
        /// when checking, saving and mailing.
        /// </summary>
        private string m_CurrentCpuId = null;
        private IJaldeViaKey m_Key = null;
        /// <summary>
        /// Format strings are fetched once, at construction. The name string takes the field label
        /// and the minimum length; the e-mail string takes the minimum length.
        /// </summary>
        private string nameErrFormatStr = LngTextProvider.GetText("MessageInvalidName");
        private string emailErrFormatStr = LngTextProvider.GetText("MessageInvalidEMail");
        private const int minNameLength = 2;
        private const int minEmailLength = 6;

        /// <summary>
        /// Throws ArgumentNullException for a null key. CpuId is assigned after InitializeComponent
        /// because its setter writes to CpuIdLabel.
        /// </summary>
        public LicenseDialog(Window owner, IJaldeViaKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            this.InitializeComponent();

            WpfHelper.SetOwnerOrMainWindow(this, owner, true);

            m_Key = key;
            CpuId = m_Key.GetHardwareId();
        }

        public string CpuId
        {
            get
            {
                // Fetches the id again from the key object whenever the cache is null or empty,
                // without updating the label.
                if (String.IsNullOrEmpty(m_CurrentCpuId))
                {
                    m_CurrentCpuId = m_Key.GetHardwareId();
                }

                return m_CurrentCpuId;

            }
            private set
            {
                m_CurrentCpuId = value;
                CpuIdLabel.Text = m_CurrentCpuId;
            }
        }

        public string LicenseKey
        {
            get
            {
                return LicenseKeyTextBox.Text;
            }
        }

        public string LicenseRequestEMail
        {
            get { return Global.ContactEMail; }
        }

        #region IFeetScanApplicationDialog Member

        JaldeVia.FsApplicationCore.DlgResult JaldeVia.FsApplicationCore.IFeetScanApplicationDialog.ShowDialog()
        {
            // Explicit interface version: a true dialog result maps to OK, and false or null maps
            // to CANCEL.
            return ShowDialog() == true ? DlgResult.OK : DlgResult.CANCEL;
        }

        #endregion

        #region ILicenseDialog Member

        public void LoadLicense(string fileName)
        {
            string firstName, lastName, eMail, cpuId, licKey;

            // Exceptions from the key object or from SetLicenseInfo reach the caller;
            // LoadLicLink_Click shows them in a message box.
            m_Key.LoadFromFile(fileName, out firstName, out lastName, out eMail, out cpuId, out licKey);

            SetLicenseInfo(firstName, lastName, eMail, cpuId, licKey);
        }

        public void SaveLicense(string fileName)
        {
            string firstName, lastName, eMail, licKey;

            // Nothing is written when any field fails validation or IsStillValid returns false. An
            // existing file is deleted before writing.
            if (GetLicenseInfo(out firstName, out lastName, out eMail, out licKey) == true)
            {
                if (m_Key.IsStillValid(firstName, lastName, eMail, m_CurrentCpuId, licKey) == true)
                {
                    if (File.Exists(fileName) == true)
                    {
                        File.Delete(fileName);
                    }

                    m_Key.SaveToFile(fileName, firstName, lastName, eMail, m_CurrentCpuId, licKey);
                }
            }
        }

        public void SetLicenseInfo(string firstName, string lastName, string eMail, string cpuId, string key)
        {
            // Rejects license data for another machine: the loaded id must equal the current one,
            // ignoring case, or an exception is thrown before any field changes.
            if (String.Compare(CpuId, cpuId, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                throw new Exception(LngTextProvider.GetText("MessageHardwareIdMismatch"));
            }

            CpuIdLabel.Text = CpuId;
            FirstNameTextBox.Text = firstName;
            LastNameTextBox.Text = lastName;
            EmailTextBox.Text = eMail;
            LicenseKeyTextBox.Text = key;

            // A full license shows unlimited validity; any other type shows today's date plus the
            // remaining days.
            if (m_Key.IsLicenseType(LicenseType.License, firstName, lastName, eMail, cpuId, key) == true)
            {
                ValidUntilLabel.Content = LngTextProvider.GetText("LabelUnlimited");
            }
            else
            {
                int daysLeft = m_Key.DaysLeft(firstName, lastName, eMail, cpuId, key);
                DateTime now = DateTime.Now;
                // Counts from today's midnight. For example, daysLeft -3 gives the date three days
                // ago with the expired prefix, and 0 gives today without it. "D" is the current
                // culture's long date format.
                DateTime dateOfValidity = new DateTime(now.Year, now.Month, now.Day).AddDays(daysLeft);

                if (daysLeft < 0)
                {
                    ValidUntilLabel.Content = string.Format("{0} {1}", LngTextProvider.GetText("LabelExpiredSince"), dateOfValidity.ToString("D"));
                }
                else
                {
                    ValidUntilLabel.Content = dateOfValidity.ToString("D");
                }
            }
        }

        #endregion

        #region private methods
        public bool GetLicenseInfo(out string firstName, out string lastName, out string eMail)
        {
            // Pre-assigned because && skips later calls after a failure, which would leave those
            // out parameters unassigned. Checking stops at the first bad field, so at most one
            // message box appears.
            firstName = lastName = eMail = string.Empty;

            return GetFirstName(out firstName) && GetLastName(out lastName) && GetEmail(out eMail);
        }

        public bool GetLicenseInfo(out string firstName, out string lastName, out string eMail, out string licKey)
        {
            firstName = lastName = eMail = licKey = string.Empty;

            // The key is checked only after the names and e-mail pass.
            return GetLicenseInfo(out firstName, out lastName, out eMail) && GetKey(out licKey);
        }

        private bool GetFirstName(out string firstName)
        {
            // Trimmed before validation, so " Al " is checked and returned as "Al".
            string firstNameStr = String.IsNullOrEmpty(FirstNameTextBox.Text) ? string.Empty : FirstNameTextBox.Text.Trim();
            string nameType = LngTextProvider.GetText("LabelFirstName");

            return GetName(nameType, firstNameStr, "Trial License", out firstName);
        }

        private bool GetLastName(out string lastName)
        {
            string lastNameStr = String.IsNullOrEmpty(LastNameTextBox.Text) ? string.Empty : LastNameTextBox.Text.Trim();
            string nameType = LngTextProvider.GetText("LabelLastName");

            return GetName(nameType, lastNameStr, "Trial License", out lastName);
        }

        /// <summary>
        /// Returns false with an empty name, and shows a message box, when nameStr is shorter than
        /// minNameLength or equals reservedName ignoring case. For example, "A" and "trial license"
        /// fail, and "Al" passes.
        /// </summary>
        private bool GetName(string nameType, string nameStr, string reservedName, out string name)
        {
            bool isOk = false;

            name = string.Empty;

            if (string.IsNullOrEmpty(nameStr) || nameStr.Length < minNameLength)
            {
                MessageBox.Show(string.Format(nameErrFormatStr, nameType, minNameLength));
            }
            else if (System.String.Compare(nameStr, reservedName, true) == 0)
            {
                MessageBox.Show(string.Format("'{1}' is not allowed as {0}.", nameType, reservedName));
            }
            else
            {
                name = nameStr;
                isOk = true;
            }

            return isOk;
        }

        private bool GetEmail(out string email)
        {
            email = string.Empty;
            bool isOk = false;

            string emailStr = String.IsNullOrEmpty(EmailTextBox.Text) ? string.Empty : EmailTextBox.Text.Trim();

            if (string.IsNullOrEmpty(emailStr) || emailStr.Length < minNameLength)
            {
                MessageBox.Show(string.Format(emailErrFormatStr, minEmailLength));
            }
            else if (String.IsNullOrEmpty(emailStr) || emailStr.Length < minEmailLength || !emailStr.Contains('@') || !emailStr.Contains('.'))
            {
                MessageBox.Show(string.Format(emailErrFormatStr, minEmailLength));
            }
            else
            {
                email = emailStr;
                isOk = true;
            }

            return isOk;
        }

        /// <summary>
        /// Any non-empty text passes and is returned trimmed; an empty box fails without a message.
        /// </summary>
        private bool GetKey(out string licKey)
        {
            licKey = string.Empty;
            bool isOk = false;

            if (String.IsNullOrEmpty(LicenseKeyTextBox.Text) == false)
            {
                licKey = LicenseKeyTextBox.Text.Trim();
                isOk = true;
            }

            return isOk;
        }

        /// <summary>
        /// Returns true only when the fields pass, the key object accepts the key, and zero or more
        /// days remain; the reason text is not shown. Invalid and expired keys each show a warning,
        /// and exceptions are shown as plain messages and give false.
        /// </summary>
        private bool CheckKey()
        {
            bool isOk = false;

            try
            {
                string firstName, lastName, eMail, licKey;

                if (GetLicenseInfo(out firstName, out lastName, out eMail, out licKey) == true)
                {
                    string reason;

                    if (m_Key.IsValidKey(firstName, lastName, eMail, m_CurrentCpuId, licKey, out reason) == true)
                    {
                        if (m_Key.DaysLeft(firstName, lastName, eMail, m_CurrentCpuId, licKey) < 0)
                        {
                            MessageBox.Show(this, LngTextProvider.GetText("MessageLicenseOutdated"), JaldeVia.FsApplicationCore.Global.ApplicationName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        }
                        else
                        {
                            isOk = true;
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, LngTextProvider.GetText("MessageLicenseInvalid"), JaldeVia.FsApplicationCore.Global.ApplicationName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

                isOk = false;
            }

            return isOk;
        }

        // Replace some charactes with their character codes
        private string EncodeString(string str)
        {
            string newStr = str;

            // '%' is encoded first, so the '%' signs added by the later steps are not encoded
            // again.
            EncodeChar('%', ref newStr);
            
            newStr = newStr.Replace("\n", "%0D");

            newStr = newStr.Replace("\r", "%0A"); ;

            EncodeChar(' ', ref newStr);
            EncodeChar('&', ref newStr);
            EncodeChar(':', ref newStr);
            EncodeChar(';', ref newStr);
            EncodeChar('&', ref newStr);
            EncodeChar('/', ref newStr);
            EncodeChar('=', ref newStr);
            EncodeChar('?', ref newStr);
            EncodeChar('<', ref newStr);
            EncodeChar('>', ref newStr);

            return newStr;
        }

        private void EncodeChar(char character, ref string str)
        {
            // Each occurrence becomes '%' plus the character code in upper-case hex. For example,
            // ' ' (32) becomes "%20" and ':' becomes "%3A".
            str = str.Replace(character.ToString(), "%" + Convert.ToInt32(character).ToString("X"));
        }

        #endregion

        #region eventhandlers
        private void RequestLicLink_Click(object sender, RoutedEventArgs e)
        {
            string firstName, lastName, eMail;

            // Needs valid names and e-mail, but not a key.
            if (GetLicenseInfo(out firstName, out lastName, out eMail))
            {
                string linkStr = string.Format("mailto:{0}?", LicenseRequestEMail);

                linkStr += "subject=" + EncodeString("Lizenzanfrage");

                // Body lines are joined with %0D%0A, a CR LF pair inside the mailto body.
                linkStr +=
                     "&body=" +
                     EncodeString("Vorname: " + firstName) + "%0D%0A" +
                     EncodeString("Nachname: " + lastName) + "%0D%0A" +
                     EncodeString("EMail-Adresse: " + eMail) + "%0D%0A" +
                     EncodeString("CPU-ID: " + m_CurrentCpuId) + "%0D%0A";

                Global.ExecuteFile(linkStr);

                // Closes the dialog with a false result once the request has been handed to
                // ExecuteFile.
                this.DialogResult = false;
            }
        }

        private void LoadLicLink_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = LngTextProvider.GetText("FileFilterLicenseFiles");

            if (dialog.ShowDialog() == true)
            {
                // Load failures, such as a hardware id mismatch, are shown while the dialog stays
                // open.
                try
                {
                    LoadLicense(dialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void FirstNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            string firstName;

            // Writes the trimmed name back only when it differs from the box text. Invalid input
            // shows its message each time focus leaves the box.
            if (GetFirstName(out firstName) == true)
            {
                if (FirstNameTextBox.Text != firstName)
                {
                    FirstNameTextBox.Text = firstName;
                }
            }
        }

        private void LastNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            string lastName;

            // Same write-back rule as the first name.
            if (GetLastName(out lastName) == true)
            {
                if (LastNameTextBox.Text != lastName)
                {
                    LastNameTextBox.Text = lastName;
                }
            }
        }

        private void EmailTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            string eMail;

            // Same write-back rule; a bad address shows its message on every focus loss.
            if (GetEmail(out eMail) == true)
            {
                if (EmailTextBox.Text != eMail)
                {
                    EmailTextBox.Text = eMail;
                }
            }
        }

        private void LicenseKeyTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            string licenseKey;

            if (GetKey(out licenseKey) == true)
            {
                if (LicenseKeyTextBox.Text != licenseKey)
                {
                    LicenseKeyTextBox.Text = licenseKey;
                }
            }

            // Runs the full check on every exit from the key box, so a blank name or e-mail field
            // raises its message here too.
            CheckKey();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the dialog with true only after CheckKey succeeds. On failure it stays
                // open, with its warnings already shown.
                if (CheckKey())
                {
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes with false, which the interface ShowDialog maps to CANCEL.
            this.DialogResult = false;
        }
        #endregion
    }
}
