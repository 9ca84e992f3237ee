namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// The view of the graphical editor add-in (<see cref="GraphicalEditorAddIn"/>).
    /// </summary>
    public interface IGraphicalEditorControl
    {
        /// <summary>
        /// Gets the add-in of the view.
        /// </summary>
        GraphicalEditorAddIn AddIn { get; }

        /// <summary>
        /// Shows the saturation and the annotations of the customer's scan.
        /// </summary>
        void InitValues(float saturationValue, string annotationText);
    }
}
