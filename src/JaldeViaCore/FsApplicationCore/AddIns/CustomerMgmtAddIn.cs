using System.Collections.Generic;

using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Base of the customer management add-in: lists and finds the customers, makes, edits and
    /// deletes them, and makes one the current customer, which every tab then shows.
    /// </summary>
    public abstract class CustomerMgmtAddIn : FsApplicationAddIn
    {
        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected CustomerMgmtAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the add-in's view; null until it is made.
        /// </summary>
        protected abstract ICustomerMgmtControl UserControl { get; }

        #endregion

        #region Add-In Members

        public override int GetSortIdentifier()
        {
            return 10;
        }

        public override string GetName()
        {
            return "CustomerMgmtAddIn";
        }

        /// <summary>
        /// Lists the customers again, as the privacy mode now says.
        /// </summary>
        public override void UpdateUI()
        {
            if (this.UserControl != null)
            {
                this.UserControl.UpdateUI();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the customers whose name contains the text (all for a blank text), sorted by
        /// name; in privacy mode only those visible in it.
        /// </summary>
        public IList<Customer> GetCustomers(string searchText)
        {
            return GetCustomers(this.AddInHost, searchText);
        }

        /// <summary>
        /// Makes the customer the current one, which every tab then shows.
        /// </summary>
        public void SelectCustomer(Customer customer)
        {
            this.AddInHost.SetCustomer(customer);
        }

        /// <summary>
        /// Enters a new customer in the customer dialog and makes them the current one. A current
        /// customer scanned before their name was entered (temporary) is the one entered, so the
        /// scan stays theirs.
        /// </summary>
        public void NewCustomer()
        {
            ICustomerDialog dialog = this.AddInHost.UserInterface.GetCustomerDialog();
            Customer current = this.AddInHost.Customer;
            DlgResult result = Customer.IsTemporary(current) ? dialog.ShowDialog(current) : dialog.ShowDialog();
            if (result == DlgResult.OK)
            {
                this.AddInHost.SetCustomer(dialog.Customer);
            }
        }

        /// <summary>
        /// Edits the customer in the customer dialog; the current customer is shown anew.
        /// </summary>
        public void EditCustomer(Customer customer)
        {
            ICustomerDialog dialog = this.AddInHost.UserInterface.GetCustomerDialog();
            if (dialog.ShowDialog(customer) == DlgResult.OK && IsCurrentCustomer(this.AddInHost, customer))
            {
                this.AddInHost.SetCustomer(customer);
            }
        }

        /// <summary>
        /// Deletes the customer after asking.
        /// </summary>
        /// <returns>Whether the customer was deleted.</returns>
        public bool DeleteCustomer(Customer customer)
        {
            return DeleteCustomer(this.AddInHost, customer);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the customers whose name contains the text, as the kernel's privacy mode says.
        /// </summary>
        internal static IList<Customer> GetCustomers(IFeetScanApplicationAddInHost host, string searchText)
        {
            return Customer.Search(searchText, host.PrivacyModeEnabled);
        }

        /// <summary>
        /// Deletes the customer with their scan data and documents after asking; when it is the
        /// current customer, a new temporary customer takes its place.
        /// </summary>
        /// <returns>Whether the customer was deleted.</returns>
        internal static bool DeleteCustomer(IFeetScanApplicationAddInHost host, Customer customer)
        {
            string question = string.Format(LngTextProvider.GetText("MessageDeleteCustomerQuestion"), customer.FullName);
            if (host.ShowMessageBox(question, MsgBoxButtons.YesNo, MsgBoxIcon.Question) != DlgResult.Yes)
            {
                return false;
            }
            Customer.Delete(customer.CustomerID);
            if (IsCurrentCustomer(host, customer))
            {
                host.SetCustomer(Customer.CreateTemporary(string.Empty, string.Empty));
            }
            return true;
        }

        #endregion

        #region Private Methods

        private static bool IsCurrentCustomer(IFeetScanApplicationAddInHost host, Customer customer)
        {
            return host.Customer != null && host.Customer.CustomerID == customer.CustomerID;
        }

        #endregion
    }

    /// <summary>
    /// The view of the customer management add-in (<see cref="CustomerMgmtAddIn"/>).
    /// </summary>
    public interface ICustomerMgmtControl
    {
        /// <summary>
        /// Lists the customers again.
        /// </summary>
        void UpdateUI();
    }
}
