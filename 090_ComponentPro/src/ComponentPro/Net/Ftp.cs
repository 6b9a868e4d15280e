using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Specifies the type of directory listing.
    /// </summary>
    public enum FtpListingType
    {
        /// <summary>
        /// Traditional list (LIST command).
        /// </summary>
        List = 0,
        /// <summary>
        /// Machine processable list (MLSx extension).
        /// </summary>
        MachineProcessingList = 1,
        /// <summary>
        /// Name list (NLST command).
        /// </summary>
        NameList = 2,
    }

    /// <summary>
    /// Flags values; Any is TLS | SSL, so both AUTH commands are covered, while TumbleweedTunnel is
    /// a separate bit.
    /// </summary>
    [Flags]
    public enum FtpSslExplicitAuthType
    {
        /// <summary>
        /// The AUTH TLS command will be tried.
        /// </summary>
        TLS = 1,
        /// <summary>
        /// The AUTH SSL command will be tried.
        /// </summary>
        SSL = 2,
        /// <summary>
        /// Any AUTH command will be tried in the following order: AUTH TLS, AUTH SSL.
        /// </summary>
        Any = 3,
        /// <summary>
        /// TumbleWeed FTP Tunnel
        /// </summary>
        TumbleweedTunnel = 4
    }
}
