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
        /// Gets the customer edited.
        /// </summary>
        Customer Customer { get; }

        /// <summary>
        /// Edits the customer.
        /// </summary>
        DlgResult ShowDialog(Customer customer);
    }
}
