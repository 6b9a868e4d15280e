using System;
using System.IO;

/// <summary>
/// Keeps VFS Path, Disk path, and separator.
/// </summary>
internal struct VfsToDiskPathLocationPaths
{
	private readonly string vfsFullPath;

	private readonly string diskRootPath;

	private readonly PathFormat pathFormat;

	private string diskFullPath;

	public VfsToDiskPathLocationPaths(string vfsFullPath, string diskRootPath, PathFormat pathFormat)
	{
		this.vfsFullPath = vfsFullPath;
		this.diskRootPath = diskRootPath;
		this.pathFormat = pathFormat;
		this.diskFullPath = null;
	}

	/// <summary>
	/// Returns the path within the VFS.
	/// </summary>
	public string VfsFullPath
	{
		get { return vfsFullPath; }
	}

	/// <summary>
	/// Returns the path within the underlying FS.
	/// </summary>
	public string DiskCellFullPath
	{
		// Computed on first access and cached. Since this is a struct, the cache lives only in the
		// copy the getter was called on.
		get
		{
			string result = diskFullPath;
			if (result == null)
			{
				string relativePath = vfsFullPath;
				// The leading '/' is removed because Path.Combine would otherwise treat the
				// relative part as rooted and discard diskRootPath.
				if (relativePath.StartsWith("/"))
				{
					relativePath = relativePath.Substring(1);
				}

				result = Path.Combine(diskRootPath, relativePath);
				// Alternate separators are normalised to the driver's main separator.
				result = result.Replace(pathFormat.AltDirectorySeparatorChar, pathFormat.DirectorySeparatorChar);

				// Store path
				diskFullPath = result;
			}
			return result;
		}
	}
}
