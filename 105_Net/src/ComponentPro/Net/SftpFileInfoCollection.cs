using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// The collection of directory contents represented by an array of <see cref="SftpFileInfo"/>
    /// objects.
    /// </summary>
    public class SftpFileInfoCollection : FileInfoCollection<SftpFileInfo>
    {
        /// <summary>Initializes a new instance of this type.</summary>
        public SftpFileInfoCollection() { }
    }
}
