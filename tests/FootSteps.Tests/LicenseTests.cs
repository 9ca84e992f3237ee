using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using JaldeVia;
using JaldeVia.FsApplicationCore;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The licence key and file through <see cref="FootStepsKey"/>, as FootStepsCoreApplication
    /// uses it, and the licence server request that FeetScanApplication.ContactLicenseServer makes.
    /// </summary>
    public class LicenseTests : IClassFixture<VendorServerFixture>
    {
        private const string Trial = "Trial License";

        private readonly FootStepsKey m_Key = new FootStepsKey();
        private readonly VendorServerFixture m_Server;
        private readonly string m_HardwareId;

        public LicenseTests(VendorServerFixture server)
        {
            m_Server = server;
            m_HardwareId = m_Key.GetHardwareId();
        }

        /// <summary>
        /// Makes a key the way FootStepsCoreApplication.CreateTrialLicense does, expiring the given
        /// days after today's UTC date.
        /// </summary>
        private string Generate(string firstName, string lastName, string eMail, string hardwareId, int days)
        {
            DateTime expirationDate = DateTime.UtcNow;

            expirationDate = new DateTime(expirationDate.Year, expirationDate.Month, expirationDate.Day);
            expirationDate = expirationDate.AddDays(days);
            return m_Key.Generate(firstName, lastName, eMail, hardwareId, String.Format(CultureInfo.InvariantCulture, "{0}", expirationDate));
        }

        [Fact]
        public void TrialHasThirtyDaysAndIsNoFullLicense()
        {
            string key = this.Generate(Trial, Trial, Trial, m_HardwareId, 30);

            Assert.Equal(30, m_Key.DaysLeft(Trial, Trial, Trial, m_HardwareId, key));
            Assert.True(m_Key.IsLicenseType(LicenseType.Trial, Trial, Trial, Trial, m_HardwareId, key));
            Assert.False(m_Key.IsLicenseType(LicenseType.Full, Trial, Trial, Trial, m_HardwareId, key));
            Assert.True(m_Key.IsStillValid(Trial, Trial, Trial, m_HardwareId, key));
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
            string key = this.Generate(fields[0], fields[1], fields[2], fields[3], 30);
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
            string key = this.Generate(Trial, Trial, Trial, m_HardwareId, -1);
            string reason;

            Assert.True(m_Key.IsValidKey(Trial, Trial, Trial, m_HardwareId, key, out reason));
            Assert.Equal(-1, m_Key.DaysLeft(Trial, Trial, Trial, m_HardwareId, key));
            Assert.False(m_Key.IsStillValid(Trial, Trial, Trial, m_HardwareId, key));
        }

        [Fact]
        public void LicenseFileKeepsEveryFieldAndItsVersion()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "LicenseTests_" + Guid.NewGuid().ToString("N"));
            string key = this.Generate("Anna", "Berg", "anna@berg.example", m_HardwareId, 30);
            string firstName, lastName, eMail, hardwareId, loadedKey;

            try
            {
                m_Key.SaveToFile(fileName, "Anna", "Berg", "anna@berg.example", m_HardwareId, key);
                m_Key.LoadFromFile(fileName, out firstName, out lastName, out eMail, out hardwareId, out loadedKey);

                Assert.Equal(new[] { "Anna", "Berg", "anna@berg.example", m_HardwareId, key }, new[] { firstName, lastName, eMail, hardwareId, loadedKey });
                Assert.Equal(JaldeViaKeyBase.CurrentFileVersion, m_Key.GetVersion(fileName));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void LicenseServerRefusalThrows()
        {
            string key = this.Generate(Trial, Trial, Trial, m_HardwareId, 30);

            Assert.Throws<Exception>(() => LicenseServer.Confirm(m_Server.BaseUrl + "/license", Trial, Trial, Trial, m_HardwareId, key));
        }

        [Fact]
        public void NoAnswerFromLicenseServerThrows()
        {
            string url = "http://127.0.0.1:" + VendorServerFixture.FreePort() + "/license";

            Assert.Throws<HttpRequestException>(() => LicenseServer.Confirm(url, Trial, Trial, Trial, m_HardwareId, "AAAA"));
        }
    }
}
