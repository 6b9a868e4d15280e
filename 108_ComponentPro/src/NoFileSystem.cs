/*
 * Gives an IFileSystem with only an empty root directory. Every operation that opens, changes,
 * copies or deletes items throws the exception that CreateNotSupportedException builds. Only the
 * path format and the root's metadata are answered.
 */
using System.IO;
using ComponentPro.IO.FileSystem;

internal partial class NoFileSystem : IFileSystem
{
	IDirectoryHandle IFileSystem.OpenDirectory(string path, string options)
	{
		throw CreateNotSupportedException();
	}

	IFileHandle IFileSystem.OpenFile(string virtualPath, FileAccessKind access, FileOpenMode mode)
	{
		throw CreateNotSupportedException();
	}

	void IFileSystem.Rename(string oldName, string newName)
	{
		throw CreateNotSupportedException();
	}

	void IFileSystem.DeleteFile(string path)
	{
		throw CreateNotSupportedException();
	}

	PathFormat IFileSystem.GetPathFormat()
	{
		return new PathFormat('/', '/', '/', true, new char[0]);
	}

	void IFileSystem.CreateDirectory(string path)
	{
		throw CreateNotSupportedException();
	}

	void IFileSystem.DeleteDirectory(string path)
	{
		throw CreateNotSupportedException();
	}

	ItemMetadata IFileSystem.GetMetadata(string path)
	{
		// Only the exact string "/" is accepted; for example, "" or "/a" throws. The root is
		// described as a directory named "." with all other fields null.
		if (path != "/")
			throw CreateNotSupportedException();

		return new ItemMetadata(
			ItemType.Directory,
			null,
			".",
			null,
			null,
			null,
			null);
	}

	void IFileSystem.Copy(string source, string destination)
	{
		throw CreateNotSupportedException();
	}

	void IFileSystem.SetMetadata(string path, ItemMetadata metadata)
	{
		throw CreateNotSupportedException();
	}
}
