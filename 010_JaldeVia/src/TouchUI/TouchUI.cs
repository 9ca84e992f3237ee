using System;
using System.Windows;
using System.Windows.Controls;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.OperatingSystem;
using JaldeVia.FsApplicationCore.Windows.Navigation;

namespace JaldeVia.TouchUI
{
	enum TouchUiMode
	{
		TouchUiOff,
		TouchUiOnOskAutomatic,
		TouchUiOnOskOn
	};

	#region OSK
	/// <summary>
	/// Inherited from TextBox with FsTouchUI extensions
	///  + Short touch on control will bring up system On-Screen keyboard at normal text boxes.
	/// </summary>
	public class OskTextBox : TextBox
	{
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			// The keyboard opens before the base focus handling runs, and the lost-focus override
			// closes it again.
			OskManager.ShowOsk();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			OskManager.HideOsk();
			base.OnLostFocus(e);
		}
	}
	/// <summary>
	/// Inherited from ComboBox with FsTouchUI extensions
	///  + Short touch on control will bring up system On-Screen keyboard
	///    at editable combo boxes.
	/// </summary>
	public class OskComboBox : ComboBox
	{
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			// Only editable combo boxes take typed text, so a plain drop-down never opens the
			// keyboard.
			if (this.IsEditable)
			{
				OskManager.ShowOsk();
			}
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			if (this.IsEditable)
			{
				OskManager.HideOsk();
			}
			base.OnLostFocus(e);
		}
	}
	#endregion

	#region TouchUiHelper
	static class TouchUIHelper
	{
		/// <summary>
		/// Get value indicating whether current OS is Windows8 or higher
		/// </summary>
		public static bool IsWindows8orHigher
		{
			get
			{
				// Windows 8 reports version 6.2, so 6.2 and 6.3 pass as well as any major version
				// above 6.
				return (Environment.OSVersion.Version.Major > 6) || ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor >= 2));
			}
		}

		/// <summary>
		/// Check int value whether Touch UI is enabled
		/// </summary>
		public static bool IsTouchUIEnabled(int mode)
		{
			// Any integer outside the enum's range reaches the default branch and counts as
			// disabled.
			return IsTouchUIEnabled((TouchUiMode)mode);
		}

		/// <summary>
		/// Check mode whether Touch UI is enabled
		/// </summary>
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
		/// Wrapper for "AdvSettings/EnableTouchUI" settings and 
		/// return corresponsing TouchUI mode 
		/// </summary>
		public static TouchUiMode GetTouchUiMode(bool isTouchUiEnabled, bool forceWin7OSK)
		{
			if (isTouchUiEnabled)
			{
				// forceWin7OSK has effect only when touch UI is enabled; otherwise the result is
				// always TouchUiOff.
				return (forceWin7OSK) ? TouchUiMode.TouchUiOnOskOn : TouchUiMode.TouchUiOnOskAutomatic;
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
				// In automatic mode the keyboard is shown by this code only before Windows 8, e.g.
				// on 6.1 but not on 6.2.
				return !IsWindows8orHigher;
			case TouchUiMode.TouchUiOnOskOn:
				return true;
			default:
				return false;
			}
		}


	}
	
	#endregion
}
