using System.Drawing;
using System.IO;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A last of the lasts palette: an image file "&lt;name&gt;_&lt;width&gt;_&lt;mondopoint&gt;" (or
    /// "&lt;name&gt;" without width and size) in a category folder. The image shows the sole of
    /// the left last as a scan shows the left foot (toes at the top), on a transparent
    /// background, at a resolution that gives its real size; the right last is its mirror image.
    /// </summary>
    public class LastPaletteImageItem : LastPaletteItem
    {
        #region Members

        private readonly string m_FileName;

        /// <summary>
        /// The images (FsImage) and their analyzers (FsFootAnalyzer), loaded on first use. Held
        /// as object, so that the palette can be read without loading the image types.
        /// </summary>
        private object m_LeftImage;
        private object m_RightImage;
        private object m_LeftAnalyzer;
        private object m_RightAnalyzer;

        #endregion

        #region Constructors

        /// <summary>
        /// Makes the last of an image file; its images are loaded by <see cref="LoadImages"/>.
        /// </summary>
        /// <param name="category">The name of the category.</param>
        /// <param name="fileName">The image file.</param>
        internal LastPaletteImageItem(string category, string fileName)
            : this(category, fileName, Path.GetFileNameWithoutExtension(fileName).Split('_'))
        {
        }

        private LastPaletteImageItem(string category, string fileName, string[] parts)
            : base(parts.Length < 3 ? string.Join("_", parts) : string.Join("_", parts, 0, parts.Length - 2))
        {
            m_FileName = fileName;
            this.Category = category;
            this.LastWidth = parts.Length < 3 ? string.Empty : parts[parts.Length - 2];
            this.SizeMondopoint = parts.Length < 3 ? string.Empty : parts[parts.Length - 1];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// Gets the width (fitting) of the last; empty when the file name gives none.
        /// </summary>
        public string LastWidth { get; private set; }

        /// <summary>
        /// Gets the Mondopoint size of the last; empty when the file name gives none.
        /// </summary>
        public string SizeMondopoint { get; private set; }

        /// <summary>
        /// Gets whether <see cref="LoadImages"/> has loaded the images.
        /// </summary>
        public bool ImagesLoaded
        {
            get { return m_LeftImage != null; }
        }

        /// <summary>
        /// Gets the image of the left last; null until loaded.
        /// </summary>
        public FsImage LeftImage
        {
            get { return (FsImage)m_LeftImage; }
        }

        /// <summary>
        /// Gets the image of the right last; null until loaded.
        /// </summary>
        public FsImage RightImage
        {
            get { return (FsImage)m_RightImage; }
        }

        /// <summary>
        /// Gets the analyzer of the left last (its angle); null until loaded.
        /// </summary>
        public FsFootAnalyzer LeftAnalyzer
        {
            get { return (FsFootAnalyzer)m_LeftAnalyzer; }
        }

        /// <summary>
        /// Gets the analyzer of the right last; null until loaded.
        /// </summary>
        public FsFootAnalyzer RightAnalyzer
        {
            get { return (FsFootAnalyzer)m_RightAnalyzer; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the image of the left last, makes the right one by mirroring it, and analyses
        /// both.
        /// </summary>
        public void LoadImages()
        {
            FsImage left = new FsImage(m_FileName);
            Bitmap mirrored = GdiHelpers.CopyBitmap(left.Picture);
            mirrored.RotateFlip(RotateFlipType.RotateNoneFlipX);
            FsImage right = new FsImage(mirrored, m_FileName);
            m_LeftAnalyzer = new FsFootAnalyzer(left, Side.Left);
            m_RightAnalyzer = new FsFootAnalyzer(right, Side.Right);
            m_LeftImage = left;
            m_RightImage = right;
        }

        /// <summary>
        /// Gets the text the palette shows: the name with the width and size.
        /// </summary>
        public override string ToString()
        {
            return this.LastWidth.Length == 0 ? this.Name : string.Format("{0} ({1}, {2})", this.Name, this.LastWidth, this.SizeMondopoint);
        }

        #endregion
    }
}
