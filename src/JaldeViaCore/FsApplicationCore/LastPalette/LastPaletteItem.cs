namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// An item of the lasts palette of the last fitting: a category or a last. The palette's tree
    /// shows an item by its text (<see cref="ToString"/>).
    /// </summary>
    public abstract class LastPaletteItem
    {
        #region Constructors

        /// <summary>
        /// Makes an item with its name.
        /// </summary>
        protected LastPaletteItem(string name)
        {
            this.Name = name;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets whether the item is the one chosen in the palette.
        /// </summary>
        public bool IsSelected { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the text the palette shows: the name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        #endregion
    }
}
