namespace ComponentPro.Net
{
    /// <summary>POSIX type of an SFTP item.</summary>
    public enum SftpFileType
    {
        /// <summary>
        /// Values match the POSIX file-type bits of st_mode; for example, a directory has 0x4000.
        /// </summary>
        Unknown = 0,
        CharacterDevice = 8192,
        Directory = 16384,
        BlockDevice = 24576,
        RegularFile = 32768,
        Symlink = 40960,
        Socket = 49152,
    }
}
