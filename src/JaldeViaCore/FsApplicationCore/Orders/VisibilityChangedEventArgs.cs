using System;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Tells that a button of a view is to be shown or hidden.
    /// </summary>
    public class VisibilityChangedEventArgs : EventArgs
    {
        #region Construction

        /// <summary>
        /// Creates the event data.
        /// </summary>
        /// <param name="name">The name of the button.</param>
        /// <param name="isVisible">Whether the button is to be shown.</param>
        public VisibilityChangedEventArgs(string name, bool isVisible)
        {
            this.Name = name;
            this.IsVisible = isVisible;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the button.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets whether the button is to be shown.
        /// </summary>
        public bool IsVisible { get; private set; }

        #endregion
    }
}
