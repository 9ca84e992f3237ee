// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: its default
// light setup.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A dim ambient light and two directional lights from above, front and back.
    /// </summary>
    public class DefaultLights : ModelVisual3D
    {
        /// <summary>
        /// Creates the lights.
        /// </summary>
        public DefaultLights()
        {
            Model3DGroup lights = new Model3DGroup();
            lights.Children.Add(new AmbientLight(Color.FromRgb(0x40, 0x40, 0x40)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(0x90, 0x90, 0x90), new Vector3D(-1, -2, -3)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(0x60, 0x60, 0x60), new Vector3D(1, -1, 3)));
            this.Content = lights;
        }
    }
}
