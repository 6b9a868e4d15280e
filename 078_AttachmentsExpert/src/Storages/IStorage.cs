using System;
using System.IO;

namespace Attachments.Expert.Storages
{
	/// <summary>
	/// A storage backend of a storage profile; paths are relative to the profile's base folder, with '/' separators
	/// </summary>
	public interface IStorage : IDisposable
	{
		/// <summary>
		/// The slot of this connection in its StoragePool
		/// </summary>
		int ConIndex { get; set; }

		void Connect();
		void Disconnect();
		bool DoesFileExist(string strFile);
		bool DoesDirectoryExist(string strDirectory);
		long GetFileSize(string strFile);
		Stream GetDownloadStream(string strFile);
		void Upload(string strFile, Stream stream);
		/// <summary>
		/// Appends the stream to the file, creating it with the first part; bMoreParts is false for the last part
		/// </summary>
		void AppendFile(string strFile, Stream stream, bool bMoreParts);
		void DeleteFile(string strFile);
		void CreateDirectory(string strDirectory);
		void DeleteDirectory(string strDirectory);
		string[] ListDirectories(string strDirectory);
		string[] FindFiles(string strPrefix);
	}
}
