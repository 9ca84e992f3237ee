using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Helpers between GDI+ images and WPF images.
    /// </summary>
    public static class WPFImageHelper
    {
        #region Public Methods

        /// <summary>
        /// Makes a frozen WPF image of a GDI+ image.
        /// </summary>
        /// <param name="image">The GDI+ image; null gives no WPF image.</param>
        /// <param name="result">The WPF image, or null.</param>
        /// <returns>Whether there was an image to convert.</returns>
        public static bool GdiImageToWpfImage(System.Drawing.Image image, out BitmapSource result)
        {
            result = null;
            if (image == null)
            {
                return false;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                result = bitmap;
            }
            return true;
        }

        /// <summary>
        /// Frees a GDI object, such as the handle of <c>Bitmap.GetHbitmap</c>.
        /// </summary>
        public static bool DeleteObject(IntPtr hObject)
        {
            return NativeMethods.DeleteObject(hObject);
        }

        #endregion
    }
}
