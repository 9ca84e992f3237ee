using System;

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// How the scanner background is keyed out of a scan: the key colour (hue and brightness),
    /// how far from it a pixel still counts as background, and an optional gamma applied first.
    /// </summary>
    public struct FsImageFilterSettings : IEquatable<FsImageFilterSettings>
    {
        #region Static members

        /// <summary>
        /// No settings (every value zero).
        /// </summary>
        public static FsImageFilterSettings Empty
        {
            get { return new FsImageFilterSettings(); }
        }

        /// <summary>
        /// The settings for a blue scanner cover: hue 220, brightness 160, a pixel within 30 % of
        /// the largest colour distance is background, no gamma correction.
        /// </summary>
        public static FsImageFilterSettings Default
        {
            get
            {
                return new FsImageFilterSettings()
                {
                    ColorFilterBrightness = 160,
                    ColorFilterLowValue = 220,
                    ExtractionTreshold = 30,
                    Gamma = 1f,
                    GammaCorrection = false
                };
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the key colour's brightness (0–255).
        /// </summary>
        public int ColorFilterBrightness { get; set; }

        /// <summary>
        /// Gets or sets the key colour's hue (0–359 degrees).
        /// </summary>
        public int ColorFilterLowValue { get; set; }

        /// <summary>
        /// Gets or sets how far from the key colour a pixel still counts as background, in
        /// percent (0–100) of the largest possible RGB distance.
        /// </summary>
        public int ExtractionTreshold { get; set; }

        /// <summary>
        /// Gets or sets the gamma (0.1–5) applied before keying when <see cref="GammaCorrection"/> is on.
        /// </summary>
        public float Gamma { get; set; }

        /// <summary>
        /// Gets or sets whether the gamma is applied.
        /// </summary>
        public bool GammaCorrection { get; set; }

        #endregion

        #region Equality

        public bool Equals(FsImageFilterSettings other)
        {
            return ColorFilterBrightness == other.ColorFilterBrightness
                && ColorFilterLowValue == other.ColorFilterLowValue
                && ExtractionTreshold == other.ExtractionTreshold
                && Gamma == other.Gamma
                && GammaCorrection == other.GammaCorrection;
        }

        public override bool Equals(object obj)
        {
            return obj is FsImageFilterSettings && Equals((FsImageFilterSettings)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(ColorFilterBrightness, ColorFilterLowValue, ExtractionTreshold, Gamma, GammaCorrection);
        }

        public static bool operator ==(FsImageFilterSettings left, FsImageFilterSettings right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(FsImageFilterSettings left, FsImageFilterSettings right)
        {
            return !left.Equals(right);
        }

        #endregion
    }
}
