namespace JaldeVia.FsApplicationCore
{
    #region Dialogs and Message Boxes

    /// <summary>
    /// The answer of a dialog or message box. The licence dialog spells Cancel in capitals; both
    /// names share one value.
    /// </summary>
    public enum DlgResult
    {
        None,
        OK,
        Cancel,
        CANCEL = Cancel,
        Yes,
        No
    }

    /// <summary>
    /// The buttons of a message box.
    /// </summary>
    public enum MsgBoxButtons
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    /// <summary>
    /// The icon of a message box.
    /// </summary>
    public enum MsgBoxIcon
    {
        None,
        Information,
        Warning,
        Exclamation,
        Error,
        Question
    }

    /// <summary>
    /// The state of the main window, as it is saved and restored.
    /// </summary>
    public enum WndState
    {
        Normal,
        Minimized,
        Maximized
    }

    #endregion

    #region Program

    /// <summary>
    /// The mode the program runs in; expert mode shows more add-ins.
    /// </summary>
    public enum ApplicationMode
    {
        SimpleMode,
        ExpertMode
    }

    /// <summary>
    /// Which measurements of a customer a CSV export writes.
    /// </summary>
    public enum ExportMode
    {
        /// <summary>Every measurement.</summary>
        All
    }

    /// <summary>
    /// The kind of database a copy is made of.
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>The program database of customers and their scans.</summary>
        Data
    }

    #endregion

    #region Feet

    /// <summary>
    /// The gender of a customer.
    /// </summary>
    public enum Gender
    {
        Male,
        Female,
        Unisex
    }

    /// <summary>
    /// The left or the right foot.
    /// </summary>
    public enum Side
    {
        Left,
        Right
    }

    /// <summary>
    /// The type of a foot, as the foot analyzer measures it (Supinated to PronatedProtection,
    /// FootSkewForward) or as the user picks it when there is no scan (FlatFoot, Normal,
    /// ClassicHighArch, Skewed). The values rise with the need of support: the orders view takes
    /// the larger value of both feet for the insole, so a pair of Normal and Flattened gives
    /// Flattened. The high-arch types come before the flat ones, which come before the skew types;
    /// Short comes last.
    /// </summary>
    public enum FootType
    {
        /// <summary>Nothing measured.</summary>
        Unknown,
        Normal,
        NeutralPlus,
        Supinated,
        ClassicHighArch,
        Flattened,
        FlatFoot,
        PronatedProtection,
        Skewed,
        FootSkewForward,
        Short
    }

    /// <summary>
    /// The unit of a shoe size. The orders view and the feet dialog spell the same units two ways;
    /// such names share one value.
    /// </summary>
    public enum ShoeSizeUnit
    {
        Mondopoint,
        EUshoeSize,
        EurSize = EUshoeSize,
        UKshoeSize,
        BritSize = UKshoeSize,
        USshoeSizeMen,
        USMensSize = USshoeSizeMen,
        USshoeSizeWomen,
        USWomensSize = USshoeSizeWomen,
        Centimeter
    }

    #endregion
}
