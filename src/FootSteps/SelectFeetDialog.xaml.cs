/*
 * Asks for a foot type and a shoe size in a modal window and exposes the choices through read-only
 * properties. FootType and ShoeSizeUnit are computed from the selected list and combo positions
 * each time they are read. ShoeSize parses the text box with the current culture. The Save button
 * accepts the dialog only when that size is above zero, and both ShowDialog versions turn the
 * window result into OK or Cancel. Callers read the properties after an OK.
 */
using JaldeVia.FsApplicationCore;
using lib;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace JaldeVia.FootSteps
{
    /// <summary>
    /// Interaction logic for SelectFeetDialog.xaml
    /// </summary>
    public partial class SelectFeetDialog : Window, ISelectFeetDialog, IFeetScanApplicationDialog
    {
        public SelectFeetDialog(Window owner)
        {
            this.InitializeComponent();

            WpfHelper.SetOwnerOrMainWindow(this, owner, true);
        }

        /// <summary>
        /// The new modifier hides Window.ShowDialog, so a call made through a Window reference
        /// still gets the bool? version instead of this one.
        /// </summary>
        public new DlgResult ShowDialog()
        {
            if (base.ShowDialog() != true)
            {
                return DlgResult.Cancel;
            }

            return DlgResult.OK;
        }

        public FootType FootType
        {
            get
            {
                // Positions 0 to 3 must match the order of the images in the list. No selection
                // (-1), or any other index, falls back to Normal.
                switch (this.imageListBox.SelectedIndex)
                {
                    case 0:
                        {
                            return FootType.ClassicHighArch;
                        }
                    case 1:
                        {
                            return FootType.Normal;
                        }
                    case 2:
                        {
                            return FootType.FlatFoot;
                        }
                    case 3:
                        {
                            return FootType.Skewed;
                        }
                    default:
                        {
                            return FootType.Normal;
                        }
                }
            }
        }

        public float ShoeSize
        {
            get
            {
                float tShoeSize = 0;

                // Text that passes the filter can still fail to parse, such as "4.2.5" with "." as
                // the separator, and so does an empty box. Both give 0, which btnSave_Clicked
                // rejects.
                if (float.TryParse(this.txtShoeSize.Text, out tShoeSize))
                {
                    return tShoeSize;
                }

                return 0;
            }
        }

        public ShoeSizeUnit ShoeSizeUnit
        {
            get
            {
                // Positions 0 to 4 follow the combo's item order. With nothing selected the unit
                // is BritSize.
                switch (this.cboShoeSizeUnit.SelectedIndex)
                {
                    case 0:
                        {
                            return ShoeSizeUnit.EurSize;
                        }
                    case 1:
                        {
                            return ShoeSizeUnit.BritSize;
                        }
                    case 2:
                        {
                            return ShoeSizeUnit.USMensSize;
                        }
                    case 3:
                        {
                            return ShoeSizeUnit.USWomensSize;
                        }
                    case 4:
                        {
                            return ShoeSizeUnit.Centimeter;
                        }
                    default:
                        {
                            return ShoeSizeUnit.BritSize;
                        }
                }
            }
        }

        DlgResult IFeetScanApplicationDialog.ShowDialog()
        {
            if (base.ShowDialog() != true)
            {
                return DlgResult.Cancel;
            }

            return DlgResult.OK;
        }


        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }

        private void btnSave_Clicked(object sender, RoutedEventArgs e)
        {
            // Zero covers both a typed 0 and text that does not parse. A minus sign cannot be
            // entered because the filter drops it.
            if (this.ShoeSize <= 0)
            {
                MessageBox.Show(LngTextProvider.GetText("MessageNoShoeSizeSpecified"), Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            this.DialogResult = true;
        }

        private void imgListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



        /// <summary>
        /// Keeps digits, control characters and the current culture's decimal separator, the one
        /// ShoeSize parses with. With "." as that separator, "42.5a" becomes "42.5".
        /// </summary>
        private void shoeSizeTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            var selectionStart = tb.SelectionStart;

            string sNew = string.Empty;

            foreach (char c in tb.Text.ToCharArray())
            {
                // There is no IsLoaded check here, so every change is filtered. Group separators
                // are dropped: with "." as the decimal separator, "1,042" becomes "1042".
                if (char.IsDigit(c) || char.IsControl(c) || c.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                {
                    sNew = sNew + c.ToString();
                }
            }

            tb.Text = sNew;

            // The caret is put back at its old index, clamped to the shortened text.
            tb.SelectionStart = selectionStart <= tb.Text.Length ? selectionStart : tb.Text.Length;
        }
    }
}
