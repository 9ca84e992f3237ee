/*
 * Modal password prompt for touch screens. The button sets DialogResult to true, and the caller
 * reads Password after ShowDialog returns. While the password box has focus, the on-screen
 * keyboard is shown, and it is hidden again when focus leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using JaldeVia.FsApplicationCore;
using JaldeVia.TouchUI;

namespace JaldeVia.FootSteps.Windows
{	
	public partial class PasswordDialog : Window	
	{
		/// <summary>
		/// Chains to the parameterless constructor, so the controls and the Activated handler exist
		/// before the owner is set.
		/// </summary>
		public PasswordDialog(Window owner) : this()
        {
            WpfHelper.SetOwnerOrMainWindow(this, owner);
		}

		public PasswordDialog()
		{
			InitializeComponent();
            Activated += new EventHandler(PasswordDialog_Activated);
		}

        private void PasswordDialog_Activated(object sender, EventArgs e)
        {
            // Focus is queued on the dispatcher so it runs after activation has been handled;
            // because it repeats on every activation, coming back to the dialog puts focus in the
            // box again.
            Dispatcher.BeginInvoke(new Action(() => { pwdBox.Focus(); }));
        }

        internal string Password
        {
            get
            {
                return pwdBox.Password;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog already closes it and makes
            // ShowDialog return true.
            DialogResult = true;
            Close();
        }

        private void pwdBox_GotFocus(object sender, RoutedEventArgs e)
        {
            OskManager.ShowOsk();
        }

        private void pwdBox_LostFocus(object sender, RoutedEventArgs e)
        {
            OskManager.HideOsk();
        }
	}
}
