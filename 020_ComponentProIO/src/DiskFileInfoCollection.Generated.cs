namespace ComponentPro.IO
{
    /// <summary>
    /// Contains a collection of disk files (<see cref="DiskFileInfo"/>).
    /// </summary>
    public class DiskFileInfoCollection : FileInfoCollection<DiskFileInfo> 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiskFileInfoCollection"/> class.
        /// </summary>
        public DiskFileInfoCollection()
        {
        }
    }
} // namespace ComponentPro.IO
