// Stand-in for the scanner driver (TWAIN/WIA), which can't run here: the TWAIN source list.
// It lists one test scanner, whose scans TestScanImage draws.
using System.Collections.Generic;

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// Lists the TWAIN scanners.
    /// </summary>
    public static class TWAINHelper
    {
        /// <summary>
        /// The test scanner.
        /// </summary>
        internal static readonly ScannerDriverInfo TestScanner = new ScannerDriverInfo("TWAIN", "FootSteps-TestScanner", "FootSteps test scanner A3");

        /// <summary>
        /// Lists the TWAIN scanners and adds a line for each one found to <paramref name="discoveredScanners"/>.
        /// </summary>
        public static IEnumerable<ScannerDriverInfo> GetScanners(List<string> discoveredScanners)
        {
            discoveredScanners.Add("TWAIN scanner found: " + TestScanner.Name + " (test scanner: draws a scan of two feet)");
            return new List<ScannerDriverInfo>() { TestScanner };
        }
    }
}
