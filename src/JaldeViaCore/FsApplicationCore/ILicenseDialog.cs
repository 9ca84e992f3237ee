namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The dialog that shows and takes the licence.
    /// </summary>
    public interface ILicenseDialog : IFeetScanApplicationDialog
    {
        #region ILicenseDialog Member

        /// <summary>
        /// Shows the licence of a licence file.
        /// </summary>
        void LoadLicense(string fileName);

        /// <summary>
        /// Writes the licence entered, when it is valid, to a licence file.
        /// </summary>
        void SaveLicense(string fileName);

        #endregion
    }
}
