using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using JaldeVia;
using JaldeVia.FootSteps;
using JaldeVia.FsApplicationCore;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The licence key and file through <see cref="FootStepsKey"/>, and the licence gate and
    /// licence server check through <see cref="FootStepsCoreApplication"/>, with test doubles for
    /// the window and the licence dialog. Each test has its own settings folders in the temporary
    /// folder.
    /// </summary>
    [Collection("Global")]
    public class LicenseTests : IClassFixture<VendorServerFixture>, IDisposable
    {
        private const string Trial = "Trial License";

        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "LicenseTests_" + Guid.NewGuid().ToString("N"));
        private readonly FootStepsKey m_Key = new FootStepsKey();
        private readonly VendorServerFixture m_Server;
        private readonly string m_HardwareId;

        public LicenseTests(VendorServerFixture server)
        {
            m_Server = server;
            m_HardwareId = m_Key.GetHardwareId();
            Global.LocalSettingsDirectory = Path.Combine(m_Folder, "Local");
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Data");
            Global.DataDirectory = Path.Combine(m_Folder, "Data");
        }

        public void Dispose()
        {
            if (Directory.Exists(m_Folder))
            {
                Directory.Delete(m_Folder, true);
            }
        }

        /// <summary>
        /// Makes a key the way FootStepsCoreApplication.CreateTrialLicense does, expiring the given
        /// days after today's UTC date.
        /// </summary>
        private static string Generate(FootStepsKey key, string firstName, string lastName, string eMail, string hardwareId, int days)
        {
            DateTime expirationDate = DateTime.UtcNow;

            expirationDate = new DateTime(expirationDate.Year, expirationDate.Month, expirationDate.Day);
            expirationDate = expirationDate.AddDays(days);
            return key.Generate(firstName, lastName, eMail, hardwareId, String.Format(CultureInfo.InvariantCulture, "{0}", expirationDate));
        }

        /// <summary>
        /// The trial is given once on a machine: a start after the licence file was deleted opens
        /// the licence dialog and ends the program while there is no valid licence.
        /// </summary>
        [Fact]
        public void OnlyTheFirstStartMakesThirtyDayTrial()
        {
            FootStepsCoreApplication kernel = new FootStepsCoreApplication(new LicenseUserInterface());
            string firstName, lastName, eMail, hardwareId, key;

            kernel.ProcessHeartbeat();

            kernel.LoadLicenseFromFile(Global.GetLicenseFilePath(), out firstName, out lastName, out eMail, out hardwareId, out key);
            Assert.Equal(30, kernel.CheckLicenseDaysLeft());
            Assert.True(kernel.IsTrialLicense(firstName, lastName, eMail, hardwareId, key));
            Assert.False(kernel.IsFullLicense(firstName, lastName, eMail, hardwareId, key));

            LicenseUserInterface userInterface = new LicenseUserInterface();
            File.Delete(Global.GetLicenseFilePath());

            Assert.IsType<Exception>(Record.Exception(() => new FootStepsCoreApplication(userInterface).ProcessHeartbeat()));
            Assert.Equal(new[] { "ShowDialog" }, userInterface.Dialog.Calls);
            Assert.False(File.Exists(Global.GetLicenseFilePath()));
        }

        /// <summary>
        /// An expired licence or one of another machine opens the licence dialog; the program goes
        /// on only when the user saves a valid licence there.
        /// </summary>
        [Theory]
        [InlineData(-1, null, DlgResult.Cancel)]
        [InlineData(30, "0000-0000-0000-0000", DlgResult.Cancel)]
        [InlineData(-1, null, DlgResult.OK)]
        public void HeartbeatOpensTheDialogAndQuitsWhileTheLicenseStaysInvalid(int days, string hardwareId, DlgResult answer)
        {
            LicenseUserInterface userInterface = new LicenseUserInterface();
            FootStepsCoreApplication kernel = new FootStepsCoreApplication(userInterface);

            hardwareId = hardwareId ?? m_HardwareId;
            m_Key.SaveToFile(Global.GetLicenseFilePath(), "Anna", "Berg", "anna@berg.example", hardwareId,
                Generate(m_Key, "Anna", "Berg", "anna@berg.example", hardwareId, days));
            userInterface.Dialog.Result = answer;

            Exception ex = Record.Exception(() => kernel.ProcessHeartbeat());

            if (answer == DlgResult.OK)
            {
                Assert.Null(ex);
            }
            else
            {
                Assert.IsType<Exception>(ex);
            }
            Assert.Equal(answer == DlgResult.OK ? new[] { "LoadLicense", "ShowDialog", "SaveLicense" } : new[] { "LoadLicense", "ShowDialog" }, userInterface.Dialog.Calls);
        }

        /// <summary>
        /// Field 4 is the expiry: the key's fourth character holds bits of the expiry day only.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void KeyFailsWhenAFieldChanges(int field)
        {
            string[] fields = { "Anna", "Berg", "anna@berg.example", m_HardwareId };
            string key = Generate(m_Key, fields[0], fields[1], fields[2], fields[3], 30);
            string reason;

            Assert.True(m_Key.IsValidKey(fields[0], fields[1], fields[2], fields[3], key, out reason));
            if (field < 4)
            {
                fields[field] += "x";
            }
            else
            {
                key = key.Substring(0, 3) + (key[3] == 'A' ? 'B' : 'A') + key.Substring(4);
            }

            Assert.False(m_Key.IsValidKey(fields[0], fields[1], fields[2], fields[3], key, out reason));
            Assert.False(m_Key.IsStillValid(fields[0], fields[1], fields[2], fields[3], key));
            Assert.Throws<InvalidDataException>(() => m_Key.DaysLeft(fields[0], fields[1], fields[2], fields[3], key));
        }

        [Fact]
        public void ExpiredKeyHasDaysBelowZero()
        {
            string key = Generate(m_Key, Trial, Trial, Trial, m_HardwareId, -1);
            string reason;

            Assert.True(m_Key.IsValidKey(Trial, Trial, Trial, m_HardwareId, key, out reason));
            Assert.Equal(-1, m_Key.DaysLeft(Trial, Trial, Trial, m_HardwareId, key));
            Assert.False(m_Key.IsStillValid(Trial, Trial, Trial, m_HardwareId, key));
        }

        [Fact]
        public void LicenseFileKeepsEveryFieldAndItsVersion()
        {
            string fileName = Path.Combine(m_Folder, "license");
            string key = Generate(m_Key, "Anna", "Berg", "anna@berg.example", m_HardwareId, 30);
            string firstName, lastName, eMail, hardwareId, loadedKey;

            m_Key.SaveToFile(fileName, "Anna", "Berg", "anna@berg.example", m_HardwareId, key);
            m_Key.LoadFromFile(fileName, out firstName, out lastName, out eMail, out hardwareId, out loadedKey);

            Assert.Equal(new[] { "Anna", "Berg", "anna@berg.example", m_HardwareId, key }, new[] { firstName, lastName, eMail, hardwareId, loadedKey });
            Assert.Equal(JaldeViaKeyBase.CurrentFileVersion, m_Key.GetVersion(fileName));
        }

        /// <summary>
        /// VendorServer refuses every licence; on a port where nothing listens there is no answer.
        /// </summary>
        [Theory]
        [InlineData(true, typeof(Exception))]
        [InlineData(false, typeof(HttpRequestException))]
        public void ContactLicenseServerThrowsOnRefusalOrNoAnswer(bool serverRuns, Type expected)
        {
            FootStepsCoreApplication kernel = new FootStepsCoreApplication(new LicenseUserInterface());
            int port = serverRuns ? m_Server.Port : VendorServerFixture.FreePort();

            Global.SaveGlobalConfigSetting("LicenseServerUrl", "http://127.0.0.1:" + port + "/license");
            kernel.CreateTrialLicense();

            Assert.IsType(expected, Record.Exception(() => kernel.ContactLicenseServer()));
        }

        /// <summary>
        /// The window, with a licence dialog double.
        /// </summary>
        private sealed class LicenseUserInterface : TestUserInterface, IFeetScanApplicationUI
        {
            public LicenseDialogDouble Dialog { get; } = new LicenseDialogDouble();

            public new ILicenseDialog GetLicenseDialog() => this.Dialog;
        }

        /// <summary>
        /// The licence dialog, whose user answers with <see cref="Result"/> and, on OK, has entered
        /// a valid licence of this machine.
        /// </summary>
        private sealed class LicenseDialogDouble : ILicenseDialog
        {
            private readonly FootStepsKey m_Key = new FootStepsKey();

            public DlgResult Result { get; set; } = DlgResult.Cancel;
            public List<string> Calls { get; } = new List<string>();

            public void LoadLicense(string fileName) => Calls.Add("LoadLicense");

            public DlgResult ShowDialog()
            {
                Calls.Add("ShowDialog");
                return Result;
            }

            public void SaveLicense(string fileName)
            {
                string hardwareId = m_Key.GetHardwareId();

                Calls.Add("SaveLicense");
                m_Key.SaveToFile(fileName, "Anna", "Berg", "anna@berg.example", hardwareId, Generate(m_Key, "Anna", "Berg", "anna@berg.example", hardwareId, 365));
            }
        }
    }
}
