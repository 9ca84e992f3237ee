using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Helpers for rich text.
    /// </summary>
    public static class WPFRichTextHelper
    {
        #region Public Methods

        /// <summary>
        /// Gets the plain text of an RTF text.
        /// </summary>
        public static string RTFtoPlainText(string rtf)
        {
            FlowDocument document = new FlowDocument();
            TextRange range = new TextRange(document.ContentStart, document.ContentEnd);

            using (MemoryStream stream = new MemoryStream(Encoding.Latin1.GetBytes(rtf)))
            {
                range.Load(stream, DataFormats.Rtf);
            }
            return range.Text;
        }

        #endregion
    }
}
