/*
 * Holds one record's fields in declaration order, which default sequential struct layout keeps;
 * Next and NameExchange are raw pointers.
 */
using System;

namespace ComponentPro.Net
{
	internal struct DnsRecordNative
	{
		public IntPtr Next;
		public string Name;
		public Int16 Type;
		public Int16 DataLength;
		public Int32 Flags;
		public Int32 Ttl;
		public Int32 Reserved;
		public IntPtr NameExchange;
		public Int16 Preference;
		public Int16 Pad;
	}
}
