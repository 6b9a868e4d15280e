/*
 * 64-bit flag set with one member, None, which is 0.
 */
using System;
using System.Net.Sockets;

[Flags]
internal enum ReservedFlags : long
{
	None
}
