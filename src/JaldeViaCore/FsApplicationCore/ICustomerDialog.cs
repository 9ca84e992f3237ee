using System;

using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The dialog that edits a customer; <see cref="IFeetScanApplicationDialog.ShowDialog"/>
    /// edits a new one.
    /// </summary>
    public interface ICustomerDialog : IFeetScanApplicationDialog
    {
        /// <summary>
        /// Gets the customer edited, or sets the customer to edit.
        /// </summary>
        Customer Customer { get; set; }

        /// <summary>
        /// Edits the customer.
        /// </summary>
        DlgResult ShowDialog(Customer customer);
    }
}
