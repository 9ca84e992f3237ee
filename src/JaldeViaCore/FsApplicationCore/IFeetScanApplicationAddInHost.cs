using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// What an add-in may use of the kernel that made it.
    /// </summary>
    public partial interface IFeetScanApplicationAddInHost
    {
        /// <summary>
        /// Gets the program's main window.
        /// </summary>
        IFeetScanApplicationUI UserInterface { get; }

        /// <summary>
        /// Gets the current customer; may be null.
        /// </summary>
        Customer Customer { get; }

        /// <summary>
        /// Makes the customer the current one and hands it to the active add-in.
        /// </summary>
        void SetCustomer(Customer customer);

        /// <summary>
        /// Gets the add-in with the name; null when there is none.
        /// </summary>
        IFeetScanApplicationAddIn GetAddIn(string name);

        /// <summary>
        /// Shows a message box with the program name as caption.
        /// </summary>
        DlgResult ShowMessageBox(string text, MsgBoxButtons buttons, MsgBoxIcon icon);

        /// <summary>
        /// Shows that the user has to wait; calls nest.
        /// </summary>
        void BeginWait();

        /// <summary>
        /// Ends a <see cref="BeginWait"/>.
        /// </summary>
        void EndWait();
    }
}
