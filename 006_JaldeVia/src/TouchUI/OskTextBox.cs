using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace JaldeVia.TouchUI
{
	public class OskTextBox : TextBox
	{
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			// Shows the on-screen keyboard before the base handler runs, for every focus change,
			// including one made from code.
			OskManager.ShowOsk();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			OskManager.HideOsk();
			base.OnLostFocus(e);
		}
	}
}
