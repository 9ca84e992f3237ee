using System.Collections.Generic;

using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace JaldeVia.FsApplicationCore.Files
{
    /// <summary>
    /// Writes the order document as a PDF: the title, then the sections with their headings in
    /// bold, on as many A4 pages as they need; long lines are wrapped at spaces.
    /// </summary>
    internal static class OrderPdfWriter
    {
        #region Constants

        private const string FontFamily = "Arial";
        private const double Margin = 50d;

        #endregion

        #region Methods

        /// <summary>
        /// Writes the document.
        /// </summary>
        /// <param name="fileName">The PDF file.</param>
        /// <param name="title">The title.</param>
        /// <param name="sections">The sections: a heading (null for none) and its lines each.</param>
        public static void Write(string fileName, string title, IEnumerable<KeyValuePair<string, IList<string>>> sections)
        {
            EnsureFontResolver();
            XFont titleFont = new XFont(FontFamily, 16d, XFontStyleEx.Bold);
            XFont headingFont = new XFont(FontFamily, 11d, XFontStyleEx.Bold);
            XFont textFont = new XFont(FontFamily, 10d, XFontStyleEx.Regular);

            using (PdfDocument document = new PdfDocument())
            {
                document.Info.Title = title;
                PageWriter writer = new PageWriter(document);
                try
                {
                    writer.WriteLine(title, titleFont);
                    writer.Skip(textFont);
                    foreach (KeyValuePair<string, IList<string>> section in sections)
                    {
                        if (section.Key != null)
                        {
                            writer.WriteLine(section.Key, headingFont);
                        }
                        foreach (string line in section.Value)
                        {
                            writer.WriteLine(line, textFont);
                        }
                        writer.Skip(textFont);
                    }
                }
                finally
                {
                    writer.Close();
                }
                document.Save(fileName);
            }
        }

        /// <summary>
        /// PDFsharp finds no font of its own: gives it a resolver over a font of the machine,
        /// unless one is set already.
        /// </summary>
        private static void EnsureFontResolver()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new OrderFontResolver();
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Writes lines from the top of a page down, starting a new page when one is full.
        /// </summary>
        private sealed class PageWriter
        {
            private readonly PdfDocument m_Document;
            private XGraphics m_Graphics;
            private double m_Top;
            private double m_Width;
            private double m_Bottom;

            public PageWriter(PdfDocument document)
            {
                this.m_Document = document;
                this.NewPage();
            }

            /// <summary>
            /// Writes a line, wrapped at spaces where it is wider than the page.
            /// </summary>
            public void WriteLine(string text, XFont font)
            {
                string line = string.Empty;
                foreach (string word in text.Split(' '))
                {
                    string longer = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && this.m_Graphics.MeasureString(longer, font).Width > this.m_Width)
                    {
                        this.Draw(line, font);
                        line = word;
                    }
                    else
                    {
                        line = longer;
                    }
                }
                this.Draw(line, font);
            }

            /// <summary>
            /// Leaves one empty line.
            /// </summary>
            public void Skip(XFont font)
            {
                this.m_Top += font.GetHeight();
            }

            public void Close()
            {
                this.m_Graphics.Dispose();
            }

            private void Draw(string text, XFont font)
            {
                double height = font.GetHeight();
                if (this.m_Top + height > this.m_Bottom)
                {
                    this.m_Graphics.Dispose();
                    this.NewPage();
                }
                this.m_Graphics.DrawString(text, font, XBrushes.Black, new XRect(Margin, this.m_Top, this.m_Width, height), XStringFormats.TopLeft);
                this.m_Top += height;
            }

            private void NewPage()
            {
                PdfPage page = this.m_Document.AddPage();
                page.Size = PdfSharp.PageSize.A4;
                this.m_Graphics = XGraphics.FromPdfPage(page);
                this.m_Top = Margin;
                this.m_Width = page.Width.Point - 2d * Margin;
                this.m_Bottom = page.Height.Point - Margin;
            }
        }

        #endregion
    }
}
