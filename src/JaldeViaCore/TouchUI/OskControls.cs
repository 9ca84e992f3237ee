using System.Windows; // For RoutedEventArgs.
using System.Windows.Controls; // For TextBox.


namespace JaldeVia.TouchUI
{
    /// <summary>
    /// A TextBox that shows the OSK on got focus and hides it on lost focus.
    /// </summary>
    public class OskTextBox : TextBox
    {
        /// <summary>
        /// Show the keyboard before the base handler runs, so it is already requested when focus
        /// handling completes.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            OskManager.ShowOsk();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Every focus loss hides the keyboard, even when another text box is about to gain focus.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            OskManager.HideOsk();
            base.OnLostFocus(e);
        }
    }

    /// <summary>
    /// A ComboBox that, when editable, shows the OSK on got focus and hides it on lost focus.
    /// </summary>
    public class OskComboBox : ComboBox
    {
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // A non-editable combo box takes no typed text, so it never shows or hides the
            // keyboard.
            if (IsEditable)
            {
                OskManager.ShowOsk();
            }
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // This check must match the one in OnGotFocus so that hiding pairs with showing.
            if (IsEditable)
            {
                OskManager.HideOsk();
            }
            base.OnLostFocus(e);
        }
    }
}
