// Stand-in for the scanner driver (TWAIN/WIA), which can't run here: the WIA device list.
// The test scanner is a TWAIN source, so the stand-in lists no WIA device.
using System.Collections.Generic;

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// Lists the WIA scanners.
    /// </summary>
    public static class WIAHelper
    {
        /// <summary>
        /// Lists the WIA scanners.
        /// </summary>
        public static IEnumerable<ScannerDriverInfo> GetScanners()
        {
            return new List<ScannerDriverInfo>();
        }
    }
}
