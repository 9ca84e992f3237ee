using System;

namespace JaldeVia.TouchUI
{

    internal enum TouchUiMode
    {
        TouchUiOff,
        TouchUiOnOskAutomatic,
        TouchUiOnOskOn
    }

    internal static class TouchUIHelper
    {

        public static bool IsWindows8orHigher
        {
            // Requires version 6.2 or later; a minor below 2 is rejected even when the major is
            // above 6, so 10.0 gives false.
            get { return Environment.OSVersion.Version.Major >= 6 && !(Environment.OSVersion.Version.Minor < 2); }
        }

        /// <summary>
        /// Integers outside 0..2 fall through to the default branch and give false.
        /// </summary>
        public static bool IsTouchUIEnabled(int mode)
        {
            return IsTouchUIEnabled((TouchUiMode)mode);
        }

        public static bool IsTouchUIEnabled(this TouchUiMode mode)
        {
            switch (mode)
            {
                case TouchUiMode.TouchUiOnOskAutomatic:
                case TouchUiMode.TouchUiOnOskOn:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// forceWin7OSK matters only when touch UI is enabled; otherwise the result is always
        /// TouchUiOff.
        /// </summary>
        public static TouchUiMode GetTouchUiMode(bool isTouchUiEnabled, bool forceWin7OSK)
        {
            return !isTouchUiEnabled ? TouchUiMode.TouchUiOff : (forceWin7OSK ? TouchUiMode.TouchUiOnOskOn : TouchUiMode.TouchUiOnOskAutomatic);
        }

        public static bool IsOskEnabled(this TouchUiMode mode)
        {
            switch (mode)
            {
                case TouchUiMode.TouchUiOff:
                    return false;
                case TouchUiMode.TouchUiOnOskAutomatic:
                    // In automatic mode the on-screen keyboard is used only where
                    // IsWindows8orHigher is false.
                    return !IsWindows8orHigher;
                case TouchUiMode.TouchUiOnOskOn:
                    return true;
                default:
                    return false;
            }
        }
    }
}
