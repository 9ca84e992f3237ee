using System;
using System.Runtime.InteropServices;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The Windows functions the program calls.
    /// </summary>
    public static class NativeMethods
    {
        #region Constants

        /// <summary>
        /// The handle that posts a message to every top-level window.
        /// </summary>
        public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);

        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;
        private const int SM_CXSIZEFRAME = 32;
        private const int SM_CYSIZEFRAME = 33;
        private const int SM_CXPADDEDBORDER = 92;

        #endregion

        #region Nested Types

        /// <summary>
        /// The margins of the glass frame extended into a window.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        #endregion

        #region User32

        /// <summary>
        /// Gets the id of a window message with the name, the same in every process.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string name);

        /// <summary>
        /// Posts a message to a window, or to every window with <see cref="HWND_BROADCAST"/>.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        /// <summary>
        /// Gets the width of the sizing border of a resizable window, in pixels.
        /// </summary>
        internal static int GetResizeBorderWidth()
        {
            return GetSystemMetrics(SM_CXSIZEFRAME) + GetSystemMetrics(SM_CXPADDEDBORDER);
        }

        /// <summary>
        /// Gets the height of the sizing border of a resizable window, in pixels.
        /// </summary>
        internal static int GetResizeBorderHeight()
        {
            return GetSystemMetrics(SM_CYSIZEFRAME) + GetSystemMetrics(SM_CXPADDEDBORDER);
        }

        /// <summary>
        /// Gets the width of the primary screen, in pixels.
        /// </summary>
        internal static int GetScreenWidth()
        {
            return GetSystemMetrics(SM_CXSCREEN);
        }

        /// <summary>
        /// Gets the height of the primary screen, in pixels.
        /// </summary>
        internal static int GetScreenHeight()
        {
            return GetSystemMetrics(SM_CYSCREEN);
        }

        #endregion

        #region Dwmapi

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        private static extern int DwmIsCompositionEnabledNative([MarshalAs(UnmanagedType.Bool)] out bool enabled);

        /// <summary>
        /// Extends the window's glass frame into its client area.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

        /// <summary>
        /// Gets whether the desktop window manager is there (Windows Vista or later).
        /// </summary>
        public static bool IsDwmAvailable()
        {
            IntPtr library;

            if (!NativeLibrary.TryLoad("dwmapi.dll", out library))
            {
                return false;
            }
            NativeLibrary.Free(library);
            return true;
        }

        /// <summary>
        /// Gets whether the desktop window manager composes the desktop.
        /// </summary>
        public static bool DwmIsCompositionEnabled()
        {
            bool enabled;

            return DwmIsCompositionEnabledNative(out enabled) == 0 && enabled;
        }

        #endregion

        #region Gdi32

        /// <summary>
        /// Frees a GDI object, such as a bitmap handle.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr hObject);

        #endregion
    }

    /// <summary>
    /// A native rectangle, as window messages pass it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
