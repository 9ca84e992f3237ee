// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: the visual that
// holds a light.
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A visual whose content is a light.
    /// </summary>
    public class LightVisual3D : ModelVisual3D
    {
    }
}
