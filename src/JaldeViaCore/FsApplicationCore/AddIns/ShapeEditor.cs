using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// The shapes placed on the foot image of one picture box of the graphical editor. The box
    /// takes a shape dragged from the palette (a file drop of the shape's image) and places it
    /// where it is dropped; a click chooses the shape under the mouse for the property grid, and
    /// Delete removes the chosen shape. The box shows the foot image with the shapes drawn into
    /// it, the chosen shape framed.
    /// </summary>
    internal sealed class ShapeEditor
    {
        #region Members

        private readonly FsPictureBox m_PictureBox;
        private readonly PropertyGrid m_PropertyGrid;
        private readonly List<PlacedShape> m_Shapes = new List<PlacedShape>();

        /// <summary>
        /// The foot image the shapes are placed on (owned by the scan data).
        /// </summary>
        private FsImage m_Image;

        /// <summary>
        /// The foot image with the shapes, made here and shown in the box; null without shapes.
        /// </summary>
        private FsImage m_ShownImage;

        #endregion

        #region Constructors

        /// <summary>
        /// Lets the picture box take shapes and the property grid edit them.
        /// </summary>
        /// <param name="pictureBox">The picture box of one foot.</param>
        /// <param name="propertyGrid">The property grid both feet share.</param>
        internal ShapeEditor(FsPictureBox pictureBox, PropertyGrid propertyGrid)
        {
            m_PictureBox = pictureBox;
            m_PropertyGrid = propertyGrid;
            pictureBox.AllowDrop = true;
            pictureBox.DragEnter += this.PictureBox_DragEnter;
            pictureBox.DragDrop += this.PictureBox_DragDrop;
            pictureBox.MouseDown += this.PictureBox_MouseDown;
            pictureBox.KeyDown += this.PictureBox_KeyDown;
            // Another shape chosen (here or on the other foot) moves the frame.
            propertyGrid.SelectedObjectsChanged += (sender, e) => this.ShowShapes();
            propertyGrid.PropertyValueChanged += this.PropertyGrid_PropertyValueChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether shapes are placed on the foot image.
        /// </summary>
        internal bool HasShapes
        {
            get { return m_Shapes.Count > 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the image the picture box shows as the foot image to place shapes on. The shapes
        /// stay while it is the same image as before (the view is shown again); another image
        /// starts without shapes.
        /// </summary>
        internal void SetImage(FsImage image)
        {
            if (image != m_Image)
            {
                bool chosen = m_Shapes.Contains(m_PropertyGrid.SelectedObject as PlacedShape);
                m_Shapes.ForEach(shape => shape.Dispose());
                m_Shapes.Clear();
                m_Image = image;
                if (chosen)
                {
                    m_PropertyGrid.SelectedObject = null;
                }
            }
            this.ShowShapes();
        }

        /// <summary>
        /// Makes a new bitmap of the foot image with the shapes drawn into it.
        /// </summary>
        /// <param name="markChosenShape">Frame the shape chosen in the property grid.</param>
        internal Bitmap CreateEditedBitmap(bool markChosenShape)
        {
            Bitmap bitmap = GdiHelpers.CopyBitmap(m_Image.Picture);
            using (Graphics graph = Graphics.FromImage(bitmap))
            {
                graph.SmoothingMode = SmoothingMode.AntiAlias;
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                foreach (PlacedShape shape in m_Shapes)
                {
                    shape.Draw(graph, markChosenShape && shape == m_PropertyGrid.SelectedObject);
                }
            }
            return bitmap;
        }

        #endregion

        #region Event Handlers

        private void PictureBox_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = GetShapeFile(e.Data) != null && !FsImage.IsNullOrEmpty(m_Image) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Places the shape with its centre where it is dropped, in its own physical size (its
        /// pixels at its resolution, in the foot image's resolution), and chooses it.
        /// </summary>
        private void PictureBox_DragDrop(object sender, DragEventArgs e)
        {
            string fileName = GetShapeFile(e.Data);
            if (fileName == null || FsImage.IsNullOrEmpty(m_Image))
            {
                return;
            }
            Bitmap foot = m_Image.Picture;
            Bitmap image = new FsImage(fileName).Picture;
            PointF centre = this.ToImage(m_PictureBox.PointToClient(new Point(e.X, e.Y)));
            float width = image.Width * foot.HorizontalResolution / image.HorizontalResolution;
            float height = image.Height * foot.VerticalResolution / image.VerticalResolution;
            PlacedShape shape = new PlacedShape(fileName, image, centre, width, height);
            m_Shapes.Add(shape);
            m_PropertyGrid.SelectedObject = shape;
        }

        /// <summary>
        /// Chooses the topmost shape under the mouse, or none.
        /// </summary>
        private void PictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            m_PictureBox.Focus();
            if (!FsImage.IsNullOrEmpty(m_Image))
            {
                PointF point = this.ToImage(e.Location);
                m_PropertyGrid.SelectedObject = m_Shapes.LastOrDefault(shape => shape.Contains(point));
            }
        }

        private void PictureBox_KeyDown(object sender, KeyEventArgs e)
        {
            PlacedShape shape = m_PropertyGrid.SelectedObject as PlacedShape;
            if (e.KeyCode == Keys.Delete && m_Shapes.Remove(shape))
            {
                m_PropertyGrid.SelectedObject = null;
                shape.Dispose();
            }
        }

        private void PropertyGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (m_Shapes.Contains(m_PropertyGrid.SelectedObject as PlacedShape))
            {
                this.ShowShapes();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the foot image with the shapes, or the foot image alone when there are none.
        /// </summary>
        private void ShowShapes()
        {
            FsImage previous = m_ShownImage;
            m_ShownImage = m_Shapes.Count > 0 ? new FsImage(this.CreateEditedBitmap(true), m_Image.FileName) : null;
            if (m_ShownImage != null || previous != null)
            {
                m_PictureBox.Picture = m_ShownImage ?? m_Image;
            }
            if (previous != null)
            {
                previous.Dispose();
            }
        }

        /// <summary>
        /// A point of the box in the foot image's pixels; the box shows the image fitted into it,
        /// centred.
        /// </summary>
        private PointF ToImage(Point point)
        {
            Bitmap picture = m_Image.Picture;
            Size client = m_PictureBox.ClientSize;
            float scale = Math.Min((float)client.Width / picture.Width, (float)client.Height / picture.Height);
            return new PointF((point.X - (client.Width - picture.Width * scale) / 2f) / scale,
                (point.Y - (client.Height - picture.Height * scale) / 2f) / scale);
        }

        /// <summary>
        /// The image file of a dropped shape; null when the drop holds none.
        /// </summary>
        private static string GetShapeFile(IDataObject data)
        {
            string[] files = data.GetData(DataFormats.FileDrop) as string[];
            return files == null ? null : files.FirstOrDefault(FileHelper.IsImageFile);
        }

        #endregion
    }

    /// <summary>
    /// A shape placed on a foot image: its image, centre, size and angle in the foot image's
    /// pixels. The property grid of the graphical editor edits it.
    /// </summary>
    public sealed class PlacedShape : IDisposable
    {
        #region Members

        private Bitmap m_Image;

        #endregion

        #region Constructors

        internal PlacedShape(string fileName, Bitmap image, PointF centre, float width, float height)
        {
            this.Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            m_Image = image;
            this.X = centre.X;
            this.Y = centre.Y;
            this.Width = width;
            this.Height = height;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the shape's name (its file name).
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the horizontal position of the centre.
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Gets or sets the vertical position of the centre.
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// Gets or sets the angle, in degrees clockwise.
        /// </summary>
        public float Angle { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Tells whether the point (in the foot image's pixels) lies on the turned shape.
        /// </summary>
        internal bool Contains(PointF point)
        {
            double angle = -this.Angle * Math.PI / 180.0;
            double dx = point.X - this.X;
            double dy = point.Y - this.Y;
            double x = dx * Math.Cos(angle) - dy * Math.Sin(angle);
            double y = dx * Math.Sin(angle) + dy * Math.Cos(angle);
            return Math.Abs(x) <= Math.Abs(this.Width) / 2.0 && Math.Abs(y) <= Math.Abs(this.Height) / 2.0;
        }

        /// <summary>
        /// Draws the shape, framed when it is the chosen one.
        /// </summary>
        internal void Draw(Graphics graph, bool framed)
        {
            GraphicsState state = graph.Save();
            try
            {
                graph.TranslateTransform(this.X, this.Y);
                graph.RotateTransform(this.Angle);
                RectangleF bounds = new RectangleF(-this.Width / 2f, -this.Height / 2f, this.Width, this.Height);
                graph.DrawImage(m_Image, bounds);
                if (framed)
                {
                    using (Pen pen = new Pen(Color.Red, 2f) { DashStyle = DashStyle.Dash })
                    {
                        graph.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    }
                }
            }
            finally
            {
                graph.Restore(state);
            }
        }

        /// <summary>
        /// Releases the shape's image.
        /// </summary>
        public void Dispose()
        {
            if (m_Image != null)
            {
                m_Image.Dispose();
                m_Image = null;
            }
        }

        #endregion
    }
}
