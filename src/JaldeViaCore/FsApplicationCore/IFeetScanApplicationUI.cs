using System.Collections.Generic;

using JaldeVia.FsApplicationCore.AddIns;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The program's main window as the kernel (<see cref="FeetScanApplication"/>) sees it: the
    /// kernel shows its add-ins, messages, waits and dialogs through it.
    /// </summary>
    public interface IFeetScanApplicationUI
    {
        #region IFeetScanApplication Members

        /// <summary>
        /// Shows a text in the window title; null or empty shows the program name alone.
        /// </summary>
        void SetWindowTitle(string windowTitle);

        /// <summary>
        /// Shows the window full screen, with or without protected mode.
        /// </summary>
        void EnterFullscreenMode(bool enableProtectedMode);

        /// <summary>
        /// Gets whether the window is shown full screen.
        /// </summary>
        bool IsFullscreenWindow { get; }

        /// <summary>
        /// Places the window.
        /// </summary>
        void SetWindowPos(int left, int top, int width, int height, WndState state);

        /// <summary>
        /// Gets the window's place.
        /// </summary>
        void GetWindowPos(out int left, out int top, out int width, out int height, out WndState state);

        /// <summary>
        /// Shows the add-in's view as the active tab.
        /// </summary>
        void ActivateAddInUserInterface(IFeetScanApplicationAddIn addIn);

        /// <summary>
        /// Hides the view of the active add-in.
        /// </summary>
        void DeactivateAddInUserInterface(IFeetScanApplicationAddIn addIn);

        /// <summary>
        /// Adds menu items for the menu actions.
        /// </summary>
        void AddMenuItems(IEnumerable<MenuAction> menuActions);

        /// <summary>
        /// Removes every menu item added through <see cref="AddMenuItems"/>.
        /// </summary>
        void RemoveMenuItems();

        /// <summary>
        /// Shows that the user has to wait; calls nest.
        /// </summary>
        void BeginWait();

        /// <summary>
        /// Ends a <see cref="BeginWait"/>.
        /// </summary>
        void EndWait();

        /// <summary>
        /// Shows the about dialog.
        /// </summary>
        void ShowAboutDialog();

        /// <summary>
        /// Shows an RTF help page at a screen position.
        /// </summary>
        void ShowHelpWindow(int screenX, int screenY, string path);

        /// <summary>
        /// Plays a media file.
        /// </summary>
        void PlayMedia(string fileName);

        /// <summary>
        /// Closes the window, which ends the program.
        /// </summary>
        void CloseUserInterface();

        /// <summary>
        /// Shows a message box with the program name as caption.
        /// </summary>
        DlgResult ShowMessageBox(string text, MsgBoxButtons buttons, MsgBoxIcon icon);

        /// <summary>
        /// Makes the licence dialog.
        /// </summary>
        ILicenseDialog GetLicenseDialog();

        /// <summary>
        /// Makes the dialog that edits a customer.
        /// </summary>
        ICustomerDialog GetCustomerDialog();

        /// <summary>
        /// Makes the dialog that asks the foot type and shoe size when there is no scan.
        /// </summary>
        ISelectFeetDialog GetSelectFeetDialog();

        /// <summary>
        /// Makes the scanner settings dialog.
        /// </summary>
        IScannerSettingsDialog GetScannerSettingsDialog();

        /// <summary>
        /// Makes the program settings dialog.
        /// </summary>
        IProgramSettingsDialog GetDatabaseSettingsDialog();

        #endregion
    }
}
