using System;
using System.Windows;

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
            get
            {
                Version version = Environment.OSVersion.Version;
                // Windows 8 reports version 6.2; without manifest support newer systems may also
                // report 6.2, which still passes this check.
                return version.Major > 6 || (version.Major == 6 && version.Minor >= 2);
            }
        }

        public static bool IsTouchUIEnabled(int mode)
        {
            // Any integer outside the defined members falls through to the default and yields
            // false.
            return IsTouchUIEnabled((TouchUiMode)mode);
        }

        public static bool IsTouchUIEnabled(this TouchUiMode mode)
        {
            switch (mode)
            {
                case TouchUiMode.TouchUiOff:
                    return false;
                case TouchUiMode.TouchUiOnOskAutomatic:
                case TouchUiMode.TouchUiOnOskOn:
                    return true;
            }

            // Reached only for values that are not a defined member.
            return false;
        }

        public static TouchUiMode GetTouchUiMode(bool isTouchUiEnabled, bool forceWin7OSK)
        {
            if (!isTouchUiEnabled)
            {
                return TouchUiMode.TouchUiOff;
            }
            // forceWin7OSK is ignored when touch UI is off.
            return forceWin7OSK ? TouchUiMode.TouchUiOnOskOn : TouchUiMode.TouchUiOnOskAutomatic;
        }

        public static bool IsOskEnabled(this TouchUiMode mode)
        {
            switch (mode)
            {
                case TouchUiMode.TouchUiOff:
                    return false;
                case TouchUiMode.TouchUiOnOskAutomatic:
                    // In automatic mode this on-screen keyboard is used only before Windows 8.
                    return !IsWindows8orHigher;
                case TouchUiMode.TouchUiOnOskOn:
                    return true;
            }

            return false;
        }
    }
}
