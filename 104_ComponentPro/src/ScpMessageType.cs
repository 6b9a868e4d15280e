/*
 * Byte-valued SCP message kinds; Ok is 0, so it is the default.
 */
using ComponentPro;

internal enum ScpMessageType : byte
{
    Ok = 0x00,
    Warning = 0x01,
    Error = 0x02,
    File = 0x43,
    Directory = 0x44,
    EndDirectory = 0x45,
    Time = 0x54
}
