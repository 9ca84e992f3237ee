namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The measures of one foot.
    /// </summary>
    public interface IFootAnalyzer
    {
        /// <summary>Gets the foot length in mm.</summary>
        float FootLength { get; }

        /// <summary>Gets the ball (forefoot) width in mm.</summary>
        float BallWidth { get; }

        /// <summary>Gets the heel width in mm.</summary>
        float HeelWidth { get; }

        /// <summary>Gets the narrowest midfoot width in mm.</summary>
        float MidfootWidth { get; }

        /// <summary>Gets the arch index (midfoot width / ball width).</summary>
        float ArchIndex { get; }

        /// <summary>Gets the foot type given by the arch index.</summary>
        FootType FootType { get; }

        /// <summary>Gets whether the forefoot turns inwards (skew foot).</summary>
        bool IsSkewFoot { get; }

        /// <summary>Gets the Mondopoint shoe size, with the shop's correction in mm.</summary>
        float GetShoeSizeMondopoint(int shoesizeCorrection);

        /// <summary>Gets the European shoe size, with the shop's correction in mm.</summary>
        float GetShoeSizeEuropean(int shoesizeCorrection);
    }
}
