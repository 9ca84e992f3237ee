namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The kind of licence a key grants.
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// A licence without time limit.
        /// </summary>
        Full,

        /// <summary>
        /// The same as <see cref="Full"/>.
        /// </summary>
        License = Full,

        /// <summary>
        /// A licence that ends at the expiry date its key carries.
        /// </summary>
        Trial
    }
}
