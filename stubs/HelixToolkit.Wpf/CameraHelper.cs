// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: its camera
// moves.
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Moves cameras.
    /// </summary>
    public static class CameraHelper
    {
        /// <summary>
        /// Moves the camera to a new position, look direction and up direction. The camera holds
        /// the new values at once; during <paramref name="animationTime"/> an animation shows the
        /// way from the old ones.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="newPosition">The new position.</param>
        /// <param name="newDirection">The new look direction.</param>
        /// <param name="newUpDirection">The new up direction.</param>
        /// <param name="animationTime">The time of the move in milliseconds; 0 moves at once.</param>
        public static void AnimateTo(this ProjectionCamera camera, Point3D newPosition, Vector3D newDirection,
            Vector3D newUpDirection, double animationTime)
        {
            Point3D fromPosition = camera.Position;
            Vector3D fromDirection = camera.LookDirection;
            Vector3D fromUpDirection = camera.UpDirection;
            StopAnimations(camera);
            camera.Position = newPosition;
            camera.LookDirection = newDirection;
            camera.UpDirection = newUpDirection;
            if (animationTime > 0)
            {
                Duration duration = new Duration(TimeSpan.FromMilliseconds(animationTime));
                camera.BeginAnimation(ProjectionCamera.PositionProperty,
                    new Point3DAnimation(fromPosition, newPosition, duration) { AccelerationRatio = 0.3, DecelerationRatio = 0.5, FillBehavior = FillBehavior.Stop });
                camera.BeginAnimation(ProjectionCamera.LookDirectionProperty,
                    new Vector3DAnimation(fromDirection, newDirection, duration) { AccelerationRatio = 0.3, DecelerationRatio = 0.5, FillBehavior = FillBehavior.Stop });
                camera.BeginAnimation(ProjectionCamera.UpDirectionProperty,
                    new Vector3DAnimation(fromUpDirection, newUpDirection, duration) { AccelerationRatio = 0.3, DecelerationRatio = 0.5, FillBehavior = FillBehavior.Stop });
            }
        }

        /// <summary>
        /// Ends the camera's moves, so that values set on it show at once.
        /// </summary>
        private static void StopAnimations(ProjectionCamera camera)
        {
            camera.BeginAnimation(ProjectionCamera.PositionProperty, null);
            camera.BeginAnimation(ProjectionCamera.LookDirectionProperty, null);
            camera.BeginAnimation(ProjectionCamera.UpDirectionProperty, null);
        }
    }
}
