/*
 * Combinable open flags, each a separate bit; SftpStream checks Read, Write and Append.
 */
using System;

using ComponentPro;

[Flags]
internal enum SftpOpenMode
{
    None = 0,
    Read = 1,
    Write = 2,
    Append = 4,
    Create = 8,
    Truncate = 16,
    Exclusive = 32,
    Text = 64
}
