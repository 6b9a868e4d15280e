using System;
using System.Security.Permissions;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Contains collection of <see cref="SftpFileInfo"/> objects.
	/// </summary>
	[Serializable]
	public class SftpFileInfoCollection : FileInfoCollection<SftpFileInfo>
	{
		/// <summary>
		/// Initializes new instance of <see cref="SftpFileInfoCollection"/>.
		/// </summary>
		public SftpFileInfoCollection()
		{
		}
	}
}
