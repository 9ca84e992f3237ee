// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: its sphere.
using System;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A sphere.
    /// </summary>
    public class SphereVisual3D : MeshElement3D
    {
        /// <summary>
        /// This stub fixes the sphere's divisions at these counts, whereas HelixToolkit's sphere
        /// lets them be set through its ThetaDiv and PhiDiv properties.
        /// </summary>
        private const int Slices = 12;
        private const int Stacks = 8;

        /// <summary>
        /// In this stub, Center and Radius are plain properties, so they cannot be bound or
        /// animated; in HelixToolkit they are dependency properties.
        /// </summary>
        private Point3D m_Center;
        private double m_Radius = 1;

        /// <summary>
        /// Creates a sphere of radius 1 at the origin.
        /// </summary>
        public SphereVisual3D()
        {
            this.UpdateModel();
        }

        /// <summary>
        /// Gets or sets the centre.
        /// </summary>
        public Point3D Center
        {
            get { return m_Center; }
            set { m_Center = value; this.UpdateModel(); }
        }

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        public double Radius
        {
            get { return m_Radius; }
            set { m_Radius = value; this.UpdateModel(); }
        }

        protected override MeshGeometry3D Tessellate()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            for (int stack = 0; stack <= Stacks; stack++)
            {
                double theta = Math.PI * stack / Stacks;
                for (int slice = 0; slice <= Slices; slice++)
                {
                    double phi = 2 * Math.PI * slice / Slices;
                    Vector3D normal = new Vector3D(Math.Sin(theta) * Math.Cos(phi), Math.Cos(theta), Math.Sin(theta) * Math.Sin(phi));
                    mesh.Positions.Add(m_Center + normal * m_Radius);
                    mesh.Normals.Add(normal);
                    if (stack > 0 && slice > 0)
                    {
                        int current = stack * (Slices + 1) + slice;
                        int above = current - Slices - 1;
                        mesh.TriangleIndices.Add(above - 1);
                        mesh.TriangleIndices.Add(above);
                        mesh.TriangleIndices.Add(current);
                        mesh.TriangleIndices.Add(above - 1);
                        mesh.TriangleIndices.Add(current);
                        mesh.TriangleIndices.Add(current - 1);
                    }
                }
            }
            return mesh;
        }
    }
}
