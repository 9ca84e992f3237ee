using System.Windows;
using System.Windows.Controls;

namespace JaldeVia.TouchUI
{
    public class OskTextBox : TextBox
    {
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Shown before the base handler runs so the keyboard appears as the box takes focus.
            OskManager.ShowOsk();

            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Every focus loss hides the keyboard, even if the next focused control will show it
            // again.
            OskManager.HideOsk();

            base.OnLostFocus(e);
        }
    }
}
