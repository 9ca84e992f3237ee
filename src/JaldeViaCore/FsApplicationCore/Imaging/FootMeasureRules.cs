using System;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The arithmetic rules of the foot analyzer, on measures in millimetres and degrees.
    /// </summary>
    internal static class FootMeasureRules
    {
        #region Constants

        /// <summary>Arch index limits, from the highest arch to the flattest foot.</summary>
        internal const float SupinatedArchIndexLimit = 0.25f;
        internal const float NeutralPlusArchIndexLimit = 0.35f;
        internal const float NormalArchIndexLimit = 0.45f;
        internal const float FlattenedArchIndexLimit = 0.60f;

        /// <summary>A forefoot turned this many degrees or more towards the big toe is a skew foot.</summary>
        internal const float SkewFootAngleLimit = 10f;

        #endregion

        #region Methods

        /// <summary>
        /// The arch index: the narrowest midfoot width divided by the ball width (0 when there is
        /// no ball width).
        /// </summary>
        internal static float GetArchIndex(float midfootWidth, float ballWidth)
        {
            return ballWidth > 0f ? midfootWidth / ballWidth : 0f;
        }

        /// <summary>
        /// The foot type of an arch index: below 0.25 Supinated (high arch), below 0.35
        /// NeutralPlus, below 0.45 Normal, below 0.60 Flattened, else PronatedProtection
        /// (flat foot); a negative index (nothing measured) is Unknown.
        /// </summary>
        internal static FootType GetFootType(float archIndex)
        {
            if (archIndex < 0f)
            {
                return FootType.Unknown;
            }
            if (archIndex < SupinatedArchIndexLimit)
            {
                return FootType.Supinated;
            }
            if (archIndex < NeutralPlusArchIndexLimit)
            {
                return FootType.NeutralPlus;
            }
            if (archIndex < NormalArchIndexLimit)
            {
                return FootType.Normal;
            }
            if (archIndex < FlattenedArchIndexLimit)
            {
                return FootType.Flattened;
            }
            return FootType.PronatedProtection;
        }

        /// <summary>
        /// The foot angle in degrees: the angle of the line from the heel centre to the ball centre
        /// against the image's vertical; positive when the ball lies to the right of the heel.
        /// </summary>
        /// <param name="sidewaysMm">How far the ball centre lies right of the heel centre.</param>
        /// <param name="forwardMm">How far the ball centre lies in front of the heel centre.</param>
        internal static float GetFootAngle(float sidewaysMm, float forwardMm)
        {
            return (float)(Math.Atan2(sidewaysMm, forwardMm) * 180d / Math.PI);
        }

        /// <summary>
        /// A skew foot turns its forefoot towards the big toe by <see cref="SkewFootAngleLimit"/>
        /// or more. The scanner sees the soles from below, so in the image the big toe of a right
        /// foot is on its right (a positive angle turns it inwards) and that of a left foot on its
        /// left (a negative angle turns it inwards).
        /// </summary>
        internal static bool IsSkewFoot(float footAngle, Side side)
        {
            float inwardAngle = side == Side.Right ? footAngle : -footAngle;
            return inwardAngle >= SkewFootAngleLimit;
        }

        /// <summary>
        /// The Mondopoint size of a foot length plus the shop's shoe size correction (mm).
        /// </summary>
        internal static float GetMondopoint(float footLength, int shoesizeCorrection)
        {
            return UnitConversion.MmToMondoPoint((int)Math.Round(footLength) + shoesizeCorrection);
        }

        /// <summary>
        /// The European size of a foot length plus the shop's shoe size correction (mm).
        /// </summary>
        internal static float GetEuropeanSize(float footLength, int shoesizeCorrection)
        {
            return UnitConversion.MmToEuropeanRaw((int)Math.Round(footLength) + shoesizeCorrection);
        }

        #endregion
    }
}
