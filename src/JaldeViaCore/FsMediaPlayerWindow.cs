using System;
using System.Windows;
using System.Windows.Media;

using JaldeVia.Controls;

namespace JaldeVia
{
    /// <summary>
    /// A window that holds only a <see cref="FsMediaPlayer"/>, opened over its owner to play media
    /// files; closing it ends the playing.
    /// </summary>
    public class FsMediaPlayerWindow : Window
    {
        #region Private Fields

        private readonly FsMediaPlayer m_MediaPlayer;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the window, owned by the given window and named like it.
        /// </summary>
        /// <param name="owner">The window the player is shown over.</param>
        public FsMediaPlayerWindow(Window owner)
        {
            this.Owner = owner;
            this.Title = owner.Title;
            this.ShowInTaskbar = false;
            this.Background = Brushes.Black;

            m_MediaPlayer = new FsMediaPlayer();
            this.Content = m_MediaPlayer;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the player that fills the window.
        /// </summary>
        public FsMediaPlayer MediaPlayer
        {
            get { return m_MediaPlayer; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Stops the slideshow timer, which would otherwise go on after the window has closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            m_MediaPlayer.StopAutoPlay();
            base.OnClosed(e);
        }

        #endregion
    }
}
