// Stand-in for the scanner driver (TWAIN/WIA), which can't run here: one A3 scanner that scans
// both feet at once. Scan draws the scan (TestScanImage) instead of reading it from a device.
using System;
using System.Drawing;
using JaldeVia.FsApplicationCore;

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// One scanner that scans both feet on one A3 page.
    /// </summary>
    public class SingleScannerDevice
    {
        #region Members

        private ScannerDriverInfo m_Driver;

        #endregion

        #region Constructors

        public SingleScannerDevice(ScannerDriverInfo driver)
        {
            m_Driver = driver;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the file the scan is written to (its extension names the format).
        /// </summary>
        public string FileName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Scans both feet at <see cref="GlobalScannerSettings"/> and writes the scan to <see cref="FileName"/>.
        /// </summary>
        /// <param name="log">Receives the scan's log lines.</param>
        public void Scan(Action<string> log)
        {
            TestScanImage.CheckDriver(m_Driver);
            log(string.Format("Scanning with {0} at {1} dpi to {2}", m_Driver, GlobalScannerSettings.Resolution, FileName));
            using (Bitmap scan = TestScanImage.Draw(Side.Right, Side.Left))
            {
                scan.Save(FileName, GdiHelpers.GetImageFormat(FileName));
            }
        }

        #endregion
    }
}
