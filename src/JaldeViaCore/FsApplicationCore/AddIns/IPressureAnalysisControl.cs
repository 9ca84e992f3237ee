namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// The view of the pressure analysis add-in (<see cref="PressureAnalysisAddIn"/>).
    /// </summary>
    public interface IPressureAnalysisControl
    {
        /// <summary>
        /// Gets the add-in of the view.
        /// </summary>
        PressureAnalysisAddIn AddIn { get; }

        /// <summary>
        /// Shows the gamma and the saturation, which the view then applies to both feet.
        /// </summary>
        void InitValues(float gammaValue, float saturationValue);

        /// <summary>
        /// Stops the playback and releases the hosts of the picture boxes, when the program ends.
        /// </summary>
        void Unload();
    }
}
