using System;
using System.IO;
using System.Linq;
using JaldeVia.FsApplicationCore;

namespace JaldeVia.Controls
{
    /// <summary>
    /// Tells which files the media player shows: images, and the videos Windows' media player
    /// plays.
    /// </summary>
    internal static class MediaFileHelper
    {
        #region Private Fields

        private static readonly string[] m_VideoExtensions = { ".mp4", ".m4v", ".wmv", ".avi", ".mpg", ".mpeg", ".mov" };

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets whether the file's extension is one of a video.
        /// </summary>
        internal static bool IsVideoFile(string filePath)
        {
            return m_VideoExtensions.Contains(Path.GetExtension(filePath), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets whether the file is an image or a video.
        /// </summary>
        internal static bool IsMediaFile(string filePath)
        {
            return FileHelper.IsImageFile(filePath) || IsVideoFile(filePath);
        }

        #endregion
    }
}
