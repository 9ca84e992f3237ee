using JaldeVia.CustomControls.TouchUI.Intern;

namespace JaldeVia.TouchUI
{
    /// <summary>
    /// Explicit values keep each mode's number fixed if members are reordered.
    /// </summary>
    internal enum TouchUiMode
    {
        TouchUiOff = 0,
        TouchUiOnOskAutomatic = 1,
        TouchUiOnOskOn = 2
    }
}
