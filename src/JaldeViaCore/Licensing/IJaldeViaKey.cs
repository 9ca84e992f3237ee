namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A program's licence key as the licence dialog uses it: the key is bound to the licence
    /// holder's first name, last name and e-mail and to the hardware id of the machine.
    /// </summary>
    public interface IJaldeViaKey
    {
        /// <summary>
        /// Gets the id of this machine.
        /// </summary>
        string GetHardwareId();

        /// <summary>
        /// Reads a licence file.
        /// </summary>
        void LoadFromFile(string fileName, out string firstName, out string lastName, out string eMail, out string hardwareId, out string key);

        /// <summary>
        /// Writes a licence file.
        /// </summary>
        void SaveToFile(string fileName, string firstName, string lastName, string eMail, string hardwareId, string key);

        /// <summary>
        /// Tells whether the key belongs to the other fields.
        /// </summary>
        bool IsValidKey(string firstName, string lastName, string eMail, string hardwareId, string key, out string reason);

        /// <summary>
        /// Tells whether the key belongs to the other fields and has not expired.
        /// </summary>
        bool IsStillValid(string firstName, string lastName, string eMail, string hardwareId, string key);

        /// <summary>
        /// Tells whether the key belongs to the other fields and grants the given licence type.
        /// </summary>
        bool IsLicenseType(LicenseType type, string firstName, string lastName, string eMail, string hardwareId, string key);

        /// <summary>
        /// Gets the days from today to the key's expiry date, below zero once it has passed.
        /// </summary>
        int DaysLeft(string firstName, string lastName, string eMail, string hardwareId, string key);
    }
}
