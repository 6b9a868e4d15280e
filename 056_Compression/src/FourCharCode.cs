/*
 * With sequential layout, the four byte fields of FourCharCode follow Value in memory rather than
 * overlaying it. CryptResult lists status codes, with Good as 0.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
struct FourCharCode
{
    public UInt32 Value;
    public byte Byte0;
    public byte Byte1;
    public byte Byte2;
    public byte Byte3;
}

enum CryptResult
{
    Good = 0,
    Bad = 1,
    KeySizeError = 2,
    DataSizeError = 3,
    AssertionError = 4,
    UnknownError = 5,
    MemoryError = 6,
    NotImplemented = 7,
    ZeroFlag = 8
}
