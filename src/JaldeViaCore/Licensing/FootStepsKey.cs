using JaldeVia.FsApplicationCore;

namespace JaldeVia
{
    /// <summary>
    /// The licence key of FootSteps (see <see cref="JaldeViaKeyBase"/>).
    /// </summary>
    public class FootStepsKey : JaldeViaKeyBase, IJaldeViaKey
    {
        #region Fields

        /// <summary>
        /// FootSteps' secret for the keyed hash of its keys.
        /// </summary>
        private static readonly byte[] m_Secret =
        {
            0xE7, 0xA2, 0x12, 0x60, 0x17, 0x7D, 0xA3, 0x89, 0xD6, 0x26, 0xB2, 0xEE, 0x26, 0x31, 0x32, 0xEB,
            0xBB, 0x1E, 0x6D, 0xED, 0x28, 0x41, 0xAE, 0x66, 0x86, 0x62, 0xE6, 0x46, 0x0C, 0x92, 0x4D, 0x06
        };

        #endregion

        #region Properties

        protected override byte[] Secret
        {
            get { return m_Secret; }
        }

        #endregion
    }
}
