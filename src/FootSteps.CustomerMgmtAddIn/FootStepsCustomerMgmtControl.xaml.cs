using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FootSteps.AddIns
{
	/// <summary>
	/// The customers in a list that the search box narrows; New, Edit and Delete, and Choose (or
	/// a double click) to make the selected customer the current one.
	/// </summary>
	public partial class FootStepsCustomerMgmtControl : UserControl, ICustomerMgmtControl
	{
		#region Private Fields

		private readonly CustomerMgmtAddIn m_AddIn;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates the view of the add-in, listing all customers.
		/// </summary>
		public FootStepsCustomerMgmtControl(CustomerMgmtAddIn addIn)
		{
			m_AddIn = addIn;
			this.InitializeComponent();
			this.UpdateUI();
		}

		#endregion

		#region ICustomerMgmtControl Members

		/// <summary>
		/// Lists the customers the search text finds.
		/// </summary>
		public void UpdateUI()
		{
			this.customerGrid.ItemsSource = m_AddIn.GetCustomers(this.txtSearch.Text);
		}

		#endregion

		#region Private Properties

		private Customer SelectedCustomer
		{
			get { return this.customerGrid.SelectedItem as Customer; }
		}

		#endregion

		#region Event Handlers

		private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.UpdateUI();
		}

		private void btnNew_Click(object sender, RoutedEventArgs e)
		{
			m_AddIn.NewCustomer();
			this.UpdateUI();
		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			if (this.SelectedCustomer != null)
			{
				m_AddIn.EditCustomer(this.SelectedCustomer);
				this.UpdateUI();
			}
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if (this.SelectedCustomer != null && m_AddIn.DeleteCustomer(this.SelectedCustomer))
			{
				this.UpdateUI();
			}
		}

		private void btnSelect_Click(object sender, RoutedEventArgs e)
		{
			if (this.SelectedCustomer != null)
			{
				m_AddIn.SelectCustomer(this.SelectedCustomer);
			}
		}

		private void customerGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			this.btnSelect_Click(sender, e);
		}

		#endregion
	}
}
