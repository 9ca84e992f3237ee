using System;

using JaldeVia.FsApplicationCore;

namespace JaldeVia.Controls.OverlayControls
{
    /// <summary>
    /// An edited foot image that replaces the scanned one for the analysis.
    /// </summary>
    public class OverrideImageEventArgs : EventArgs
    {
        #region Private Fields

        private readonly Side m_Side;
        private readonly FsImage m_Image;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the event data.
        /// </summary>
        /// <param name="side">The foot.</param>
        /// <param name="image">The edited image, with the file it is saved to.</param>
        public OverrideImageEventArgs(Side side, FsImage image)
        {
            m_Side = side;
            m_Image = image;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the foot.
        /// </summary>
        public Side Side
        {
            get { return m_Side; }
        }

        /// <summary>
        /// Gets the edited image.
        /// </summary>
        public FsImage Image
        {
            get { return m_Image; }
        }

        #endregion
    }
}
