using System;


namespace JaldeVia.TouchUI
{
    enum TouchUiMode
    {
        /// <summary>Disables the touch UI and the OSK.</summary>
        TouchUiOff = 0,

        /// <summary>Active for any textbox with the attached TouchUI property set.
        /// If the application is running on Win8 or higher, TabTip.exe opens automatically. Win7 uses OSK.exe.</summary>
        TouchUiOnOskAutomatic = 1,

        /// <summary>Active for any textbox with the attached TouchUI property set.
        /// Manually starts the OSK in all circumstances.</summary>
        TouchUiOnOskOn = 2
    }

    internal static class TouchUIHelper
    {
        // http://stackoverflow.com/questions/8225035/check-if-os-is-higher-than-windows-7
        public static bool IsWindows8orHigher { get { return Environment.OSVersion.Version.Major > 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2); } }

        public static bool IsTouchUIEnabled(int mode)
        {
            // Any integer casts without a check; values outside 0 to 2 fall to the default case
            // and give false.
            return IsTouchUIEnabled((TouchUiMode)mode);
        }

        /// <summary>Is the touch UI enabled in the current settings.</summary>
        public static bool IsTouchUIEnabled(this TouchUiMode mode)
        {
            switch (mode)
            {
                case TouchUiMode.TouchUiOff:
                    return false;

                case TouchUiMode.TouchUiOnOskAutomatic:
                    return true;

                case TouchUiMode.TouchUiOnOskOn:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// forceWin7OSK only matters when the touch UI is enabled; otherwise the result is always
        /// TouchUiOff.
        /// </summary>
        public static TouchUiMode GetTouchUiMode(bool isTouchUiEnabled, bool forceWin7OSK)
        {
            if (isTouchUiEnabled)
            {
                if (forceWin7OSK)
                {
                    return TouchUiMode.TouchUiOnOskOn;
                }
                else
                {
                    return TouchUiMode.TouchUiOnOskAutomatic;
                }
            }
            else
            {
                return TouchUiMode.TouchUiOff;
            }
        }

        /// <summary>
        /// Is the on-screen-keyboard enabled for the specified settings.
        /// </summary>
        public static bool IsOskEnabled(this TouchUiMode mode)
        {
            switch (mode)
            {
                case TouchUiMode.TouchUiOff:
                    return false;

                case TouchUiMode.TouchUiOnOskAutomatic:
                    // On Windows 8 or higher the system keyboard opens by itself, so the manual
                    // keyboard is only needed on older versions.
                    return IsWindows8orHigher == false;

                case TouchUiMode.TouchUiOnOskOn:
                    return true;

                // Unknown values keep the keyboard off rather than throwing.
                default:
                    return false;
            }
        }
    }
}
