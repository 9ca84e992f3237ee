namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A shoe size unit with its text, for a list to choose from.
    /// </summary>
    public class ShoeSizeUnitItem
    {
        #region Construction

        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <param name="text">The text shown for the unit.</param>
        public ShoeSizeUnitItem(ShoeSizeUnit unit, string text)
        {
            this.Unit = unit;
            this.Text = text;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the unit.
        /// </summary>
        public ShoeSizeUnit Unit { get; private set; }

        /// <summary>
        /// Gets the text shown for the unit.
        /// </summary>
        public string Text { get; private set; }

        #endregion
    }
}
