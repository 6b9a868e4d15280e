/*
 * SFTP server products with fixed integer values. Unknown is zero, so a field of this type that
 * has not been set reads as Unknown.
 */
namespace ComponentPro.Net
{
    /// <summary>Known SFTP server products.</summary>
    public enum SftpServerBrand
    {
        Unknown = 0,
        OpenSsh = 1,
        GlobalScapeOld = 2,
        WeOnlyDo1 = 3,
        WeOnlyDo2 = 4,
        ShellFtp = 5,
        BitVise34 = 6,
        WsFtp = 7,
        CoreFTP = 8,
        JScape = 9,
        ModSftp = 10,
        GlobalScapeNew = 11,
        BitVise5 = 12,
        VShell = 13,
        AxwaySecureTransport = 14,
        PSFTPd = 15,
        Titan = 16,
        Tectica = 17,
        CproField17 = 18,
        Cerberus = 19,
    }
}
