// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: its point
// extension methods.
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Extension methods of <see cref="Point3D"/>.
    /// </summary>
    public static class Point3DExtensions
    {
        /// <summary>
        /// Gets the vector from the origin to the point.
        /// </summary>
        public static Vector3D ToVector3D(this Point3D point)
        {
            return new Vector3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Gets the distance between two points.
        /// </summary>
        public static double DistanceTo(this Point3D point1, Point3D point2)
        {
            return (point2 - point1).Length;
        }
    }
}
