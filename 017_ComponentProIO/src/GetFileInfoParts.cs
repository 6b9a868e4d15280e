using System;

namespace ComponentPro.IO
{
	/// <summary>
	/// Specifies the file attributes to be retrieved when listing files.
	/// </summary>
	[Flags]
	public enum GetFileInfoParts
	{
		/// <summary>
		/// Do not retrieve any attribute.
		/// </summary>
		None = 0,

		/// <summary>
		/// Retrieve the file length.
		/// </summary>
		Length = 2,

		/// <summary>
		/// Retrieve the file time.
		/// </summary>
		Time = 0x4,

		/// <summary>
		/// Retrieve all file attributes.
		/// </summary>
		All = 0xff
	}
}
