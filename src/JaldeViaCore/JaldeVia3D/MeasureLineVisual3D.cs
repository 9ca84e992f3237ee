using System.Windows.Media;
using System.Windows.Media.Media3D;

using HelixToolkit.Wpf;

namespace JaldeVia.JaldeVia3D
{
    /// <summary>
    /// A line the user measures on a foot: a tube with a ball at each end and, for a measuring
    /// line, its length in mm at its middle. It belongs to one viewport, which it joins when made.
    /// </summary>
    public class MeasureLineVisual3D : ModelVisual3D
    {
        #region Constants

        private const double LineDiameterMm = 1.5;
        private const double EndRadiusMm = 2.5;

        #endregion

        #region Private Fields

        private readonly HelixViewport3D m_Parent;
        private readonly Point3D m_From;
        private readonly double m_ModelScale;
        private readonly bool m_IsMeasuring;
        private readonly TubeVisual3D m_Line = new TubeVisual3D();
        private readonly SphereVisual3D m_FromPoint = new SphereVisual3D();
        private readonly SphereVisual3D m_ToPoint = new SphereVisual3D();
        private readonly BillboardTextVisual3D m_Label = new BillboardTextVisual3D();
        private Point3D? m_To;
        private Material m_Material;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the line and adds it to the viewport.
        /// </summary>
        /// <param name="viewport">The viewport of the foot.</param>
        /// <param name="from">The start, in the viewport's space.</param>
        /// <param name="to">The end; null while the user has not given it.</param>
        /// <param name="material">The material of the tube and the balls.</param>
        /// <param name="modelScale">Millimetres per unit of the viewport's space.</param>
        /// <param name="isMeasuring">Whether the line shows its length.</param>
        public MeasureLineVisual3D(HelixViewport3D viewport, Point3D from, Point3D? to, Material material, double modelScale, bool isMeasuring)
        {
            m_Parent = viewport;
            m_From = from;
            m_ModelScale = modelScale;
            m_IsMeasuring = isMeasuring;
            m_Line.Diameter = LineDiameterMm / modelScale;
            m_FromPoint.Radius = m_ToPoint.Radius = EndRadiusMm / modelScale;
            m_FromPoint.Center = from;
            this.Children.Add(m_Line);
            this.Children.Add(m_FromPoint);
            this.Material = material;
            if (to.HasValue)
            {
                this.To = to.Value;
            }
            this.AttachToParent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the viewport the line belongs to.
        /// </summary>
        public HelixViewport3D Parent
        {
            get { return m_Parent; }
        }

        /// <summary>
        /// Gets the start.
        /// </summary>
        public Point3D From
        {
            get { return m_From; }
        }

        /// <summary>
        /// Gets or sets the end; the start while no end was given.
        /// </summary>
        public Point3D To
        {
            get { return m_To ?? m_From; }
            set
            {
                if (m_To == null)
                {
                    this.Children.Add(m_ToPoint);
                    if (m_IsMeasuring)
                    {
                        this.Children.Add(m_Label);
                    }
                }
                m_To = value;
                m_Line.Path = new Point3DCollection() { m_From, value };
                m_ToPoint.Center = value;
                m_Label.Position = m_From + (value - m_From) / 2;
                m_Label.Text = string.Format("{0:0} mm", (value - m_From).Length * m_ModelScale);
            }
        }

        /// <summary>
        /// Gets or sets the material of the tube and the balls.
        /// </summary>
        public Material Material
        {
            get { return m_Material; }
            set { m_Material = m_Line.Material = m_FromPoint.Material = m_ToPoint.Material = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets whether the visual is a measure line or a part of one.
        /// </summary>
        public static bool IsMeasureLineVisual(Visual3D visual)
        {
            return visual is MeasureLineVisual3D || (visual != null && VisualTreeHelper.GetParent(visual) is MeasureLineVisual3D);
        }

        /// <summary>
        /// Shows the line in its viewport again, unless it is shown.
        /// </summary>
        public void AttachToParent()
        {
            if (!m_Parent.Children.Contains(this))
            {
                m_Parent.Children.Add(this);
            }
        }

        /// <summary>
        /// Takes the line out of its viewport; it keeps the viewport it belongs to.
        /// </summary>
        public void DetachFromParent()
        {
            m_Parent.Children.Remove(this);
        }

        #endregion
    }
}
