using System;
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
	/// <summary>
	/// An item of an archive's central directory, as the archivers keep it while the archive is open: the entry
	/// records of each format derive from it (ZipEntry for ZIP).
	/// </summary>
	internal abstract class CentralDirectoryItem
	{
		public abstract string Name { get; set; }

		public abstract string OldName { get; set; }

		public abstract string SystemFileName { get; set; }

		public abstract ItemOperation Operation { get; set; }

		public abstract bool IsModified { get; set; }

		public abstract ProgressFileItem ProgressFileItem { get; set; }

		public abstract Stream Stream { get; set; }

		public abstract int StreamPosition { get; set; }

		public abstract bool NeedDestroyStream { get; set; }

		public abstract long UncompressedSize { get; set; }

		public abstract FileAttributes ExternalAttributes { get; set; }

		public abstract ushort InternalAttributes { get; set; }

		public abstract long RelativeLocalHeaderOffset { get; set; }

		public abstract DateTime LastFileModificationTime { get; set; }

		public abstract event EventHandler ItemNameChanged;

		public bool IsFile
		{
			get { return !IsDirectory(); }
		}

		public abstract void WriteLocalHeader(Stream stream, int position);

		public abstract int GetLocalHeaderLength();

		public abstract void Clear();

		public abstract CentralDirectoryItem Clone();

		public abstract bool IsCorrupted(uint checksum, ArchiveTestEngineBase testEngine);

		public abstract void UpdateProperties(ArchiveItem item);

		public abstract void UpdateProperties(FileInfoBase item);

		public abstract bool IsDirectory();

		public abstract ArchiveItem AsArchiveItem(FileSystem parent, string parentDirectory);
	}

	/// <summary>
	/// Decides whether a tested item is corrupted, where a plain CRC comparison is not enough.
	/// </summary>
	internal abstract class ArchiveTestEngineBase
	{
		public abstract bool OnIsItemCorrupted(CentralDirectoryItem item, uint checksum);
	}
}
