using System;
using System.IO;
using System.Linq;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Helpers for files.
    /// </summary>
    public static class FileHelper
    {
        #region Private Fields

        private static readonly string[] m_ImageExtensions = { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff" };

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets whether the file is an image, by its extension.
        /// </summary>
        public static bool IsImageFile(string path)
        {
            return m_ImageExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
        }

        #endregion
    }
}
