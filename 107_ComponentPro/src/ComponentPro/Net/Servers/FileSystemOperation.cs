using System;

namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// The FileSystemOperation enumeration of flags that defines permitted user operations.
	/// </summary>
	[Flags]
	public enum FileSystemOperation : long
	{
		Read = 1,
		Write = 2,
		Create = 4,
		Delete = 0x08,
		List = 0x010,
		/// <summary>
		/// All (0x7FF) sets eleven bits, more than the five named flags use.
		/// </summary>
		All = 0x7FF
	}
}
