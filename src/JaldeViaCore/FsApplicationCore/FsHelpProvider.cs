using System.Windows.Data;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Knows the folder of the help pages: RTF files named after what they explain, which the
    /// picture box and the help window open.
    /// </summary>
    public static class FsHelpProvider
    {
        #region Private Fields

        private static string m_HelpDirectory;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the folder of the help pages.
        /// </summary>
        public static string HelpDirectory
        {
            get { return m_HelpDirectory; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the folder of the help pages.
        /// </summary>
        /// <param name="helpDirectory">The folder of the help pages.</param>
        /// <param name="provider">The application's help text provider; no view binds help texts,
        /// so it is left as it is.</param>
        public static void Initialize(string helpDirectory, XmlDataProvider provider)
        {
            m_HelpDirectory = helpDirectory;
        }

        #endregion
    }
}
