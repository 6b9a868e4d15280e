/*
 * Adds automatic reconnection and file-transfer entry points to the Sftp client. Each ...Sync
 * override calls its ...LowLevel counterpart once when ReconnectionMaxRetries is zero. Otherwise
 * it loops, passing any exception to CheckFatalError, and on a recoverable error it calls
 * Reconnect and tries again. After reconnecting, deletes stop if the item is already gone, and
 * transfers measure the destination length so they resume from where the data actually arrived.
 * The public UploadFile, DownloadFile and Resume methods validate their arguments and delegate to
 * the FileSystem copy helpers, pairing this client with a new DiskFileSystem for local paths. The
 * async wrappers route completion to the matching ...Completed event.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Globalization;
using ComponentPro.Security;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
	public partial class Sftp: FileSystem, IRemoteFileSystem, ISecureShellClient
	{

		#region Reconnection
		[Description("Occurs when the file system has encountered an error and needs to determine whether it should reconnect to the server.")]
		public event EventHandler<ReconnectionErrorCheckingEventArgs> ReconnectionErrorChecking
		{
			add { ct += value; }
			remove { ct -= value; }
		}

		[Description("Occurs when the file system has encountered an error and trying to reconnect to the server.")]
		public event EventHandler<ReconnectingEventArgs> Reconnecting
		{
			add { cu += value; }
			remove { cu -= value; }
		}

		[Description("Occurs when the file system encountered an error and reconnected to the server successfully.")]
		public event EventHandler<ReconnectedEventArgs> Reconnected
		{
			add { cv += value; }
			remove { cv -= value; }
		}

		/// <summary>
		/// Runs the same check the retry loops use, with no async operation, so
		/// ReconnectionErrorChecking handlers still get a say; true means the error calls for a
		/// reconnect.
		/// </summary>
		public bool IsFatalError(Exception ex)
		{
			return CheckFatalError(ex, null);
		}


		/// <summary>
		/// Gets whether the file system has encoutered a fatal error which can't be recovered.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EncounteredFatalError
		{
			get { return cs; }
		}

		/// <summary>
		/// Decides whether ex should trigger a reconnect. A handler that sets ReconnectionRequired
		/// to Yes or No settles the answer. Any other value falls through to built-in rules applied
		/// to the innermost exception: true for a SocketException, any InvalidOperationException, a
		/// SecureShellException marked Fatal, or an SftpException with Timeout or ConnectionClosed
		/// status, and false for everything else.
		/// </summary>
		private bool CheckFatalError(Exception ex, AsyncOperation asyncOp)
		{
			var args = new ReconnectionErrorCheckingEventArgs(asyncOp, ex);
			// Handlers see the exception as thrown, before any unwrapping below.
			OnReconnectionErrorChecking(args);
			switch (args.ReconnectionRequired)
			{
				case OptionValue.Yes:
					return true;
				case OptionValue.No:
					return false;
			}

 			// Unwrapping lets a socket failure buried inside wrapper exceptions still be
 			// recognised; for example, an exception whose InnerException is a SocketException
 			// yields true.
 			while (ex.InnerException != null) 
			{ 
				ex = ex.InnerException; 
			}

			var sex1 = ex as SocketException;
			if (sex1 != null)
			{
				return true;
			}

			var ex2 = ex as InvalidOperationException;
			if (ex2 != null)
			{
                return true;
			}

			var ex3 = ex as SecureShellException;
			if (ex3 != null && ex3.Fatal)
			{
				return true;
			}

			var ex4 = ex as SftpException;
			if (ex4 != null)
			{
				if (ex4.Status == SftpExceptionStatus.Timeout || ex4.Status == SftpExceptionStatus.ConnectionClosed)
				{
					return true;
				}
			}

			return false;

		}

		/// <summary>
		/// Pattern shared by every ...Sync wrapper below. With ReconnectionMaxRetries at zero, the
		/// low-level call runs once and its exceptions pass straight out. Otherwise the loop ends
		/// only when the call succeeds, when CheckFatalError returns false, or when Reconnect
		/// itself throws. Reconnect runs inside the catch block with no try around it, so its
		/// exceptions leave the method.
		/// </summary>
		protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return CreateDirectoryLowLevel(path, item, asyncOp);
			}

			while (true)
			{
				try
				{
					return CreateDirectoryLowLevel(path, item, asyncOp);
				}
				catch (Exception ex)
				{ 
					if (!CheckFatalError(ex, asyncOp))
					{
						// A bare throw rethrows the original exception with its stack trace
						// intact.
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		/// <summary>
		/// Same retry pattern as CreateDirectorySync; after a reconnect the directory change is
		/// issued again.
		/// </summary>
		protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				SetCurrentDirectoryLowLevel(path, asyncOp);
				return;
			}

			while (true)
			{
				try
				{
					SetCurrentDirectoryLowLevel(path, asyncOp);
					return;
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return FileExistsLowLevel(filePath, asyncOp);
			}

			while (true)
			{
				try
				{
					return FileExistsLowLevel(filePath, asyncOp);
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return DirectoryExistsLowLevel(path, asyncOp);
			}

			while (true)
			{
				try
				{
					return DirectoryExistsLowLevel(path, asyncOp);
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		/// <summary>
		/// Same retry pattern, plus a check after reconnecting so the delete is not repeated
		/// needlessly.
		/// </summary>
		protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				DeleteFileLowLevel(path, item, asyncOp);
				return;
			}

			while (true)
			{
				try
				{
					DeleteFileLowLevel(path, item, asyncOp);
					return;
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);

					// The delete may have reached the server before the connection failed; if the
					// file no longer exists the loop stops instead of deleting again. This
					// existence check is not wrapped, so a failure here propagates to the caller.
					if (!FileExistsLowLevel(path, asyncOp))
					{
						break;
					}
				}	
			}
		}


		protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				DeleteDirectoryLowLevel(path, item, asyncOp);
				return;
			}

			while (true)
			{
				try
				{
					DeleteDirectoryLowLevel(path, item, asyncOp);
					return;
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);

					// Same reasoning as for files: a directory that is already gone after the
					// reconnect ends the loop without another delete attempt.
					if (!DirectoryExistsLowLevel(path, asyncOp))
					{
						break;
					}
				}
			}
		}


		/// <summary>
		/// The parts argument is not forwarded; GetItemInfoLowLevel receives only the path and the
		/// operation.
		/// </summary>
		protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return GetItemInfoLowLevel(path, asyncOp);
			}

			while (true)
			{
				try
				{
					return GetItemInfoLowLevel(path, asyncOp);
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return GetLastWriteTimeLowLevel(path, asyncOp);
			}

			while (true)
			{
				try
				{
					return GetLastWriteTimeLowLevel(path, asyncOp);
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		protected internal override void SetLastWriteTimeSync(string path, DateTime time, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				SetLastWriteTimeLowLevel(path, time, asyncOp);
				return;
			}

			while (true)
			{
				try
				{
					SetLastWriteTimeLowLevel(path, time, asyncOp);
					return;
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		protected internal override long GetFileLengthSync(string path, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return GetFileLengthLowLevel(path, asyncOp);
			}

			while (true)
			{
				try
				{
					return GetFileLengthLowLevel(path, asyncOp);
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return ListDirectoryLowLevel(path, basePath, searchCondition, flags, asyncOp);
			}


			while (true)
			{
				try
				{
					return ListDirectoryLowLevel(path, basePath, searchCondition, flags, asyncOp);
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				RenameLowLevel(path, newPath, item, asyncOp);
				return;
			}

			while (true)
			{
				try
				{
					RenameLowLevel(path, newPath, item, asyncOp);
					return;
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		/// <summary>
		/// Download-side retry: the low-level call copies from the remote file into outputStream.
		/// After a reconnect the attempt resumes rather than restarting, using the destination's
		/// real length to decide how much has already arrived.
		/// </summary>
		protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream outputStream, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return TransferDataFromFileToStreamLowLevel(forComparison, currentProgressFileItem, outputStream, asyncOp);
			}

			while (true)
			{
				try
				{
					return TransferDataFromFileToStreamLowLevel(forComparison, currentProgressFileItem, outputStream, asyncOp);
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);

					// Flushing first lets buffered bytes reach the destination before its length
					// is measured; flush errors are ignored because the length check below decides
					// what happens next.
					if (outputStream != null)
					{
						try
						{
							outputStream.Flush();
						}
						catch
						{ 
						}
					}

					long size;
					try
					{
						// The length comes from the destination's own file system, not from this
						// connection.
						size = currentProgressFileItem.DestinationFileInfo.FileSystem.GetFileLengthSync(currentProgressFileItem.DestinationFileInfo.FullName, asyncOp);
					}
					catch
					{
						// If the length cannot be read, the bytes this attempt added to the totals
						// are backed out and the loop retries from the unchanged offsets.
						currentProgressFileItem.TransferStatistics.TotalBytesTransferred -= currentProgressFileItem.BytesTransferred;
						currentProgressFileItem.BytesTransferred = 0;

						continue;
					}

					// Example: DestinationOffset 1000, destination length 1500 and
					// BytesTransferred 600. Then sentLength is 500, both offsets advance to resume
					// after byte 1500, and the total changes by 500 - 600 = -100, so it counts
					// only bytes that reached the destination.
					long sentLength = size - currentProgressFileItem.DestinationOffset;
					currentProgressFileItem.DestinationOffset += sentLength;
					currentProgressFileItem.SourceOffset += sentLength;
					currentProgressFileItem.TransferStatistics.TotalBytesTransferred += sentLength - currentProgressFileItem.BytesTransferred;
					currentProgressFileItem.BytesTransferred = 0;
				}
			}
		}

		/// <summary>
		/// Upload-side retry. startPosition is captured at the top of every iteration so that a
		/// failed attempt can rewind or skip ahead in the source stream; -1 marks a null or
		/// non-seekable stream, which is never repositioned.
		/// </summary>
		protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream sourceStream, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return TransferDataFromStreamToFileLowLevel(currentProgressFileItem, sourceStream, asyncOp); ;
			}

			long startPosition;
			long sourceOffset;
			while (true)
			{
				if (sourceStream != null && sourceStream.CanSeek)
				{
					startPosition = sourceStream.Position;
				}
				else
				{
					startPosition = -1;
				}

				try
				{
					return TransferDataFromStreamToFileLowLevel(currentProgressFileItem, sourceStream, asyncOp); ;
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);

					long size;
					try
					{
						// The destination lives on this server, so its length is read directly
						// with GetFileLengthLowLevel, outside any retry wrapper; a failure here
						// lands in the catch below.
						size = GetFileLengthLowLevel(currentProgressFileItem.DestinationFileInfo.FullName, asyncOp);
					}
					catch
					{
						if (startPosition != -1)
						{
							// Rewinding to where this attempt began keeps the stream aligned with
							// the unchanged offsets for the next try.
							sourceStream.Position = startPosition;
						}

						// Removes this attempt's counted bytes from the running total, since the
						// attempt is repeated from the same point.
						currentProgressFileItem.TransferStatistics.TotalBytesTransferred -= currentProgressFileItem.BytesTransferred;
						currentProgressFileItem.BytesTransferred = 0;

						continue;
					}

					// Example: startPosition 0, DestinationOffset 0, remote length 4096 after the
					// failure. sourceOffset is 4096, the stream moves to 4096 and both offsets
					// advance by 4096, so the next attempt sends only the remainder. That next
					// iteration then records 4096 as its own startPosition.
					sourceOffset = size - currentProgressFileItem.DestinationOffset;
					if (startPosition != -1)
					{
						sourceStream.Position = startPosition + sourceOffset;
					}

					currentProgressFileItem.DestinationOffset += sourceOffset;
					currentProgressFileItem.SourceOffset += sourceOffset;
					// The total is adjusted to the bytes confirmed on the server, replacing
					// whatever the failed attempt had counted.
					currentProgressFileItem.TransferStatistics.TotalBytesTransferred += sourceOffset - currentProgressFileItem.BytesTransferred;
					currentProgressFileItem.BytesTransferred = 0;

				}
			}
		}

		/// <summary>
		/// Same retry pattern; the operation parameter is named context here.
		/// </summary>
		protected internal override string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation context)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				return ListNameLowLevel(path, searchCondition, context);
			}

			while (true)
			{
				try
				{
					return ListNameLowLevel(path, searchCondition, context);
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, context))
					{
						throw;
					}

					Reconnect(ex, context);
				}
			}

		}

		/// <summary>
		/// Private retry wrapper around SetFileAttributes2, using the same loop as the overrides.
		/// </summary>
		private void SetFileAttributes(string path, SftpFileAttributes attr, AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				SetFileAttributes2(path, attr, asyncOp);
				return;
			}

			while (true)
			{
				try
				{
					SetFileAttributes2(path, attr, asyncOp);
					return;
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		/// <summary>
		/// Retry wrapper around CancelPendingRequests2, so a cancellation that hits a recoverable
		/// error triggers Reconnect and is attempted again.
		/// </summary>
		internal void CancelPendingRequests(AsyncOperation asyncOp)
		{
			if (this.ReconnectionMaxRetries == 0)
			{
				CancelPendingRequests2(asyncOp);
				return;
			}

			while (true)
			{
				try
				{
					CancelPendingRequests2(asyncOp);
					return;
				}
				catch (Exception ex)
				{
					if (!CheckFatalError(ex, asyncOp))
					{
						throw;
					}

					Reconnect(ex, asyncOp);
				}
			}
		}

		/// <summary>
		/// Rejects a null stream, then hands off to the static FileSystem resume helper with no
		/// async operation.
		/// </summary>
		public long ResumeUploadFile(Stream sourceStream, string remotePath)
		{
			if (sourceStream == null)
			{
				throw new ArgumentNullException("sourceStream");
			}

			return FileSystem.ResumeUploadStreamSync(sourceStream, this, remotePath, null);
		}

		/// <summary>
		/// Resumes by copying from a new DiskFileSystem to this client. Only remotePath is
		/// validated here, no source info is supplied, and the source length returned through the
		/// out parameter is discarded.
		/// </summary>
		public long ResumeUploadFile(string localPath, string remotePath)
		{
			ValidatePath(remotePath, "remotePath");

			var info = (FileInfoBase)null;
			long sourceFileLength;
			return FileSystem.ResumeCopyToSync(new DiskFileSystem(), info, localPath, this, remotePath, out sourceFileLength, null);
		}


		/// <summary>
		/// Discards the remote size reported by the full overload.
		/// </summary>
		public long ResumeDownloadFile(string remotePath, string localPath)
		{
			long size;
			return ResumeDownloadFile(remotePath, localPath, out size);
		}

		/// <summary>
		/// Uses the same helper as the upload with the roles swapped: this client is the source and
		/// a new DiskFileSystem is the destination. remoteSize receives the source length from the
		/// helper.
		/// </summary>
		public long ResumeDownloadFile(string remotePath, string localPath, out long remoteSize)
		{
			var info = (FileInfoBase)null;
			return FileSystem.ResumeCopyToSync(this, info, remotePath, new DiskFileSystem(), localPath, out remoteSize, null);
		}

		/// <summary>
		/// Shared by the Stream UploadFile overloads, which pass offset 0 and length -1 when the
		/// caller gives none. The stream-side offset given to CopyFromStreamSync is fixed at 0, and
		/// the destination info is left null.
		/// </summary>
		private long UploadFileInternal(string remotePath, Stream sourceStream, long remoteOffset, long length)
		{
			ValidateUploadParameters(remotePath, sourceStream, remoteOffset, length);
			var destinationInfo = (FileInfoBase)null;
			return FileSystem.CopyFromStreamSync(sourceStream, 0, this, destinationInfo, remotePath, remoteOffset, length, null);
		}

		/// <summary>
		/// Local-file upload: a new DiskFileSystem is the copy source and this client is the
		/// destination, with both offsets and the length passed through.
		/// </summary>
		private long UploadFileInternal(string remotePath, string localPath, long localOffset, long remoteOffset, long length)
		{
			ValidateUploadParameters(remotePath, localPath, remoteOffset, localOffset, length);
			FileSystem diskFileSystem = new DiskFileSystem();
			return diskFileSystem.CopyToSync(null, localPath, localOffset, this, null, remotePath, remoteOffset, length, null);
		}

		/// <summary>
		/// Download to a local path through the base copy, with this client as source and a new
		/// DiskFileSystem as destination.
		/// </summary>
		private long DownloadFileInternal(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			ValidateDownloadParameters(remotePath, localPath, remoteOffset, localOffset, length);
			var sourceInfo = (FileInfoBase)null;
			return base.CopyToSync(sourceInfo, remotePath, remoteOffset, new DiskFileSystem(), null, localPath, localOffset, length, null);
		}

		/// <summary>
		/// Download into a caller-owned stream through the stream overload of the base copy.
		/// </summary>
		private long DownloadFileInternal(string remotePath, Stream outputStream, long remoteOffset, long length)
		{
			ValidateDownloadParameters(remotePath, outputStream, remoteOffset, length);
			var sourceInfo = (FileInfoBase)null;
			return base.CopyToSync(sourceInfo, remotePath, outputStream, remoteOffset, length, null);
		}
		#endregion

		#region Transfer file methods
		/// <summary>
		/// These overloads only fill in defaults: offsets of 0 and a length of -1 where the
		/// overload takes none. UploadFileInternal takes remotePath first, so the arguments are
		/// reordered here.
		/// </summary>
		public long UploadFile(Stream sourceStream, string remotePath)
		{
			return UploadFileInternal(remotePath, sourceStream, 0, -1);
		}

		public long UploadFile(string localPath, string remotePath)
		{
			return UploadFileInternal(remotePath, localPath, 0, 0, -1);
		}

		public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
		{
			return UploadFileInternal(remotePath, sourceStream, remoteOffset, length);
		}

		public long UploadFile(Stream sourceStream, string remotePath, long remoteOffset)
		{
			return UploadFileInternal(remotePath, sourceStream, remoteOffset, -1);
		}

		public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
		{
			return UploadFileInternal(remotePath, localPath, localOffset, remoteOffset, length);
		}

		public long UploadFile(string localPath, string remotePath, long localOffset, long remoteOffset)
		{
			return UploadFileInternal(remotePath, localPath, localOffset, remoteOffset, -1);
		}

		public long DownloadFile(string remotePath, string localPath)
		{
			return DownloadFileInternal(remotePath, localPath, 0, 0, -1);
		}

		public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset)
		{
			return DownloadFileInternal(remotePath, localPath, remoteOffset, localOffset, -1);
		}

		public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			return DownloadFileInternal(remotePath, localPath, remoteOffset, localOffset, length);
		}

		public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset)
		{
			return DownloadFileInternal(remotePath, outputStream, remoteOffset, -1);
		}

		public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset, long length)
		{
			return DownloadFileInternal(remotePath, outputStream, remoteOffset, length);
		}

		public long DownloadFile(string remotePath, Stream outputStream)
		{
			return DownloadFileInternal(remotePath, outputStream, 0, -1);
		}

		#endregion


		#region Async Methods

		[Description("Occurs when an asynchronous ResumeUploadFileAsync operation completes."), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<long> ResumeUploadFileCompleted
		{
			add { cw += value; }
			remove { cw -= value; }
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnResumeUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<Int64> e)
		{
			// Copying the delegate to a local first means a handler removed on another thread
			// between the null check and the call cannot leave a null to invoke.
			var eventDelegate = this.cw;
			if (eventDelegate != null)
			{
				eventDelegate(sender, e);
			}
		}

		/// <summary>
		/// Overloads without a callback pass OnResumeUploadFileCompleted, so completion is reported
		/// through the ResumeUploadFileCompleted event.
		/// </summary>
		public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath, object userToken = null)
		{
			return ResumeUploadFileAsync(sourceStream, remotePath, OnResumeUploadFileCompleted, userToken);
		}

		public Task<long> ResumeUploadFileAsync(string localPath, string remotePath, object userToken = null)
		{
			return ResumeUploadFileAsync(localPath, remotePath, OnResumeUploadFileCompleted, userToken);
		}

		[Description("Occurs when an asynchronous ResumeDownloadFileAsync operation completes."), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<Int64> ResumeDownloadFileCompleted
		{
			add { cx += value; }
			remove { cx -= value; }
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnResumeDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<Int64> e)
		{
			// Same local-copy pattern as OnResumeUploadFileCompleted.
			var eventDelegate = this.cx;
			if (eventDelegate != null)
			{
				eventDelegate(sender, e);
			}
		}

		/// <summary>
		/// Passes OnResumeDownloadFileCompleted as the callback so the ResumeDownloadFileCompleted
		/// event fires; the paths are forwarded in the order received.
		/// </summary>
		public Task<long> ResumeDownloadFileAsync(string localPath, string remotePath, object userToken = null)
		{
			return ResumeDownloadFileAsync(localPath, remotePath, OnResumeDownloadFileCompleted, userToken);
		}

		#endregion


		#region Async Methods

		[Description("Occurs when an asynchronous UploadFileAsync operation completes."), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted
		{
			add { cy += value; }
			remove { cy -= value; }
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<Int64> e)
		{
			// Same local-copy pattern as the other completion raisers.
			var eventDelegate = this.cy;
			if (eventDelegate != null)
			{
				eventDelegate(sender, e);
			}
		}

		/// <summary>
		/// Forwards to the remotePath-first overload with offset 0 and length -1, matching the
		/// synchronous UploadFile(Stream, string).
		/// </summary>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			return UploadFileAsync(remotePath, sourceStream, 0, -1, callback, userState);
		}

		/// <summary>
		/// Uses OnUploadFileCompleted as the callback so the UploadFileCompleted event is raised.
		/// </summary>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, object userState = null)
		{
			return UploadFileAsync(sourceStream, remotePath, OnUploadFileCompleted, userState);
		}

		/// <summary>
		/// Local-path variant: both offsets 0 and length -1 before handing off to the
		/// remotePath-first overload.
		/// </summary>
		public Task<long> UploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			return UploadFileAsync(remotePath, localPath, 0, 0, -1, callback, userState);
		}

		#endregion
	}
}
