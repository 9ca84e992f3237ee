using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

using Microsoft.Win32;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Makes and checks a program's licence keys and reads and writes its licence files.
    /// A key carries the licence type and the expiry date, followed by a keyed hash (HMAC-SHA256
    /// with the program's secret) over these two and the first name, last name, e-mail and hardware
    /// id, so that no field can change without the key failing. It is written in Base32, in groups
    /// of four characters (XXXX-XXXX-XXXX-XXXX-XXXX-XXXX).
    /// </summary>
    public abstract class JaldeViaKeyBase
    {
        #region Fields

        /// <summary>
        /// Format version of the licence files written here.
        /// </summary>
        internal const int CurrentFileVersion = 1;

        private const string Base32Digits = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        /// <summary>
        /// Licence type (1 byte) and expiry day (2 bytes) at the start of a key.
        /// </summary>
        private const int HeaderLength = 3;
        private const int HashLength = 12;

        /// <summary>
        /// Day 0 of the expiry day a key carries.
        /// </summary>
        private static readonly DateTime m_FirstDay = new DateTime(2000, 1, 1);

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program's secret for the keyed hash.
        /// </summary>
        protected abstract byte[] Secret { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the id of this machine: a hash of the operating system's machine id, the machine
        /// name and the processor architecture, as four groups of four hex digits.
        /// </summary>
        public string GetHardwareId()
        {
            string facts = String.Join("|", ReadMachineId(), Environment.MachineName, RuntimeInformation.OSArchitecture);
            string hex = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(facts)), 0, 8);

            return String.Join("-", hex.Substring(0, 4), hex.Substring(4, 4), hex.Substring(8, 4), hex.Substring(12, 4));
        }

        /// <summary>
        /// Makes a time-limited key (<see cref="LicenseType.Trial"/>) bound to the given fields.
        /// Keys of a full licence come from the maker only.
        /// </summary>
        /// <param name="expirationDate">The expiry date in the invariant culture's format; the time
        /// of day is dropped.</param>
        public string Generate(string firstName, string lastName, string eMail, string hardwareId, string expirationDate)
        {
            DateTime expiry = DateTime.Parse(expirationDate, CultureInfo.InvariantCulture).Date;
            int day = (expiry - m_FirstDay).Days;

            if (day < 0 || day > UInt16.MaxValue)
            {
                throw new ArgumentOutOfRangeException("expirationDate");
            }

            byte[] data = new byte[HeaderLength + HashLength];

            data[0] = (byte)LicenseType.Trial;
            data[1] = (byte)(day >> 8);
            data[2] = (byte)day;
            Array.Copy(this.ComputeHash(data, firstName, lastName, eMail, hardwareId), 0, data, HeaderLength, HashLength);

            return Encode(data);
        }

        /// <summary>
        /// Tells whether the key belongs to the other fields; the hardware id is compared ignoring
        /// case. The expiry date is not checked here.
        /// </summary>
        /// <param name="reason">Receives why the key fails; null when it is valid.</param>
        public bool IsValidKey(string firstName, string lastName, string eMail, string hardwareId, string key, out string reason)
        {
            LicenseType type;
            DateTime expiry;

            return this.CheckKey(firstName, lastName, eMail, hardwareId, key, out type, out expiry, out reason);
        }

        /// <summary>
        /// Tells whether the key belongs to the other fields and, unless it is a full licence, has
        /// not expired.
        /// </summary>
        public bool IsStillValid(string firstName, string lastName, string eMail, string hardwareId, string key)
        {
            LicenseType type;
            DateTime expiry;
            string reason;

            return this.CheckKey(firstName, lastName, eMail, hardwareId, key, out type, out expiry, out reason)
                && (type == LicenseType.Full || expiry >= DateTime.UtcNow.Date);
        }

        /// <summary>
        /// Tells whether the key belongs to the other fields and grants the given licence type.
        /// </summary>
        public bool IsLicenseType(LicenseType type, string firstName, string lastName, string eMail, string hardwareId, string key)
        {
            LicenseType keyType;
            DateTime expiry;
            string reason;

            return this.CheckKey(firstName, lastName, eMail, hardwareId, key, out keyType, out expiry, out reason) && keyType == type;
        }

        /// <summary>
        /// Gets the days from today (UTC) to the key's expiry date; below zero once it has passed,
        /// <see cref="Int32.MaxValue"/> for a full licence, which does not expire. Throws when the
        /// key does not belong to the other fields.
        /// </summary>
        public int DaysLeft(string firstName, string lastName, string eMail, string hardwareId, string key)
        {
            LicenseType type;
            DateTime expiry;
            string reason;

            if (!this.CheckKey(firstName, lastName, eMail, hardwareId, key, out type, out expiry, out reason))
            {
                throw new InvalidDataException(reason);
            }
            return type == LicenseType.Full ? Int32.MaxValue : (expiry - DateTime.UtcNow.Date).Days;
        }

        /// <summary>
        /// Writes a licence file (XML, with its format version); an existing file is replaced and a
        /// missing folder is made.
        /// </summary>
        public void SaveToFile(string fileName, string firstName, string lastName, string eMail, string hardwareId, string key)
        {
            XDocument document = new XDocument(
                new XElement("License",
                    new XAttribute("Version", CurrentFileVersion),
                    new XElement("FirstName", firstName),
                    new XElement("LastName", lastName),
                    new XElement("EMail", eMail),
                    new XElement("HardwareId", hardwareId),
                    new XElement("Key", key)));

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            document.Save(fileName);
        }

        /// <summary>
        /// Reads a licence file.
        /// </summary>
        public void LoadFromFile(string fileName, out string firstName, out string lastName, out string eMail, out string hardwareId, out string key)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                this.LoadFromStream(stream, out firstName, out lastName, out eMail, out hardwareId, out key);
            }
        }

        /// <summary>
        /// Reads a licence file from a stream. Throws when the stream holds no licence file or one
        /// of a newer format version.
        /// </summary>
        public void LoadFromStream(Stream stream, out string firstName, out string lastName, out string eMail, out string hardwareId, out string key)
        {
            XElement root = XDocument.Load(stream).Root;

            if (ReadVersion(root) > CurrentFileVersion)
            {
                throw new InvalidDataException("The licence file is of a newer version.");
            }

            firstName = (string)root.Element("FirstName");
            lastName = (string)root.Element("LastName");
            eMail = (string)root.Element("EMail");
            hardwareId = (string)root.Element("HardwareId");
            key = (string)root.Element("Key");
        }

        /// <summary>
        /// Gets the format version of a licence file in a stream.
        /// </summary>
        public int GetVersion(Stream stream)
        {
            return ReadVersion(XDocument.Load(stream).Root);
        }

        /// <summary>
        /// Gets the format version of a licence file.
        /// </summary>
        public int GetVersion(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                return this.GetVersion(stream);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Decodes the key and checks its hash against the fields.
        /// </summary>
        private bool CheckKey(string firstName, string lastName, string eMail, string hardwareId, string key, out LicenseType type, out DateTime expiry, out string reason)
        {
            byte[] data = Decode(key);

            type = LicenseType.Trial;
            expiry = m_FirstDay;
            if (data == null || data.Length != HeaderLength + HashLength)
            {
                reason = "The licence key is not well-formed.";
                return false;
            }
            if (!CryptographicOperations.FixedTimeEquals(this.ComputeHash(data, firstName, lastName, eMail, hardwareId).AsSpan(0, HashLength), data.AsSpan(HeaderLength)))
            {
                reason = "The licence key does not belong to this name, e-mail and hardware id.";
                return false;
            }

            type = (LicenseType)data[0];
            expiry = m_FirstDay.AddDays((data[1] << 8) | data[2]);
            reason = null;
            return true;
        }

        /// <summary>
        /// The keyed hash over the key's header and the fields it is bound to.
        /// </summary>
        private byte[] ComputeHash(byte[] data, string firstName, string lastName, string eMail, string hardwareId)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                // Each string is written with its length, so no two field lists give the same bytes.
                writer.Write(data, 0, HeaderLength);
                writer.Write(firstName ?? String.Empty);
                writer.Write(lastName ?? String.Empty);
                writer.Write(eMail ?? String.Empty);
                writer.Write((hardwareId ?? String.Empty).ToUpperInvariant());
                writer.Flush();

                return HMACSHA256.HashData(this.Secret, stream.ToArray());
            }
        }

        private static string Encode(byte[] data)
        {
            StringBuilder text = new StringBuilder();
            int bits = 0, value = 0;

            foreach (byte b in data)
            {
                value = (value << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    if (text.Length % 5 == 4) text.Append('-');
                    text.Append(Base32Digits[(value >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Decodes a key, ignoring dashes, white space and case; null when it holds another
        /// character or bits left over.
        /// </summary>
        private static byte[] Decode(string key)
        {
            if (String.IsNullOrEmpty(key)) return null;

            MemoryStream data = new MemoryStream();
            int bits = 0, value = 0;

            foreach (char c in key.ToUpperInvariant())
            {
                if (c == '-' || Char.IsWhiteSpace(c)) continue;

                int digit = Base32Digits.IndexOf(c);

                if (digit < 0) return null;
                value = (value << 5) | digit;
                bits += 5;
                if (bits >= 8)
                {
                    data.WriteByte((byte)(value >> (bits - 8)));
                    bits -= 8;
                }
            }
            return bits == 0 ? data.ToArray() : null;
        }

        /// <summary>
        /// Reads the format version from a licence file's root element.
        /// </summary>
        private static int ReadVersion(XElement root)
        {
            if (root == null || root.Name != "License" || root.Attribute("Version") == null)
            {
                throw new InvalidDataException("This is not a licence file.");
            }
            return (int)root.Attribute("Version");
        }

        /// <summary>
        /// The operating system's id of this installation.
        /// </summary>
        private static string ReadMachineId()
        {
            if (OperatingSystem.IsWindows())
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    return key == null ? String.Empty : Convert.ToString(key.GetValue("MachineGuid"));
                }
            }
            return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : String.Empty;
        }

        #endregion
    }
}
