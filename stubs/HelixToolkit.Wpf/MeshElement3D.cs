// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: the base of its
// visuals made of one mesh.
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A visual showing one mesh in one material (front and back).
    /// </summary>
    public abstract class MeshElement3D : ModelVisual3D
    {
        private readonly GeometryModel3D m_Model = new GeometryModel3D();

        /// <summary>
        /// Creates the visual.
        /// </summary>
        protected MeshElement3D()
        {
            this.Content = m_Model;
        }

        /// <summary>
        /// Gets or sets the material of both faces.
        /// </summary>
        public Material Material
        {
            get { return m_Model.Material; }
            set { m_Model.Material = m_Model.BackMaterial = value; }
        }

        /// <summary>
        /// Builds the mesh again from the visual's properties.
        /// </summary>
        protected void UpdateModel()
        {
            m_Model.Geometry = this.Tessellate();
        }

        /// <summary>
        /// Builds the mesh.
        /// </summary>
        protected abstract MeshGeometry3D Tessellate();
    }
}
