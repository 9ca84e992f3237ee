/*
 * Wraps a license-key object for the application base class, so every licensing override here
 * forwards to the one key instance held in m_Key. Two methods issue new keys. Trial creation
 * writes a key expiring 30 days after today's UTC date to the global license path. Limiting
 * reloads an existing license file and rewrites it with a key expiring one year after today. Each
 * key is generated from the holder's names, e-mail, hardware id and expiry date, with the date
 * formatted in invariant culture so its text does not depend on the user's locale.
 */
using System;
using System.IO;
using System.Windows;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

using JaldeVia;
using JaldeVia.FsApplicationCore;

namespace JaldeVia.FootSteps
{
    public class FootStepsCoreApplication : FeetScanApplication
    {
        /// <summary>
        /// Single key instance that all license operations share; code in the same assembly can
        /// also reach it through Key.
        /// </summary>
        private FootStepsKey m_Key = new FootStepsKey();

        public FootStepsCoreApplication(IFeetScanApplicationUI userInterface)
            : base(userInterface)
        {
        }

        public override string CreateTrialLicense()
        {
            DateTime expirationDate;

            expirationDate = DateTime.UtcNow;
            // Rebuilding the date from year, month and day drops the time of day, so the expiry
            // lands on UTC midnight; e.g. 15:42 on the 10th of a 31-day month becomes midnight of
            // the 10th, and adding 30 days gives midnight of the 9th of the next month.
            expirationDate = new DateTime(expirationDate.Year, expirationDate.Month, expirationDate.Day);
            expirationDate = expirationDate.AddDays(30d);

            // A trial key puts the same placeholder text in the name and e-mail fields, and
            // SaveToFile writes those same values beside the key.
            string firstName = "Trial License";
            string lastName = "Trial License";
            string eMail = "Trial License";
            string hardwareId = m_Key.GetHardwareId();
            // The invariant culture gives the expiry text one fixed format whatever the current
            // thread culture is, so Generate always sees the same date layout.
            string key = m_Key.Generate(firstName, lastName, eMail, hardwareId, String.Format(CultureInfo.InvariantCulture, "{0}", expirationDate));
            m_Key.SaveToFile(Global.GetLicenseFilePath(), firstName, lastName, eMail, hardwareId, key);
            return key;
        }

        /// <summary>
        /// Overwrites the given license file in place with a new key valid for one year, keeping
        /// the names, e-mail and hardware id read from that file, and returns the new key.
        /// </summary>
        public override string LimitLicense(string fileName)
        {
            string firstName, lastName, eMail, hardwareId, key;

            LoadLicenseFromFile(fileName, out firstName, out lastName, out eMail, out hardwareId, out key);

            int daysLeft = this.GetDaysLeft(firstName, lastName, eMail, hardwareId, key);

            DateTime expirationDate;

            expirationDate = DateTime.UtcNow;
            expirationDate = new DateTime(expirationDate.Year, expirationDate.Month, expirationDate.Day);
            // AddYears turns 29 February into 28 February of the next year, so a call on a leap
            // day gets one day less.
            expirationDate = expirationDate.AddYears(1);

            // The key loaded from the file is replaced, while the holder fields and hardware id
            // are written back unchanged.
            key = m_Key.Generate(firstName, lastName, eMail, hardwareId, String.Format(CultureInfo.InvariantCulture, "{0}", expirationDate));
            m_Key.SaveToFile(fileName, firstName, lastName, eMail, hardwareId, key);
            return key;
        }

        public override string GetHardwareId()
        {
            return m_Key.GetHardwareId();
        }

        public override void LoadLicenseFromFile(string fileName, out string firstName, out string lastName, out string eMail, out string hardwareId, out string key)
        {
            m_Key.LoadFromFile(fileName, out firstName, out lastName, out eMail, out hardwareId, out key);
        }

        public override void LoadLicenseFromStream(Stream stream, out string firstName, out string lastName, out string eMail, out string hardwareId, out string key)
        {
            m_Key.LoadFromStream(stream, out firstName, out lastName, out eMail, out hardwareId, out key);
        }

        public override int GetDaysLeft(string firstName, string lastName, string eMail, string hardwareId, string key)
        {
            return m_Key.DaysLeft(firstName, lastName, eMail, hardwareId, key);
        }

        /// <summary>
        /// The full and trial checks differ only in the license type passed to the key.
        /// </summary>
        public override bool IsFullLicense(string firstName, string lastName, string eMail, string hardwareId, string key)
        {
            return m_Key.IsLicenseType(LicenseType.Full, firstName, lastName, eMail, hardwareId, key);
        }

        public override bool IsTrialLicense(string firstName, string lastName, string eMail, string hardwareId, string key)
        {
            return m_Key.IsLicenseType(LicenseType.Trial, firstName, lastName, eMail, hardwareId, key);
        }

        public override int GetVersion(Stream stream)
        {
            return m_Key.GetVersion(stream);
        }

        public override int GetVersion(string fileName)
        {
            return m_Key.GetVersion(fileName);
        }

        internal JaldeViaKeyBase Key { get { return m_Key; } }
    }
}
