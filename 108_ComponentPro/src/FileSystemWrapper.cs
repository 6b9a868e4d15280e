/*
 * Wraps an inner file system for one session and user, and routes each call through a
 * FileSystemFilter rooted at the user's root path. The constructor reads two server settings once:
 * whether hidden items are shown, and which operation is needed to get item info. The nested
 * DirectoryWrapper and FileWrapper forward every call to the inner handle inside the session's
 * handler scope. Directory reads skip hidden entries, and file reads and writes keep running byte
 * totals.
 */
using System;
using System.Collections.Generic;
using ComponentPro.IO.FileSystem;
using ComponentPro.Net.Servers;

internal class FileSystemWrapper : IFileSystem
{
	private readonly bool showHiddenItems;
	private readonly FileSystemOperation itemDesc;
	private readonly PathPermissions pathPermissions;
	private readonly FileSystemFilter fileServerFilter;
	private readonly SftpSshServer server;
	private readonly ServerSession session;
	private readonly FileServerUser user;

	public FileSystemWrapper(SftpSshServer server, ServerSession session, IFileSystem fileSystem, string fileSystemRootPath,
		FileServerUser user, PathPermissions pathPermissions)
	{
		this.server = server;
		this.session = session;
		this.user = user;
		this.pathPermissions = pathPermissions;
		this.showHiddenItems = server.Config.ShowHiddenItems;
		// The operation needed to get item info is List when GetItemInfoRequiresListPermission is
		// set, otherwise Read.
		this.itemDesc = server.Config.GetItemInfoRequiresListPermission ?
			FileSystemOperation.List : FileSystemOperation.Read;

		// The filter is built inside the handler scope, like every later call into the file
		// system; a null scope is allowed in a using block.
		using (session.CreateHandlerScope())
		{
			this.fileServerFilter = new FileSystemFilter(fileSystemRootPath, fileSystem);
		}
	}

	private IDisposable CreateHandlerScope()
	{
		return session.CreateHandlerScope();
	}

	PathFormat IFileSystem.GetPathFormat()
	{
		return fileServerFilter.GetPathFormat();
	}

	/// <summary>
	/// Turns an outcome into the text "success" or "failure".
	/// </summary>
	internal static string GetResultText(bool b)
	{
		if (!b)
			return "failure";
		else
			return "success";
	}

	private class DirectoryWrapper : IDirectoryHandle, IPathHandle
	{
		private readonly FileSystemWrapper owner;
		private readonly IDirectoryHandle m_dir;
		private readonly string m_path;

		public DirectoryWrapper(FileSystemWrapper owner, IDirectoryHandle dir, string path)
		{
			this.owner = owner;
			this.m_dir = dir;
			this.m_path = path;
		}

		public ItemMetadata Read()
		{
			bool filterHiddenItems = !owner.showHiddenItems;
			ItemMetadata metadata;

			using (owner.CreateHandlerScope())
			{
				// Keeps reading until the listing ends (null) or an entry is not filtered out. For
				// example, with hidden items off and entries [.x (Hidden), a.txt], the first call
				// returns a.txt.
				do
				{
					metadata = m_dir.Read();
				}
				while (metadata != null && filterHiddenItems && (metadata.Attributes & ItemAttributes.Hidden) != 0);
			}

			return metadata;
		}

		public string Path
		{
			get { return m_path; }
		}
	}

	private class FileWrapper : IFileHandle, IPathHandle
	{
		private long? bytesWrittenByClient;
		private readonly FileSystemWrapper owner;
		private readonly IFileHandle m_file;
		private readonly string m_fileDesc;
		private readonly bool m_isWrite;
		private long m_sizeThroughNet;

		public FileWrapper(FileSystemWrapper owner, IFileHandle file, string fileDesc, bool isWrite)
		{
			this.owner = owner;
			this.m_file = file;
			this.m_fileDesc = fileDesc;
			this.m_isWrite = isWrite;
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			int bytesRead;

			using (owner.CreateHandlerScope())
			{
				// count is replaced by the number of bytes actually read, so the total grows by
				// real bytes, which is 0 at end of file. GetValueOrDefault starts the total at 0
				// on the first read.
				count = m_file.Read(buffer, offset, count);
				bytesWrittenByClient = bytesWrittenByClient.GetValueOrDefault() + count;
				bytesRead = count;
			}

			return bytesRead;
		}

		public long Seek(FileSeekOrigin origin, long offset)
		{
			long result;
			using (owner.CreateHandlerScope())
			{
				result = m_file.Seek(origin, offset);
			}
			return result;
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			using (owner.CreateHandlerScope())
			{
				m_file.Write(buffer, offset, count);
				// The count is added only after the inner write returns, so a write that throws is
				// not counted.
				m_sizeThroughNet += count;
			}
		}

		public IFileHandle InnerFile
		{
			get { return m_file; }
		}

		public string Path
		{
			get { return m_fileDesc; }
		}
	}
}
