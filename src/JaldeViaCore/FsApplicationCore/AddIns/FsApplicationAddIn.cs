using System.Collections.Generic;
using System.Windows;

using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Common base of the add-in bases: the kernel that made the add-in, the customer it shows,
    /// its identity and its menu actions.
    /// </summary>
    public abstract class FsApplicationAddIn : IFeetScanApplicationAddIn
    {
        #region Private Fields

        private readonly IFeetScanApplicationAddInHost m_AddInHost;
        private Customer m_Customer;
        private bool m_IsEnabled = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected FsApplicationAddIn(IFeetScanApplicationAddInHost addInHost)
        {
            m_AddInHost = addInHost;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the kernel that made the add-in.
        /// </summary>
        public IFeetScanApplicationAddInHost AddInHost
        {
            get { return m_AddInHost; }
        }

        /// <summary>
        /// Gets the customer the add-in shows; may be null.
        /// </summary>
        public Customer Customer
        {
            get { return m_Customer; }
        }

        /// <summary>
        /// Gets or sets whether an optional add-in is shown.
        /// </summary>
        public virtual bool IsEnabled
        {
            get { return m_IsEnabled; }
            set { m_IsEnabled = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the add-in's id, which also orders the tabs.
        /// </summary>
        public abstract int GetSortIdentifier();

        /// <summary>
        /// Gets the add-in's name: a valid WPF element name, also the name of its settings.
        /// </summary>
        public abstract string GetName();

        /// <summary>
        /// Gets the name of the tab: the text of the add-in's name in the current language.
        /// </summary>
        public virtual string GetDisplayName()
        {
            return LngTextProvider.GetText(this.GetName());
        }

        /// <summary>
        /// Gets whether the add-in has a tab in the mode; by default in every mode.
        /// </summary>
        public virtual bool IsActive(ApplicationMode mode)
        {
            return true;
        }

        /// <summary>
        /// Gets whether the user can hide the add-in; by default not.
        /// </summary>
        public virtual bool IsOptional()
        {
            return false;
        }

        /// <summary>
        /// Gets the add-in's view.
        /// </summary>
        public abstract FrameworkElement GetUserControl();

        /// <summary>
        /// Shows the current settings in the view.
        /// </summary>
        public virtual void UpdateUI()
        {
        }

        /// <summary>
        /// Called when another add-in becomes the active one.
        /// </summary>
        public virtual void Deactivate()
        {
        }

        /// <summary>
        /// Gets the add-in's menu actions; by default none.
        /// </summary>
        public virtual IEnumerable<MenuAction> GetMenuActions()
        {
            return new MenuAction[0];
        }

        /// <summary>
        /// Hands the current customer to the add-in.
        /// </summary>
        public virtual void SetCustomer(Customer customer)
        {
            m_Customer = customer;
        }

        /// <summary>
        /// Gets the customer the add-in shows.
        /// </summary>
        public virtual Customer GetCustomer()
        {
            return m_Customer;
        }

        /// <summary>
        /// Gets whether the customer has what the add-in needs; by default any customer will do.
        /// </summary>
        public virtual bool ValidateRequiredData(Customer customer, out string message)
        {
            message = null;
            return true;
        }

        #endregion
    }
}
