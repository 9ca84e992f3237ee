/*
 * Stands in for the window side of IFeetScanApplicationUI. Each window action only appends its
 * method name to Calls, message boxes return MessageBoxAnswer, and the window position and dialogs
 * come back as fixed values. Tests read Calls to see what the kernel did, for example
 * CloseUserInterface on quit.
 */
using System.Collections.Generic;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;

namespace FootSteps.Tests
{
    /// <summary>
    /// Stands in for the main window, which can't run here: records what the kernel calls and
    /// answers every message box with <see cref="MessageBoxAnswer"/>.
    /// </summary>
    public class TestUserInterface : IFeetScanApplicationUI
    {
        public List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// OK by default; a test sets Yes or No before the kernel asks, as the quit test does.
        /// </summary>
        public DlgResult MessageBoxAnswer { get; set; } = DlgResult.OK;

        public bool IsFullscreenWindow => false;

        public void SetWindowTitle(string windowTitle) => Calls.Add("SetWindowTitle");
        public void EnterFullscreenMode(bool enableProtectedMode) => Calls.Add("EnterFullscreenMode");
        public void SetWindowPos(int left, int top, int width, int height, WndState state) => Calls.Add("SetWindowPos");

        public void GetWindowPos(out int left, out int top, out int width, out int height, out WndState state)
        {
            left = top = 10;
            // The kernel saves these values on quit, and KernelTests checks the width 800 in the
            // local settings.
            width = height = 800;
            state = WndState.Normal;
        }

        public void ActivateAddInUserInterface(IFeetScanApplicationAddIn addIn) => Calls.Add("ActivateAddInUserInterface");
        public void DeactivateAddInUserInterface(IFeetScanApplicationAddIn addIn) => Calls.Add("DeactivateAddInUserInterface");
        public void AddMenuItems(IEnumerable<MenuAction> menuActions) => Calls.Add("AddMenuItems");
        public void RemoveMenuItems() => Calls.Add("RemoveMenuItems");
        public void BeginWait() => Calls.Add("BeginWait");
        public void EndWait() => Calls.Add("EndWait");
        public void ShowAboutDialog() => Calls.Add("ShowAboutDialog");
        public void ShowHelpWindow(int screenX, int screenY, string path) => Calls.Add("ShowHelpWindow");
        public void PlayMedia(string fileName) => Calls.Add("PlayMedia");
        public void CloseUserInterface() => Calls.Add("CloseUserInterface");

        public DlgResult ShowMessageBox(string text, MsgBoxButtons buttons, MsgBoxIcon icon)
        {
            Calls.Add("ShowMessageBox");
            return MessageBoxAnswer;
        }

        /// <summary>
        /// No dialogs exist here. LicenseTests derives from this class, names the interface again
        /// and hides this method with new, so through the interface the kernel gets its licence
        /// dialog double instead of null.
        /// </summary>
        public ILicenseDialog GetLicenseDialog() => null;
        public ICustomerDialog GetCustomerDialog() => null;
        public ISelectFeetDialog GetSelectFeetDialog() => null;
        public IScannerSettingsDialog GetScannerSettingsDialog() => null;
        public IProgramSettingsDialog GetDatabaseSettingsDialog() => null;
    }
}
