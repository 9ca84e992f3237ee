namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The program settings dialog (store, directories, export and program settings). It edits
    /// the settings of the kernel it is given.
    /// </summary>
    public interface IProgramSettingsDialog : IFeetScanApplicationDialog
    {
        /// <summary>
        /// Sets the kernel whose settings the dialog shows and saves; set it before showing.
        /// </summary>
        FeetScanApplication CoreApp { set; }
    }
}
