using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// What the orders add-in uses of the kernel.
    /// </summary>
    public partial interface IFeetScanApplicationAddInHost
    {
        /// <summary>
        /// Gets the store's billing address.
        /// </summary>
        Address BillingAddress { get; }

        /// <summary>
        /// Gets the store's shipping address.
        /// </summary>
        Address ShippingAddress { get; }
    }
}
