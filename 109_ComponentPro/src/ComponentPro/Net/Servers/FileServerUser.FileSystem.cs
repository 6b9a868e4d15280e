namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// The user's root folder and file system, set by the constructor (written from that caller).
    /// </summary>
    public partial class FileServerUser
    {
        internal void SetFileSystem(IUserFileSystem fileSystem, string physicalRootPath)
        {
            lock (m_Reserved)
            {
                m_FileSystem = fileSystem;
                m_PhysicalRootPath = physicalRootPath == null ? null : System.IO.Path.GetFullPath(physicalRootPath);
            }
        }

        /// <summary>The user's root folder on this machine.</summary>
        internal string PhysicalRootPath
        {
            get { lock (m_Reserved) return m_PhysicalRootPath; }
        }
    }
}

/// <summary>A user's file system (its members belong to the SFTP engine, which is not built).</summary>
internal interface IUserFileSystem
{
}

