using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JaldeVia.Controls
{
    /// <summary>
    /// A label naming a media file of <see cref="MediaFileDirectory"/>; a click on it asks for the
    /// file to be played (<see cref="PlayMediaRequest"/>).
    /// </summary>
    public class FsMediaLabel : Label
    {
        #region Private Fields

        private readonly TextBlock m_TextBlock;
        private string m_MediaFileDirectory;
        private string m_MediaFileName;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an empty media label that looks like the other labels.
        /// </summary>
        public FsMediaLabel()
        {
            // A TextBlock, because a plain string content would turn an underscore of the file
            // name into an access key.
            m_TextBlock = new TextBlock();
            m_TextBlock.TextDecorations = TextDecorations.Underline;
            this.Content = m_TextBlock;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the label is clicked while it names a file; the event data holds the file's
        /// full path.
        /// </summary>
        public event EventHandler<FileEventArgs> PlayMediaRequest;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the folder the media file is in.
        /// </summary>
        public string MediaFileDirectory
        {
            get { return m_MediaFileDirectory; }
            set { m_MediaFileDirectory = value; }
        }

        /// <summary>
        /// Gets or sets the media file's name (with extension) in <see cref="MediaFileDirectory"/>.
        /// The label shows it without extension; null or empty leaves the label blank and not
        /// clickable.
        /// </summary>
        public string MediaFileName
        {
            get { return m_MediaFileName; }
            set
            {
                m_MediaFileName = value;
                bool hasFile = !string.IsNullOrEmpty(value);
                m_TextBlock.Text = hasFile ? Path.GetFileNameWithoutExtension(value) : string.Empty;
                this.Cursor = hasFile ? Cursors.Hand : null;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises <see cref="PlayMediaRequest"/> with the path of the named file.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!string.IsNullOrEmpty(m_MediaFileName) && this.PlayMediaRequest != null)
            {
                e.Handled = true;
                string filePath = Path.Combine(m_MediaFileDirectory, m_MediaFileName);
                this.PlayMediaRequest(this, new FileEventArgs(filePath));
            }
        }

        #endregion
    }
}
