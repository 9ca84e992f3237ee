namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// The view of an analysis add-in (<see cref="AnalysisAddIn"/>).
    /// </summary>
    public interface IAnalysisControl
    {
        /// <summary>
        /// Gets the add-in of the view.
        /// </summary>
        AnalysisAddIn AddIn { get; }

        /// <summary>
        /// Shows the measured values of the feet the add-in shows.
        /// </summary>
        void DisplayMeasuredValues();

        /// <summary>
        /// Shows the current display settings.
        /// </summary>
        void UpdateUI();
    }
}
