using System;
using System.Windows;
using System.Windows.Interop;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Helpers for the program's WPF windows.
    /// </summary>
    public static class WpfHelper
    {
        #region Public Methods

        /// <summary>
        /// Makes the owner, or the program's main window when there is none, the owner of the
        /// window, so that it stays above it. A window that is not shown yet, or the window itself,
        /// cannot own it; the window then has no owner.
        /// </summary>
        /// <param name="window">The window to give an owner.</param>
        /// <param name="owner">The owner, or null for the main window.</param>
        /// <param name="centerOwner">Whether the window opens in the middle of its owner.</param>
        public static void SetOwnerOrMainWindow(Window window, Window owner = null, bool centerOwner = false)
        {
            if (owner == null)
            {
                owner = Application.Current.MainWindow;
            }
            if (owner != null && owner != window && new WindowInteropHelper(owner).Handle != IntPtr.Zero)
            {
                window.Owner = owner;
                if (centerOwner)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
            else if (centerOwner)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// Gets Visible for true and Collapsed for false.
        /// </summary>
        public static Visibility GetVisibility(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
