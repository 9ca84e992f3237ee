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
    }
}
