using System.Collections.Generic;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Helpers for sequences.
    /// </summary>
    public static class EnumerationHelper
    {
        #region Public Methods

        /// <summary>
        /// Gets the items as a sequence.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(params T[] items)
        {
            return items;
        }

        #endregion
    }
}
