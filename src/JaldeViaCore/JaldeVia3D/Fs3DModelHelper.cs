using System.Windows.Media.Media3D;

namespace JaldeVia.JaldeVia3D
{
    /// <summary>
    /// Helpers for 3D models.
    /// </summary>
    public static class Fs3DModelHelper
    {
        #region Public Methods

        /// <summary>
        /// Gets the centre of a bounding box.
        /// </summary>
        public static Point3D GetCenter(Rect3D bounds)
        {
            return new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
        }

        #endregion
    }
}
