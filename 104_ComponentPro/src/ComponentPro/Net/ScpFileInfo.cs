namespace ComponentPro.Net
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;

	using ComponentPro.IO;

	/// <summary>
	/// When inherited a class can be used to represent a server file in <see cref="FileSystem"></see> components.
	/// </summary>
	public class ScpFileInfo : AbstractFileInfo
	{
		/// <summary>
		/// The file system must be set before UpdateFullName, which reads its separators.
		/// </summary>
		public ScpFileInfo(FileSystem fileSystem, string path, FileAttributes attrs, long size, DateTime lastWriteTime)
		{
			this.fileSystem = fileSystem;
			UpdateFullName(path);
			this.attrs = attrs;
			this.sourceLength = size;
			this.lastWriteTime = lastWriteTime;
		}

		private readonly FileAttributes attrs;
		private FileSystem fileSystem;
		private string fullName;
		private int fileNameIndex;
		internal long sourceLength;
		private readonly DateTime lastWriteTime;

		/// <summary>Returns a <see cref="string"></see> that represents the current <see cref="FileSystemInfo"></see></summary>
		/// <returns>A string that represents the current <see cref="FileSystemInfo"></see></returns>
		[SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.IndexOf(System.String)")]
		public override string ToString()
		{
			return Name;
		}

		/// <summary>Gets the name of the file.</summary>
		public override string Name
		{
			get
			{
				// fileNameIndex is the position of the separator before the name, or -1 when there
				// is none, in which case the whole path is the name.
				if (fileNameIndex != -1)
				{
					return fullName.Substring(fileNameIndex + 1);
				}

				return fullName;
			}
		}

		/// <summary>Gets the point at which the target of this link is located, or <c>null</c> if this info represents other kind of item.</summary>
		public override string SymlinkPath
		{
			get
			{
				return null;
			}
		}

		/// <summary>Gets the full name.</summary>
		public override string FullName
		{
			get
			{
				return fullName;
			}
		}

		/// <summary>Updates the full name of the path.</summary>
		/// <param name="newFullName">The new full name.</param>
		public override void UpdateFullName(string newFullName)
		{
			fullName = newFullName;

	        // Updates fileNameIndex.
			fileNameIndex = fullName.LastIndexOfAny(fileSystem.DirectorySeparators);
			// With a trailing separator, the index steps back to the separator before the last
			// segment. Example: "a/b/" gives index 1, so Name returns "b/".
			if (fileNameIndex == fullName.Length - 1)
			{
				fileNameIndex--;
	            while (fileNameIndex >= 0 && !FileSystemPath.IsDirectorySeparator(fullName[fileNameIndex], fileSystem.DirectorySeparators))
				{
					fileNameIndex--;
				}
			}
		}

		/// <summary>Gets the creation time of the current file.</summary>
		public override DateTime CreationTime
		{
			get
			{
				// Creation and access times are not stored here and are always MinValue.
				return DateTime.MinValue;
			}
		}

		/// <summary>Gets the last access time of the current file.</summary>
		public override DateTime LastAccessTime
		{
			get
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>Gets the last write time of the current file.</summary>
		public override DateTime LastWriteTime
		{
			get
			{
				return lastWriteTime;
			}
		}

		/// <summary>Gets the attributes.</summary>
		public override FileAttributes Attributes
		{
			get
			{
				return attrs;
			}
		}

		/// <summary>Gets the length in bytes of the current file.</summary>
		public override long Length
		{
			get
			{
				return sourceLength;
			}
		}

		/// <summary>Determines whether the specified information is a file.</summary>
		public override bool IsFile
		{
			get
			{
				return ((attrs & FileAttributes.Directory) == 0);
			}
		}

		/// <summary>Determines whether the specified element is directory.</summary>
		public override bool IsDirectory
		{
			get
			{
				return ((attrs & FileAttributes.Directory) != 0);
			}
		}

		/// <summary>Determines whether the specified information is symbolic link or shortcut.</summary>
		public override bool IsSymlink
		{
			get
			{
				return false;
			}
		}

		/// <summary>Gets the file system, to which this file belongs.</summary>
		public override FileSystem FileSystem
		{
			get
			{
				return fileSystem;
			}

			internal set
			{
				// The cast throws when the value is not an Scp instance.
				this.fileSystem = (Scp)value;
			}
		}
		
		internal override void DoTimeStamp(AbstractFileInfo info, AsyncOperation asyncOp)
		{
			// Time stamps are never applied to SCP items.
			return;
		}

		internal override bool TryServerCopy(AsyncOperation asyncOp)
		{
			// Always false, so copies are never done server-side and go through a transfer.
			return false;
		}

		#region Comparison

		/// <summary>Determines whether the specified file system element is same as this one.</summary>
		/// <param name="info">The info.</param>
		/// <returns><c>true</c> if the specified info is same as this one; otherwise, <c>false</c>.</returns>
		public override bool IsSameAs(AbstractFileInfo info)
		{
			var info8 = info as ScpFileInfo;
			// Compares full names with ordinal case-sensitive equality and requires the other item
			// to be an ScpFileInfo as well.
			return info8 != null && info8.fullName == fullName;
		}
		#endregion

		#region File system operations

		#region Open file

		/// <summary>Opens a file <see cref="Stream"></see> on the specified path with read sharing.</summary>
		/// <param name="share">Specifies with what kind of sharing of file system the current file <see cref="Stream"></see> should be opened. </param>
		/// <returns>Returns a file stream.</returns>
		public override Stream OpenRead(FileShare share)
		{
			// Streams cannot be opened on SCP items; reading and writing go through the SCP
			// transfer instead.
			throw new FileSystemNotSupportedException("OpenRead");
		}

		/// <summary>Creates or overwrites a file in the specified path with read sharing.</summary>
		/// <param name="overwrite">true to overwrite, false to open in append mode. </param>
		/// <param name="share">Specifies with what kind of sharing of file system the current file <see cref="Stream"></see> should be opened. </param>
		/// <returns>Returns a file stream.</returns>
		public override Stream OpenWrite(bool overwrite, FileShare share)
		{
			throw new FileSystemNotSupportedException("OpenWrite");
		}
		#endregion

		#endregion
	}
}
