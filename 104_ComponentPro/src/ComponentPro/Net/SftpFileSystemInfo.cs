using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// <para>Provides disk space information.</para>
	/// </summary>

	public class SftpFileSystemInfo
	{
		/// <summary> Stores the file system block size. </summary>

		private long? blockSize;

		/// <summary> Determines whether the file system is read only. </summary>

		private bool? isReadOnly;
		/// <summary> Stores the total number of bytes on the path. </summary>

		private long? totalSpace;

		/// <summary> Initializes a new instance of the SftpFileSystemInfo class. This member is for internal use and should not be used directly in your code.
		/// </summary>
		/// <param name="totalSpace">Indicates the total number of bytes on the path.</param>
		/// <param name="freeSpace">Indicates the total number of free bytes on the path.</param>
		/// <param name="freeSpaceForUser">Indicates the total number of free bytes on the path that are available to the user associated with the calling thread.</param>
		/// <param name="reserved">Not used.</param>

		internal SftpFileSystemInfo(long? totalSpace, long? freeSpace, long? freeSpaceForUser, int? reserved)
		{
			// The reserved argument is accepted but not stored.
			this.TotalSpace = totalSpace;
			this.FreeSpace = freeSpace;
			this.FreeSpaceForUser = freeSpaceForUser;
		}

		/// <summary> Initializes a new instance of the SftpFileSystemInfo class. This member is for internal use and should not be used directly in your code.
		/// </summary>
		/// <param name="totalBlocks">Indicates the total number of blocks on the path.</param>
		/// <param name="blockSize">Indicates the block size.</param>
		/// <param name="freeBlocks">Indicates the number of free blocks on the path.</param>
		/// <param name="availableBlocks">Indicates the number of free blocks on the path that are available to the user.</param>
		/// <param name="fileSystemId">Indicates the file system identifier.</param>
		/// <param name="isReadOnly">Indicates whether the file system is read-only.</param>

		internal SftpFileSystemInfo(long? totalBlocks, long? blockSize, long? freeBlocks, long? availableBlocks, long? fileSystemId, bool isReadOnly)
		{
			// Nullable arithmetic: if either the count or the block size is null, the byte total
			// is null; e.g. 1000 blocks of 4096 give 4096000.
			this.TotalSpace = totalBlocks * blockSize;
			this.FreeSpace = freeBlocks * blockSize;
			this.FreeSpaceForUser = availableBlocks * blockSize;
			this.BlockSize = blockSize;
			this.IsReadOnly = isReadOnly;
			this.FileSystemId = fileSystemId;
		}

		/// <summary> Gets the file system block size. </summary>
		/// <value>Determines the bytes per allocation unit.</value>

		public long? BlockSize { get { return this.blockSize; } private set { this.blockSize = value; } }

		/// <summary> Retrieves a unique identifier for the file system. </summary>
		/// <value>Value that uniquely identifies the file system.</value>

		public long? FileSystemId { get; private set; }

		/// <summary> Determines the total number of free bytes on the path. </summary>
		/// <value>Returns the total number of free bytes on the path.</value>

		public long? FreeSpace { get; private set; }

		/// <summary> Indicates the total number of free bytes on the path that are available to the user with the calling thread. </summary>
		/// <value>Value that represents the number of bytes available.</value>

		public long? FreeSpaceForUser { get; private set; }

		/// <summary> Determines whether the path is a read-only file system. </summary>
		/// <value>Value that specifies whether the file system is read-only.</value>

		public bool? IsReadOnly { get { return this.isReadOnly; } private set { this.isReadOnly = value; } }

		/// <summary> Indicates the total number of bytes on the path. </summary>
		/// <value>Indicates the total number of bytes on the path.</value>

		public long? TotalSpace { get { return this.totalSpace; } private set { this.totalSpace = value; } }
	}
}
