using System.IO;

namespace ComponentPro.Compression
{
	/// <summary>
	/// The central directory of an open archive: the items as they are now and as they were when the last update
	/// began, and how the format writes its directory back. Each archive format has its own.
	/// </summary>
	internal abstract class CentralDirectory
	{
		public virtual ArchiveEntryCollection ItemsArray { get; set; }

		public virtual ArchiveEntryCollection ItemsArrayBackup { get; set; }

		/// <summary>Writes the directory to the archive's own stream.</summary>
		public abstract void WriteCentralDirectory();

		/// <summary>Writes the directory to the given stream.</summary>
		public abstract void WriteCentralDirectory(Stream stream);

		/// <summary>Reads the directory from the archive when it has not been read yet.</summary>
		public abstract void EnsureCentralDirectoryRead();
	}
}
