namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// An insole model of an <see cref="InsoleCategory"/>.
    /// </summary>
    public class InsoleItem
    {
        #region Construction

        /// <summary>
        /// Creates the model.
        /// </summary>
        /// <param name="name">The name of the model.</param>
        public InsoleItem(string name)
        {
            this.Name = name;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the model.
        /// </summary>
        public string Name { get; private set; }

        #endregion
    }
}
