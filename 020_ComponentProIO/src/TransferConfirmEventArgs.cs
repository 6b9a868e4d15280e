using System;
using System.ComponentModel;

namespace ComponentPro.IO
{
	/// <summary>
	/// Provides data for the <see cref="FileSystem.TransferConfirm" /> event.
	/// </summary>
	[Serializable]
	public sealed class TransferConfirmEventArgs : AsyncEventArgs
	{
		TransferConfirmNextActions nextAction;		
		Exception exception;
		TransferConfirmReason reason;
		TransferConfirmNextActions possibleActions;
		string newFileName;
		string message;
		FileInfoBase sourceFileInfo, destFileInfo;
		FileSystem sourceFS, destFS;
		ProgressFileItem fileItem;

		internal TransferConfirmEventArgs(AsyncOperation asyncOp, string message, ProgressFileItem fileItem, FileSystem sourceFS, FileInfoBase sourceFileInfo, FileSystem destFS, FileInfoBase destFileInfo, TransferConfirmNextActions defaultNextAction, TransferConfirmNextActions possibleNextAction, Exception exception, TransferConfirmReason reason)
			: base(asyncOp)
		{
			this.message = message;
			this.exception = exception;
			this.nextAction = defaultNextAction;
			this.possibleActions = possibleNextAction;
			this.fileItem = fileItem;
			this.sourceFS = sourceFS;
			this.sourceFileInfo = sourceFileInfo;
			this.destFileInfo = destFileInfo;
			this.destFS = destFS;
			this.reason = reason;
		}

		/// <summary>
		/// Gets the <see cref="Exception" /> object that describes the current error.
		/// </summary>
		public Exception Exception
		{
			get { return exception; }
		}

		/// <summary>
		/// Gets or sets the new name when overwrite condition <see cref="FileOverwriteMode.Rename" /> is selected.
		/// </summary>
		public string NewName
		{
			get { return newFileName; }
			set {
				// The result is discarded, so this call does not block setting a name when Rename
				// is not allowed.
				CanPerform(TransferConfirmNextActions.Rename);
				// Null is accepted, to use the default renaming pattern; an empty string or one
				// with invalid characters or separators for the destination is rejected.
				if (value != null)
				{
					if (value.Length == 0)
					{
						throw new ArgumentException("Path cannot be empty.", "value");
					}
					// Validation uses the destination file system, so destFS must be non-null
					// whenever a non-null name is set.
					if (value.IndexOfAny(destFS.InvalidPathChars) >= 0)
					{
						throw new ArgumentException(string.Format("NewName '{0}' contains one or more invalid characters. File name cannot be change to the specified name.", value), "value");
					}
					if (value.IndexOfAny(destFS.DirectorySeparators ) >= 0)
					{
						throw new ArgumentException(string.Format("NewName '{0}' contains one or more directory separators which are not allowed.", value), "value");
					}
				}				
				newFileName = value;
			}
		}

		/// <summary>
		/// Gets the possible next action that can be selected.
		/// </summary>
		public TransferConfirmNextActions PossibleNextActions
		{
			get { return possibleActions; }
		}

		/// <summary>
		/// Gets or sets the next action to execute.
		/// </summary>
		public TransferConfirmNextActions NextAction
		{
			get { return nextAction; }
			set
			{
				// Throws instead of ignoring an action that is not possible; the checksum hint is
				// added because that action depends on a shared algorithm.
				if (!CanPerform(value))
				{
					string errorMessage = string.Format("The specified action ({0}) cannot be selected in the current state. Use Actions property or CanPerform method to determine whether an action is possible.", value);
					if (value == TransferConfirmNextActions.OverwriteFilesWithDifferentChecksums)
					{
						errorMessage += " Please check if the source and destination file systems have any checksum algorithms in common.";
					}
					throw new ArgumentException(errorMessage, "value");
				}
				nextAction = value;
			}
		}

		/// <summary>
		/// Gets a string message that caused this event.
		/// </summary>
		public string Message
		{
			get { return message; }
		}

		/// <summary>
		/// Gets a <see cref="TransferConfirmReason" /> that describes the reason of this event.
		/// </summary>
		public TransferConfirmReason ConfirmReason
		{
			get { return reason; }
		}

		/// <summary>
		/// Gets the <see cref="ProgressFileItem" /> of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event.
		/// </summary>
		public ProgressFileItem ProgressFileItem
		{
			get { return fileItem; }
		}

		/// <summary>
		/// Gets the <see cref="FileSystem" /> of a transfer operation's source file that raised the <see cref="FileSystem.TransferConfirm" /> event.
		/// </summary>
		public FileSystem SourceFileSystem
		{
			get { return sourceFS; }
		}

		/// <summary>
		/// Gets the <see cref="FileSystem" /> of a transfer operation's destination file that raised the <see cref="FileSystem.TransferConfirm" /> event.
		/// </summary>
		public FileSystem DestinationFileSystem
		{
			get { return destFS; }
		}

		/// <summary>
		/// Gets the source file of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event, or <b>null</b> if the source file does not exists.
		/// </summary>
		public FileInfoBase SourceFileInfo
		{
			get { return sourceFileInfo; }
		}

		/// <summary>
		/// Gets the destination path of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event or <b>null</b> if the
		/// destination file does not exist.
		/// </summary>
		public string DestinationPath
		{
			get { return (destFileInfo == null) ? null : destFileInfo.FullName; }
		}

		/// <summary>
		/// Gets the destination file of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event or <b>null</b> if the
		/// destination file does not exist.
		/// </summary>
		public FileInfoBase DestinationFileInfo
		{
			get { return destFileInfo; }
		}

		/// <summary>
		/// Gets the source path of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event or <b>null</b> if the
		/// source path does not exits.
		/// </summary>
		public string SourcePath
		{
			get { return (sourceFileInfo == null) ? null : sourceFileInfo.FullName; }
		}

		/// <summary>
		/// Gets the local file of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event.<para>
		/// <b>Note</b>: If the transfer is performed between the current local file system of a process and a remote file system
		/// this property returns the source file info for a download and destination file info for an upload.</para>
		/// </summary>
		public FileInfoBase LocalFileInfo
		{
			get
			{
				// The source is local only when both the disk-compatible and same-system-copy
				// flags are set; one of them alone counts as remote.
				if ( (SourceFileSystem.FileSystemFeatures & ( FileSystemFeatures.DiskFileSystemCompatible | FileSystemFeatures.SameSystemFileCopy))
						== (FileSystemFeatures.DiskFileSystemCompatible | FileSystemFeatures.SameSystemFileCopy))
				{
					return SourceFileInfo;
				}
				return DestinationFileInfo;
			}
		}

		/// <summary>
		/// Gets the remote file of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event.<para>
		/// <b>Note</b>: If the transfer is performed between the current local file system of a process and a remote file system
		/// this property returns the source file info for an upload and destination file info for a download.</para>
		/// </summary>
		public FileInfoBase RemoteFileInfo
		{
			get
			{
				// Reference comparison with the result of LocalFileInfo; when the source and
				// destination info are the same object this always picks the destination as
				// remote.
				if (LocalFileInfo == SourceFileInfo)
				{
						return DestinationFileInfo;
				}
				else
				{
					return SourceFileInfo;
				}
			}
		}

		/// <summary>
		/// Gets the local path of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event.<para>
		/// <b>Note</b>: If the transfer is performed between the current local file system of a process and a remote file system
		/// this property returns the source path for a download and destination path for an upload.</para>
		/// </summary>
		public string LocalPath
		{
			get
			{
				if (LocalFileInfo == SourceFileInfo)
				{
					return SourcePath;
				}
				else
				{
					return DestinationPath;
				}
			}
		}

		/// <summary>
		/// Gets the remote of a transfer operation that raised the <see cref="FileSystem.TransferConfirm" /> event.<para>
		/// <b>Note</b>: If the transfer is performed between the current local file system of a process and a remote file system
		/// this property returns the source path for an upload and destination path for a download.</para>
		/// </summary>
		public string RemotePath
		{
			get
			{
				if (LocalFileInfo == SourceFileInfo)
				{
					return DestinationPath;
				}
				else
				{
					return SourcePath;
				}
			}
		}

		/// <summary>
		/// Returns a <see cref="Boolean" /> value that indicates whether an action is possible next.
		/// </summary>
		/// <param name="action">The <see cref="TransferConfirmNextActions" /> value describing an action.</param>
		/// <returns>
		///   <b>true</b> if an action is possible; otherwise <b>false</b>.
		/// </returns>
		public bool CanPerform(TransferConfirmNextActions action)
		{
			// Every bit of action must be allowed; for a combined value, one missing bit makes it
			// false.
			return (possibleActions & action) == action;
		}

		/// <summary>
		/// Cancels the transfer operation.
		/// </summary>
		public void Cancel()
		{
			NextAction = TransferConfirmNextActions.Cancel;
		}

		/// <summary>
		/// Follows the symbolic link and transfers the actual file or directory.
		/// </summary>
		public void FollowSymlink()
		{
			NextAction = TransferConfirmNextActions.FollowLink;
		}

		/// <summary>
		/// Overwrites the existing destination file.
		/// </summary>
		public void Overwrite(TransferFileOverwriteCondition condition = TransferFileOverwriteCondition.None)
		{
			// Conditions other than the four listed leave NextAction unchanged.
			switch (condition) {
			case TransferFileOverwriteCondition.None:
				NextAction = TransferConfirmNextActions.Overwrite;
				break;
			case TransferFileOverwriteCondition.ChecksumDiffers:
				NextAction = TransferConfirmNextActions.OverwriteFilesWithDifferentChecksums;
				break;
			case TransferFileOverwriteCondition.Older:
				NextAction = TransferConfirmNextActions.OverwriteOlderFiles;
				break;
			case TransferFileOverwriteCondition.SizeDiffers:
				NextAction = TransferConfirmNextActions.OverwriteFilesWithDifferentSizes;
				break;
			}
		}

		/// <summary>
		/// Skips transferring the current source file or directory.
		/// </summary>
		public void Skip()
		{
			NextAction = TransferConfirmNextActions.Skip;
		}

		/// <summary>
		/// Resumes the current transfer and appends only the remaining part at the end of the destination file.
		/// </summary>
		public void Resume()
		{
			NextAction = TransferConfirmNextActions.ResumeFileTransfer;
		}

		/// <summary>
		/// Retries the current operation, for example, when needed to prompt the user to reconnect first.
		/// </summary>
		public void Retry()
		{
			NextAction = TransferConfirmNextActions.Retry;
		}

		/// <summary>
		/// Renames the destination file.
		/// </summary>
		/// <param name="newFileName">The new name for the destination file.</param>
		public void Rename(string newFileName = null)
		{
			// The action is set before the name, so it is validated first; NewName would also
			// accept null here.
			NextAction = TransferConfirmNextActions.Rename;
			NewName = newFileName;
		}

		internal static void RaiseTransferConfirmAndUpdateStats(TransferConfirmEventArgs transferConfirmArgs)
		{
			FileSystem sourceFS = transferConfirmArgs.SourceFileSystem;
			FileSystem destFS = transferConfirmArgs.DestinationFileSystem;
			
			
			// confirm...
			// when involving servers may differ from the current file system so we raise the events of both file systems.
			// but only once even if the source and destination file system are the same.
			if (sourceFS != null) {
				// Both file systems get the event, but the same instance is notified only once.
				sourceFS.OnTransferConfirm(transferConfirmArgs);
			}
			if (destFS != null && destFS != sourceFS ) {
				destFS.OnTransferConfirm(transferConfirmArgs);
			}

			if (transferConfirmArgs.fileItem != null)
			{
				// Statistics are updated after both handlers have run, so they record the final
				// NextAction.
				transferConfirmArgs.fileItem.TransferStatistics.UpdateActionStatistics((sourceFS != null) ? sourceFS : destFS, transferConfirmArgs);
			}
		}
	}
}
