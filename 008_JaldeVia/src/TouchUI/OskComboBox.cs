using System.Windows;
using System.Windows.Controls;

namespace JaldeVia.TouchUI
{
    public class OskComboBox : ComboBox
    {
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Only an editable combo box accepts typed text, so a read-only one never brings up
            // the keyboard.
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
