/*
 * Interop types. NodeInfo is laid out sequentially with 4-byte packing, and NodeName is held
 * inline rather than through a pointer.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential,Pack=4)]
internal struct NodeInfo
{
	public IntPtr Next;
	[MarshalAs(UnmanagedType.ByValTStr,SizeConst=256)]
	public string NodeName;
	public short fSpecial;
	public short Pad;
	public int InterfaceIndex;
	public int NetworkIndex;
	public int ReceiveFifoSize;
	public IntPtr Cookie;
	public short NodeInfoSize;
	public short Pad2;
}

internal enum NativeRecordType
{
	/// <summary>
	/// Same value as DnsRecordType.MX.
	/// </summary>
	MX = 15
}
