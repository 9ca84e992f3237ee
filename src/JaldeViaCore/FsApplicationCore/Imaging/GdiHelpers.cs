using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Bitmap helpers shared by the image filter, the foot analyzer, the picture box and the
    /// scanner settings dialog.
    /// </summary>
    public static class GdiHelpers
    {
        #region Public methods

        /// <summary>
        /// Copies a bitmap into a new 32 bit ARGB bitmap of the same size and resolution.
        /// </summary>
        /// <param name="source">The bitmap to copy.</param>
        /// <returns>The copy.</returns>
        public static Bitmap CopyBitmap(Bitmap source)
        {
            return DrawScaled(source, source.Width, source.Height, null);
        }

        /// <summary>
        /// Creates a brush that paints the image with a gamma and with colour offsets.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="gamma">The gamma (1 leaves the image as it is).</param>
        /// <param name="red">Offset added to red, in percent of the full range.</param>
        /// <param name="green">Offset added to green, in percent of the full range.</param>
        /// <param name="blue">Offset added to blue, in percent of the full range.</param>
        /// <param name="alpha">Offset added to alpha, in percent of the full range.</param>
        /// <param name="attr">The attributes the brush is made with; they get the colour matrix and the gamma.</param>
        /// <returns>The brush; the caller disposes it.</returns>
        public static TextureBrush CreateTextureBrush(Bitmap image, float gamma, float red, float green, float blue, float alpha, ImageAttributes attr)
        {
            var matrix = new ColorMatrix();
            matrix.Matrix40 = red / 100f;
            matrix.Matrix41 = green / 100f;
            matrix.Matrix42 = blue / 100f;
            matrix.Matrix43 = alpha / 100f;
            attr.SetColorMatrix(matrix);
            attr.SetGamma(gamma);
            return new TextureBrush(image, new Rectangle(0, 0, image.Width, image.Height), attr);
        }

        /// <summary>
        /// Creates a brush that paints the image with a gamma and the same offset on red, green
        /// and blue.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="gamma">The gamma (1 leaves the image as it is).</param>
        /// <param name="offset">Offset added to red, green and blue, in percent of the full range.</param>
        /// <param name="attr">The attributes the brush is made with.</param>
        /// <returns>The brush; the caller disposes it.</returns>
        public static TextureBrush CreateTextureBrush(Bitmap image, float gamma, float offset, ImageAttributes attr)
        {
            return CreateTextureBrush(image, gamma, offset, offset, offset, 0f, attr);
        }

        /// <summary>
        /// Puts two scans side by side: <paramref name="first"/> on the left, <paramref name="second"/>
        /// on the right, at the first one's resolution.
        /// </summary>
        /// <param name="first">The left part.</param>
        /// <param name="second">The right part.</param>
        /// <returns>The joined bitmap, or null when either part is null.</returns>
        public static Bitmap JoinBitmaps(Bitmap first, Bitmap second)
        {
            if (first == null || second == null)
            {
                return null;
            }
            var joined = new Bitmap(first.Width + second.Width, Math.Max(first.Height, second.Height), PixelFormat.Format32bppArgb);
            joined.SetResolution(first.HorizontalResolution, first.VerticalResolution);
            using (var graph = Graphics.FromImage(joined))
            {
                graph.Clear(Color.White);
                graph.DrawImage(first, new Rectangle(0, 0, first.Width, first.Height));
                graph.DrawImage(second, new Rectangle(first.Width, 0, second.Width, second.Height));
            }
            return joined;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Draws a bitmap into a new 32 bit ARGB bitmap of the given size; the resolution is
        /// scaled with the size, so the physical size stays the same.
        /// </summary>
        internal static Bitmap DrawScaled(Bitmap source, int width, int height, ImageAttributes attr)
        {
            var target = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb);
            target.SetResolution(source.HorizontalResolution * target.Width / source.Width, source.VerticalResolution * target.Height / source.Height);
            using (var graph = Graphics.FromImage(target))
            {
                graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                graph.DrawImage(source, new Rectangle(0, 0, target.Width, target.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attr);
            }
            return target;
        }

        /// <summary>
        /// Brightness, contrast and saturation as one colour matrix: saturation mixes each channel
        /// with the luminance (0.299 R + 0.587 G + 0.114 B), brightness then scales the channels,
        /// and contrast stretches them around the middle grey: c' = (c - 0.5) * contrast + 0.5.
        /// All three are factors; 1 leaves the image as it is.
        /// </summary>
        internal static ColorMatrix CreateCorrectionMatrix(float brightness, float contrast, float saturation)
        {
            float[] luminance = { 0.299f, 0.587f, 0.114f };
            var matrix = new ColorMatrix();
            for (int row = 0; row < 3; row++)
            {
                for (int column = 0; column < 3; column++)
                {
                    float value = (1f - saturation) * luminance[row] + (row == column ? saturation : 0f);
                    matrix[row, column] = value * brightness * contrast;
                }
                matrix[4, row] = 0.5f * (1f - contrast);
            }
            return matrix;
        }

        /// <summary>
        /// Reads the pixels of a bitmap as 32 bit ARGB values, row by row.
        /// </summary>
        internal static int[] GetArgbPixels(Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            var pixels = new int[width * height];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width, width);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return pixels;
        }

        /// <summary>
        /// Makes a 32 bit ARGB bitmap from pixels read by <see cref="GetArgbPixels"/>.
        /// </summary>
        internal static Bitmap CreateBitmap(int[] pixels, int width, int height, float dpiX, float dpiY)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            bitmap.SetResolution(dpiX, dpiY);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(pixels, y * width, data.Scan0 + y * data.Stride, width);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }

        /// <summary>
        /// The file format an image file name asks for by its extension (PNG when unknown).
        /// </summary>
        internal static ImageFormat GetImageFormat(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case ".bmp":
                    return ImageFormat.Bmp;
                case ".tif":
                case ".tiff":
                    return ImageFormat.Tiff;
                default:
                    return ImageFormat.Png;
            }
        }

        #endregion
    }
}
