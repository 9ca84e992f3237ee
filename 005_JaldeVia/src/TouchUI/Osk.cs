using System.Windows;
using System.Windows.Controls;

namespace JaldeVia.TouchUI
{
    public class OskTextBox : TextBox
    {

        /// <summary>
        /// The keyboard is shown before the base focus handling runs.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            OskManager.ShowOsk();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            OskManager.HideOsk();
            base.OnLostFocus(e);
        }
    }

    public class OskComboBox : ComboBox
    {

        /// <summary>
        /// A non-editable combo box takes no typed input, so it does not show the keyboard.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (this.IsEditable)
                OskManager.ShowOsk();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            if (this.IsEditable)
                OskManager.HideOsk();
            base.OnLostFocus(e);
        }
    }
}
