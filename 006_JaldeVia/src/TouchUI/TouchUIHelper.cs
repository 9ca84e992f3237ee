using System;
using System.Windows;

namespace JaldeVia.TouchUI
{
	internal static class TouchUIHelper
	{
		#region Public Methods and Properties

		public static bool IsWindows8orHigher
		{
			get
			{
				// Windows 8 is version 6.2, so both major 7 and higher and major 6 with minor 2
				// and up count.
				return (Environment.OSVersion.Version.Major > 6) || ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor >= 2));
			}
		}

		public static bool IsTouchUIEnabled(int mode)
		{
			// Any int outside the defined values falls through to the default case and reads as
			// disabled.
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
				default:
					return false;
			}
		}

		public static TouchUiMode GetTouchUiMode(bool isTouchUiEnabled, bool forceWin7OSK)
		{
			if (isTouchUiEnabled)
			{
				if (forceWin7OSK)
				{
					return TouchUiMode.TouchUiOnOskOn;
				}
				return TouchUiMode.TouchUiOnOskAutomatic;
			}
			return TouchUiMode.TouchUiOff;
		}

		public static bool IsOskEnabled(this TouchUiMode mode)
		{
			switch (mode)
			{
				case TouchUiMode.TouchUiOff:
					return false;
				case TouchUiMode.TouchUiOnOskAutomatic:
					// In automatic mode the keyboard is shown only before Windows 8, which is
					// taken to provide its own.
					return !IsWindows8orHigher;
				case TouchUiMode.TouchUiOnOskOn:
					return true;
				default:
					return false;
			}
		}
		#endregion
	}
}
