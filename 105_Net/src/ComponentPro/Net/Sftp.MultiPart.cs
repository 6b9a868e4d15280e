using System;
using System.IO;
using System.Threading;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	// The state of a multipart download that MultiPartDownload (Sftp.cs) fills and its part workers run on, written
	// from those callers: each part reads its range of the remote file through a download stream (on this client, or
	// on a clone with its own connection) into its own stream on the local file; the last part to end gives the result.
	public partial class Sftp
	{
		private sealed class MultiPartTransfer
		{
			public ManualResetEvent manualResetEvent;
			public Sftp owner;
			public bool useMultipleConnections;
			public string currentDirectory;
			public MultiPartDownloadCompletedEventHandler downloadCompleted;
			public MultiPartDownloadErrorEventHandler errorHandler;
			public FileSystemTransferStatistics statistics;
			public long fileLength;
			public long partLength;
			public MultiPartDownloadState[] downloadStates;
			public bool errorOccurred;
			public int errorCount;
			public MultiPartDownloadResult result;
			public int finished;
			public long bytesTransferred;
		}

		private sealed partial class MultiPartDownloadState
		{
			private readonly MultiPartTransfer transfer;
			private readonly int index;
			public long remoteOffset;
			public long partialLength;
			public Stream localStream;
			public Exception exception;

			public MultiPartDownloadState(MultiPartTransfer transfer, int index, string remotePath)
			{
				this.transfer = transfer;
				this.index = index;
				RemotePath = remotePath;
			}

			/// <summary>Downloads this part; a failure is kept in exception and offered to the error handler.</summary>
			public void Transfer()
			{
				Sftp client = transfer.owner;
				try
				{
					if (transfer.useMultipleConnections && index > 0)
					{
						client = (Sftp)transfer.owner.Clone();
						client.EnsureFileSystem(transfer.owner, transfer.owner.connectArgs, transfer.owner.authArgs);
						client.SetCurrentDirectorySync(transfer.currentDirectory, null);
					}
					using (Stream remote = client.GetDownloadStreamSync(RemotePath, SeekOrigin.Begin, remoteOffset, null))
					{
						byte[] buffer = new byte[32768];
						long left = partialLength;
						int read;
						while (left > 0 && (read = remote.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
						{
							localStream.Write(buffer, 0, read);
							left -= read;
							Interlocked.Add(ref transfer.bytesTransferred, read);
						}
					}
				}
				catch (Exception ex)
				{
					exception = ex;
					lock (transfer)
					{
						transfer.errorOccurred = true;
						transfer.errorCount++;
					}
					if (transfer.errorHandler != null)
						transfer.errorHandler(new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.CommunicationFail, ex, client, index));
				}
				finally
				{
					localStream.Close();
					if (client != transfer.owner)
						client.Dispose();
					if (Interlocked.Increment(ref transfer.finished) == transfer.downloadStates.Length)
					{
						Exception[] errors = null;
						if (transfer.errorOccurred)
						{
							errors = new Exception[transfer.downloadStates.Length];
							for (int i = 0; i < errors.Length; i++)
								errors[i] = transfer.downloadStates[i].exception;
						}
						transfer.result = new MultiPartDownloadResult(transfer.bytesTransferred, errors);
						if (transfer.downloadCompleted != null)
							transfer.downloadCompleted(transfer.result);
						transfer.manualResetEvent.Set();
					}
				}
			}
		}
	}
}
