// Stand-in for the scanner driver (TWAIN/WIA), which can't run here: two scanners, one under
// each foot. Scan draws each foot's scan (TestScanImage) instead of reading it from a device.
using System;
using System.Drawing;
using JaldeVia.FsApplicationCore;

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// Two scanners, one under each foot; the two scans, joined right scan first, make a scan of
    /// both feet.
    /// </summary>
    public class DualScannerDevice
    {
        #region Members

        private ScannerDriverInfo m_DriverLeft;
        private ScannerDriverInfo m_DriverRight;

        #endregion

        #region Constructors

        public DualScannerDevice(ScannerDriverInfo left, ScannerDriverInfo right)
        {
            m_DriverLeft = left;
            m_DriverRight = right;
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the file the left foot's scan is written to.</summary>
        public string FileNameLeft { get; set; }

        /// <summary>Gets or sets the file the right foot's scan is written to.</summary>
        public string FileNameRight { get; set; }

        /// <summary>
        /// Gets the filter settings that key out these scanners' background.
        /// </summary>
        public FsImageFilterSettings ImageExtractionSettings
        {
            get { return FsImageFilterSettings.Default; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Scans each foot at <see cref="GlobalScannerSettings"/> and writes the scans to
        /// <see cref="FileNameLeft"/> and <see cref="FileNameRight"/>.
        /// </summary>
        /// <param name="log">Receives the scan's log lines.</param>
        public void Scan(Action<string> log)
        {
            TestScanImage.CheckDriver(m_DriverLeft);
            TestScanImage.CheckDriver(m_DriverRight);
            log(string.Format("Scanning with {0} and {1} at {2} dpi to {3} and {4}", m_DriverLeft, m_DriverRight, GlobalScannerSettings.Resolution, FileNameLeft, FileNameRight));
            using (Bitmap scan = TestScanImage.Draw(Side.Left))
            {
                scan.Save(FileNameLeft, GdiHelpers.GetImageFormat(FileNameLeft));
            }
            using (Bitmap scan = TestScanImage.Draw(Side.Right))
            {
                scan.Save(FileNameRight, GdiHelpers.GetImageFormat(FileNameRight));
            }
        }

        #endregion
    }
}
