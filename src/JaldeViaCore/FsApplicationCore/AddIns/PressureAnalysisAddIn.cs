using System;
using System.Drawing;
using System.Windows.Threading;

using JaldeVia.FsApplicationCore.Objects;
using JaldeVia.ImageAcquisition;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Base of the pressure analysis: both feet of the customer's scan shown as a pressure map
    /// made from the brightness of the scan (a sole pressed onto the glass is paler: the palest
    /// parts are red, the darkest blue), in the saturation and gamma that the view sets and keeps
    /// with the scan data.
    /// </summary>
    public abstract class PressureAnalysisAddIn : FsPictureBoxAddIn
    {
        #region Constants

        /// <summary>
        /// A pixel whose channels all lie this close to the background colour is background.
        /// </summary>
        private const int BackgroundTolerance = 24;

        #endregion

        #region Private Fields

        /// <summary>
        /// The pressure maps (FsImage) shown, made here. Held as object, so that code which does
        /// not show them never loads the image types.
        /// </summary>
        private object m_LeftMap;
        private object m_RightMap;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the add-in. The view is unloaded when the program ends.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected PressureAnalysisAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
            Dispatcher.CurrentDispatcher.ShutdownStarted += this.Dispatcher_ShutdownStarted;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the add-in's view; null until it is made.
        /// </summary>
        protected abstract IPressureAnalysisControl UserControl { get; }

        #endregion

        #region Add-In Members

        public override int GetSortIdentifier()
        {
            return 50;
        }

        public override string GetName()
        {
            return "PressureAnalysisAddIn";
        }

        /// <summary>
        /// Gets whether the user can hide the add-in: it can, in every mode.
        /// </summary>
        public override bool IsOptional()
        {
            return true;
        }

        /// <summary>
        /// Shows the pressure maps of the customer's feet in the gamma and saturation kept with
        /// the scan data, else in the shop's defaults (<see cref="FsPictureBoxAddIn.LoadGamma"/>,
        /// <see cref="FsPictureBoxAddIn.LoadSaturation"/>).
        /// </summary>
        public override void SetCustomer(Customer customer)
        {
            base.SetCustomer(customer);
            this.ShowPressureMap(Side.Left);
            this.ShowPressureMap(Side.Right);
            if (customer != null && this.UserControl != null)
            {
                this.UserControl.InitValues(this.LoadGamma(), this.LoadSaturation());
            }
        }

        /// <summary>
        /// Keeps the saturation with the scan data, which then has a pressure analysis.
        /// </summary>
        public override void SaveSaturation(float saturation)
        {
            MarkPressureAnalysis(this.Customer);
            base.SaveSaturation(saturation);
        }

        /// <summary>
        /// Keeps the gamma with the scan data, which then has a pressure analysis.
        /// </summary>
        public override void SaveGamma(float gamma)
        {
            MarkPressureAnalysis(this.Customer);
            base.SaveGamma(gamma);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Marks the customer's scan as having a pressure analysis when it holds both feet.
        /// </summary>
        internal static void MarkPressureAnalysis(Customer customer)
        {
            if (customer != null && customer.CurrentScanData.HasLeftAndRightImages)
            {
                customer.CurrentScanData.HasPressureAnalysis = true;
            }
        }

        /// <summary>
        /// The colour (ARGB) of a pressure from 0 (lowest) to 1 (highest) on the map: blue, cyan,
        /// green, yellow, red.
        /// </summary>
        internal static int GetPressureColor(float pressure)
        {
            float hue = 240f * (1f - Math.Max(0f, Math.Min(1f, pressure)));
            int rising = (int)Math.Round(255f * (hue % 60f) / 60f);
            int falling = 255 - rising;
            int red, green, blue;
            switch ((int)(hue / 60f))
            {
                case 0:
                    red = 255; green = rising; blue = 0;
                    break;
                case 1:
                    red = falling; green = 255; blue = 0;
                    break;
                case 2:
                    red = 0; green = 255; blue = rising;
                    break;
                case 3:
                    red = 0; green = falling; blue = 255;
                    break;
                default:
                    red = 0; green = 0; blue = 255;
                    break;
            }
            return unchecked((int)0xFF000000) | (red << 16) | (green << 8) | blue;
        }

        /// <summary>
        /// Makes the pressure map of a foot image: the background stays, each pixel of the foot
        /// gets the colour of its brightness within the foot's range of brightness.
        /// </summary>
        internal static Bitmap CreatePressureMap(Bitmap foot)
        {
            int[] pixels = GdiHelpers.GetArgbPixels(foot);
            float[] brightness = new float[pixels.Length];
            float lowest = float.MaxValue;
            float highest = float.MinValue;
            Color background = FsImageFilter.BackgroundColor;
            for (int i = 0; i < pixels.Length; i++)
            {
                Color color = Color.FromArgb(pixels[i]);
                bool isFoot = color.A >= 128 && (Math.Abs(color.R - background.R) > BackgroundTolerance
                    || Math.Abs(color.G - background.G) > BackgroundTolerance || Math.Abs(color.B - background.B) > BackgroundTolerance);
                brightness[i] = isFoot ? 0.299f * color.R + 0.587f * color.G + 0.114f * color.B : float.NaN;
                if (isFoot)
                {
                    lowest = Math.Min(lowest, brightness[i]);
                    highest = Math.Max(highest, brightness[i]);
                }
            }
            float range = Math.Max(1f, highest - lowest);
            for (int i = 0; i < pixels.Length; i++)
            {
                if (!float.IsNaN(brightness[i]))
                {
                    pixels[i] = GetPressureColor((brightness[i] - lowest) / range);
                }
            }
            return GdiHelpers.CreateBitmap(pixels, foot.Width, foot.Height, foot.HorizontalResolution, foot.VerticalResolution);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the pressure map of the foot the picture box shows instead of the foot.
        /// </summary>
        private void ShowPressureMap(Side side)
        {
            FsPictureBox pictureBox = this.GetPictureBox(side);
            FsImage foot = pictureBox.Picture;
            FsImage map = FsImage.IsNullOrEmpty(foot) ? null : new FsImage(CreatePressureMap(foot.Picture), foot.FileName);
            pictureBox.Picture = map;
            FsImage previous = (FsImage)(side == Side.Left ? m_LeftMap : m_RightMap);
            if (previous != null)
            {
                previous.Dispose();
            }
            if (side == Side.Left)
            {
                m_LeftMap = map;
            }
            else
            {
                m_RightMap = map;
            }
        }

        /// <summary>
        /// Unloads the view when the program ends, so that no playback step runs after it.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (this.UserControl != null)
            {
                this.UserControl.Unload();
            }
        }

        #endregion
    }
}
