using System;

namespace ComponentPro.IO
{
	/// <summary>
	/// The IFileInfo interface represents information about a file or a directory.
	/// Provides details such as file name, creation time, length, attributes, and
	/// provides telnet and ftp specific properties.
	/// Most properties are retrieved from local memory, delay from the current time.
	/// The <see cref="FileSystem.GetFileInfo(string)"/> method returns IFileInfo objects.
	/// </summary>
	public interface IFileInfo
	{
		/// <summary>
		/// Returns the name of this file or directory.
		/// The actual behavior is dependent on file system type.
		/// </summary>
		/// <example>
		/// To get the file name with out extension:
		/// <code lang="C#">string filename = Path.GetFileNameWithoutExtension(fileSystem.GetFileInfo("test.txt").Name);
		///System.Console.WriteLine(filename );  // filename = "test"
		/// </code>
		/// <code lang="VB">Dim filename As String = Path.GetFileNameWithoutExtension(fileSystem.GetFileInfo("test.txt").Name)
		///System.Console.WriteLine(filename )  ' filename = "test"
		/// </code>
		/// To get just the extension:
		/// <code lang="C#">System.Console.WriteLine(Path.GetExtension(fileSystem.GetFileInfo("test.txt").Name));  // .txt
		/// </code>
		/// <code lang="VB">System.Console.WriteLine(Path.GetExtension(fileSystem.GetFileInfo("test.txt").Name))  ' .txt
		/// </code>
		/// </example>
		String Name { get; }

		/// <summary>
		/// Returns the long name of the file obtained from the server.
		/// </summary>
		String LongName { get; }

		/// <summary>
		/// Gets symlink path string for symlinks.
		/// </summary>
		string SymlinkPath { get; }


		/// <summary>
		/// Returns the full path of this file or directory.
		/// </summary>
		String FullName { get; }


		/// <summary>
		/// Updates <see cref="IFileInfo.FullName"/>.
		/// This method is for internal usage. Do not use it.
		/// </summary>
		void UpdateFullName(string newFullName);


		/// <summary>Gets the creation time of this file or directory.</summary>
		/// <remarks><para>The FtpClient, ActiveExplorerTree, ActiveListView, FileComboBox, ActiveFolderControl and FtpClientDisplay controls
		/// may have trouble with differences in time. For FTP, we recommended that you disable this property if this is an issue for the controls that are used.</para></remarks>
		DateTime CreationTime { get; }

		/// <summary>Gets the last access time of this file or directory.</summary>
		/// <remarks><para>The FtpClient, ActiveExplorerTree, ActiveListView, FileComboBox, ActiveFolderControl and FtpClientDisplay controls
		/// may have trouble with differences in time. For FTP, we recommended that you disable this property if this is an issue for the controls that are used.</para></remarks>
		DateTime LastAccessTime { get; }

		/// <summary>Gets the last write time of this file or directory.</summary>
		/// <remarks><para>The FtpClient, ActiveExplorerTree, ActiveListView, FileComboBox, ActiveFolderControl and FtpClientDisplay controls
		/// may have trouble with differences in time. For FTP, we recommended that you disable this property if this is an issue for the controls that are used.</para></remarks>
		DateTime LastWriteTime { get; }

		/// <summary>
		/// Gets the file/directory attributes.
		/// </summary>
		System.IO.FileAttributes Attributes { get; }

		/// <summary>
		/// Gets the size of the current file or directory in bytes.
		/// </summary>
		long Length { get; }

		/// <summary>
		/// Returns true if this represents a file; otherwise, false.
		/// </summary>
		bool IsFile { get; }

		/// <summary>
		/// Returns true if this represents a directory; otherwise, false.
		/// </summary>
		bool IsDirectory { get; }

		/// <summary>
		/// Returns true if this represents a link; otherwise, false.
		/// </summary>
		bool IsSymlink { get; }

		/// <summary>
		/// Returns true if this represents an archive item, otherwise false.
		/// </summary>
		bool IsArchiveItem { get; }

		/// <summary>
		/// The <see cref="FileSystem"/> which owns this item.
		/// </summary>
		FileSystem FileSystem { get; }

		/// <summary>
		/// Matches IFileInfo item using specified <see cref="SearchCondition"/>.
		/// </summary>
		/// <param name="conditions">The search condition</param>
		/// <returns>True if matches, otherwise false.</returns>
		bool Matches(SearchCondition conditions);
	}
}
