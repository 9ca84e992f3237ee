using System.Collections.Generic;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A category of the lasts palette (a folder of the lasts folder) with its lasts.
    /// </summary>
    public class LastPaletteCategoryItem : LastPaletteItem
    {
        #region Members

        private readonly List<LastPaletteItem> m_Children = new List<LastPaletteItem>();

        #endregion

        #region Constructors

        /// <summary>
        /// Makes a category without lasts.
        /// </summary>
        /// <param name="name">The name of the category.</param>
        public LastPaletteCategoryItem(string name)
            : base(name)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the lasts of the category, which the palette's tree shows under it.
        /// </summary>
        public IList<LastPaletteItem> Children
        {
            get { return m_Children; }
        }

        #endregion
    }
}
