namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The dialog that asks the foot type and shoe size when the feet are not scanned.
    /// </summary>
    public interface ISelectFeetDialog : IFeetScanApplicationDialog
    {
        /// <summary>
        /// Gets the foot type chosen.
        /// </summary>
        FootType FootType { get; }

        /// <summary>
        /// Gets the shoe size entered, in <see cref="ShoeSizeUnit"/>.
        /// </summary>
        float ShoeSize { get; }

        /// <summary>
        /// Gets the unit of <see cref="ShoeSize"/>.
        /// </summary>
        ShoeSizeUnit ShoeSizeUnit { get; }
    }
}
