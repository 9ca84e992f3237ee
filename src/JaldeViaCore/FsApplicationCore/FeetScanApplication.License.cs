using System;
using System.IO;

namespace JaldeVia.FsApplicationCore
{
    public abstract partial class FeetScanApplication
    {
        #region Licence

        /// <summary>
        /// Shows the licence dialog with the current licence file and saves the licence entered to
        /// that file when the user confirms with OK.
        /// </summary>
        public void ShowLicenseDialog()
        {
            string fileName = Global.GetLicenseFilePath();
            ILicenseDialog dialog = this.UserInterface.GetLicenseDialog();

            if (File.Exists(fileName))
            {
                try
                {
                    dialog.LoadLicense(fileName);
                }
                catch (Exception ex)
                {
                    // A broken licence or one of another machine: the user enters a new one.
                    LogError(ex);
                }
            }

            if (dialog.ShowDialog() == DlgResult.OK)
            {
                dialog.SaveLicense(fileName);
            }
        }

        /// <summary>
        /// Gets the days left of the licence in the licence file; <see cref="Int32.MaxValue"/> for
        /// a full licence, which does not expire.
        /// </summary>
        public int CheckLicenseDaysLeft()
        {
            string firstName, lastName, eMail, hardwareId, key;

            this.LoadLicenseFromFile(Global.GetLicenseFilePath(), out firstName, out lastName, out eMail, out hardwareId, out key);

            if (this.IsFullLicense(firstName, lastName, eMail, hardwareId, key)) return Int32.MaxValue;

            return this.GetDaysLeft(firstName, lastName, eMail, hardwareId, key);
        }

        /// <summary>
        /// Has the maker's licence server (<see cref="Global.LicenseServerUrl"/>) confirm the
        /// licence in the licence file. A refusal, or no answer, throws.
        /// </summary>
        public void ContactLicenseServer()
        {
            string firstName, lastName, eMail, hardwareId, key;

            this.LoadLicenseFromFile(Global.GetLicenseFilePath(), out firstName, out lastName, out eMail, out hardwareId, out key);

            LicenseServer.Confirm(Global.LicenseServerUrl, firstName, lastName, eMail, hardwareId, key);
        }

        /// <summary>
        /// The licence check at every start. Without a licence file the trial is made, once on a
        /// machine: the global settings beside the database keep the hardware ids that have had it.
        /// A licence that is missing, invalid, of another machine or expired opens the licence
        /// dialog; when the licence is still not valid after it, this throws, which ends the program.
        /// </summary>
        public void ProcessHeartbeat()
        {
            string fileName = Global.GetLicenseFilePath();
            string trialSetting = "TrialGiven_" + this.GetHardwareId();
            string reason;

            if (!File.Exists(fileName) && !Global.ReadGlobalConfigSetting(trialSetting, false))
            {
                this.CreateTrialLicense();
                Global.SaveGlobalConfigSetting(trialSetting, true);
            }

            if (this.CheckLicense(fileName, out reason)) return;

            this.ShowLicenseDialog();

            if (!this.CheckLicense(fileName, out reason))
            {
                throw new Exception(reason);
            }
        }

        /// <summary>
        /// Tells whether the licence file holds a licence of this machine that is valid and, unless
        /// it is a full licence, has not expired.
        /// </summary>
        /// <param name="reason">Receives the message why it is not.</param>
        private bool CheckLicense(string fileName, out string reason)
        {
            string firstName, lastName, eMail, hardwareId, key;

            reason = LngTextProvider.GetText("MessageLicenseInvalid");
            try
            {
                this.LoadLicenseFromFile(fileName, out firstName, out lastName, out eMail, out hardwareId, out key);
            }
            catch (Exception ex)
            {
                LogError(ex);
                return false;
            }

            if (String.Compare(hardwareId, this.GetHardwareId(), StringComparison.OrdinalIgnoreCase) != 0)
            {
                reason = LngTextProvider.GetText("MessageHardwareIdMismatch");
                return false;
            }
            if (this.IsFullLicense(firstName, lastName, eMail, hardwareId, key)) return true;
            if (!this.IsTrialLicense(firstName, lastName, eMail, hardwareId, key)) return false;
            if (this.GetDaysLeft(firstName, lastName, eMail, hardwareId, key) >= 0) return true;

            reason = LngTextProvider.GetText("MessageLicenseOutdated");
            return false;
        }

        #endregion
    }
}
