/*
 * Edits one customer record in a modal window. The caller either passes an existing record to
 * ShowDialog(Customer) or uses the interface ShowDialog, which passes null. In both cases the
 * Customer setter uses Customer.IsEmpty to choose between starting from a fresh Customer and
 * filling the controls from the record. Saving happens through the Save button, or by answering
 * Yes when the window is closed without a result. It validates the names, copies the controls back
 * into that same Customer object, persists it and raises CustomerEditReadyEvent with its ID.
 * m_Customer and m_NewCustomer are the state that loading and saving share.
 */
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.Objects;
using lib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JaldeVia.FootSteps
{
    public partial class EditCustomerDialog : Window, ICustomerDialog, IFeetScanApplicationDialog
    {
        /// <summary>
        /// The record the form edits. SaveCustomer writes the control values into this same object,
        /// so a non-empty record passed in by the caller is changed in place.
        /// </summary>
        private Customer m_Customer;

        /// <summary>
        /// Set by the Customer setter before SetCustomer runs, because SetCustomer reads it to
        /// decide whether to fill the controls at all.
        /// </summary>
        private bool m_NewCustomer = false;


        #region events

        /// <summary>
        /// Raised after a save with a CustomerEditReadyEventArgs holding the record's CustomerID.
        /// It is not raised when ProceedWithSavingCustomer returns false or when saving throws.
        /// </summary>
        public event EventHandler<EventArgs> CustomerEditReadyEvent;

        #endregion




        public EditCustomerDialog(Window owner)
        {
            this.InitializeComponent();

            WpfHelper.SetOwnerOrMainWindow(this, owner, true);
            // The owner's icon is taken only when Owner is non-null after SetOwnerOrMainWindow.
            if (this.Owner != null)
            {
                this.Icon = this.Owner.Icon;
            }


            cmbGender.Items.Clear();
            WpfComboBoxHelpers.AddComboBoxItem(this.cmbGender, LngTextProvider.GetText("LabelGenderMale"), Gender.Male);
            WpfComboBoxHelpers.AddComboBoxItem(this.cmbGender, LngTextProvider.GetText("LabelGenderFemale"), Gender.Female);
            WpfComboBoxHelpers.SetComboBoxStyle(this.cmbGender);

            cboFlex.Items.Clear();
            // The item values 0 to 3 are what Flex stores. The empty label at 0 lets a record with
            // Flex 0 show a blank choice.
            WpfComboBoxHelpers.AddComboBoxItem(this.cboFlex, "", 0);
            WpfComboBoxHelpers.AddComboBoxItem(this.cboFlex, "Starter", 1);
            WpfComboBoxHelpers.AddComboBoxItem(this.cboFlex, "Allrounder", 2);
            WpfComboBoxHelpers.AddComboBoxItem(this.cboFlex, "Professional", 3);
            WpfComboBoxHelpers.SetComboBoxStyle(this.cboFlex);

            this.Loaded += (s, e) =>
            {
                this.txtFirstName.Focus();
            };
        }

        public DlgResult ShowDialog(Customer customer)
        {
            // A null record is rejected here. The interface ShowDialog is the path that hands null
            // to the Customer setter.
            if (customer == null)
            {
                throw new ArgumentNullException("customer");
            }

            this.Customer = customer;

            // Window.ShowDialog returns the window's DialogResult, and anything other than true,
            // including a close without a result, maps to Cancel.
            if (this.ShowDialog() != true)
            {
                return DlgResult.Cancel;
            }

            return DlgResult.OK;
        }

        DlgResult IFeetScanApplicationDialog.ShowDialog()
        {
            // Null goes through the Customer setter, so whether the form starts blank depends on
            // what Customer.IsEmpty returns for null.
            this.Customer = null;

            if (this.ShowDialog() != true)
            {
                return DlgResult.Cancel;
            }

            return DlgResult.OK;
        }

        public int CustomerID { get; set; }

        public Customer Customer
        {
            get
            {
                return this.m_Customer;
            }
            set
            {
                // Order matters: m_NewCustomer has to be computed before SetCustomer, which reads
                // it.
                this.m_NewCustomer = Customer.IsEmpty(value);
                this.SetCustomer(value);
            }
        }

        private void SetCustomer(Customer customer)
        {
            // For an empty record the passed object is not kept: a new Customer takes its place
            // and the controls are left untouched. Callers therefore read the Customer property to
            // get the saved record.
            if (this.m_NewCustomer)
            {
                this.m_Customer = new Customer();
                return;
            }

            this.m_Customer = customer;

            // An ID of zero or less is left out of the ID box, so it stays empty for such records.
            if (this.Customer.CustomerID > 0)
            {
                this.txtCustomerID.Text = this.Customer.CustomerID.ToString();
            }
            // Temporary records show empty names, and ValidateCustomer rejects the save until both
            // names are typed.
            this.txtFirstName.Text = Customer.IsTemporary(customer) ? String.Empty : this.Customer.FirstName;
            this.txtLastName.Text = Customer.IsTemporary(customer) ? String.Empty : this.Customer.LastName;

            this.chkIsVisibleInPrivacyMode.IsChecked = customer.IsVisibleInPrivacyMode;

            this.txtStreet.Text = this.Customer.Street;
            this.txtZipCode.Text = this.Customer.ZipCode;
            this.txtCity.Text = this.Customer.City;

            this.txtDateOfBirth.Text = this.Customer.DateOfBirth;
            this.txtTitel.Text = this.Customer.Title;
            this.txtWeight.Text = this.Customer.Weight;
            this.txtSize.Text = this.Customer.Size;
            // Gender and Flex are selected by matching the stored value against the item values
            // added in the constructor.
            this.cmbGender.SelectedIndex = WpfComboBoxHelpers.GetComboBoxItemIndex<Gender>(this.cmbGender, customer.Gender);
            this.txtShoeSize.Text = this.Customer.ShoeSize;

            this.txtStreet.Text = this.Customer.Street;
            this.txtZipCode.Text = this.Customer.ZipCode;
            this.txtProvince.Text = this.Customer.Province;
            this.txtBusiness.Text = this.Customer.Career;
            this.txtDoctor.Text = this.Customer.Doctor;
            this.txtInsurance.Text = this.Customer.Insurance;
            this.txtPatID.Text = this.Customer.PatID;
            this.txtTelephone.Text = this.Customer.Phone;
            this.txtCellular.Text = this.Customer.Cellular;
            this.txtFax.Text = this.Customer.Fax;
            this.txtEMail.Text = this.Customer.eMail;
            this.txtHomePage.Text = this.Customer.HomePage;
            this.txtNotice.Text = this.Customer.Annotations;
            this.txtCustomerIDExt.Text = this.Customer.CustomerNoExt;

            this.cboFlex.SelectedIndex = WpfComboBoxHelpers.GetComboBoxItemIndex<int>(this.cboFlex, customer.Flex);

            this.txtCountry.Text = this.Customer.Country;

        }

        private bool SaveCustomer()
        {
            bool success = false;
            // Read before any control value is copied back, so it reflects the record as loaded.
            // It decides below whether temporary files are copied after the save.
            bool isTemporary = Customer.IsTemporary(this.Customer);

            // When validation fails nothing is written to the record, the method returns false and
            // the dialog stays open.
            if (this.ValidateCustomer(this.txtFirstName.Text, this.txtLastName.Text))
            {
                this.Customer.FirstName = this.txtFirstName.Text;
                this.Customer.LastName = this.txtLastName.Text;

                this.Customer.IsVisibleInPrivacyMode = chkIsVisibleInPrivacyMode.IsChecked.GetValueOrDefault(false);

                this.Customer.Street = this.txtStreet.Text;
                this.Customer.ZipCode = this.txtZipCode.Text;
                this.Customer.City = this.txtCity.Text;

                this.Customer.Country = this.txtCountry.Text;

                this.Customer.PatID = this.txtPatID.Text;
                this.Customer.Title = this.txtTitel.Text;
                this.Customer.DateOfBirth = this.txtDateOfBirth.Text;
                this.Customer.Weight = this.txtWeight.Text;
                this.Customer.Size = this.txtSize.Text;

                // With no gender selected, the record keeps its previous Gender instead of being
                // overwritten.
                if (this.cmbGender.SelectedIndex >= 0)
                {
                    this.Customer.Gender = lib.WpfComboBoxHelpers.GetComboBoxItemValue<Gender>(this.cmbGender, this.cmbGender.SelectedIndex);
                }

                this.Customer.ShoeSize = this.txtShoeSize.Text;

                this.Customer.Street = this.txtStreet.Text;
                this.Customer.ZipCode = this.txtZipCode.Text;
                this.Customer.City = this.txtCity.Text;

                this.Customer.Province = this.txtProvince.Text;
                this.Customer.Career = this.txtBusiness.Text;
                this.Customer.Doctor = this.txtDoctor.Text;
                this.Customer.Insurance = this.txtInsurance.Text;

                this.Customer.Phone = this.txtTelephone.Text;
                this.Customer.Cellular = this.txtCellular.Text;
                this.Customer.Fax = this.txtFax.Text;
                this.Customer.eMail = this.txtEMail.Text;
                this.Customer.HomePage = this.txtHomePage.Text;
                this.Customer.Annotations = this.txtNotice.Text;

                this.Customer.CustomerNoExt = this.txtCustomerIDExt.Text;

                this.Customer.Flex = lib.WpfComboBoxHelpers.GetComboBoxItemValue<int>(this.cboFlex, this.cboFlex.SelectedIndex);


                try
                {
                    // When ProceedWithSavingCustomer returns false, nothing is saved and no event
                    // is raised, but success still becomes true, so the caller sees the dialog as
                    // accepted.
                    if (Customer.ProceedWithSavingCustomer(this.Customer, false, true))
                    {
                        // The event below reads CustomerID after these calls, so it carries the ID
                        // as it stands after SaveCustomer and, for a temporary record, after the
                        // files are copied and Save runs.
                        this.Customer.SaveCustomer();

                        if (isTemporary)
                        {
                            this.Customer.CopyTemporaryFilesToDataDir();
                            this.Customer.Save();
                        }

                        if (this.CustomerEditReadyEvent != null)
                        {
                            var args = new CustomerEditReadyEventArgs(this.Customer.CustomerID);
                            this.CustomerEditReadyEvent(this, args);
                        }
                    }

                    success = true;
                }
                catch (Exception ex)
                {
                    // Exceptions from the save are shown to the user instead of escaping the click
                    // or closing handler, and the dialog stays open.
                    MessageBox.Show(this, ex.Message, Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return success;
        }

        private bool ValidateCustomer(string firstName, string lastName)
        {
            bool success = true;
            string messageText = null;

            // Whitespace-only names count as missing, so "  " as a first name fails the same way
            // an empty box does.
            if (string.IsNullOrWhiteSpace(firstName) || string.IsNullOrWhiteSpace(lastName))
            {
                messageText = LngTextProvider.GetText("MessageCustomerDataIncomplete");
                success = false;
            }

            if (!String.IsNullOrEmpty(messageText))
            {
                MessageBox.Show(this, messageText, Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            if (success)
            {
                // The duplicate-name question is asked only for empty or new records, so changing
                // an existing customer's name to a taken one is not checked here.
                if (Customer.IsEmpty(this.Customer) || Customer.IsNewCustomer(this.Customer))
                {
                    if (Customer.CustomerExists(firstName, lastName))
                    {
                        var duplicateNameText = string.Format(LngTextProvider.GetText("MessageCustomerNameAlreadyExists"), firstName, lastName, Environment.NewLine);

                        // Answering No makes validation fail, so nothing is saved and the dialog
                        // stays open. Yes lets the duplicate name go through.
                        success = MessageBox.Show(duplicateNameText, Global.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
                    }
                }
            }

            return success;
        }


        private delegate void NoArgDelegate();

        /// <summary>
        /// Invoke is synchronous, so this returns only after the dispatcher has run queued work
        /// above Loaded priority, such as layout and rendering, and then the empty delegate.
        /// </summary>
        private static void Refresh(DependencyObject obj)
        {
            obj.Dispatcher.Invoke(DispatcherPriority.Loaded, new NoArgDelegate(delegate { }));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult is still null only when the window is closed some other way than a
            // button setting it, for example from the title bar. A successful Save or the Cancel
            // button sets it first, so this prompt is skipped for them.
            if (this.DialogResult == null)
            {
                var messageText = LngTextProvider.GetText("MessageSaveCustomerQuestion");
                MessageBoxResult dlgResult = MessageBox.Show(this, messageText, Global.ApplicationName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                if (dlgResult == MessageBoxResult.Yes)
                {
                    // A failed save cancels the close, so the user stays in the form with the
                    // entered values after the warning or error has been shown.
                    if (this.SaveCustomer())
                    {
                        this.DialogResult = true;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    if (dlgResult == MessageBoxResult.No)
                    {
                        this.DialogResult = false;
                    }
                    else
                    {
                        // Choosing Cancel, or closing the question box, keeps the window open.
                        e.Cancel = true;
                    }
                }
            }


            if (e.Cancel)
            {
                this.Width += 1;
                this.Width -= 1;
            }
        }

        private void btnSave_Clicked(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window. After a failed save it stays open, with the
            // message from SaveCustomer or ValidateCustomer already shown.
            if (this.SaveCustomer())
            {
                this.DialogResult = true;
            }
        }

        private void btnCancel_Clicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Keeps digits, punctuation and control characters. For example, "12.a05.1990" becomes
        /// "12.05.1990". The filtered text passes the filter unchanged, so writing it back does not
        /// strip anything further. The record's value, set before the dialog is loaded, is kept as
        /// stored.
        /// </summary>
        private void txtDateOfBirth_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (!tb.IsLoaded)
            {
                return;
            }
            var selectionStart = tb.SelectionStart;

            string sNew = string.Empty;

            foreach (char c in tb.Text.ToCharArray())
            {
                if (char.IsDigit(c) || char.IsControl(c) || char.IsPunctuation(c))
                {
                    sNew = sNew + c.ToString();
                }
            }

            tb.Text = sNew;

            // The caret goes back to its old index, clamped to the new length. Typing "x" at the
            // end of "12.05" leaves the caret at 6 in "12.05x", and after filtering it sits at 5,
            // the end of "12.05".
            tb.SelectionStart = selectionStart <= tb.Text.Length ? selectionStart : tb.Text.Length;
        }

        /// <summary>
        /// Digits and control characters only. For example, "D-12345" becomes "12345", and letters
        /// and spaces are dropped. The record's value, set before the dialog is loaded, is kept as
        /// stored.
        /// </summary>
        private void txtZipCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (!tb.IsLoaded)
            {
                return;
            }
            var selectionStart = tb.SelectionStart;

            string sNew = string.Empty;

            foreach (char c in tb.Text.ToCharArray())
            {
                if (char.IsDigit(c) || char.IsControl(c))
                {
                    sNew = sNew + c.ToString();
                }
            }

            tb.Text = sNew;

            // The caret is put back at its old index, clamped to the shortened text. With the
            // caret at 2 in "1a", the result "1" has the caret at 1.
            tb.SelectionStart = selectionStart <= tb.Text.Length ? selectionStart : tb.Text.Length;
        }

        private void ZipCodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

        }
    }

    /// <summary>
    /// Carries the ID of the record EditCustomerDialog has just saved to handlers of
    /// CustomerEditReadyEvent.
    /// </summary>
    public class CustomerEditReadyEventArgs : EventArgs
    {
        /// <summary>
        /// -1 is only the field's default. The constructor always overwrites it with the ID passed
        /// in.
        /// </summary>
        private int _CustomerID = -1;

        public CustomerEditReadyEventArgs(int customerid)
        {
            this._CustomerID = customerid;
        }

        public int CustomerID
        {
            get
            {
                return this._CustomerID;
            }
        }
    }

}
