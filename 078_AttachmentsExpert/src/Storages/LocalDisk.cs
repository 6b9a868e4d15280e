/*
 * Maps storage paths onto files under a base folder resolved at construction. Full turns a
 * slash-separated relative path into a full one, and Relative strips the base back off. No
 * connection is involved, so Connect, Disconnect and Dispose do nothing.
 */
using System;
using System.IO;
using System.Linq;

namespace Attachments.Expert.Storages
{
	/// <summary>
	/// The "localdisk" storage: a folder of this machine
	/// </summary>
	public class LocalDisk : IStorage
	{
		readonly string baseFolder;

		public LocalDisk(string strBaseFolder)
		{
			baseFolder = Path.GetFullPath(strBaseFolder);
		}

		public int ConIndex { get; set; }

		string Full(string strPath)
		{
			// Leading slashes are removed because Path.Combine returns a rooted second path on its
			// own; this way "/a/b.txt" stays under the base.
			return Path.Combine(baseFolder, (strPath ?? "").Replace('\\', '/').TrimStart('/'));
		}

		string Relative(string strFullPath)
		{
			return strFullPath.Substring(baseFolder.Length).Replace('\\', '/').TrimStart('/');
		}

		public void Connect() { }

		public void Disconnect() { }

		public void Dispose() { }

		public bool DoesFileExist(string strFile) => File.Exists(Full(strFile));

		public bool DoesDirectoryExist(string strDirectory) => Directory.Exists(Full(strDirectory));

		public long GetFileSize(string strFile) => new System.IO.FileInfo(Full(strFile)).Length;

		public Stream GetDownloadStream(string strFile)
		{
			// The caller owns the returned stream. ReadWrite sharing lets other writers keep the
			// file open while it is read.
			return new FileStream(Full(strFile), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		public void Upload(string strFile, Stream stream)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Full(strFile)));
			// Create truncates an existing file, whereas AppendFile's Append mode adds to the end
			// and creates a missing file.
			using (FileStream file = new FileStream(Full(strFile), FileMode.Create, FileAccess.Write))
				stream.CopyTo(file);
		}

		public void AppendFile(string strFile, Stream stream, bool bMoreParts)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Full(strFile)));
			using (FileStream file = new FileStream(Full(strFile), FileMode.Append, FileAccess.Write))
				stream.CopyTo(file);
		}

		public void DeleteFile(string strFile) => File.Delete(Full(strFile));

		public void CreateDirectory(string strDirectory) => Directory.CreateDirectory(Full(strDirectory));

		public void DeleteDirectory(string strDirectory)
		{
			if (Directory.Exists(Full(strDirectory)))
				Directory.Delete(Full(strDirectory), true);
		}

		public string[] ListDirectories(string strDirectory)
		{
			return Directory.GetDirectories(Full(strDirectory)).Select(Relative).ToArray();
		}

		public string[] FindFiles(string strPrefix)
		{
			if (!Directory.Exists(baseFolder))
				return new string[0];
			return Directory.GetFiles(baseFolder, "*", SearchOption.AllDirectories).Select(Relative)
				.Where(f => f.StartsWith(strPrefix ?? "", StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
		}
	}
}
