using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// MX record layout as returned by the system DNS query function.
	/// </summary>
	internal struct MxRecordNative
	{
		/// <summary>
		/// Field order and types mirror the native layout. Reordering or resizing any of them
		/// changes the offsets read from the native result.
		/// </summary>
		public IntPtr Next;
		public string Name;
		public short Type;
		public short DataLength;
		public int Flags;
		public int Ttl;
		public int Reserved;
		public IntPtr NameExchange;
		public short Preference;
		public short Pad;
	}
}
