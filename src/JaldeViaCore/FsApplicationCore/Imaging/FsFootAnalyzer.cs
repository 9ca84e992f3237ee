using System;
using System.Collections.Generic;
using System.Drawing;
using JaldeVia.ImageAcquisition;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Measures one foot image as cut out of a scan: toes at the top, heel at the bottom, the
    /// background in <see cref="FsImageFilter.BackgroundColor"/>.
    /// </summary>
    /// <remarks>
    /// The rules, on the silhouette (every pixel that is not background) at the image's dpi:
    /// <list type="bullet">
    /// <item>foot length: the height from the topmost to the lowest silhouette row;</item>
    /// <item>ball width: the widest row (its silhouette pixels) in the front half;</item>
    /// <item>heel width: the widest row in the back quarter;</item>
    /// <item>midfoot width: the narrowest row in the middle third;</item>
    /// <item>arch index = midfoot width / ball width, which gives the FootType (FootMeasureRules.GetFootType);</item>
    /// <item>foot angle: the line from the heel row's centre to the ball row's centre against the
    /// vertical; a forefoot turned inwards by 10 degrees or more is a skew foot.</item>
    /// <item>the shop's measuring correction (<see cref="Global.MeasuringCorrection2D"/>, mm): the length
    /// gets its top (toes) and bottom (heel), each measured width its left and right.</item>
    /// </list>
    /// </remarks>
    public class FsFootAnalyzer : IFootAnalyzer
    {
        #region Constants

        /// <summary>The help page names of the measuring lines (a page is "Name.rtf").</summary>
        private const string FootLengthName = "FootLength";
        private const string BallWidthName = "BallWidth";
        private const string HeelWidthName = "HeelWidth";
        private const string MidfootWidthName = "MidfootWidth";

        /// <summary>A pixel whose channels all lie this close to the background colour is background.</summary>
        private const int BackgroundTolerance = 24;

        #endregion

        #region Members

        private Side m_Side;
        private float m_FootLength;
        private float m_BallWidth;
        private float m_HeelWidth;
        private float m_MidfootWidth;
        private float m_ArchIndex;
        private float m_FootAngle;
        private FootType m_FootType = FootType.Unknown;
        private bool m_IsSkewFoot;
        private List<FsMeasuringLine> m_MeasuringLines = new List<FsMeasuringLine>();

        #endregion

        #region Constructors

        /// <summary>
        /// Measures the foot image; an empty image gives zero measures and FootType.Unknown.
        /// </summary>
        /// <param name="image">The foot image.</param>
        /// <param name="side">The side of the foot.</param>
        public FsFootAnalyzer(FsImage image, Side side)
        {
            m_Side = side;
            if (!FsImage.IsNullOrEmpty(image))
            {
                Measure(image.Picture);
            }
        }

        /// <summary>
        /// Takes the foot type chosen without a scan ("No scan"); the measures are zero.
        /// </summary>
        /// <param name="footType">The foot type.</param>
        /// <param name="side">The side of the foot.</param>
        public FsFootAnalyzer(FootType footType, Side side)
        {
            m_Side = side;
            m_FootType = footType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the foot angle in degrees (heel-to-ball line against the vertical).
        /// </summary>
        public float FootAngle
        {
            get { return m_FootAngle; }
        }

        #endregion

        #region IFootAnalyzer Members

        public float FootLength
        {
            get { return m_FootLength; }
        }

        public float BallWidth
        {
            get { return m_BallWidth; }
        }

        public float HeelWidth
        {
            get { return m_HeelWidth; }
        }

        public float MidfootWidth
        {
            get { return m_MidfootWidth; }
        }

        public float ArchIndex
        {
            get { return m_ArchIndex; }
        }

        public FootType FootType
        {
            get { return m_FootType; }
        }

        public bool IsSkewFoot
        {
            get { return m_IsSkewFoot; }
        }

        public float GetShoeSizeMondopoint(int shoesizeCorrection)
        {
            return FootMeasureRules.GetMondopoint(m_FootLength, shoesizeCorrection);
        }

        public float GetShoeSizeEuropean(int shoesizeCorrection)
        {
            return FootMeasureRules.GetEuropeanSize(m_FootLength, shoesizeCorrection);
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Gets the measuring lines in image pixels (length, ball, heel and midfoot), which the
        /// picture box marks.
        /// </summary>
        internal IList<FsMeasuringLine> MeasuringLines
        {
            get { return m_MeasuringLines; }
        }

        #endregion

        #region Private methods

        private void Measure(Bitmap picture)
        {
            int width = picture.Width;
            int height = picture.Height;
            int[] pixels = GdiHelpers.GetArgbPixels(picture);
            Color background = FsImageFilter.BackgroundColor;

            // Per row: the silhouette's pixel count, its leftmost and rightmost pixel and the sum
            // of its x positions (for the row's centre).
            var count = new int[height];
            var minX = new int[height];
            var maxX = new int[height];
            var sumX = new long[height];
            int top = -1;
            int bottom = -1;
            for (int y = 0; y < height; y++)
            {
                minX[y] = width;
                maxX[y] = -1;
                for (int x = 0; x < width; x++)
                {
                    if (IsFoot(pixels[y * width + x], background))
                    {
                        count[y]++;
                        sumX[y] += x;
                        minX[y] = Math.Min(minX[y], x);
                        maxX[y] = Math.Max(maxX[y], x);
                    }
                }
                if (count[y] > 0)
                {
                    if (top < 0)
                    {
                        top = y;
                    }
                    bottom = y;
                }
            }
            if (top < 0)
            {
                return;
            }

            float mmPerPixelX = 25.4f / picture.HorizontalResolution;
            float mmPerPixelY = 25.4f / picture.VerticalResolution;
            int lengthInPixels = bottom - top + 1;
            int ballRow = FindRow(count, top, top + lengthInPixels / 2, true);
            int heelRow = FindRow(count, bottom - lengthInPixels / 4, bottom, true);
            int midfootRow = FindRow(count, top + lengthInPixels / 3, top + 2 * lengthInPixels / 3, false);

            FsPadding correction = Global.MeasuringCorrection2D;
            m_FootLength = lengthInPixels * mmPerPixelY + correction.Top + correction.Bottom;
            m_BallWidth = count[ballRow] * mmPerPixelX + correction.Left + correction.Right;
            m_HeelWidth = count[heelRow] * mmPerPixelX + correction.Left + correction.Right;
            m_MidfootWidth = count[midfootRow] > 0 ? count[midfootRow] * mmPerPixelX + correction.Left + correction.Right : 0f;
            m_ArchIndex = FootMeasureRules.GetArchIndex(m_MidfootWidth, m_BallWidth);
            m_FootType = FootMeasureRules.GetFootType(m_ArchIndex);

            float ballCentre = (float)sumX[ballRow] / count[ballRow];
            float heelCentre = (float)sumX[heelRow] / count[heelRow];
            m_FootAngle = FootMeasureRules.GetFootAngle((ballCentre - heelCentre) * mmPerPixelX, (heelRow - ballRow) * mmPerPixelY);
            m_IsSkewFoot = FootMeasureRules.IsSkewFoot(m_FootAngle, m_Side);

            m_MeasuringLines.Add(new FsMeasuringLine(FootLengthName,
                new PointF((float)sumX[top] / count[top], top), new PointF((float)sumX[bottom] / count[bottom], bottom + 1)));
            m_MeasuringLines.Add(CreateWidthLine(BallWidthName, ballRow, minX, maxX));
            m_MeasuringLines.Add(CreateWidthLine(HeelWidthName, heelRow, minX, maxX));
            if (count[midfootRow] > 0)
            {
                m_MeasuringLines.Add(CreateWidthLine(MidfootWidthName, midfootRow, minX, maxX));
            }
            else
            {
                var middle = new PointF((ballCentre + heelCentre) / 2f, midfootRow);
                m_MeasuringLines.Add(new FsMeasuringLine(MidfootWidthName, middle, middle));
            }
        }

        /// <summary>
        /// The widest (or narrowest) row from <paramref name="first"/> to <paramref name="last"/>.
        /// </summary>
        private static int FindRow(int[] count, int first, int last, bool widest)
        {
            int found = first;
            for (int y = first; y <= last; y++)
            {
                if (widest ? count[y] > count[found] : count[y] < count[found])
                {
                    found = y;
                }
            }
            return found;
        }

        private static FsMeasuringLine CreateWidthLine(string name, int row, int[] minX, int[] maxX)
        {
            return new FsMeasuringLine(name, new PointF(minX[row], row + 0.5f), new PointF(maxX[row] + 1, row + 0.5f));
        }

        private static bool IsFoot(int argb, Color background)
        {
            Color color = Color.FromArgb(argb);
            if (color.A < 128)
            {
                return false;
            }
            return Math.Abs(color.R - background.R) > BackgroundTolerance
                || Math.Abs(color.G - background.G) > BackgroundTolerance
                || Math.Abs(color.B - background.B) > BackgroundTolerance;
        }

        #endregion
    }

    /// <summary>
    /// A measuring line of the foot analyzer, in image pixels, named as its help page.
    /// </summary>
    internal sealed class FsMeasuringLine
    {
        internal FsMeasuringLine(string name, PointF from, PointF to)
        {
            this.Name = name;
            this.From = from;
            this.To = to;
        }

        internal string Name { get; private set; }

        internal PointF From { get; private set; }

        internal PointF To { get; private set; }
    }
}
