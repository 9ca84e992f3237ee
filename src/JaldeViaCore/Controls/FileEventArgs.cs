using System;

namespace JaldeVia.Controls
{
    /// <summary>
    /// Names the file an event is about, e.g. the media file a <see cref="FsMediaLabel"/> asks to play.
    /// </summary>
    public class FileEventArgs : EventArgs
    {
        #region Private Fields

        private readonly string m_FilePath;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the event data for the file at the given path.
        /// </summary>
        /// <param name="filePath">Full path of the file.</param>
        public FileEventArgs(string filePath)
        {
            m_FilePath = filePath;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the full path of the file.
        /// </summary>
        public string FilePath
        {
            get { return m_FilePath; }
        }

        #endregion
    }
}
