using System;
using System.Drawing;
using System.Drawing.Imaging;
using JaldeVia.FsApplicationCore;

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// Prepares scans: brightness, contrast and saturation correction, keying out the scanner
    /// background by colour, and cutting both feet out of a scan of both feet.
    /// </summary>
    /// <remarks>
    /// The scanner sees the soles from below, so on a scan of both feet (toes at the top) the
    /// right foot lies on the left half and the left foot on the right half.
    /// </remarks>
    public class FsImageFilter
    {
        #region Nested types

        /// <summary>
        /// How much of a scan is worked on.
        /// </summary>
        public enum ImageProcessingMode
        {
            /// <summary>The whole scan at its full resolution.</summary>
            Memory,
            /// <summary>A scan larger than one megapixel is first scaled down to one megapixel (for previews).</summary>
            UseIfOneMegaPixel
        }

        #endregion

        #region Constants

        private const int OneMegaPixel = 1000000;

        /// <summary>The largest distance of two RGB colours: sqrt(3 * 255²).</summary>
        private static readonly double MaxColorDistance = Math.Sqrt(3d * 255d * 255d);

        #endregion

        #region Members

        private FsImageFilterSettings m_Settings = FsImageFilterSettings.Default;

        #endregion

        #region Static properties

        /// <summary>
        /// Gets or sets the brightness factor applied before extraction (1: unchanged).
        /// </summary>
        public static float PreprocessingBrightnessCorrection { get; set; } = 1f;

        /// <summary>
        /// Gets or sets the contrast factor applied before extraction (1: unchanged).
        /// </summary>
        public static float PreprocessingContrastCorrection { get; set; } = 1f;

        /// <summary>
        /// Gets or sets the saturation factor applied before extraction (1: unchanged).
        /// </summary>
        public static float PreprocessingSaturationCorrection { get; set; } = 1f;

        /// <summary>
        /// Gets the colour that stands where the background was keyed out.
        /// </summary>
        public static Color BackgroundColor
        {
            get { return Color.White; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the keying settings.
        /// </summary>
        public FsImageFilterSettings Settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// The key colour of a hue (0–359) at full saturation and the given brightness (0–255),
        /// as HSV to RGB.
        /// </summary>
        public static Color ColorkeyRawValueToColor(int rawHue, byte brightness)
        {
            int hue = ((rawHue % 360) + 360) % 360;
            double sector = hue / 60d;
            double falling = 1d - Math.Abs(sector % 2d - 1d);
            int full = brightness;
            int part = (int)Math.Round(brightness * falling);
            switch ((int)sector)
            {
                case 0: return Color.FromArgb(full, part, 0);
                case 1: return Color.FromArgb(part, full, 0);
                case 2: return Color.FromArgb(0, full, part);
                case 3: return Color.FromArgb(0, part, full);
                case 4: return Color.FromArgb(part, 0, full);
                default: return Color.FromArgb(full, 0, part);
            }
        }

        /// <summary>
        /// The key colour of a hue (0–359) at full saturation and full brightness.
        /// </summary>
        public static Color ColorkeyRawValueToColor(int rawHue)
        {
            return ColorkeyRawValueToColor(rawHue, 255);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the image by a copy corrected in brightness, contrast and saturation (factors,
        /// 1: unchanged); the image passed in is disposed.
        /// </summary>
        public void ApplyImageCorrectionOnImage(ref Bitmap image, float brightness, float contrast, float saturation)
        {
            Bitmap corrected;
            using (var attr = new ImageAttributes())
            {
                attr.SetColorMatrix(GdiHelpers.CreateCorrectionMatrix(brightness, contrast, saturation));
                corrected = GdiHelpers.DrawScaled(image, image.Width, image.Height, attr);
            }
            image.Dispose();
            image = corrected;
        }

        /// <summary>
        /// A copy of the scan as the mode says (full size, or scaled down to one megapixel).
        /// </summary>
        public Bitmap CopyImage(Bitmap source, ImageProcessingMode mode)
        {
            return PrepareImage(source, mode, false);
        }

        /// <summary>
        /// Cuts both feet out of the scan (as the mode says) with their bounds in the worked-on
        /// image; a foot is the bounding box of the non-background pixels on its half, with the
        /// background in <see cref="BackgroundColor"/>. A half without a foot gives null and an
        /// empty rectangle.
        /// </summary>
        public void ExtractFeetFromScan(Bitmap scan, out Bitmap leftFoot, out Rectangle leftBounds, out Bitmap rightFoot, out Rectangle rightBounds, ImageProcessingMode mode)
        {
            using (Bitmap work = PrepareImage(scan, mode, true))
            {
                int width = work.Width;
                int height = work.Height;
                int[] pixels = GdiHelpers.GetArgbPixels(work);
                bool[] foot = KeyOutBackground(pixels);
                rightBounds = FindBounds(foot, width, height, 0, width / 2);
                leftBounds = FindBounds(foot, width, height, width / 2, width);
                rightFoot = CutOut(pixels, foot, width, rightBounds, work);
                leftFoot = CutOut(pixels, foot, width, leftBounds, work);
            }
        }

        /// <summary>
        /// Cuts both feet out of the full scan after the preprocessing corrections
        /// (<see cref="PreprocessingBrightnessCorrection"/> and the others).
        /// </summary>
        public void ExtractFeetFromScan(Bitmap scan, out Bitmap leftFoot, out Bitmap rightFoot)
        {
            Bitmap corrected = GdiHelpers.CopyBitmap(scan);
            try
            {
                ApplyImageCorrectionOnImage(ref corrected, PreprocessingBrightnessCorrection, PreprocessingContrastCorrection, PreprocessingSaturationCorrection);
                Rectangle leftBounds;
                Rectangle rightBounds;
                ExtractFeetFromScan(corrected, out leftFoot, out leftBounds, out rightFoot, out rightBounds, ImageProcessingMode.Memory);
            }
            finally
            {
                corrected.Dispose();
            }
        }

        /// <summary>
        /// The whole scan with its background keyed out to <see cref="BackgroundColor"/>.
        /// </summary>
        public void ExtractFilteredImageFromScan(Bitmap scan, out Bitmap filtered)
        {
            using (Bitmap work = PrepareImage(scan, ImageProcessingMode.Memory, true))
            {
                int[] pixels = GdiHelpers.GetArgbPixels(work);
                bool[] foot = KeyOutBackground(pixels);
                int background = BackgroundColor.ToArgb();
                for (int i = 0; i < pixels.Length; i++)
                {
                    if (!foot[i])
                    {
                        pixels[i] = background;
                    }
                }
                filtered = GdiHelpers.CreateBitmap(pixels, work.Width, work.Height, work.HorizontalResolution, work.VerticalResolution);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A copy of the scan, scaled down to one megapixel when the mode asks for it, with the
        /// settings' gamma when <paramref name="applyGamma"/> and the settings ask for it.
        /// </summary>
        private Bitmap PrepareImage(Bitmap source, ImageProcessingMode mode, bool applyGamma)
        {
            double scale = 1d;
            long pixelCount = (long)source.Width * source.Height;
            if (mode == ImageProcessingMode.UseIfOneMegaPixel && pixelCount > OneMegaPixel)
            {
                scale = Math.Sqrt((double)OneMegaPixel / pixelCount);
            }
            using (var attr = new ImageAttributes())
            {
                if (applyGamma && m_Settings.GammaCorrection && m_Settings.Gamma > 0f)
                {
                    attr.SetGamma(m_Settings.Gamma);
                }
                return GdiHelpers.DrawScaled(source, (int)Math.Round(source.Width * scale), (int)Math.Round(source.Height * scale), attr);
            }
        }

        /// <summary>
        /// Marks the foot pixels: a pixel is background when its RGB distance to the key colour
        /// is at most ExtractionTreshold percent of the largest RGB distance.
        /// </summary>
        private bool[] KeyOutBackground(int[] pixels)
        {
            Color key = ColorkeyRawValueToColor(m_Settings.ColorFilterLowValue, (byte)Math.Max(0, Math.Min(255, m_Settings.ColorFilterBrightness)));
            double limit = m_Settings.ExtractionTreshold / 100d * MaxColorDistance;
            double limitSquared = limit * limit;
            var foot = new bool[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                int red = ((pixels[i] >> 16) & 0xFF) - key.R;
                int green = ((pixels[i] >> 8) & 0xFF) - key.G;
                int blue = (pixels[i] & 0xFF) - key.B;
                foot[i] = red * red + green * green + blue * blue > limitSquared;
            }
            return foot;
        }

        /// <summary>
        /// The bounding box of the foot pixels in the columns from <paramref name="firstColumn"/>
        /// up to (not including) <paramref name="endColumn"/>.
        /// </summary>
        private static Rectangle FindBounds(bool[] foot, int width, int height, int firstColumn, int endColumn)
        {
            int left = int.MaxValue;
            int right = -1;
            int top = int.MaxValue;
            int bottom = -1;
            for (int y = 0; y < height; y++)
            {
                for (int x = firstColumn; x < endColumn; x++)
                {
                    if (foot[y * width + x])
                    {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }
            return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        /// <summary>
        /// The bounds cut out of the worked-on image, with the background in <see cref="BackgroundColor"/>.
        /// </summary>
        private static Bitmap CutOut(int[] pixels, bool[] foot, int width, Rectangle bounds, Bitmap work)
        {
            if (bounds.IsEmpty)
            {
                return null;
            }
            int background = BackgroundColor.ToArgb();
            var cut = new int[bounds.Width * bounds.Height];
            for (int y = 0; y < bounds.Height; y++)
            {
                for (int x = 0; x < bounds.Width; x++)
                {
                    int source = (bounds.Y + y) * width + bounds.X + x;
                    cut[y * bounds.Width + x] = foot[source] ? pixels[source] : background;
                }
            }
            return GdiHelpers.CreateBitmap(cut, bounds.Width, bounds.Height, work.HorizontalResolution, work.VerticalResolution);
        }

        #endregion
    }
}
