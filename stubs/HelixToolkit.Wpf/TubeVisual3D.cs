// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: its tube along
// a path.
using System;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A tube of round section along a path of points.
    /// </summary>
    public class TubeVisual3D : MeshElement3D
    {
        private const int Sides = 8;

        private Point3DCollection m_Path = new Point3DCollection();
        private double m_Diameter = 1;

        /// <summary>
        /// Gets or sets the points the tube runs through; a tube needs two at least.
        /// </summary>
        public Point3DCollection Path
        {
            get { return m_Path; }
            set { m_Path = value; this.UpdateModel(); }
        }

        /// <summary>
        /// Gets or sets the diameter.
        /// </summary>
        public double Diameter
        {
            get { return m_Diameter; }
            set { m_Diameter = value; this.UpdateModel(); }
        }

        protected override MeshGeometry3D Tessellate()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            for (int i = 1; m_Path != null && i < m_Path.Count; i++)
            {
                Vector3D axis = m_Path[i] - m_Path[i - 1];
                if (axis.Length == 0)
                {
                    continue;
                }
                // Two directions across the axis span the section.
                Vector3D across1 = Vector3D.CrossProduct(axis, Math.Abs(axis.X) < Math.Abs(axis.Y) ? new Vector3D(1, 0, 0) : new Vector3D(0, 1, 0));
                across1.Normalize();
                Vector3D across2 = Vector3D.CrossProduct(axis, across1);
                across2.Normalize();
                int first = mesh.Positions.Count;
                for (int side = 0; side < Sides; side++)
                {
                    double angle = 2 * Math.PI * side / Sides;
                    Vector3D normal = across1 * Math.Cos(angle) + across2 * Math.Sin(angle);
                    mesh.Positions.Add(m_Path[i - 1] + normal * (m_Diameter / 2));
                    mesh.Positions.Add(m_Path[i] + normal * (m_Diameter / 2));
                    mesh.Normals.Add(normal);
                    mesh.Normals.Add(normal);
                    int a = first + 2 * side, b = first + 2 * ((side + 1) % Sides);
                    mesh.TriangleIndices.Add(a);
                    mesh.TriangleIndices.Add(b);
                    mesh.TriangleIndices.Add(a + 1);
                    mesh.TriangleIndices.Add(a + 1);
                    mesh.TriangleIndices.Add(b);
                    mesh.TriangleIndices.Add(b + 1);
                }
            }
            return mesh;
        }
    }
}
