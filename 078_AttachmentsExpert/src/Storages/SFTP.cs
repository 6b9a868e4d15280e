/*
 * Wraps one SftpClient created by the constructor. Connect must be called before any other
 * operation, and Dispose disconnects and releases the client. Full places every storage path under
 * the base folder, and the recursive delete and the file search walk the tree with one listing per
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Attachments.Expert.Storages
{
	/// <summary>
	/// The "sftp" storage: a folder of an SFTP server (Server is "host" or "host:port"), through SSH.NET
	/// </summary>
	public class SFTP : IStorage
	{
		readonly SftpClient client;
		readonly string baseFolder;

		public SFTP(string strServer, string strUsername, string strPassword, string strBaseFolder)
		{
			int port = 22;
			int colon = strServer.LastIndexOf(':');
			// The port is taken from after the last colon, so "host:2222" gives host and 2222. For
			// "host" or "host:x", the whole string is kept as the host and the port is reset to
			// 22, because a failed TryParse leaves 0.
			if (colon > 0 && int.TryParse(strServer.Substring(colon + 1), out port))
				strServer = strServer.Substring(0, colon);
			else
				port = 22;
			client = new SftpClient(strServer, port, strUsername, strPassword);
			// Only trailing slashes are trimmed, so an absolute base such as "/home/u" stays
			// absolute.
			baseFolder = (strBaseFolder ?? "").TrimEnd('/');
		}

		public int ConIndex { get; set; }

		string Full(string strPath)
		{
			strPath = (strPath ?? "").Replace('\\', '/').Trim('/');
			// An empty path means the base folder, or ".", the session's current folder, when
			// there is no base.
			return strPath.Length == 0 ? (baseFolder.Length == 0 ? "." : baseFolder) : (baseFolder.Length == 0 ? strPath : baseFolder + "/" + strPath);
		}

		public void Connect()
		{
			if (!client.IsConnected)
				client.Connect();
		}

		public void Disconnect()
		{
			if (client.IsConnected)
				client.Disconnect();
		}

		public void Dispose()
		{
			Disconnect();
			client.Dispose();
		}

		/// <summary>
		/// Takes two round trips: existence is checked first, since GetAttributes on a missing path
		/// would throw.
		/// </summary>
		public bool DoesFileExist(string strFile) => client.Exists(Full(strFile)) && !client.GetAttributes(Full(strFile)).IsDirectory;

		public bool DoesDirectoryExist(string strDirectory) => client.Exists(Full(strDirectory)) && client.GetAttributes(Full(strDirectory)).IsDirectory;

		public long GetFileSize(string strFile) => client.GetAttributes(Full(strFile)).Size;

		public Stream GetDownloadStream(string strFile)
		{
			var stream = new MemoryStream();
			client.DownloadFile(Full(strFile), stream);
			stream.Seek(0, SeekOrigin.Begin);
			return stream;
		}

		void CreateParent(string strFile)
		{
			string strPath = (strFile ?? "").Replace('\\', '/').Trim('/');
			int slash = strPath.LastIndexOf('/');
			if (slash > 0)
				CreateDirectory(strPath.Substring(0, slash));
		}

		public void Upload(string strFile, Stream stream)
		{
			CreateParent(strFile);
			// true allows an existing file to be overwritten.
			client.UploadFile(stream, Full(strFile), true);
		}

		public void AppendFile(string strFile, Stream stream, bool bMoreParts)
		{
			CreateParent(strFile);
			using (var file = client.Open(Full(strFile), FileMode.Append, FileAccess.Write))
				stream.CopyTo(file);
		}

		public void DeleteFile(string strFile) => client.DeleteFile(Full(strFile));

		public void CreateDirectory(string strDirectory)
		{
			string path = baseFolder;
			// The leading "/" makes the first name empty, which leaves path at the base so that
			// the base is created if missing. Base "up" with "a/b" checks "up", "up/a" and
			// "up/a/b".
			foreach (string name in ("/" + (strDirectory ?? "").Replace('\\', '/').Trim('/')).Split('/'))
			{
				path = name.Length == 0 ? path : (path.Length == 0 ? name : path + "/" + name);
				if (path.Length > 0 && !client.Exists(path))
					client.CreateDirectory(path);
			}
		}

		public void DeleteDirectory(string strDirectory)
		{
			if (!client.Exists(Full(strDirectory)))
				return;
			foreach (var entry in client.ListDirectory(Full(strDirectory)).Where(e => e.Name != "." && e.Name != ".."))
			{
				// Subfolders recurse with a storage-relative path, so Full adds the base again,
				// while files are deleted by the server's full name.
				if (entry.IsDirectory)
					DeleteDirectory(strDirectory.TrimEnd('/') + "/" + entry.Name);
				else
					client.DeleteFile(entry.FullName);
			}
			// Removed only after all its entries are gone.
			client.DeleteDirectory(Full(strDirectory));
		}

		public string[] ListDirectories(string strDirectory)
		{
			string prefix = (strDirectory ?? "").Replace('\\', '/').Trim('/');
			return client.ListDirectory(Full(strDirectory)).Where(e => e.IsDirectory && e.Name != "." && e.Name != "..")
				.Select(e => prefix.Length == 0 ? e.Name : prefix + "/" + e.Name).ToArray();
		}

		public string[] FindFiles(string strPrefix)
		{
			var files = new System.Collections.Generic.List<string>();
			Find("", files);
			return files.Where(f => f.StartsWith(strPrefix ?? "", StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
		}

		void Find(string strDirectory, System.Collections.Generic.List<string> files)
		{
			if (!DoesDirectoryExist(strDirectory))
				return;
			foreach (var entry in client.ListDirectory(Full(strDirectory)).Where(e => e.Name != "." && e.Name != ".."))
			{
				// The paths found are relative to the base folder and are built up as the walk
				// descends.
				string path = strDirectory.Length == 0 ? entry.Name : strDirectory + "/" + entry.Name;
				if (entry.IsDirectory)
					Find(path, files);
				else
					files.Add(path);
			}
		}
	}
}
