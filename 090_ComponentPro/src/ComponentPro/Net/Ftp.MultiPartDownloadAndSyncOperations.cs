/*
 * Splits one remote file into byte ranges and downloads them on parallel threads, each task
 * writing into its own offset of the same local file. It also sets which errors count as a lost
 * connection (an event handler may decide, otherwise the exception type and FTP reply code do) and
 * uses that test to skip the transfer-confirm prompt for such errors. Most synchronous operations
 * repeat one pattern: with reconnectionMaxRetries at 0 the core method runs once; otherwise a
 * connection-level failure calls ConnectionFailed and the call is retried, while any other error
 * propagates.
 */
using ComponentPro.Diagnostics;
using ComponentPro.Globalization;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security;
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace ComponentPro.Net 
{
	public partial class Ftp
	{
		#region Transfer

		#region MultiPartDownload
		public MultiPartDownloadResult MultiPartDownload(string remotePath,
			string localPath, int parts,
			MultiPartDownloadErrorEventHandler errorHandler,
			MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			// Offsets of 0 and a length of -1 mean the whole remote file from its start, and true
			// waits for all parts to finish.
			return MultiPartDownload(remotePath, localPath, 0, 0, -1, parts, true,
				errorHandler, downloadCompletedEventHandler);
		}

		public MultiPartDownloadResult MultiPartDownload(string remotePath,
			string localPath, long remoteOffset, long localOffset,
			long length, int parts,
			MultiPartDownloadErrorEventHandler errorHandler,
			MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			return MultiPartDownload(remotePath, localPath, remoteOffset, localOffset, length,
				parts, true, errorHandler, downloadCompletedEventHandler);
		}

		public MultiPartDownloadResult MultiPartDownload(
			string remotePath, string localPath, long remoteOffset,
			long localOffset, long length, int parts,
			bool waitForCompletion, MultiPartDownloadErrorEventHandler errorHandler,
			MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			// At least one part is needed; zero would also divide by zero when the part length is
			// worked out.
			if (parts <= 0)
			{
				throw new ArgumentOutOfRangeException("parts");
			}
			CheckPath(remotePath, localPath, remoteOffset, localOffset, length);
			CheckDisposed();
			ManualResetEvent normalOperationMutex = new ManualResetEvent(false);
			UploadDownloadData udd = new UploadDownloadData();
			udd.normalOperationMutex = normalOperationMutex;
			udd.multipartDownload = this;
			// This and the file-length query go through the retrying Sync methods, so a dropped
			// connection can be re-established before any thread starts.
			udd.curPath = GetCurrentDirectorySync(null);
			udd.downloadCompletedEventHandler = downloadCompletedEventHandler;
			udd.errorHandler = errorHandler;
			udd.stat = FileSystemTransferStatistics.CreateTransferStatistics(
				null, this, null, remotePath, null, remoteOffset,
				DiskFileSystem.Default, null, localPath, null, localOffset, length);

			//calculate total file length
			udd.totalFileLength = GetFileLengthSync(remotePath, null) - remoteOffset;
			// -1 keeps the whole rest of the file. Example: a 5000-byte file from remote offset
			// 1000 leaves 4000 bytes; a length of 1500 cuts this to 1500, while a length of 6000
			// leaves 4000.
			if (length != -1 && length < udd.totalFileLength)
			{
				udd.totalFileLength = length;
			}
			// Integer division leaves the remainder out: 1000 bytes in 3 parts gives 333 per part.
			udd.partLength = udd.totalFileLength / parts;
			udd.tasks = new DownloadTask[parts];
			bool thdStarted = false;
			//perform multiple transfer threads
			for (int i = 0; i < parts; ++i)
			{
				Stream localFileStream = null;
				DownloadTask task = new DownloadTask(udd, i, remotePath);
				udd.tasks[i] = task;
				// Part i starts at remoteOffset + partLength * i, and its local stream opens at
				// the same relative position, localOffset + partLength * i.
				task.remoteOffset = remoteOffset + udd.partLength * i;
				bool failed = false;
				// The loop repeats only when the error handler sets Retry; every other path leaves
				// after one pass.
				while (true)
				{
					try
					{
						localFileStream = DiskFileSystem.Default.GetStreamForWriting(
							DiskFileSystem.Default.CreateFileInfo(localPath, true),
							localOffset + udd.partLength * i, null);
					}
					catch (Exception e)
					{
						if (localFileStream != null)
						{
							localFileStream.Close();
						}
						if (errorHandler != null)
						{
							MultiPartDownloadErrorEventArgs ev = 
								new MultiPartDownloadErrorEventArgs(
								MultiPartDownloadErrorType.LocalFile,
								e, this, i);
							errorHandler(ev);
							if (ev.Retry)
							{
								continue;
							}
						}
						// Without a handler, or without Retry, the part keeps its exception, the
						// whole download is marked canceled and counted, and no thread starts for
						// it.
						task.ex = e;
						udd.canceled = true;
						++udd.numCancel;
						failed = true;
					}
					break;
				}
				if (failed)
				{
					continue;
				}
				task.localStream = localFileStream;
				// The last part also takes the remainder: with 1000 bytes in 3 parts it gets 1000
				// - 666 = 334 bytes.
				if (i == parts - 1)
					task.partLength = udd.totalFileLength -
						udd.partLength * (parts - 1);
				else
					task.partLength = udd.partLength;
				Thread downloadThd = new Thread(new ThreadStart(task.DownloadThread));
				downloadThd.Start();
				//at least we successfully create one thread
				thdStarted = true;
			}
			// If even one thread started, the result comes from the tasks: the call blocks on
			// normalOperationMutex and returns udd.downloadResult when waiting, and returns null
			// when not.
			if (thdStarted)
			{
				if (waitForCompletion)
				{
					normalOperationMutex.WaitOne();
					return udd.downloadResult;
				}
				return null;
			}
			else
			{
				// No thread started, so every part failed to open its local stream and each task
				// holds its own exception; the result reports 0 together with these exceptions,
				// and the completion handler is called here on the caller's thread.
				Exception[] exs = new Exception[parts];
				for (int i = 0; i < parts; ++i)
				{
					DownloadTask tsk = udd.tasks[i];
					exs[i] = tsk.ex;
				}
				MultiPartDownloadResult result = new MultiPartDownloadResult(0, exs);
				if (downloadCompletedEventHandler != null)
				{
					downloadCompletedEventHandler(result);
				}
				return result;
			}
		}
		#endregion

		#region HandleTransferConfirmEvent
		protected internal override void OnTransferConfirm(TransferConfirmEventArgs e)
		{
			// An exception judged to be a lost connection skips the base confirmation, so the
			// confirm step is not raised for it; every other case goes to the base class.
			if (e.Exception != null && IsFatalError(e.Exception, e.AsyncOp))
			{
				return;
			}
			base.OnTransferConfirm(e);
		}
		#endregion
		#endregion

		#region Reconnect

		#region Add Event
		public event EventHandler<ReconnectionErrorCheckingEventArgs>
			ReconnectionErrorChecking;

		public event EventHandler<ReconnectingEventArgs>
			Reconnecting;

		public event EventHandler<ReconnectedEventArgs>
			Reconnected;
		#endregion

		private bool IsFatalError(Exception ex, AsyncOperation asyncOp)
		{
			// The ReconnectionErrorChecking event runs on every call, so a handler can force the
			// answer for any exception.
			ReconnectionErrorCheckingEventArgs ev = new ReconnectionErrorCheckingEventArgs(
				asyncOp, ex);
			OnReconnectionErrorChecking(ev);
			// Only an explicit True or False ends the check here; any other value falls through to
			// the built-in rules.
			switch (ev.ReconnectionRequired)
			{
				case OptionValue.False:
					return false;
				case OptionValue.True:
					return true;
			}
			Exception e = ex;
			// The rules look at the innermost exception, so a socket error wrapped in other
			// exceptions still counts.
			while (e.InnerException != null)
			{
				e = e.InnerException;
			}
			if (e is SocketException || e is InvalidOperationException ||
				e is TlsException)
			{
				return true;
			}
			FtpException fe;
			if ((fe = e as FtpException) != null)
			{
				// Besides timeouts and closed connections, the FTP reply codes 421 (service
				// closing the control connection), 425 (cannot open data connection) and 426
				// (connection closed, transfer aborted) are treated as connection loss.
				if (fe.Status == FtpExceptionStatus.Timeout ||
					fe.Status == FtpExceptionStatus.ConnectionClosed ||
					(fe.Response != null &&
					(fe.Response.Code == 421 ||
					fe.Response.Code == 425 ||
					fe.Response.Code == 426)))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsFatalError(Exception ex)
		{
			return IsFatalError(ex, null);
		}
		public bool EncounteredFatalError
		{
			get
			{
				// Returns the lastOperationFailed flag, which is not set in this part of the
				// class.
				return lastOperationFailed;
			}
		}

		protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			// With retries set to 0 the core method runs once and any exception reaches the caller
			// unchanged.
			if (this.reconnectionMaxRetries == 0)
			{
				return CreateDirectoryCore(path, item, asyncOp);
			}
			// The loop has no counter of its own; it ends only by returning or by an exception,
			// either a non-fatal one from the core call or one thrown by ConnectionFailed.
			while (true)
			{
				try
				{
					return CreateDirectoryCore(path, item, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
			}
		}
		
		protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				SetCurrentDirectoryCore(path, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					SetCurrentDirectoryCore(path, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
				break;
			}
		}
		
		protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				return FileExistsCore(filePath, asyncOp);
			}
			while (true)
			{
				try
				{
					return FileExistsCore(filePath, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
			}
		}

		protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				return DirectoryExistsCore(path, asyncOp);
			}
			while (true)
			{
				try
				{
					return DirectoryExistsCore(path, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
			}
		}
		
		protected internal override void DeleteFileSync(string path, ProgressFileItem item,AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				DeleteFileCore(path, item, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					DeleteFileCore(path, item, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						// After reconnecting, the delete is retried only if the file still exists;
						// if it is gone, the first attempt is taken to have worked and the method
						// returns without an error.
						if (FileExistsCore(path, asyncOp))
						{
							continue;
						}
					}
					else
					{
						throw;
					}
				}
				break;
			}
		}

		protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				DeleteDirectoryCore(path, item, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					DeleteDirectoryCore(path, item, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						// As with files, a directory that no longer exists after reconnecting
						// counts as deleted and the loop ends.
						if (DirectoryExistsCore(path, asyncOp))
						{
							continue;
						}
					}
					else
					{
						throw;
					}
				}
				break;
			}
		}

		protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				return GetItemInfoCore(path, parts, asyncOp);
			}
			while (true)
			{
				try
				{
					return GetItemInfoCore(path, parts, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
			}
		}

		protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				return GetLastWriteTimeCore(path, asyncOp);
			}
			while (true)
			{
				try
				{
					return GetLastWriteTimeCore(path, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
			}
		}

		protected internal override void SetLastWriteTimeSync(string path, DateTime time, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				SetLastWriteTimeCore(path, time, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					SetLastWriteTimeCore(path, time, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
				break;
			}
		}
		
		protected internal override long GetFileLengthSync(string path, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				return GetFileLengthCore(path, asyncOp);
			}
			while (true)
			{
				try
				{
					return GetFileLengthCore(path, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
			}
		}

		protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				return ListDirectoryCore(path, basePath, searchCondition, flags, asyncOp);
			}
			while (true)
			{
				try
				{
					return ListDirectoryCore(path, basePath, searchCondition, flags, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
			}
		}
		
		protected internal override void RenameSync(string path, string newPath,
			ProgressFileItem item, AsyncOperation asyncOp)
		{
			if (this.reconnectionMaxRetries == 0)
			{
				RenameCore(path, newPath, item, asyncOp);
				return;
			}
			while (true)
			{
				try
				{
					RenameCore(path, newPath, item, asyncOp);
				}
				catch (Exception e)
				{
					if (IsFatalError(e, asyncOp))
					{
						ConnectionFailed(e, asyncOp);
						continue;
					}
					throw;
				}
				break;
			}
		}
		#endregion
	}
}
