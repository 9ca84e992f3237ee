/*
 * Enumerates model file formats; each member carries a leading underscore, which makes names such
 * as _3ds valid C# identifiers.
 */
using System.Windows.Media.Media3D;

using System.Windows; 
using System.Windows.Controls;
using System.Windows.Media.Animation;

using HelixToolkit.Wpf;


namespace JaldeVia.FootSteps.AddIns
{
    public enum ModelFormat
    {
        _max,
        _3ds,
        _fbx,
        _lwo,
        _obj,
        _objz,
        _stl,
        _off
    }
}
