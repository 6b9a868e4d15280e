/*
 * Public server enums: flag sets for authentication methods and file-system operations, plus plain
 * value lists for file-server actions, protocols, session states and shell types.
 */
using System;
namespace ComponentPro.Net.Servers
{
    [Flags]
    public enum AuthenticationMethods
    {
        None = 0,
        Password = 1,
        PublicKey = 2,
        External = 4,
        /// <summary>
        /// Any is the union of the three method bits, Password | PublicKey | External = 1 + 2 + 4 =
        /// 7.
        /// </summary>
        Any = 7
    }
    public enum FileServerAction
    {
        OpenDirectory = 1,
        CreateDirectory = 2,
        DeleteDirectory = 3,
        OpenFile = 4,
        DeleteFile = 5,
        GetItemInfo = 6,
        SetItemInfo = 7
    }
    public enum FileServerProtocol
    {
        Sftp = 1,
        Scp = 2,
        Shell = 3,
        Tunneling = 4,
        // The names program 135 uses for the same values.
        SFTP = Sftp,
        SCP = Scp
    }
    [Flags]
    public enum FileSystemOperation : long
    {
        Read = 1L,
        Write = 2L,
        Create = 4L,
        Delete = 8L,
        List = 16L,
        /// <summary>
        /// 2047 is 2^11 - 1, which sets the low eleven bits, so it includes Read, Write, Create,
        /// Delete and List (1 + 2 + 4 + 8 + 16 = 31).
        /// </summary>
        All = 2047L
    }
    public enum SessionState
    {
        Closed = 0,
        Initializing = 1,
        KeyExchange = 2,
        Authentication = 3,
        Running = 4,
        Closing = 5
    }
    public enum ShellType
    {
        Default = 0,
        Empty = 1,
        Scp = 2
    }
}
