namespace ComponentPro.IO
{
    /// <summary>
    /// Defines the recursion mode to applied when synchronizing directories, or changing object's properties.
    /// </summary>
    public enum RecursionMode
    {
        /// <summary>
        /// Not recursive.
        /// </summary>
        None = 0,
        /// <summary>
        /// Recursive.
        /// </summary>
        Recursive = 1,
        /// <summary>
        /// Recursive into subdirectories that match the file masks in the folders to synchrnoize.
        /// </summary>
        SubFoldersMatchingSearchCondition = 2
    }
}
