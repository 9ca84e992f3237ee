using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// The view of the orders add-in.
    /// </summary>
    public interface IOrdersControl
    {
        /// <summary>
        /// Gets the add-in of the view.
        /// </summary>
        OrdersAddIn AddIn { get; }

        /// <summary>
        /// Shows the order of the customer: heading, addresses, foot types and insole types, foot
        /// and pressure images, and the buttons.
        /// </summary>
        void Initialize(Customer customer);
    }
}
