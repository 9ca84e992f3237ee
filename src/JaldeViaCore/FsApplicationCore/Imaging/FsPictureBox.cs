using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Shows one foot image, fitted into the control, with its analyzer's measuring lines (help
    /// system), an overlay image (a last) and a saturation and gamma view.
    /// </summary>
    public class FsPictureBox : Control
    {
        #region Constants

        private const float HelpMarkRadius = 7f;
        private const float OverlayOpacity = 0.5f;

        #endregion

        #region Members

        private Side m_Side;
        private FsImage m_Picture;
        private FsFootAnalyzer m_FootAnalyzer;
        private Bitmap m_OverlayImage;
        private float m_OverlayImageAngle;
        private float m_OverlayImageScale = 1f;
        private string m_OverlayImageText = string.Empty;
        private float m_Saturation = 1f;
        private float m_Gamma = 1f;
        private bool m_UseHelpSystem;

        #endregion

        #region Constructors

        public FsPictureBox()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            this.BackColor = Color.White;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the side of the foot, which the analyzer of the foot image uses; set it
        /// before the image.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Side Side
        {
            get { return m_Side; }
            set { m_Side = value; }
        }

        /// <summary>
        /// Gets or sets the foot image; setting it measures the foot (see <see cref="FootAnalyzer"/>).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FsImage Picture
        {
            get { return m_Picture; }
            set
            {
                m_Picture = value;
                m_FootAnalyzer = FsImage.IsNullOrEmpty(value) ? null : new FsFootAnalyzer(value, m_Side);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets the analyzer of the shown foot image (null without an image).
        /// </summary>
        public FsFootAnalyzer FootAnalyzer
        {
            get { return m_FootAnalyzer; }
        }

        /// <summary>
        /// Gets or sets the overlay image (a last), half transparent over the foot, in the foot
        /// image's pixels. The box disposes an overlay image it replaces.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Bitmap OverlayImage
        {
            get { return m_OverlayImage; }
            set
            {
                if (m_OverlayImage != null && m_OverlayImage != value)
                {
                    m_OverlayImage.Dispose();
                }
                m_OverlayImage = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the overlay's own foot angle in degrees; the overlay is turned by the
        /// shown foot's angle minus this, so that its axis lies on the foot's axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float OverlayImageAngle
        {
            get { return m_OverlayImageAngle; }
            set
            {
                m_OverlayImageAngle = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the overlay's scale (1: the overlay's pixels are the foot image's pixels).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float OverlayImageScale
        {
            get { return m_OverlayImageScale; }
            set
            {
                m_OverlayImageScale = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the text shown at the top left over the image.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OverlayImageText
        {
            get { return m_OverlayImageText; }
            set
            {
                m_OverlayImageText = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the colour saturation of the view (1: as scanned, 0: grey, 2: double),
        /// which brings out the pressed, paler parts of the sole.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float Saturation
        {
            get { return m_Saturation; }
            set
            {
                m_Saturation = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the gamma of the view (1: as scanned).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float Gamma
        {
            get { return m_Gamma; }
            set
            {
                m_Gamma = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the measuring lines are marked; a click on a line's mark opens
        /// its help page ("&lt;line name&gt;.rtf" in the help directory) at the click.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseHelpSystem
        {
            get { return m_UseHelpSystem; }
            set
            {
                m_UseHelpSystem = value;
                this.Invalidate();
            }
        }

        #endregion

        #region Overrides

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graph = e.Graphics;
            graph.Clear(this.BackColor);
            if (FsImage.IsNullOrEmpty(m_Picture))
            {
                return;
            }
            Bitmap picture = m_Picture.Picture;
            float scale;
            RectangleF imageRect = GetImageRectangle(picture, out scale);
            graph.InterpolationMode = InterpolationMode.HighQualityBilinear;
            graph.SmoothingMode = SmoothingMode.AntiAlias;
            using (var attr = new ImageAttributes())
            {
                attr.SetColorMatrix(GdiHelpers.CreateCorrectionMatrix(1f, 1f, m_Saturation));
                attr.SetGamma(m_Gamma);
                graph.DrawImage(picture, Rectangle.Round(imageRect), 0, 0, picture.Width, picture.Height, GraphicsUnit.Pixel, attr);
            }
            if (m_OverlayImage != null)
            {
                DrawOverlay(graph, imageRect, scale);
            }
            if (m_UseHelpSystem && m_FootAnalyzer != null)
            {
                DrawMeasuringLines(graph, imageRect, scale);
            }
            if (m_OverlayImageText.Length > 0)
            {
                graph.DrawString(m_OverlayImageText, this.Font, Brushes.Black, 4f, 4f);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!m_UseHelpSystem || m_FootAnalyzer == null || FsImage.IsNullOrEmpty(m_Picture))
            {
                return;
            }
            float scale;
            RectangleF imageRect = GetImageRectangle(m_Picture.Picture, out scale);
            foreach (var line in m_FootAnalyzer.MeasuringLines)
            {
                PointF mark = GetMark(line, imageRect, scale);
                float dx = e.X - mark.X;
                float dy = e.Y - mark.Y;
                if (dx * dx + dy * dy <= (HelpMarkRadius + 2f) * (HelpMarkRadius + 2f))
                {
                    Point screen = this.PointToScreen(e.Location);
                    string path = Path.Combine(FsHelpProvider.HelpDirectory, line.Name + ".rtf");
                    // WPF places windows in device-independent units of 1/96 inch.
                    FeetScanApplication.Current.UserInterface.ShowHelpWindow(screen.X * 96 / this.DeviceDpi, screen.Y * 96 / this.DeviceDpi, path);
                    return;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_OverlayImage != null)
            {
                m_OverlayImage.Dispose();
                m_OverlayImage = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The image fitted into the control, centred, keeping its aspect ratio.
        /// </summary>
        private RectangleF GetImageRectangle(Bitmap picture, out float scale)
        {
            scale = Math.Min((float)this.ClientSize.Width / picture.Width, (float)this.ClientSize.Height / picture.Height);
            float width = picture.Width * scale;
            float height = picture.Height * scale;
            return new RectangleF((this.ClientSize.Width - width) / 2f, (this.ClientSize.Height - height) / 2f, width, height);
        }

        private void DrawOverlay(Graphics graph, RectangleF imageRect, float scale)
        {
            float footAngle = m_FootAnalyzer != null ? m_FootAnalyzer.FootAngle : 0f;
            GraphicsState state = graph.Save();
            try
            {
                graph.TranslateTransform(imageRect.X + imageRect.Width / 2f, imageRect.Y + imageRect.Height / 2f);
                graph.RotateTransform(footAngle - m_OverlayImageAngle);
                graph.ScaleTransform(scale * m_OverlayImageScale, scale * m_OverlayImageScale);
                using (var attr = new ImageAttributes())
                {
                    attr.SetColorMatrix(new ColorMatrix() { Matrix33 = OverlayOpacity });
                    int width = m_OverlayImage.Width;
                    int height = m_OverlayImage.Height;
                    graph.DrawImage(m_OverlayImage, new Rectangle(-width / 2, -height / 2, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attr);
                }
            }
            finally
            {
                graph.Restore(state);
            }
        }

        private void DrawMeasuringLines(Graphics graph, RectangleF imageRect, float scale)
        {
            using (var pen = new Pen(Color.Red, 2f))
            {
                foreach (var line in m_FootAnalyzer.MeasuringLines)
                {
                    graph.DrawLine(pen, ToControl(line.From, imageRect, scale), ToControl(line.To, imageRect, scale));
                    PointF mark = GetMark(line, imageRect, scale);
                    var markRect = new RectangleF(mark.X - HelpMarkRadius, mark.Y - HelpMarkRadius, 2f * HelpMarkRadius, 2f * HelpMarkRadius);
                    graph.FillEllipse(Brushes.Yellow, markRect);
                    graph.DrawEllipse(pen, markRect);
                }
            }
        }

        /// <summary>
        /// A measuring line's mark: the middle of the line, in control coordinates.
        /// </summary>
        private static PointF GetMark(FsMeasuringLine line, RectangleF imageRect, float scale)
        {
            var middle = new PointF((line.From.X + line.To.X) / 2f, (line.From.Y + line.To.Y) / 2f);
            return ToControl(middle, imageRect, scale);
        }

        private static PointF ToControl(PointF imagePoint, RectangleF imageRect, float scale)
        {
            return new PointF(imageRect.X + imagePoint.X * scale, imageRect.Y + imagePoint.Y * scale);
        }

        #endregion
    }
}
