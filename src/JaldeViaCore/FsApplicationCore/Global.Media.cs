namespace JaldeVia.FsApplicationCore
{
    public static partial class Global
    {
        #region Media

        /// <summary>
        /// Gets the folder of the info videos the program ships.
        /// </summary>
        /// <param name="create">Create the folder when it is missing.</param>
        public static string GetInfoVideosDirectory(bool create)
        {
            return GetDirectory(TemplatesBaseDirectory, "InfoVideos", create);
        }

        #endregion
    }
}
