using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using JaldeVia.FsApplicationCore;

namespace JaldeVia.Controls
{
    /// <summary>
    /// Shows the images and plays the videos of a folder (<see cref="MediaDirectory"/>) or of a
    /// list (<see cref="SetMediaFiles"/>), one after the other. While auto play is on, an image
    /// stays for <see cref="ImageDisplayTime"/> seconds and a video to its end, then the next
    /// file follows; after the last file the first comes again.
    /// </summary>
    public class FsMediaPlayer : UserControl
    {
        #region Private Fields

        private const int DefaultImageDisplayTime = 10;

        private readonly Image m_Image;
        private readonly MediaElement m_MediaElement;
        private readonly DispatcherTimer m_ImageTimer;
        private List<string> m_MediaFiles = new List<string>();
        private string m_MediaDirectory;
        private int m_ImageDisplayTime = DefaultImageDisplayTime;
        private int m_CurrentMediaFileIndex = -1;
        private bool m_IsAutoPlayEnabled;
        private bool m_IsVideoShown;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a player with no files.
        /// </summary>
        public FsMediaPlayer()
        {
            m_Image = new Image();
            m_Image.Stretch = Stretch.Uniform;

            m_MediaElement = new MediaElement();
            m_MediaElement.Stretch = Stretch.Uniform;
            // Played, paused and stopped from here only; taken out of the tree (window closed),
            // it releases its file.
            m_MediaElement.LoadedBehavior = MediaState.Manual;
            m_MediaElement.UnloadedBehavior = MediaState.Close;
            m_MediaElement.Visibility = Visibility.Collapsed;
            m_MediaElement.MediaEnded += this.MediaElement_MediaEnded;
            m_MediaElement.MediaFailed += this.MediaElement_MediaFailed;

            Grid grid = new Grid();
            grid.Children.Add(m_Image);
            grid.Children.Add(m_MediaElement);
            this.Content = grid;

            m_ImageTimer = new DispatcherTimer();
            m_ImageTimer.Interval = TimeSpan.FromSeconds(m_ImageDisplayTime);
            m_ImageTimer.Tick += this.ImageTimer_Tick;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the folder whose images and videos are played, in the order of their names.
        /// Setting it replaces the list like <see cref="SetMediaFiles"/>; a missing folder gives an
        /// empty list.
        /// </summary>
        public string MediaDirectory
        {
            get { return m_MediaDirectory; }
            set
            {
                m_MediaDirectory = value;
                IEnumerable<string> files = Enumerable.Empty<string>();
                if (!string.IsNullOrEmpty(value) && Directory.Exists(value))
                {
                    files = Directory.GetFiles(value)
                        .Where(MediaFileHelper.IsMediaFile)
                        .OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
                }
                this.SetMediaFiles(files);
            }
        }

        /// <summary>
        /// Gets or sets how many seconds an image is shown during auto play; values below one
        /// count as one second.
        /// </summary>
        public int ImageDisplayTime
        {
            get { return m_ImageDisplayTime; }
            set
            {
                m_ImageDisplayTime = value;
                m_ImageTimer.Interval = TimeSpan.FromSeconds(Math.Max(1, value));
            }
        }

        /// <summary>
        /// Gets whether auto play is on, i.e. the player moves on to the next file by itself.
        /// </summary>
        public bool IsAutoPlayEnabled
        {
            get { return m_IsAutoPlayEnabled; }
        }

        /// <summary>
        /// Gets the full paths of the files played.
        /// </summary>
        public ReadOnlyCollection<string> MediaFiles
        {
            get { return m_MediaFiles.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the index in <see cref="MediaFiles"/> of the file shown; -1 before the first file.
        /// </summary>
        public int CurrentMediaFileIndex
        {
            get { return m_CurrentMediaFileIndex; }
        }

        /// <summary>
        /// Gets the full path of the file shown; null before the first file.
        /// </summary>
        public string CurrentMediaFilePath
        {
            get { return m_CurrentMediaFileIndex >= 0 ? m_MediaFiles[m_CurrentMediaFileIndex] : null; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the files to play. Nothing is shown and auto play is off until
        /// <see cref="Play"/> or <see cref="ChangeMediaFile"/>.
        /// </summary>
        /// <param name="fileNames">Full paths of images and videos.</param>
        public void SetMediaFiles(IEnumerable<string> fileNames)
        {
            this.StopAutoPlay();
            m_MediaFiles = new List<string>(fileNames);
            m_CurrentMediaFileIndex = -1;
            this.ClearImage();
            this.ClearVideo();
        }

        /// <summary>
        /// Plays the files from the first one on, with auto play on.
        /// </summary>
        public void Play()
        {
            m_CurrentMediaFileIndex = -1;
            this.ChangeMediaFile();
        }

        /// <summary>
        /// Shows the next file (the first one after the last, or before any was shown) and turns
        /// auto play on. Does nothing while the list is empty.
        /// </summary>
        public void ChangeMediaFile()
        {
            if (m_MediaFiles.Count == 0)
            {
                return;
            }
            m_CurrentMediaFileIndex = (m_CurrentMediaFileIndex + 1) % m_MediaFiles.Count;
            m_IsAutoPlayEnabled = true;
            this.ShowCurrentMediaFile();
        }

        /// <summary>
        /// Turns auto play on: a shown image stays its full display time from now, a paused video
        /// plays on.
        /// </summary>
        public void StartAutoPlay()
        {
            m_IsAutoPlayEnabled = true;
            if (m_CurrentMediaFileIndex < 0)
            {
                return;
            }
            if (m_IsVideoShown)
            {
                m_MediaElement.Play();
            }
            else
            {
                m_ImageTimer.Stop();
                m_ImageTimer.Start();
            }
        }

        /// <summary>
        /// Turns auto play off: the shown image stays, a video pauses.
        /// </summary>
        public void StopAutoPlay()
        {
            m_IsAutoPlayEnabled = false;
            m_ImageTimer.Stop();
            if (m_IsVideoShown)
            {
                m_MediaElement.Pause();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the current file: an image in the image box, anything else in the media element.
        /// A file that can't be shown leaves the player blank for an image's display time.
        /// </summary>
        private void ShowCurrentMediaFile()
        {
            m_ImageTimer.Stop();
            string filePath = this.CurrentMediaFilePath;
            if (FileHelper.IsImageFile(filePath))
            {
                this.ClearVideo();
                m_Image.Source = LoadImage(filePath);
                m_Image.Visibility = Visibility.Visible;
                if (m_IsAutoPlayEnabled)
                {
                    m_ImageTimer.Start();
                }
            }
            else
            {
                this.ClearImage();
                // Cleared first, so the same video set again (a list of one) is opened anew
                // and starts from its beginning.
                m_MediaElement.Source = null;
                m_MediaElement.Source = new Uri(filePath, UriKind.Absolute);
                m_MediaElement.Visibility = Visibility.Visible;
                m_IsVideoShown = true;
                m_MediaElement.Play();
            }
        }

        /// <summary>
        /// Reads an image fully, so the file is not kept open. Returns null when it can't be read.
        /// </summary>
        private static ImageSource LoadImage(string filePath)
        {
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(filePath, UriKind.Absolute);
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception ex)
            {
                FeetScanApplication.LogError(ex);
                return null;
            }
        }

        private void ClearImage()
        {
            m_Image.Source = null;
            m_Image.Visibility = Visibility.Collapsed;
        }

        private void ClearVideo()
        {
            m_IsVideoShown = false;
            m_MediaElement.Close();
            m_MediaElement.Source = null;
            m_MediaElement.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Events

        private void ImageTimer_Tick(object sender, EventArgs e)
        {
            this.ChangeMediaFile();
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            if (m_IsAutoPlayEnabled)
            {
                this.ChangeMediaFile();
            }
        }

        /// <summary>
        /// A video that can't be played is treated like an unreadable image.
        /// </summary>
        private void MediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            FeetScanApplication.LogError(e.ErrorException);
            this.ClearVideo();
            if (m_IsAutoPlayEnabled)
            {
                m_ImageTimer.Start();
            }
        }

        #endregion
    }
}
