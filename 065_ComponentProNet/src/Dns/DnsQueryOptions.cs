/*
 * Declares bit flags for a DNS query options word and a struct whose sequential layout matches an
 * unmanaged DNS record, so it can be marshalled field by field.
 */
using System;

namespace ComponentPro.Net.Dns
{
	//
	// Options used for a DNS query.
	//
	internal enum DnsQueryOptions
	{
		/// <summary>
		/// unchecked is needed because 0xFF000000 is above int.MaxValue; flags combine with bitwise
		/// OR, and STANDARD, being zero, adds no bit.
		/// </summary>
		RESERVED			= unchecked((int)   0xFF000000)
		, STANDARD      	= unchecked((int)	0x00000000)
		, NO_NETBT			= unchecked((int)	0x00000080)
		, RETURN_MESSAGE	= unchecked((int)	0x00000200)
		, WIRE_ONLY			= unchecked((int)	0x00000100)
		, TREAT_AS_FQDN		= unchecked((int)	0x00001000)
		, NO_LOCAL_NAME		= unchecked((int)   0x00000020)
		, BYPASS_CACHE		= unchecked((int)   0x00000008)
		, ACCEPT_TRUNCATED_RESPONSE = unchecked((int) 0x00000001)
		, USE_TCP_ONLY		= unchecked((int)   0x00000002)
		, NO_RECURSION		= unchecked((int)   0x00000004)
		, NO_WIRE_QUERY		= unchecked((int)   0x00000010)
		, NO_HOSTS_FILE		= unchecked((int)   0x00000040)
		, DONT_RESET_TTL_VALUES = unchecked((int) 0x00100000)
	}



	// The original DnsRecord structure

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	internal struct DnsRecord
	{
		/// <summary>
		/// Under sequential layout, field order and sizes fix each offset, so reordering or
		/// resizing any field shifts every later one.
		/// </summary>
		public System.IntPtr pNext;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
		public String pName;
		public short wType;
		public short wDataLength;
		public int flags;
		public int dwTtl;	// The Time To (stay in the) Live of the entry. 
		public int dwReserved;
		public System.IntPtr pDataPtr;
		public short wPrio;
		public short wWeight;
	}

}
