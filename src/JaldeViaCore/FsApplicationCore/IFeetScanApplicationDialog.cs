namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A modal dialog of the program that the kernel shows.
    /// </summary>
    public interface IFeetScanApplicationDialog
    {
        /// <summary>
        /// Shows the dialog and waits until it is closed.
        /// </summary>
        DlgResult ShowDialog();
    }
}
