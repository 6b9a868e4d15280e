/*
 * Part of the Sftp class: a nested transfer operation that applies stored SftpFileAttributes to an
 * item, the RequestType numbering, and explicit IFileSystem event implementations. The operation
 * runs the base class's DoWork first, then asks the owning Sftp instance to set the attributes on
 * the operation's source item through its async operation. Each interface event forwards add and
 * remove to the inherited event of the same name. A handler attached through an IFileSystem
 * reference therefore joins the same invocation list as one attached on the class.
 */
namespace ComponentPro.Net
{
	using System;
	using System.ComponentModel;

	using ComponentPro.IO;
	using FileInfos = ComponentPro.IO.FileInfoCollection;

	public partial class Sftp : FileSystem, IRemoteFileSystem
	{
		private sealed class SendSftpFileAttributes : NotifyTransferOperation
		{
			/// <summary>
			/// Passes the attribute-copy confirm reason and the FileAttributesCopy exception status
			/// to the base operation, along with the isolated flag, async operation, file system
			/// and item; the attributes are kept for DoWork.
			/// </summary>
			public SendSftpFileAttributes(SftpFileAttributes attrs, bool isolated, AsyncOperation asyncOp, FileSystem fileSystem, ProgressFileItem item) :
				base(null, null, true, isolated, asyncOp, fileSystem, item, TransferConfirmNextActions.None, TransferState.TransferOpen, TransferState.TransferResume, TransferState.TransferClose, TransferConfirmReason.ConfirmAttributesCopy, FileSystemExceptionStatus.FileAttributesCopy)
			{
				AttributesToBeSet = attrs;
			}

			/// <summary>
			/// Always returns true once SetAttributes completes; an exception from the base step or
			/// from SetAttributes leaves the method before that, and the cast requires FileSystem
			/// to be an Sftp instance.
			/// </summary>
			public override bool DoWork()
			{	
				base.DoWork();

				((Sftp)this.FileSystem).SetAttributes(base.sourceItem, this.AttributesToBeSet, this.AsyncOperation);

				return true;
			}

			public override string GetErrorMessage()
			{
				// For an item whose text is a.txt, this yields: Unable to set file attributes file
				// or directory 'a.txt'.
				return string.Format("Unable to {0} file or directory '{1}'.", "set file attributes", this.sourceItem);
			}

			private SftpFileAttributes AttributesToBeSet;
		}

		/// <summary>
		/// Members carry explicit values, so reordering them changes nothing, but renumbering one
		/// changes the integer it converts to and from.
		/// </summary>
		private enum RequestType
		{
			None = 0,
			Init = 1,
			Version = 2,
			Open = 3,
			Close = 4,
			Read = 5,
			Write = 6,
			LStat = 7,
			FStat = 8,
			SetStat = 9,
			FSetStat = 10,
			OpenDir = 11,
			ReadDir = 12,
			Remove = 13,
			MakeDir = 14,
			RemoveDir = 15,
			RealPath = 16,
			Stat = 17,
			Rename = 18,
			ReadLink = 19,
			Symlink = 20,
		}

		event ExtendedAsyncCompletedEventHandler<AbstractFileInfo> IFileSystem.GetFileInfoCompleted { add { base.GetFileInfoCompleted += value; } remove { base.GetFileInfoCompleted -= value; } }

		event ExtendedAsyncCompletedEventHandler<FileInfos> IFileSystem.ListDirectoryCompleted { add { base.ListDirectoryCompleted += value; } remove { base.ListDirectoryCompleted -= value; } }

		event ExtendedAsyncCompletedEventHandler<string[]> IFileSystem.ListNameCompleted { add { base.ListNameCompleted += value; } remove { base.ListNameCompleted -= value; } }

#pragma warning disable 67
		event AsyncCompletedEventHandler IFileSystem.RenameCompleted { add { base.RenameCompleted += value; } remove { base.RenameCompleted -= value; } }

		event AsyncCompletedEventHandler IFileSystem.SetLastWriteTimeCompleted { add { base.SetLastWriteTimeCompleted += value; } remove { base.SetLastWriteTimeCompleted -= value; } }
#pragma warning restore 67

		event ExtendedAsyncCompletedEventHandler<Int64> IFileSystem.CopyToCompleted { add { base.CopyToCompleted += value; } remove { base.CopyToCompleted -= value; } }

		event ExtendedAsyncCompletedEventHandler<Int64> IFileSystem.CopyFromCompleted { add { base.CopyFromCompleted += value; } remove { base.CopyFromCompleted -= value; } }

		event ExtendedAsyncCompletedEventHandler<Int64> IFileSystem.GetDirectorySizeCompleted { add { base.GetDirectorySizeCompleted += value; } remove { base.GetDirectorySizeCompleted -= value; } }

		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.DeleteDirectoryCompleted { add { base.DeleteDirectoryCompleted += value; } remove { base.DeleteDirectoryCompleted -= value; } }

		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.DeleteFilesCompleted { add { base.DeleteFilesCompleted += value; } remove { base.DeleteFilesCompleted -= value; } }

#pragma warning disable 67
		event AsyncCompletedEventHandler IFileSystem.SynchronizeCompleted { add { base.SynchronizeCompleted += value; } remove { base.SynchronizeCompleted -= value; } }
#pragma warning restore 67

		event ThreadsCompletedEventHandler IFileSystem.ThreadsCompleted { add { base.ThreadsCompleted += value; } remove { base.ThreadsCompleted -= value; } }

		event ThreadCompletedEventHandler IFileSystem.ThreadCompleted { add { base.ThreadCompleted += value; } remove { base.ThreadCompleted -= value; } }

		event FileSystemProgressEventHandler IFileSystem.Progress { add { base.Progress += value; } remove { base.Progress -= value; } }

		event ExtendedAsyncCompletedEventHandler<FileInfos> IFileSystem.SearchCompleted { add { base.SearchCompleted += value; } remove { base.SearchCompleted -= value; } }

		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IFileSystem.MoveFilesCompleted { add { base.MoveFilesCompleted += value; } remove { base.MoveFilesCompleted -= value; } }
	}
}
