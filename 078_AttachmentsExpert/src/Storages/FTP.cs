/*
 * Each storage operation opens a fresh FtpWebRequest for a path under the base folder and reads
 * the reply through Call. No connection is kept between calls, so Connect, Disconnect and Dispose
 * have nothing to do. Existence checks, file sizes and recursive walks all come from parsing LIST
 * replies in the Unix long form, so a deep tree costs one request per folder plus the existence
 * checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Attachments.Expert.Storages
{
	/// <summary>
	/// The "ftp" storage: a folder of an FTP server (Server is "host" or "host:port"), through .NET's FtpWebRequest;
	/// the listings are read in the UNIX "ls -l" form
	/// </summary>
	public class FTP : IStorage
	{
		readonly string server;
		readonly NetworkCredential credential;
		readonly string baseFolder;

		public FTP(string strServer, string strUsername, string strPassword, string strBaseFolder)
		{
			server = strServer;
			credential = new NetworkCredential(strUsername, strPassword);
			// Normalized to forward slashes with no outer slashes: "\data\att\" becomes
			// "data/att".
			baseFolder = (strBaseFolder ?? "").Replace('\\', '/').Trim('/');
		}

		public int ConIndex { get; set; }

		static string Clean(string strPath) => (strPath ?? "").Replace('\\', '/').Trim('/');

		FtpWebRequest Request(string strPath, string method)
		{
			string path = string.Join("/", new[] { baseFolder, Clean(strPath) }.Where(p => p.Length > 0));
			var request = (FtpWebRequest)WebRequest.Create("ftp://" + server + "/" + path);
			request.Method = method;
			request.Credentials = credential;
			request.UsePassive = true;
			request.UseBinary = true;
			return request;
		}

		string Call(string strPath, string method, Stream upload = null)
		{
			var request = Request(strPath, method);
			if (upload != null)
			{
				using (Stream stream = request.GetRequestStream())
					upload.CopyTo(stream);
			}
			using (var response = (FtpWebResponse)request.GetResponse())
			using (var reader = new StreamReader(response.GetResponseStream()))
				return reader.ReadToEnd();
		}

		bool Succeeds(string strPath, string method)
		{
			try
			{
				Call(strPath, method);
				return true;
			}
			catch (WebException ex) when (ex.Response is FtpWebResponse)
			{
				// Only a refusal that carries an FTP reply counts as false; a connection or name
				// failure still throws.
				return false;
			}
		}

		public void Connect() { }

		public void Disconnect() { }

		public void Dispose() { }

		/// <summary>
		/// The listing entry of a file (SIZE is refused in ASCII mode by some servers, so the folder listing is read)
		/// </summary>
		Tuple<string, bool, long> Entry(string strFile)
		{
			string path = Clean(strFile);
			// "a/b/c.txt" gives parent "a/b" and name "c.txt". A top-level file has parent "",
			// which is the base folder.
			string parent = path.Contains("/") ? path.Substring(0, path.LastIndexOf('/')) : "";
			if (!DoesDirectoryExist(parent))
				return null;
			// Matches the name exactly, including case, and only among non-folder entries; returns
			// null when there is no match.
			return List(parent).FirstOrDefault(e => e.Item1 == path.Substring(path.LastIndexOf('/') + 1) && !e.Item2);
		}

		public bool DoesFileExist(string strFile) => Entry(strFile) != null;

		/// <summary>
		/// The trailing slash makes LIST target the folder itself.
		/// </summary>
		public bool DoesDirectoryExist(string strDirectory) => Succeeds(Clean(strDirectory) + "/", WebRequestMethods.Ftp.ListDirectoryDetails);

		/// <summary>
		/// A missing file makes Entry return null, and this line then throws
		/// NullReferenceException, so check DoesFileExist first.
		/// </summary>
		public long GetFileSize(string strFile) => Entry(strFile).Item3;

		public Stream GetDownloadStream(string strFile)
		{
			// The whole file is buffered in memory and rewound, so the response is closed before
			// the stream is returned.
			var stream = new MemoryStream();
			using (var response = Request(strFile, WebRequestMethods.Ftp.DownloadFile).GetResponse())
			using (var download = response.GetResponseStream())
				download.CopyTo(stream);
			stream.Seek(0, SeekOrigin.Begin);
			return stream;
		}

		void CreateParent(string strFile)
		{
			string path = Clean(strFile);
			if (path.Contains("/"))
				CreateDirectory(path.Substring(0, path.LastIndexOf('/')));
		}

		public void Upload(string strFile, Stream stream)
		{
			CreateParent(strFile);
			Call(strFile, WebRequestMethods.Ftp.UploadFile, stream);
		}

		public void AppendFile(string strFile, Stream stream, bool bMoreParts)
		{
			CreateParent(strFile);
			Call(strFile, WebRequestMethods.Ftp.AppendFile, stream);
		}

		public void DeleteFile(string strFile) => Call(strFile, WebRequestMethods.Ftp.DeleteFile);

		public void CreateDirectory(string strDirectory)
		{
			string path = "";
			// The leading "" makes the first check the base folder itself. "x/y" then checks "",
			// "x" and "x/y", creating each one that is missing.
			foreach (string name in Clean(strDirectory).Split('/').Where(n => n.Length > 0).Prepend(""))
			{
				path = path.Length == 0 ? name : path + "/" + name;
				if (!DoesDirectoryExist(path))
					Call(path, WebRequestMethods.Ftp.MakeDirectory);
			}
		}

		/// <summary>
		/// The entries of a folder: name, whether it is a folder, size
		/// </summary>
		IEnumerable<Tuple<string, bool, long>> List(string strDirectory)
		{
			foreach (string line in Call(Clean(strDirectory) + "/", WebRequestMethods.Ftp.ListDirectoryDetails).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Splitting into at most nine fields keeps a name with spaces whole in the last
				// field. The size is the fifth field, and a leading 'd' marks a folder:
				// "drwxr-xr-x 2 u g 4096 Jan 1 12:00 my docs" gives ("my docs", true, 4096).
				// Shorter lines such as "total 8" are skipped.
				string[] fields = line.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length == 9 && fields[8] != "." && fields[8] != "..")
					yield return Tuple.Create(fields[8], line[0] == 'd', long.Parse(fields[4]));
			}
		}

		static string Child(string strDirectory, string name) => Clean(strDirectory).Length == 0 ? name : Clean(strDirectory) + "/" + name;

		public void DeleteDirectory(string strDirectory)
		{
			if (!DoesDirectoryExist(strDirectory))
				return;
			foreach (var entry in List(strDirectory).ToList())
			{
				if (entry.Item2)
					DeleteDirectory(Child(strDirectory, entry.Item1));
				else
					DeleteFile(Child(strDirectory, entry.Item1));
			}
			// Sent only after every entry below has been removed, depth first.
			Call(strDirectory, WebRequestMethods.Ftp.RemoveDirectory);
		}

		public string[] ListDirectories(string strDirectory)
		{
			// The returned paths are relative to the base folder, not to strDirectory alone.
			return List(strDirectory).Where(e => e.Item2).Select(e => Child(strDirectory, e.Item1)).ToArray();
		}

		public string[] FindFiles(string strPrefix)
		{
			var files = new List<string>();
			Find("", files);
			// The prefix match and the sort are both ordinal, so entries are ordered by character
			// code: "B.txt" comes before "a.txt".
			return files.Where(f => f.StartsWith(strPrefix ?? "", StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
		}

		void Find(string strDirectory, List<string> files)
		{
			// A missing base folder gives an empty result instead of a failed listing.
			if (!DoesDirectoryExist(strDirectory))
				return;
			foreach (var entry in List(strDirectory).ToList())
			{
				if (entry.Item2)
					Find(Child(strDirectory, entry.Item1), files);
				else
					files.Add(Child(strDirectory, entry.Item1));
			}
		}
	}
}
