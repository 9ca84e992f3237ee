// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: its viewport
// control, over WPF's own Viewport3D. Its first child is a headlight that shines along the
// camera's look direction; the right mouse button turns the camera, the middle one pans it and
// the wheel moves it nearer or farther.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A control showing 3D visuals (<see cref="Children"/>) through a camera.
    /// </summary>
    [ContentProperty("Children")]
    public class HelixViewport3D : Control
    {
        #region Private Fields

        /// <summary>Degrees the camera turns per pixel of mouse move.</summary>
        private const double RotationPerPixel = 0.5;

        private readonly Viewport3D m_Viewport = new Viewport3D();
        private readonly DirectionalLight m_Headlight = new DirectionalLight(Color.FromRgb(0x80, 0x80, 0x80), new Vector3D(0, 0, -1));
        private Point m_LastMousePosition;

        #endregion

        #region Constructor

        /// <summary>
        /// The viewport has no template: it shows its WPF viewport itself.
        /// </summary>
        static HelixViewport3D()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HelixViewport3D), new FrameworkPropertyMetadata(typeof(HelixViewport3D)));
        }

        /// <summary>
        /// Creates the viewport with a perspective camera and the headlight as its first child.
        /// </summary>
        public HelixViewport3D()
        {
            m_Viewport.Camera = new PerspectiveCamera();
            m_Viewport.Children.Add(new ModelVisual3D() { Content = m_Headlight });
            this.AddVisualChild(m_Viewport);
            this.IsRotationEnabled = this.IsMoveEnabled = this.IsPanEnabled = true;
            this.Loaded += (sender, e) =>
            {
                CompositionTarget.Rendering -= this.OnRendering;
                CompositionTarget.Rendering += this.OnRendering;
            };
            this.Unloaded += (sender, e) => CompositionTarget.Rendering -= this.OnRendering;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the visuals shown.
        /// </summary>
        public Visual3DCollection Children
        {
            get { return m_Viewport.Children; }
        }

        /// <summary>
        /// Gets the WPF viewport the visuals are shown in.
        /// </summary>
        public Viewport3D Viewport
        {
            get { return m_Viewport; }
        }

        /// <summary>
        /// Gets or sets the camera.
        /// </summary>
        public PerspectiveCamera Camera
        {
            get { return (PerspectiveCamera)m_Viewport.Camera; }
            set { m_Viewport.Camera = value; }
        }

        /// <summary>
        /// Gets or sets whether the user may turn the camera (right mouse button).
        /// </summary>
        public bool IsRotationEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the user may move the camera nearer or farther (mouse wheel).
        /// </summary>
        public bool IsMoveEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the user may pan the camera (middle mouse button).
        /// </summary>
        public bool IsPanEnabled { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Moves the camera along its look direction until all visuals fit the view.
        /// </summary>
        /// <param name="animationTime">The time of the move in milliseconds; 0 moves at once.</param>
        public void ZoomExtents(double animationTime)
        {
            PerspectiveCamera camera = this.Camera;
            Rect3D bounds = Rect3D.Empty;
            foreach (Visual3D visual in this.Children)
            {
                bounds.Union(FindBounds(visual, Matrix3D.Identity));
            }
            if (bounds.IsEmpty)
            {
                return;
            }
            Vector3D diagonal = new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ);
            Point3D center = bounds.Location + diagonal / 2;
            // The field of view is the horizontal one; a narrow viewport sees less up and down.
            double halfAngle = camera.FieldOfView * Math.PI / 360;
            if (this.ActualWidth > 0 && this.ActualHeight < this.ActualWidth)
            {
                halfAngle = Math.Atan(Math.Tan(halfAngle) * this.ActualHeight / this.ActualWidth);
            }
            double distance = Math.Max(diagonal.Length / 2 / Math.Sin(halfAngle), 1e-3);
            Vector3D look = camera.LookDirection;
            look.Normalize();
            CameraHelper.AnimateTo(camera, center - look * distance, look * distance, camera.UpDirection, animationTime);
        }

        #endregion

        #region Layout and Rendering

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_Viewport;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_Viewport.Measure(constraint);
            return m_Viewport.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            m_Viewport.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        /// <summary>
        /// A transparent background lets the mouse reach the control where no model is.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(this.RenderSize));
        }

        #endregion

        #region Mouse

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            this.Focus();
            m_LastMousePosition = e.GetPosition(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point position = e.GetPosition(this);
            Vector move = position - m_LastMousePosition;
            m_LastMousePosition = position;
            PerspectiveCamera camera = this.Camera;
            Vector3D look = camera.LookDirection;
            Vector3D right = Vector3D.CrossProduct(look, camera.UpDirection);
            right.Normalize();
            if (e.RightButton == MouseButtonState.Pressed && this.IsRotationEnabled)
            {
                // Turns about the point looked at: sideways about the up direction, up and down
                // about the camera's right.
                Point3D target = camera.Position + look;
                Matrix3D turn = Matrix3D.Identity;
                turn.RotateAt(new Quaternion(camera.UpDirection, -move.X * RotationPerPixel), target);
                turn.RotateAt(new Quaternion(right, -move.Y * RotationPerPixel), target);
                CameraHelper.AnimateTo(camera, turn.Transform(camera.Position), turn.Transform(look), turn.Transform(camera.UpDirection), 0);
            }
            else if (e.MiddleButton == MouseButtonState.Pressed && this.IsPanEnabled && this.ActualWidth > 0)
            {
                double pixelSize = 2 * look.Length * Math.Tan(camera.FieldOfView * Math.PI / 360) / this.ActualWidth;
                Vector3D up = Vector3D.CrossProduct(right, look);
                up.Normalize();
                Vector3D shift = (right * -move.X + up * move.Y) * pixelSize;
                CameraHelper.AnimateTo(camera, camera.Position + shift, look, camera.UpDirection, 0);
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            PerspectiveCamera camera = this.Camera;
            if (this.IsMoveEnabled)
            {
                // Keeps the point looked at and scales the distance to it.
                Vector3D look = camera.LookDirection;
                Vector3D newLook = look * (e.Delta > 0 ? 0.9 : 1.1);
                CameraHelper.AnimateTo(camera, camera.Position + look - newLook, newLook, camera.UpDirection, 0);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Turns the headlight and the texts after the camera, before each frame is drawn.
        /// </summary>
        private void OnRendering(object sender, EventArgs e)
        {
            PerspectiveCamera camera = this.Camera;
            m_Headlight.Direction = camera.LookDirection;
            foreach (Visual3D visual in this.Children)
            {
                UpdateTexts(visual, Matrix3D.Identity, camera, this.ActualWidth);
            }
        }

        private static void UpdateTexts(Visual3D visual, Matrix3D parentToWorld, PerspectiveCamera camera, double viewportWidth)
        {
            Matrix3D toWorld = GetTransform(visual) * parentToWorld;
            BillboardTextVisual3D text = visual as BillboardTextVisual3D;
            if (text != null)
            {
                text.Update(camera, viewportWidth, toWorld);
            }
            ModelVisual3D modelVisual = visual as ModelVisual3D;
            if (modelVisual != null)
            {
                foreach (Visual3D child in modelVisual.Children)
                {
                    UpdateTexts(child, toWorld, camera, viewportWidth);
                }
            }
        }

        /// <summary>
        /// Gets the bounds of a visual's models and its children's, in its parent's space.
        /// </summary>
        private static Rect3D FindBounds(Visual3D visual, Matrix3D parentToWorld)
        {
            Rect3D bounds = Rect3D.Empty;
            ModelVisual3D modelVisual = visual as ModelVisual3D;
            if (modelVisual != null)
            {
                Matrix3D toWorld = GetTransform(visual) * parentToWorld;
                if (modelVisual.Content != null)
                {
                    bounds.Union(new MatrixTransform3D(toWorld).TransformBounds(modelVisual.Content.Bounds));
                }
                foreach (Visual3D child in modelVisual.Children)
                {
                    bounds.Union(FindBounds(child, toWorld));
                }
            }
            return bounds;
        }

        private static Matrix3D GetTransform(Visual3D visual)
        {
            return visual.Transform == null ? Matrix3D.Identity : visual.Transform.Value;
        }

        #endregion
    }
}
