// Stand-in for the scanner driver (TWAIN/WIA), which can't run here: the settings a scan is
// made with. The stand-in scan draws its image at this resolution, rotation and mirroring.

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// The scanner settings every scan is made with.
    /// </summary>
    public static class GlobalScannerSettings
    {
        /// <summary>Gets or sets the resolution in dpi.</summary>
        public static int Resolution { get; set; } = 200;

        /// <summary>Gets or sets the scanner's brightness (-100 to 100).</summary>
        public static int Brightness { get; set; }

        /// <summary>Gets or sets the scanner's contrast (-100 to 100).</summary>
        public static int Contrast { get; set; }

        /// <summary>Gets or sets whether the scan is turned by 180 degrees.</summary>
        public static bool RotateImage180Deg { get; set; }

        /// <summary>Gets or sets whether the scan is mirrored left to right.</summary>
        public static bool MirrorImage { get; set; }
    }
}
