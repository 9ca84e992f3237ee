using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Base of the graphical editor: shapes from the palette (the images of the shape templates)
    /// are dragged onto the feet, chosen by a click and edited in the property grid. Save keeps
    /// the edited foot images as the analysis's override images, with the saturation and the
    /// annotations of the scan.
    /// </summary>
    public abstract class GraphicalEditorAddIn : FsPictureBoxAddIn
    {
        #region Constants

        /// <summary>
        /// Width and height of a palette image in the view.
        /// </summary>
        private const double PaletteImageSize = 48;

        #endregion

        #region Private Fields

        /// <summary>
        /// The property grid and the <see cref="ShapeEditor"/> of each foot, made on first use.
        /// Held as object, so that reading the palette folders never loads the Windows Forms
        /// types.
        /// </summary>
        private object m_PropertyGrid;
        private object m_LeftEditor;
        private object m_RightEditor;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected GraphicalEditorAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the property grid that edits the shape chosen on either foot.
        /// </summary>
        public System.Windows.Forms.PropertyGrid PropertyGrid
        {
            get
            {
                this.CreateEditors();
                return (System.Windows.Forms.PropertyGrid)m_PropertyGrid;
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the add-in's view; null until it is made.
        /// </summary>
        protected abstract IGraphicalEditorControl UserControl { get; }

        #endregion

        #region Add-In Members

        public override int GetSortIdentifier()
        {
            return 55;
        }

        public override string GetName()
        {
            return "GraphicalEditorAddIn";
        }

        /// <summary>
        /// Gets whether the add-in has a tab in the mode: in expert mode only.
        /// </summary>
        public override bool IsActive(ApplicationMode mode)
        {
            return mode == ApplicationMode.ExpertMode;
        }

        /// <summary>
        /// Shows the feet of the customer's scan to place shapes on (the shapes placed stay while
        /// the scan is the same), and the scan's saturation and annotations.
        /// </summary>
        public override void SetCustomer(Customer customer)
        {
            base.SetCustomer(customer);
            this.GetEditor(Side.Left).SetImage(this.PictureBoxLeft.Picture);
            this.GetEditor(Side.Right).SetImage(this.PictureBoxRight.Picture);
            if (customer != null && this.UserControl != null)
            {
                this.UserControl.InitValues(this.LoadSaturation(), customer.CurrentScanData.Annotations ?? string.Empty);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the palette images of the shape templates in a folder (not its subfolders), by
        /// name. Each image's Tag is its file, which a drag hands to the picture boxes.
        /// </summary>
        public IEnumerable<System.Windows.Controls.Image> GetPaletteImages(string directory)
        {
            foreach (string fileName in GetPaletteFiles(directory))
            {
                BitmapImage source = new BitmapImage();
                source.BeginInit();
                // Read now, so that the file is not kept open.
                source.CacheOption = BitmapCacheOption.OnLoad;
                source.UriSource = new Uri(Path.GetFullPath(fileName));
                source.EndInit();
                yield return new System.Windows.Controls.Image()
                {
                    Source = source,
                    Width = PaletteImageSize,
                    Height = PaletteImageSize,
                    Stretch = Stretch.Uniform,
                    Tag = fileName
                };
            }
        }

        /// <summary>
        /// Keeps the saturation and the edited feet with the scan data (see <see cref="Save()"/>).
        /// </summary>
        public void Save(float saturation)
        {
            this.Customer.CurrentScanData.Saturation = saturation;
            this.Save();
        }

        /// <summary>
        /// Keeps each foot with shapes placed on it as an image of the foot with the shapes, which
        /// replaces the scanned foot for the analysis, and saves the scan data with its
        /// annotations.
        /// </summary>
        public void Save()
        {
            this.KeepEditedImage(Side.Left);
            this.KeepEditedImage(Side.Right);
            this.SaveCurrentScanData();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the image files in a folder (not its subfolders), by name.
        /// </summary>
        internal static IList<string> GetPaletteFiles(string directory)
        {
            return Directory.GetFiles(directory).Where(FileHelper.IsImageFile)
                .OrderBy(fileName => fileName, StringComparer.OrdinalIgnoreCase).ToList();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Makes the property grid and the editors of the feet, on first use.
        /// </summary>
        private void CreateEditors()
        {
            if (m_PropertyGrid == null)
            {
                System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid() { ToolbarVisible = false, HelpVisible = false };
                m_PropertyGrid = grid;
                m_LeftEditor = new ShapeEditor(this.PictureBoxLeft, grid);
                m_RightEditor = new ShapeEditor(this.PictureBoxRight, grid);
            }
        }

        private ShapeEditor GetEditor(Side side)
        {
            this.CreateEditors();
            return (ShapeEditor)(side == Side.Left ? m_LeftEditor : m_RightEditor);
        }

        private void KeepEditedImage(Side side)
        {
            ShapeEditor editor = this.GetEditor(side);
            if (!editor.HasShapes)
            {
                return;
            }
            string fileName = Customer.GetImageFileName(Global.CustomerScansDirectory, this.Customer, side, DateTime.UtcNow);
            FsImage image = new FsImage(editor.CreateEditedBitmap(false), fileName);
            ((AnalysisAddIn)this.AddInHost.GetAddIn("AnalysisAddIn")).StoreOverrideImage(this.Customer, side, image);
        }

        #endregion
    }
}
