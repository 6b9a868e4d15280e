/*
 * Implements IFileInfo from values given to the constructor instead of querying a file system.
 * Name comes from the full path via FileSystemPath.GetRemoteFileName and is recomputed whenever
 * the full name changes; attributes, length and modified time stay fixed. Symlink and archive
 * queries report none.
 */
using System;
using System.IO;

using ComponentPro.IO;

/// <exclude/>
internal class SimpleFileInfo : IFileInfo
{
	// constructors
	public SimpleFileInfo(FileSystem fileSystem, string fullName, FileAttributes attributes, long length, DateTime modifiedTime)
	{
		this.fileSystem = fileSystem;

		this.fullName = fullName;
		name = FileSystemPath.GetRemoteFileName(fullName);

		this.attributes = attributes;

		this.length = length;

		this.modifiedTime = modifiedTime;
	}

	#region IFileInfo Members

	public string Name {
		get { return name; }
	}

	public string SymlinkPath {
		get { return null; }
	}

	/// <summary>
	/// LongName returns the same full path as FullName.
	/// </summary>
	public string LongName {
		get { return fullName; }
	}

	public string FullName {
		get { return fullName; }
	}

	/// <summary>
	/// Explicit implementation, reachable only through an IFileInfo reference; both fields are
	/// reassigned together so Name keeps matching FullName.
	/// </summary>
	void IFileInfo.UpdateFullName(string newFullName)
	{
		fullName = newFullName;
		name = FileSystemPath.GetRemoteFileName(fullName);
	}

	public DateTime CreationTime {
		// Creation and access times report the file system default; the modified time passed to
		// the constructor is returned by LastWriteTime.
		get { return FileSystem.DefaultFileDateTime; }
	}

	public DateTime LastAccessTime {
		get { return FileSystem.DefaultFileDateTime; }
	}

	public DateTime LastWriteTime {
		get { return modifiedTime; }
	}

	public FileAttributes Attributes {
		get { return attributes; }
	}

	public long Length {
		get { return length; }
	}

	public bool IsFile {
		// Only the Directory flag decides this: attributes Directory|Hidden give IsDirectory true
		// and IsFile false, while Hidden alone gives the reverse.
		get { return (attributes & FileAttributes.Directory) == 0; }
	}

	public bool IsDirectory {
		get { return (attributes & FileAttributes.Directory) != 0; }
	}

	public bool IsSymlink {
		get { return false; }
	}

	public bool IsArchiveItem {
		get { return false; }
	}

	public FileSystem FileSystem {
		get { return fileSystem; }
	}

	/// <summary>
	/// The matching rules live in SearchCondition, which receives this instance.
	/// </summary>
	public bool Matches(SearchCondition condition)
	{
		return condition.Matches(this);
	}

	#endregion

	// private fields
	private readonly FileSystem fileSystem;

	private string fullName;
	private string name;

	private readonly FileAttributes attributes;
	private readonly long length;
	private readonly DateTime modifiedTime;
}
