using JaldeVia.ImageAcquisition;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// What the scan and customer management add-ins use of the kernel.
    /// </summary>
    public partial interface IFeetScanApplicationAddInHost
    {
        /// <summary>
        /// Gets the mode, which decides the add-ins shown.
        /// </summary>
        ApplicationMode Mode { get; }

        /// <summary>
        /// Gets whether only the customers visible in privacy mode are shown.
        /// </summary>
        bool PrivacyModeEnabled { get; }

        /// <summary>
        /// Gets the number of scanners set (0, 1 or 2).
        /// </summary>
        int ScannerDriverCount { get; }

        /// <summary>
        /// Gets the settings that cut the feet out of a scan.
        /// </summary>
        FsImageFilterSettings ImageFilterSettings { get; }

        /// <summary>
        /// Gets the scanner when one is set.
        /// </summary>
        void GetScannerDriver(out ScannerDriverInfo driver);

        /// <summary>
        /// Gets the scanners of the left and the right foot when two are set.
        /// </summary>
        void GetScannerDriver(out ScannerDriverInfo driver1, out ScannerDriverInfo driver2);
    }
}
