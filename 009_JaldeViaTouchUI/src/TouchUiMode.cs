using Microsoft.Win32;
using System.Windows;

namespace JaldeVia.TouchUI 
{
    /// <summary>
    /// Values follow declaration order from zero, so reordering changes them.
    /// </summary>
    internal enum TouchUiMode
    {
        TouchUiOff,
        TouchUiOnOskAutomatic, 
        TouchUiOnOskOn
    }
}
