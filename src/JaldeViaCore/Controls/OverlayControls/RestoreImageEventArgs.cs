using System;

using JaldeVia.FsApplicationCore;

namespace JaldeVia.Controls.OverlayControls
{
    /// <summary>
    /// A foot whose scanned image is put back in place of an edited one.
    /// </summary>
    public class RestoreImageEventArgs : EventArgs
    {
        #region Private Fields

        private readonly Side m_Side;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the event data.
        /// </summary>
        /// <param name="side">The foot.</param>
        public RestoreImageEventArgs(Side side)
        {
            m_Side = side;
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

        #endregion
    }
}
