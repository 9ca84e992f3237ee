// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: its text that
// always faces the camera.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A black text centred on a point, facing the camera and of a fixed size on the screen. The
    /// <see cref="HelixViewport3D"/> showing it turns and sizes it as the camera moves.
    /// </summary>
    public class BillboardTextVisual3D : ModelVisual3D
    {
        /// <summary>The height of the text on the screen, in device-independent pixels.</summary>
        private const double FontSize = 12;

        private readonly GeometryModel3D m_Model = new GeometryModel3D();
        private string m_Text;
        private Point3D m_Position;
        private double m_Aspect;
        /// <summary>The camera and placement the text was last built for; null: build again.</summary>
        private Tuple<Point3D, Vector3D, Vector3D, double, double, Matrix3D> m_BuiltFor;

        /// <summary>
        /// Creates an empty text.
        /// </summary>
        public BillboardTextVisual3D()
        {
            this.Content = m_Model;
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; this.UpdateMaterial(); }
        }

        /// <summary>
        /// Gets or sets the point the text is centred on.
        /// </summary>
        public Point3D Position
        {
            get { return m_Position; }
            set { m_Position = value; m_BuiltFor = null; }
        }

        /// <summary>
        /// Builds the text's rectangle across the camera's view.
        /// </summary>
        /// <param name="camera">The camera of the viewport.</param>
        /// <param name="viewportWidth">The width of the viewport in pixels.</param>
        /// <param name="toWorld">The transform from the text's space to the viewport's.</param>
        internal void Update(PerspectiveCamera camera, double viewportWidth, Matrix3D toWorld)
        {
            var state = Tuple.Create(camera.Position, camera.LookDirection, camera.UpDirection, camera.FieldOfView, viewportWidth, toWorld);
            if (state.Equals(m_BuiltFor))
            {
                return;
            }
            m_BuiltFor = state;
            MeshGeometry3D mesh = new MeshGeometry3D();
            Vector3D look = camera.LookDirection;
            look.Normalize();
            Point3D center = toWorld.Transform(m_Position);
            double distance = Vector3D.DotProduct(center - camera.Position, look);
            double pixelSize = 2 * distance * Math.Tan(camera.FieldOfView * Math.PI / 360) / viewportWidth;
            if (m_Aspect > 0 && pixelSize > 0 && viewportWidth > 0 && toWorld.HasInverse)
            {
                Vector3D right = Vector3D.CrossProduct(look, camera.UpDirection);
                right.Normalize();
                Vector3D up = Vector3D.CrossProduct(right, look);
                right *= FontSize * pixelSize * m_Aspect / 2;
                up *= FontSize * pixelSize / 2;
                Matrix3D toLocal = toWorld;
                toLocal.Invert();
                foreach (Point3D corner in new[] { center - right - up, center + right - up, center + right + up, center - right + up })
                {
                    mesh.Positions.Add(toLocal.Transform(corner));
                }
                mesh.TextureCoordinates = new PointCollection(new[] { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) });
                mesh.TriangleIndices = new Int32Collection(new[] { 0, 1, 2, 0, 2, 3 });
            }
            m_Model.Geometry = mesh;
        }

        private void UpdateMaterial()
        {
            m_BuiltFor = null;
            m_Aspect = 0;
            if (string.IsNullOrEmpty(m_Text))
            {
                m_Model.Material = null;
                return;
            }
            FormattedText text = new FormattedText(m_Text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), FontSize, Brushes.Black, 1.0);
            Rect bounds = new Rect(0, 0, text.WidthIncludingTrailingWhitespace, text.Height);
            m_Aspect = bounds.Width / bounds.Height;
            DrawingGroup drawing = new DrawingGroup();
            drawing.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(bounds)));
            drawing.Children.Add(new GeometryDrawing(Brushes.Black, null, text.BuildGeometry(new Point())));
            m_Model.Material = m_Model.BackMaterial = new DiffuseMaterial(new DrawingBrush(drawing));
        }
    }
}
