using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using HelixToolkit.Wpf;

namespace JaldeVia.JaldeVia3D
{
    /// <summary>
    /// Builds and finds the visuals of the 3D views.
    /// </summary>
    public static class HelixToolkitHelpers
    {
        #region Constants

        /// <summary>The diameter of a line of thickness 1, in units of its points' space.</summary>
        private const double LineDiameterPerThickness = 0.1;

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a straight line, a thin tube.
        /// </summary>
        /// <param name="from">The start.</param>
        /// <param name="to">The end.</param>
        /// <param name="thickness">The diameter, in tenths of a unit of the points' space.</param>
        /// <param name="color">The colour.</param>
        public static Visual3D CreateLinesVisual(Point3D from, Point3D to, double thickness, Color color)
        {
            return new TubeVisual3D()
            {
                Path = new Point3DCollection() { from, to },
                Diameter = thickness * LineDiameterPerThickness,
                Material = new DiffuseMaterial(new SolidColorBrush(color))
            };
        }

        /// <summary>
        /// Creates a text centred on a point, facing the camera.
        /// </summary>
        public static BillboardTextVisual3D CreateTextVisual(string text, Point3D position)
        {
            return new BillboardTextVisual3D() { Text = text, Position = position };
        }

        /// <summary>
        /// Adds the visuals to the viewport.
        /// </summary>
        public static void AddToViewport(HelixViewport3D viewport, IEnumerable<Visual3D> visuals)
        {
            foreach (Visual3D visual in visuals)
            {
                viewport.Children.Add(visual);
            }
        }

        /// <summary>
        /// Gets the viewport's top-level visuals that pass the filter (all with a null filter).
        /// </summary>
        public static IEnumerable<Visual3D> GetVisuals(Viewport3D viewport, Func<Visual3D, bool> filter)
        {
            return viewport.Children.Where(visual => filter == null || filter(visual));
        }

        /// <summary>
        /// Finds the nearest model under a point of the viewport, leaving out the content of the
        /// visuals given (not their children, unless given too).
        /// </summary>
        /// <param name="viewport">The viewport.</param>
        /// <param name="position">The point, in the viewport's pixels.</param>
        /// <param name="point">The point hit, in the viewport's space.</param>
        /// <param name="normal">The normal of the triangle hit, in its mesh's space.</param>
        /// <param name="visual">The visual hit.</param>
        /// <param name="excludedVisuals">The visuals whose content is left out.</param>
        /// <returns>Whether a model was hit; the ref values stay as they are when not.</returns>
        public static bool FindNearest(Viewport3D viewport, Point position, ref Point3D point, ref Vector3D normal,
            ref DependencyObject visual, IEnumerable<Visual3D> excludedVisuals)
        {
            HashSet<DependencyObject> excluded = new HashSet<DependencyObject>(excludedVisuals);
            RayMeshGeometry3DHitTestResult nearest = null;
            // 3D hits come nearest first.
            VisualTreeHelper.HitTest(viewport,
                target => excluded.Contains(target) ? HitTestFilterBehavior.ContinueSkipSelf : HitTestFilterBehavior.Continue,
                result =>
                {
                    nearest = result as RayMeshGeometry3DHitTestResult;
                    return nearest == null ? HitTestResultBehavior.Continue : HitTestResultBehavior.Stop;
                },
                new PointHitTestParameters(position));
            if (nearest == null)
            {
                return false;
            }
            Point3DCollection positions = nearest.MeshHit.Positions;
            point = nearest.PointHit;
            normal = Vector3D.CrossProduct(positions[nearest.VertexIndex2] - positions[nearest.VertexIndex1],
                positions[nearest.VertexIndex3] - positions[nearest.VertexIndex1]);
            normal.Normalize();
            visual = nearest.VisualHit;
            return true;
        }

        #endregion
    }
}
