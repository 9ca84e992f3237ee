using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace JaldeVia.TouchUI
{
	public class OskComboBox : ComboBox
	{
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			// A non-editable combo box takes no text, so the keyboard is shown and hidden only
			// when IsEditable is true.
			if (IsEditable)
			{
				OskManager.ShowOsk();
			}
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			if (IsEditable)
			{
				OskManager.HideOsk();
			}
			base.OnLostFocus(e);
		}
	}
}
