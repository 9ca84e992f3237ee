using System;
using System.IO;

namespace JaldeVia.FsApplicationCore.Objects
{
    /// <summary>
    /// One scan of a customer's feet: the image files (under <see cref="Global.CustomerScansDirectory"/>,
    /// or in the temporary folder while the customer is not saved), the annotations, and the values
    /// the views keep with it. Saved with <see cref="Customer.SaveScanData"/>.
    /// </summary>
    public partial class ScanData
    {
        #region Fields

        private const int OriginalIndex = 0;
        private const int LeftFootIndex = 1;
        private const int RightFootIndex = 2;
        private const int LeftFootOverrideIndex = 3;
        private const int RightFootOverrideIndex = 4;

        /// <summary>
        /// The file name of each image, by the indexes above.
        /// </summary>
        private readonly string[] m_FileNames = new string[5];

        /// <summary>
        /// The loaded or assigned FsImage of each image, by the indexes above. Held as object, so
        /// that code which only uses the file names never loads the image types.
        /// </summary>
        private readonly object[] m_Images = new object[5];

        /// <summary>
        /// An image was assigned whose file is not written yet.
        /// </summary>
        private bool m_HasUnwrittenImages;

        #endregion

        #region Construction

        /// <summary>
        /// New scan data, created now.
        /// </summary>
        public ScanData()
        {
            this.CreationUtc = DateTime.UtcNow;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The id in the database; 0 or less while not saved.
        /// </summary>
        public int ScanDataID { get; internal set; }

        /// <summary>
        /// The customer the scan data belongs to.
        /// </summary>
        public int CustomerID { get; internal set; }

        /// <summary>
        /// When the scan was made (UTC).
        /// </summary>
        public DateTime CreationUtc { get; set; }

        /// <summary>
        /// The whole scan as the scanner delivered it.
        /// </summary>
        public FsImage OriginalImage
        {
            get { return this.GetImage(OriginalIndex); }
            set { this.SetImage(OriginalIndex, value); }
        }

        /// <summary>
        /// The left foot cut out of the scan.
        /// </summary>
        public FsImage LeftFootImage
        {
            get { return this.GetImage(LeftFootIndex); }
            set { this.SetImage(LeftFootIndex, value); }
        }

        /// <summary>
        /// The right foot cut out of the scan.
        /// </summary>
        public FsImage RightFootImage
        {
            get { return this.GetImage(RightFootIndex); }
            set { this.SetImage(RightFootIndex, value); }
        }

        /// <summary>
        /// An edited left foot image that replaces <see cref="LeftFootImage"/> for the analysis;
        /// null when the original is used.
        /// </summary>
        public FsImage LeftFootOverrideImage
        {
            get { return this.GetImage(LeftFootOverrideIndex); }
            set { this.SetImage(LeftFootOverrideIndex, value); }
        }

        /// <summary>
        /// An edited right foot image that replaces <see cref="RightFootImage"/> for the analysis;
        /// null when the original is used.
        /// </summary>
        public FsImage RightFootOverrideImage
        {
            get { return this.GetImage(RightFootOverrideIndex); }
            set { this.SetImage(RightFootOverrideIndex, value); }
        }

        /// <summary>
        /// File name of <see cref="OriginalImage"/>.
        /// </summary>
        public string OriginalImageFileName
        {
            get { return this.m_FileNames[OriginalIndex]; }
            set { this.SetFileNameAt(OriginalIndex, value); }
        }

        /// <summary>
        /// File name of <see cref="LeftFootImage"/>.
        /// </summary>
        public string LeftFootImageFileName
        {
            get { return this.m_FileNames[LeftFootIndex]; }
            set { this.SetFileNameAt(LeftFootIndex, value); }
        }

        /// <summary>
        /// File name of <see cref="RightFootImage"/>.
        /// </summary>
        public string RightFootImageFileName
        {
            get { return this.m_FileNames[RightFootIndex]; }
            set { this.SetFileNameAt(RightFootIndex, value); }
        }

        /// <summary>
        /// File name of <see cref="LeftFootOverrideImage"/>.
        /// </summary>
        public string LeftFootOverrideImageFileName
        {
            get { return this.m_FileNames[LeftFootOverrideIndex]; }
            set { this.SetFileNameAt(LeftFootOverrideIndex, value); }
        }

        /// <summary>
        /// File name of <see cref="RightFootOverrideImage"/>.
        /// </summary>
        public string RightFootOverrideImageFileName
        {
            get { return this.m_FileNames[RightFootOverrideIndex]; }
            set { this.SetFileNameAt(RightFootOverrideIndex, value); }
        }

        /// <summary>
        /// Both feet were scanned.
        /// </summary>
        public bool HasLeftAndRightImages
        {
            get { return !string.IsNullOrEmpty(this.LeftFootImageFileName) && !string.IsNullOrEmpty(this.RightFootImageFileName); }
        }

        /// <summary>
        /// The notes typed for this scan.
        /// </summary>
        public string Annotations { get; set; }

        /// <summary>
        /// The saturation of the pressure view; null while none was kept.
        /// </summary>
        public float? Saturation { get; set; }

        /// <summary>
        /// The gamma of the view; null while none was kept.
        /// </summary>
        public float? Gamma { get; set; }

        /// <summary>
        /// A pressure analysis was made of this scan.
        /// </summary>
        public bool HasPressureAnalysis { get; set; }

        /// <summary>
        /// The foot type chosen for a "No Scan" (no images).
        /// </summary>
        public FootType FootType { get; set; }

        /// <summary>
        /// The shoe size given for a "No Scan", in <see cref="ShoeSizeUnit"/>.
        /// </summary>
        public float ShoeSize { get; set; }

        /// <summary>
        /// The unit of <see cref="ShoeSize"/>.
        /// </summary>
        public ShoeSizeUnit ShoeSizeUnit { get; set; }

        /// <summary>
        /// An image was assigned whose file is not written yet (see <see cref="WriteImageFiles"/>).
        /// </summary>
        internal bool HasUnwrittenImages
        {
            get { return this.m_HasUnwrittenImages; }
        }

        /// <summary>
        /// There is something to save: an image, annotations, a "No Scan" shoe size, a pressure
        /// analysis, or the scan data was saved before.
        /// </summary>
        internal bool HasContent
        {
            get
            {
                return this.ScanDataID > 0 || Array.Exists(this.m_FileNames, name => !string.IsNullOrEmpty(name))
                    || !string.IsNullOrEmpty(this.Annotations) || this.ShoeSize != 0 || this.HasPressureAnalysis;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The file names of the images, with their index.
        /// </summary>
        internal string[] GetFileNames()
        {
            return (string[])this.m_FileNames.Clone();
        }

        /// <summary>
        /// Sets the file name at an index, as <see cref="GetFileNames"/> gives them.
        /// </summary>
        internal void SetFileNameAt(int index, string fileName)
        {
            if (this.m_FileNames[index] != fileName)
            {
                this.m_FileNames[index] = fileName;
                // The image is loaded again from the new file.
                this.m_Images[index] = null;
            }
        }

        /// <summary>
        /// Writes each assigned image whose file does not exist yet.
        /// </summary>
        internal void WriteImageFiles()
        {
            foreach (object item in this.m_Images)
            {
                FsImage image = item as FsImage;
                if (!FsImage.IsNullOrEmpty(image) && !string.IsNullOrEmpty(image.FileName) && !File.Exists(image.FileName))
                {
                    image.Save();
                }
            }
            this.m_HasUnwrittenImages = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The image at an index, loaded from its file on first use; null without a file.
        /// </summary>
        private FsImage GetImage(int index)
        {
            if (this.m_Images[index] == null && !string.IsNullOrEmpty(this.m_FileNames[index]) && File.Exists(this.m_FileNames[index]))
            {
                this.m_Images[index] = new FsImage(this.m_FileNames[index]);
            }
            return (FsImage)this.m_Images[index];
        }

        private void SetImage(int index, FsImage image)
        {
            this.m_Images[index] = image;
            this.m_FileNames[index] = image != null ? image.FileName : null;
            if (image != null)
            {
                this.m_HasUnwrittenImages = true;
            }
        }

        #endregion
    }
}
