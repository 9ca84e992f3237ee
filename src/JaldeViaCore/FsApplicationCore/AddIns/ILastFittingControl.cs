namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// The view of the last fitting add-in (<see cref="LastFittingAddIn"/>).
    /// </summary>
    public interface ILastFittingControl
    {
        /// <summary>
        /// Gets the add-in of the view.
        /// </summary>
        LastFittingAddIn AddIn { get; }

        /// <summary>
        /// Clears what the view shows when another tab is shown.
        /// </summary>
        void Clear();

        /// <summary>
        /// Shows the shoe sizes and ball widths of the customer's feet.
        /// </summary>
        void InitCustomer();

        /// <summary>
        /// Shows the shoe sizes the display settings ask for.
        /// </summary>
        void UpdateShoesizeVisibility();
    }
}
