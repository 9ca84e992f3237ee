using System;
using System.Windows;
using System.Windows.Interop;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Helpers for the native side of WPF windows.
    /// </summary>
    public static class WindowHelper
    {
        #region Public Methods

        /// <summary>
        /// Gets the native handle of the window, made when the window has none yet.
        /// </summary>
        public static IntPtr GetWindowHandle(Window window)
        {
            return new WindowInteropHelper(window).EnsureHandle();
        }

        #endregion
    }
}
