using System.Windows;
using JaldeVia.FsApplicationCore;

namespace JaldeVia
{
    /// <summary>
    /// Extension methods for windows.
    /// </summary>
    public static class WindowExtensions
    {
        #region Public Methods

        /// <summary>
        /// Makes the owner, or the main window, the owner of the window; see
        /// <see cref="WpfHelper.SetOwnerOrMainWindow"/>.
        /// </summary>
        public static void SetOwnerOrMainWindow(this Window window, Window owner, bool centerOwner)
        {
            WpfHelper.SetOwnerOrMainWindow(window, owner, centerOwner);
        }

        #endregion
    }
}
