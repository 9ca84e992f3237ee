using System;
using System.Drawing;
using System.IO;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A foot or scan image: a bitmap and the file it comes from or is saved to.
    /// </summary>
    public class FsImage : IDisposable
    {
        #region Members

        private Bitmap m_Picture;
        private string m_FileName;

        #endregion

        #region Constructors

        /// <summary>
        /// Loads the image file. The file is read into memory and is not kept open, so it may be
        /// overwritten or deleted afterwards.
        /// </summary>
        /// <param name="fileName">The image file.</param>
        public FsImage(string fileName)
        {
            m_FileName = fileName;
            using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
            using (var loaded = new Bitmap(stream))
            {
                m_Picture = GdiHelpers.CopyBitmap(loaded);
            }
        }

        /// <summary>
        /// Makes an image of a bitmap that is (to be) saved as <paramref name="fileName"/>. The
        /// image takes the bitmap over.
        /// </summary>
        /// <param name="picture">The bitmap.</param>
        /// <param name="fileName">The file name.</param>
        public FsImage(Bitmap picture, string fileName)
        {
            m_Picture = picture;
            m_FileName = fileName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the bitmap.
        /// </summary>
        public Bitmap Picture
        {
            get { return m_Picture; }
        }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tells whether there is no image or no bitmap.
        /// </summary>
        public static bool IsNullOrEmpty(FsImage image)
        {
            return image == null || image.Picture == null;
        }

        /// <summary>
        /// A new file name in the temporary folder for a scan (a PNG, so that no colour is lost
        /// before the background is keyed out).
        /// </summary>
        public static string GetTemporaryFileName()
        {
            return Path.Combine(Path.GetTempPath(), "FootSteps_" + Guid.NewGuid().ToString("N") + ".png");
        }

        /// <summary>
        /// Saves the bitmap to <see cref="FileName"/>, in the format its extension names, and
        /// creates the folder when it is missing.
        /// </summary>
        public void Save()
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(m_FileName));
            Directory.CreateDirectory(directory);
            m_Picture.Save(m_FileName, GdiHelpers.GetImageFormat(m_FileName));
        }

        /// <summary>
        /// Releases the bitmap.
        /// </summary>
        public void Dispose()
        {
            if (m_Picture != null)
            {
                m_Picture.Dispose();
                m_Picture = null;
            }
        }

        #endregion
    }
}
