/*
 * Checks FootMeasureRules on fixed numbers: the arch index and its foot type, the foot angle and
 * the skew-foot test per side, and shoe sizes from foot length plus a correction.
 */
using JaldeVia.FsApplicationCore;
using Xunit;

namespace FootSteps.Tests
{
    public class FootAnalyzerTests
    {
        [Fact]
        public void ArchIndexGivesFootType()
        {
            // 40 over 100 gives 0.4, which is Normal below; a negative index is Unknown.
            Assert.Equal(0.4f, FootMeasureRules.GetArchIndex(40f, 100f));
            Assert.Equal(FootType.Unknown, FootMeasureRules.GetFootType(-1f));
            Assert.Equal(FootType.Supinated, FootMeasureRules.GetFootType(0f));
            Assert.Equal(FootType.NeutralPlus, FootMeasureRules.GetFootType(0.25f));
            Assert.Equal(FootType.Normal, FootMeasureRules.GetFootType(0.4f));
            Assert.Equal(FootType.Flattened, FootMeasureRules.GetFootType(0.45f));
            Assert.Equal(FootType.PronatedProtection, FootMeasureRules.GetFootType(0.6f));
        }

        [Fact]
        public void ForefootTurnedInwardsIsSkewFoot()
        {
            // atan(30 / 150) = atan(0.2), about 11.31 degrees.
            float angle = FootMeasureRules.GetFootAngle(30f, 150f);
            Assert.InRange(angle, 11.3f, 11.4f);
            // A positive angle is skew on the right foot and a negative one on the left.
            Assert.True(FootMeasureRules.IsSkewFoot(angle, Side.Right));
            Assert.False(FootMeasureRules.IsSkewFoot(angle, Side.Left));
            Assert.True(FootMeasureRules.IsSkewFoot(-angle, Side.Left));
            Assert.False(FootMeasureRules.IsSkewFoot(9.9f, Side.Right));
        }

        [Fact]
        public void ShoeSizeIsFootLengthPlusCorrection()
        {
            // 260.4 + 5 = 265.4 and 259.6 − 5 = 254.6, so the sum is rounded to the nearest
            // millimetre before conversion.
            Assert.Equal(UnitConversion.MmToMondoPoint(265), FootMeasureRules.GetMondopoint(260.4f, 5));
            Assert.Equal(UnitConversion.MmToEuropeanRaw(255), FootMeasureRules.GetEuropeanSize(259.6f, -5));
        }
    }
}
