using System.Windows;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// System values that WPF's SystemParameters gives wrong: its resize border leaves out the
    /// padded border that Windows adds since Vista.
    /// </summary>
    public static class SystemParametersFix
    {
        #region Public Properties

        /// <summary>
        /// Gets the sizing border of a resizable window, padded border included, in device
        /// independent units.
        /// </summary>
        public static Thickness WindowResizeBorderThickness
        {
            get
            {
                double scaleX = SystemParameters.PrimaryScreenWidth / NativeMethods.GetScreenWidth();
                double scaleY = SystemParameters.PrimaryScreenHeight / NativeMethods.GetScreenHeight();
                double width = NativeMethods.GetResizeBorderWidth() * scaleX;
                double height = NativeMethods.GetResizeBorderHeight() * scaleY;

                return new Thickness(width, height, width, height);
            }
        }

        #endregion
    }
}
