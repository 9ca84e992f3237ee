/*
 * Maps every font family PDFsharp asks for onto one face, backed by a single TrueType file found
 * on the machine. ResolveTypeface names that face and flags bold and italic for simulation;
 * GetFont returns the file's bytes, read on first use.
 */
using System;
using System.IO;
using System.Linq;

using PdfSharp.Fonts;

namespace JaldeVia.FsApplicationCore.Files
{
    /// <summary>
    /// Gives PDFsharp one TrueType font of the machine for every family: Arial from the Windows
    /// fonts folder, else a sans-serif font (or any TrueType font) under /usr/share/fonts. Bold
    /// and italic are simulated.
    /// </summary>
    internal sealed class OrderFontResolver : IFontResolver
    {
        #region Constants

        private const string FaceName = "OrderFont";

        /// <summary>
        /// Order of preference: an earlier name wins over a later one, whichever folder holds it.
        /// </summary>
        private static readonly string[] m_PreferredFiles = { "arial.ttf", "DejaVuSans.ttf", "LiberationSans-Regular.ttf", "FreeSans.ttf" };

        #endregion

        #region Fields

        private readonly Lazy<byte[]> m_Font = new Lazy<byte[]>(() => File.ReadAllBytes(FindFontFile()));

        #endregion

        #region IFontResolver Members

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(FaceName, isBold, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return this.m_Font.Value;
        }

        #endregion

        #region Private Methods

        private static string FindFontFile()
        {
            // GetFolderPath gives an empty string where no fonts folder exists, so empty paths are
            // dropped first.
            string[] files = new string[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts" }
                .Where(directory => directory.Length > 0 && Directory.Exists(directory))
                .SelectMany(directory => Directory.EnumerateFiles(directory, "*.ttf", new EnumerationOptions { RecurseSubdirectories = true }))
                .ToArray();
            // E.g. with DejaVuSans.ttf and FreeSans.ttf present, DejaVuSans.ttf is taken; with
            // none listed, the first .ttf enumerated.
            string file = m_PreferredFiles
                .Select(name => files.FirstOrDefault(path => string.Equals(Path.GetFileName(path), name, StringComparison.OrdinalIgnoreCase)))
                .FirstOrDefault(path => path != null) ?? files.FirstOrDefault();
            if (file == null)
            {
                throw new FileNotFoundException("No TrueType font was found for the PDF.");
            }
            return file;
        }

        #endregion
    }
}
