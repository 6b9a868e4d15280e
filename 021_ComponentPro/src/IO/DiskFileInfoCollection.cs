namespace ComponentPro.IO
{
    /// <summary>
    /// Represents a list of <see cref="DiskFileInfo"/> objects.
    /// </summary>
    public class DiskFileInfoCollection : FileInfoCollection<DiskFileInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiskFileInfoCollection"/> class.
        /// </summary>
        public DiskFileInfoCollection()
            : base()
        {
        }
    }
}
