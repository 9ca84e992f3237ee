using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Base of the add-ins that show both feet of the current customer: a picture box per foot
    /// (with the foot's analyzer), the saturation and gamma of the view, and the measured values
    /// with the shoe, insole and pronation recommendations.
    /// </summary>
    public abstract class FsPictureBoxAddIn : FsApplicationAddIn
    {
        #region Constants

        private const string FootTypeVideoName = "Foot types.mp4";
        private const string InsoleVideoName = "Insoles.mp4";
        private const string ShoeVideoName = "Shoes.mp4";
        private const string PronationPadVideoName = "Pronation pads.mp4";

        #endregion

        #region Private Fields

        /// <summary>
        /// The <see cref="FsPictureBoxHost"/>, made on first use. Held as object, so that code
        /// which does not show the feet never loads the Windows Forms types.
        /// </summary>
        private object m_PictureBoxHost;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected FsPictureBoxAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the two picture boxes of the feet.
        /// </summary>
        public FsPictureBoxHost PictureBoxHost
        {
            get
            {
                if (m_PictureBoxHost == null)
                {
                    m_PictureBoxHost = new FsPictureBoxHost();
                }
                return (FsPictureBoxHost)m_PictureBoxHost;
            }
        }

        /// <summary>
        /// Gets the picture box of the customer's left foot.
        /// </summary>
        public FsPictureBox PictureBoxLeft
        {
            get { return this.PictureBoxHost.PictureBoxLeft; }
        }

        /// <summary>
        /// Gets the picture box of the customer's right foot.
        /// </summary>
        public FsPictureBox PictureBoxRight
        {
            get { return this.PictureBoxHost.PictureBoxRight; }
        }

        #endregion

        #region Add-In Members

        /// <summary>
        /// Hands the current customer to the add-in and shows the feet of the current scan data:
        /// an edited foot image instead of the scanned one where there is one.
        /// </summary>
        public override void SetCustomer(Customer customer)
        {
            base.SetCustomer(customer);
            ScanData scan = customer == null ? null : customer.CurrentScanData;
            this.PictureBoxLeft.Picture = scan == null ? null : (scan.LeftFootOverrideImage ?? scan.LeftFootImage);
            this.PictureBoxRight.Picture = scan == null ? null : (scan.RightFootOverrideImage ?? scan.RightFootImage);
        }

        /// <summary>
        /// The add-in needs a customer whose current scan data holds both feet.
        /// </summary>
        public override bool ValidateRequiredData(Customer customer, out string message)
        {
            return ValidateFootImages(customer, out message);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the analyzer of the foot shown; null when the foot has no image.
        /// </summary>
        public virtual IFootAnalyzer GetAnalyzer(Side side)
        {
            return this.GetPictureBox(side).FootAnalyzer;
        }

        /// <summary>
        /// Shows both feet in the saturation (1: as scanned, 0: grey, 2: double).
        /// </summary>
        public void ApplySaturation(float saturation)
        {
            this.PictureBoxLeft.Saturation = this.PictureBoxRight.Saturation = saturation;
        }

        /// <summary>
        /// Shows both feet as scanned again.
        /// </summary>
        public void ClearSaturation()
        {
            this.ApplySaturation(1f);
        }

        /// <summary>
        /// Shows both feet in the gamma (1: as scanned).
        /// </summary>
        public void SetGamma(float gamma)
        {
            this.PictureBoxLeft.Gamma = this.PictureBoxRight.Gamma = gamma;
        }

        /// <summary>
        /// Gets the saturation kept with the current scan data; when none was kept, the shop's
        /// default pressure value (0 to 100, 50 for no change) as a saturation (0 to 2).
        /// </summary>
        public float LoadSaturation()
        {
            return this.Customer.CurrentScanData.Saturation ?? FeetScanApplication.Current.DefaultPressureValue / 50f;
        }

        /// <summary>
        /// Keeps the saturation with the current scan data.
        /// </summary>
        public virtual void SaveSaturation(float saturation)
        {
            this.Customer.CurrentScanData.Saturation = saturation;
            this.SaveCurrentScanData();
        }

        /// <summary>
        /// Gets the gamma kept with the current scan data; the shop's default contrast value when
        /// none was kept.
        /// </summary>
        public float LoadGamma()
        {
            return this.Customer.CurrentScanData.Gamma ?? FeetScanApplication.Current.DefaultContrastValue;
        }

        /// <summary>
        /// Keeps the gamma with the current scan data.
        /// </summary>
        public virtual void SaveGamma(float gamma)
        {
            this.Customer.CurrentScanData.Gamma = gamma;
            this.SaveCurrentScanData();
        }

        /// <summary>
        /// Shows the measured values of one foot in the elements given (a Label, any other
        /// ContentControl or a TextBlock; null for a value the view does not show). The shoe
        /// sizes and results are shown only where the display settings (Global.ShowResult… and
        /// Global.ShowShoeSize…) ask for them. A null analyzer (no foot image) blanks the values.
        /// </summary>
        /// <param name="analyzer">The analyzer of the foot.</param>
        /// <param name="shoesizeCorrection">The shop's allowance in mm, added to the foot length for the shoe sizes.</param>
        /// <param name="footLength">Foot length in mm.</param>
        /// <param name="forefootWidth">Ball (forefoot) width in mm.</param>
        /// <param name="heelWidth">Heel width in mm.</param>
        /// <param name="midfootWidth">Narrowest midfoot width in mm.</param>
        /// <param name="footShape">Arch index (midfoot width / ball width), which gives the foot type.</param>
        /// <param name="footType">Foot type text.</param>
        /// <param name="mondoPoint">Mondopoint shoe size.</param>
        /// <param name="european">European shoe size.</param>
        /// <param name="uk">UK shoe size.</param>
        /// <param name="usMen">US men's shoe size.</param>
        /// <param name="usWomen">US women's shoe size.</param>
        /// <param name="shoe">Shoe recommendation.</param>
        /// <param name="insole">Insole recommendation.</param>
        /// <param name="pronation">Pronation type, for the pronation pad.</param>
        public void DisplayMeasuredValues(IFootAnalyzer analyzer, int shoesizeCorrection,
            FrameworkElement footLength, FrameworkElement forefootWidth, FrameworkElement heelWidth,
            FrameworkElement midfootWidth, FrameworkElement footShape, FrameworkElement footType,
            FrameworkElement mondoPoint, FrameworkElement european, FrameworkElement uk,
            FrameworkElement usMen, FrameworkElement usWomen, FrameworkElement shoe,
            FrameworkElement insole, FrameworkElement pronation)
        {
            bool measured = analyzer != null;
            FootType type = measured ? analyzer.FootType : FootType.Unknown;
            bool isSkewFoot = measured && analyzer.IsSkewFoot;
            int lengthMm = measured ? (int)Math.Round(analyzer.FootLength) + shoesizeCorrection : 0;

            SetValue(footLength, measured ? string.Format("{0:0} mm", analyzer.FootLength) : null, true);
            SetValue(forefootWidth, measured ? string.Format("{0:0} mm", analyzer.BallWidth) : null, true);
            SetValue(heelWidth, measured ? string.Format("{0:0} mm", analyzer.HeelWidth) : null, true);
            SetValue(midfootWidth, measured ? string.Format("{0:0} mm", analyzer.MidfootWidth) : null, true);
            SetValue(footShape, measured ? analyzer.ArchIndex.ToString("0.00") : null, true);
            SetValue(footType, measured ? this.GetFootTypeText(type, isSkewFoot) : null, Global.ShowResultFootType);
            SetValue(mondoPoint, measured ? analyzer.GetShoeSizeMondopoint(shoesizeCorrection).ToString("0.0") : null, Global.ShowResultShoeSize && Global.ShowShoeSizeMP);
            SetValue(european, measured ? analyzer.GetShoeSizeEuropean(shoesizeCorrection).ToString("0.0") : null, Global.ShowResultShoeSize && Global.ShowShoeSizeEU);
            SetValue(uk, measured ? UnitConversion.MmToUK(lengthMm).ToString("0.0") : null, Global.ShowResultShoeSize && Global.ShowShoeSizeUK);
            SetValue(usMen, measured ? UnitConversion.MmToUSAMen(lengthMm).ToString("0.0") : null, Global.ShowResultShoeSize && Global.ShowShoeSizeUSMen);
            SetValue(usWomen, measured ? UnitConversion.MmToUSAWomen(lengthMm).ToString("0.0") : null, Global.ShowResultShoeSize && Global.ShowShoeSizeUSWomen);
            SetValue(shoe, GetRecommendationText("TextShoe", type, isSkewFoot), Global.ShowResultShoeType);
            SetValue(insole, this.GetInsoleRecommendationText(type, isSkewFoot), Global.ShowResultInsoleType);
            SetValue(pronation, GetPronationText(type), Global.ShowResultPronationType);
        }

        /// <summary>
        /// Gets the text of the foot type in the current language.
        /// </summary>
        public string GetFootTypeText(FootType footType, bool isSkewFoot)
        {
            return AnalysisHelper.GetFootTypeText(footType, isSkewFoot);
        }

        /// <summary>
        /// Gets the insole recommended for the foot type in the current language; empty when
        /// nothing was measured.
        /// </summary>
        public string GetInsoleRecommendationText(FootType footType, bool isSkewFoot)
        {
            return GetRecommendationText("Text", footType, isSkewFoot);
        }

        /// <summary>
        /// Gets the info video (a file name in Global.GetInfoVideosDirectory) on shoes for the
        /// foot type; null when nothing was measured or the video is missing.
        /// </summary>
        public string GetShoeRecommendationVideoName(FootType footType, bool isSkewFoot)
        {
            return GetInfoVideoName(ShoeVideoName, footType);
        }

        /// <summary>
        /// Gets the info video on insoles for the foot type; null when nothing was measured or
        /// the video is missing.
        /// </summary>
        public string GetInsoleRecommendationVideoName(FootType footType, bool isSkewFoot)
        {
            return GetInfoVideoName(InsoleVideoName, footType);
        }

        /// <summary>
        /// Gets the info video on pronation pads for the foot type; null when nothing was
        /// measured or the video is missing.
        /// </summary>
        public string GetPronationPadRecommendationVideoName(FootType footType, bool isSkewFoot)
        {
            return GetInfoVideoName(PronationPadVideoName, footType);
        }

        /// <summary>
        /// Gets the info video on foot types; null when nothing was measured or the video is
        /// missing.
        /// </summary>
        public string GetFootTypeVideoName(FootType footType)
        {
            return GetInfoVideoName(FootTypeVideoName, footType);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets the picture box of a foot.
        /// </summary>
        protected FsPictureBox GetPictureBox(Side side)
        {
            return side == Side.Left ? this.PictureBoxLeft : this.PictureBoxRight;
        }

        /// <summary>
        /// Saves the customer's current scan data, unless the customer is empty.
        /// </summary>
        protected void SaveCurrentScanData()
        {
            if (Customer.ProceedWithSavingScanData(this.Customer))
            {
                this.Customer.SaveScanData();
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets whether the customer's current scan data holds both feet; otherwise
        /// <paramref name="message"/> says that a scan is needed.
        /// </summary>
        internal static bool ValidateFootImages(Customer customer, out string message)
        {
            bool valid = customer != null && customer.CurrentScanData.HasLeftAndRightImages;
            message = valid ? null : LngTextProvider.GetText("MessageNoFootImages");
            return valid;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The insole (kind "Text") or shoe (kind "TextShoe") recommended for a foot type: the
        /// text the store may change of Cushion for a normal or high-arched foot, Support for a
        /// flattened one, Control for a flat, pronated or skew foot; empty when nothing was
        /// measured.
        /// </summary>
        private static string GetRecommendationText(string kind, FootType footType, bool isSkewFoot)
        {
            if (footType == FootType.Unknown)
            {
                return string.Empty;
            }
            string support = "Cushion";
            if (isSkewFoot || footType == FootType.Skewed || footType == FootType.FootSkewForward
                || footType == FootType.FlatFoot || footType == FootType.PronatedProtection)
            {
                support = "Control";
            }
            else if (footType == FootType.Flattened)
            {
                support = "Support";
            }
            return LngTextProvider.GetText(kind + support);
        }

        /// <summary>
        /// The pronation type of a foot type, graded for a measured arch: the text the store may
        /// change; empty when nothing was measured.
        /// </summary>
        private static string GetPronationText(FootType footType)
        {
            string pronation;
            switch (footType)
            {
                case FootType.Unknown:
                    return string.Empty;
                case FootType.NeutralPlus:
                    pronation = "LightSupination";
                    break;
                case FootType.Supinated:
                    pronation = "StrongSupination";
                    break;
                case FootType.ClassicHighArch:
                    pronation = "Supination";
                    break;
                case FootType.Flattened:
                    pronation = "LightOverpronation";
                    break;
                case FootType.PronatedProtection:
                    pronation = "StrongOverpronation";
                    break;
                case FootType.FlatFoot:
                case FootType.Skewed:
                case FootType.FootSkewForward:
                    pronation = "OverPronation";
                    break;
                default:
                    pronation = "Neutral";
                    break;
            }
            return LngTextProvider.GetText("TextPronationType" + pronation);
        }

        private static string GetInfoVideoName(string videoName, FootType footType)
        {
            bool exists = File.Exists(Path.Combine(Global.GetInfoVideosDirectory(false), videoName));
            return footType != FootType.Unknown && exists ? videoName : null;
        }

        private static void SetValue(FrameworkElement element, string text, bool visible)
        {
            if (element == null)
            {
                return;
            }
            if (element is TextBlock)
            {
                ((TextBlock)element).Text = text;
            }
            else
            {
                ((ContentControl)element).Content = text;
            }
            element.Visibility = WpfHelper.GetVisibility(visible);
        }

        #endregion
    }
}
