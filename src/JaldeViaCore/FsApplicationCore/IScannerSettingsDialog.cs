using System;

using JaldeVia.ImageAcquisition;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The scanner settings dialog. It edits the settings of the kernel it is given.
    /// </summary>
    public interface IScannerSettingsDialog : IFeetScanApplicationDialog
    {
        /// <summary>
        /// Sets the kernel whose settings the dialog shows and saves; set it before showing.
        /// </summary>
        FeetScanApplication CoreApp { set; }

        /// <summary>
        /// Gets or sets the image filter settings the dialog shows.
        /// </summary>
        FsImageFilterSettings ImageFilterSettings { get; set; }
    }
}
