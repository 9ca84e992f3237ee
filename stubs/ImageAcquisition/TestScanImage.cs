// Stand-in for the scanner driver (TWAIN/WIA), which can't run here: what the test scanner
// "sees". It draws plain foot-shaped silhouettes (the parts of the soles that touch the glass)
// on the scanner background colour that FsImageFilterSettings.Default keys out.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using JaldeVia.FsApplicationCore;

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// Draws the test scanner's scans.
    /// </summary>
    internal static class TestScanImage
    {
        #region Constants

        /// <summary>The width of one foot's column (A4 portrait), in mm; two make A3 landscape.</summary>
        private const float ColumnWidth = 210f;
        private const float PageHeight = 297f;

        /// <summary>Where the heel ends, from the top of the page, in mm.</summary>
        private const float HeelY = 282f;

        private static readonly Color SkinColor = Color.FromArgb(226, 186, 160);

        #endregion

        #region Methods

        /// <summary>
        /// A scan of the given feet, one A4 column each, at GlobalScannerSettings' resolution,
        /// rotation and mirroring. The scanner sees the soles from below, so a scan of both feet
        /// is drawn with the right foot on the left: <c>Draw(Side.Right, Side.Left)</c>.
        /// </summary>
        internal static Bitmap Draw(params Side[] feet)
        {
            int dpi = GlobalScannerSettings.Resolution > 0 ? GlobalScannerSettings.Resolution : 200;
            float pixelsPerMm = dpi / 25.4f;
            var scan = new Bitmap((int)Math.Round(feet.Length * ColumnWidth * pixelsPerMm), (int)Math.Round(PageHeight * pixelsPerMm), PixelFormat.Format24bppRgb);
            scan.SetResolution(dpi, dpi);
            FsImageFilterSettings key = FsImageFilterSettings.Default;
            using (var graph = Graphics.FromImage(scan))
            using (var skin = new SolidBrush(SkinColor))
            {
                graph.Clear(FsImageFilter.ColorkeyRawValueToColor(key.ColorFilterLowValue, (byte)key.ColorFilterBrightness));
                graph.SmoothingMode = SmoothingMode.AntiAlias;
                graph.ScaleTransform(pixelsPerMm, pixelsPerMm);
                for (int i = 0; i < feet.Length; i++)
                {
                    DrawFoot(graph, skin, feet[i], (i + 0.5f) * ColumnWidth);
                }
            }
            if (GlobalScannerSettings.RotateImage180Deg && GlobalScannerSettings.MirrorImage)
            {
                scan.RotateFlip(RotateFlipType.Rotate180FlipX);
            }
            else if (GlobalScannerSettings.RotateImage180Deg)
            {
                scan.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
            else if (GlobalScannerSettings.MirrorImage)
            {
                scan.RotateFlip(RotateFlipType.RotateNoneFlipX);
            }
            return scan;
        }

        /// <summary>
        /// Throws when no scanner is chosen.
        /// </summary>
        internal static void CheckDriver(ScannerDriverInfo driver)
        {
            if (driver == null || driver.IsEmpty)
            {
                throw new InvalidOperationException("No scanner driver selected.");
            }
        }

        /// <summary>
        /// A footprint 260 mm long, in mm from the heel's end: heel, the outer midfoot band (the
        /// arch does not touch the glass), ball and five toes. Its ball is 96 mm wide and its
        /// narrowest midfoot about 37 mm, an arch index of about 0.39 (a normal foot). Seen from
        /// below, the big toe faces the middle of the scan: to the right on the right foot, to
        /// the left on the left foot.
        /// </summary>
        private static void DrawFoot(Graphics graph, Brush skin, Side side, float centreX)
        {
            float inwards = side == Side.Right ? 1f : -1f;
            Func<float, float, PointF> point = (x, y) => new PointF(centreX + inwards * x, HeelY - y);
            Action<float, float, float, float> ellipse = (x, y, radiusX, radiusY) =>
            {
                PointF centre = point(x, y);
                graph.FillEllipse(skin, centre.X - radiusX, centre.Y - radiusY, 2f * radiusX, 2f * radiusY);
            };

            ellipse(0f, 38f, 31f, 38f);
            graph.FillPolygon(skin, new[] { point(-30f, 45f), point(-40f, 175f), point(28f, 160f), point(2f, 110f), point(15f, 55f) });
            ellipse(8f, 185f, 48f, 33f);
            ellipse(30f, 242f, 13f, 18f);
            ellipse(9f, 236f, 8f, 11f);
            ellipse(-7f, 229f, 7f, 10f);
            ellipse(-21f, 220f, 7f, 9f);
            ellipse(-33f, 207f, 7f, 8f);
        }

        #endregion
    }
}
