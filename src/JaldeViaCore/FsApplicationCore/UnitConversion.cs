namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Converts lengths in millimetres to shoe sizes (and Mondopoint and the raw units back), with
    /// the plain formulas of each system:
    /// <list type="bullet">
    /// <item>Mondopoint: the length in centimetres (mm / 10), as shoe shops write it (26.5).</item>
    /// <item>European: the length in Paris points of 2/3 cm (mm × 3 / 20).</item>
    /// <item>UK and US: the length in barleycorns of 1/3 inch (mm × 3 / 25.4), plus the size
    /// modifier of the system: UK −25, US men −24, US women −23.</item>
    /// </list>
    /// The "Raw" conversions leave out the modifier, so they also convert differences of length,
    /// such as the shoe size correction. Any allowance between foot and shoe is the shop's shoe
    /// size correction, added to the foot length before converting.
    /// </summary>
    public static class UnitConversion
    {
        #region Constants

        private const float MmPerCentimetre = 10f;
        private const float MmPerParisPoint = 20f / 3f;
        private const float MmPerBarleycorn = 25.4f / 3f;

        #endregion

        #region Private Fields

        private static float m_SizeModifierUK = -25f;
        private static float m_SizeModifierUSAMen = -24f;
        private static float m_SizeModifierUSAWomen = -23f;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the barleycorns added to the length for a UK size.
        /// </summary>
        public static float SizeModifierUK
        {
            get { return m_SizeModifierUK; }
            set { m_SizeModifierUK = value; }
        }

        /// <summary>
        /// Gets or sets the barleycorns added to the length for a US men's size.
        /// </summary>
        public static float SizeModifierUSAMen
        {
            get { return m_SizeModifierUSAMen; }
            set { m_SizeModifierUSAMen = value; }
        }

        /// <summary>
        /// Gets or sets the barleycorns added to the length for a US women's size.
        /// </summary>
        public static float SizeModifierUSAWomen
        {
            get { return m_SizeModifierUSAWomen; }
            set { m_SizeModifierUSAWomen = value; }
        }

        #endregion

        #region Mondopoint

        /// <summary>
        /// Gets the Mondopoint size of a length.
        /// </summary>
        public static float MmToMondoPoint(int mm)
        {
            return mm / MmPerCentimetre;
        }

        /// <summary>
        /// Gets the length of a Mondopoint size.
        /// </summary>
        public static float MondoPointToMm(float mondoPoint)
        {
            return mondoPoint * MmPerCentimetre;
        }

        #endregion

        #region European

        /// <summary>
        /// Gets the length in Paris points.
        /// </summary>
        public static float MmToEuropeanRaw(int mm)
        {
            return mm / MmPerParisPoint;
        }

        /// <summary>
        /// Gets the length of a number of Paris points.
        /// </summary>
        public static float EuropeanToMmRaw(float euSize)
        {
            return euSize * MmPerParisPoint;
        }

        #endregion

        #region UK and US

        /// <summary>
        /// Gets the length in barleycorns, the unit of UK and US sizes.
        /// </summary>
        public static float MmToUsaAndUKRaw(int mm)
        {
            return mm / MmPerBarleycorn;
        }

        /// <summary>
        /// Gets the length of a number of barleycorns.
        /// </summary>
        public static float UsaAndUKToMmRaw(float size)
        {
            return size * MmPerBarleycorn;
        }

        /// <summary>
        /// Gets the UK size of a length.
        /// </summary>
        public static float MmToUK(int mm)
        {
            return MmToUsaAndUKRaw(mm) + m_SizeModifierUK;
        }

        /// <summary>
        /// Gets the US men's size of a length.
        /// </summary>
        public static float MmToUSAMen(int mm)
        {
            return MmToUsaAndUKRaw(mm) + m_SizeModifierUSAMen;
        }

        /// <summary>
        /// Gets the US women's size of a length.
        /// </summary>
        public static float MmToUSAWomen(int mm)
        {
            return MmToUsaAndUKRaw(mm) + m_SizeModifierUSAWomen;
        }

        #endregion
    }
}
