using System;
using System.IO;
using Attachments.Expert.Code;

namespace Attachments.Expert.Storages
{
	/// <summary>
	/// The "sftp" storage profile: not built here (see README); connecting reports the type as not supported
	/// </summary>
	public class SFTP : IStorage
	{
		public SFTP(string strServer, string strUsername, string strPassword, string strBaseFolder) { }

		public int ConIndex { get; set; }

		public void Connect() { throw new AttachmentException(ErrorCode.StorageTypeNotSupported, "sftp"); }
		public void Disconnect() { }
		public void Dispose() { }
		public bool DoesFileExist(string strFile) { throw new NotSupportedException(); }
		public bool DoesDirectoryExist(string strDirectory) { throw new NotSupportedException(); }
		public long GetFileSize(string strFile) { throw new NotSupportedException(); }
		public Stream GetDownloadStream(string strFile) { throw new NotSupportedException(); }
		public void Upload(string strFile, Stream stream) { throw new NotSupportedException(); }
		public void AppendFile(string strFile, Stream stream, bool bMoreParts) { throw new NotSupportedException(); }
		public void DeleteFile(string strFile) { throw new NotSupportedException(); }
		public void CreateDirectory(string strDirectory) { throw new NotSupportedException(); }
		public void DeleteDirectory(string strDirectory) { throw new NotSupportedException(); }
		public string[] ListDirectories(string strDirectory) { throw new NotSupportedException(); }
		public string[] FindFiles(string strPrefix) { throw new NotSupportedException(); }
	}
}
