using System;
using System.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Represents a file sender object that is used to send files in a file transfer.
	/// </summary>
	public class FileSender : IDisposable, ISeldaniaITransferReportSender, ISeldaniaIFileTransferProgressChangedNotifiable
	{
		/// <summary>
		/// After Finished, every call that changes state throws, so a sender cannot be reused.
		/// </summary>
		private enum SenderState
		{
			Ready,
			SendingFile,
			Finishing,
			Finished
		}

		private bool finishing;
		private long? fileLength;
		private string fileName;
		private volatile IDisposable seldaniaCurrentOperation;
		private readonly ISeldaniaIFileTransferProtocol seldaniaFileTransferProtocol;
		private SenderState state;
		private Stream source;
		private DateTime? lastWriteTime;
		private readonly FileTransfers seldaniaFileTransfers;
		private FileTransferState senderState;

		internal FileSender(FileTransfers client, IOutputChannel sender, ITransferInput receiver, IDisposable currentOperation)
		{
			seldaniaFileTransfers = client;
			seldaniaCurrentOperation = currentOperation;

			seldaniaFileTransferProtocol = new YmodemSender(client.SeldaniaIFileTransferChannel.SeldaniaTerminalPutBackMode,
			                               sender, receiver, this, SeldaniaTrace, client.BlockSize == FileTransferBlockSize.OneKilobyte, false);

			// Marks the channel as closed and forces escaped CR on sending while the sender is
			// open. SeldaniaInternalClose undoes both.
			client.SeldaniaIFileTransferChannel.IsClosed = true;
			client.TransReporter.ForceTelnetSendEscapeCr = true;
		}

		/// <summary>
		/// Closes the sender.
		/// </summary>
		public void Close()
		{
			SeldaniaInternalClose(true);
			GC.SuppressFinalize(this);
		}

		internal void SeldaniaInternalClose(bool disposing)
		{
			if (!disposing)
				return;

			IDisposable currentOperation;
			lock (seldaniaFileTransfers)
			{
				if (seldaniaCurrentOperation != null)
				{
					currentOperation = seldaniaCurrentOperation;
					seldaniaCurrentOperation = null;

					try
					{
						seldaniaFileTransferProtocol.Cancel();
					}
					catch (Exception ex)
					{
						seldaniaFileTransfers.Trace(TraceEventType.Error, "Error while closing sender: {0}", ex);
					}

					seldaniaFileTransfers.SeldaniaIFileTransferChannel.IsClosed = false;
					seldaniaFileTransfers.TransReporter.ForceTelnetSendEscapeCr = false;
					seldaniaFileTransfers.Trace(TraceEventType.Verbose, "Sender closed.");

					currentOperation.Dispose();
				}
			}
		}

		/// <summary>
		/// Runs when the state tracker is disposed. A completed send returns to Ready, and Finish
		/// ends in Finished.
		/// </summary>
		private void OnModifyStateCompleted()
		{
			lock (seldaniaFileTransfers)
			{
				switch (state)
				{
					case SenderState.SendingFile:
						state = SenderState.Ready;
						break;
					case SenderState.Finishing:
						state = SenderState.Finished;
						break;
					default:
						throw new InvalidOperationException("Invalid sender state.");
				}
			}
		}

		private void SeldaniaTrace(TraceEventType eventType, string message)
		{
			seldaniaFileTransfers.Trace(eventType, message);
		}

		/// <summary>
		/// Finishes the transfer operation, indicating there will be no further file transmission.
		/// </summary>
		public void Finish()
		{
			using(EnterModifyState(SenderState.Finishing))
			{
				// With this flag set, the next file request is closed instead of loaded, which
				// tells the remote end no more files follow.
				finishing = true;
				seldaniaFileTransfers.ResetTimeout();

				while (!IsFinished)
				{
					SendBlock();

					if (senderState == FileTransferState.Canceled)
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The file transfer was cancelled.");

					if (seldaniaCurrentOperation == null)
						throw new ObjectDisposedException(typeof(FileSender).Name);
				}
			}
		}

		/// <summary>
		/// Only Ready may enter a new state, so one Send or Finish runs at a time.
		/// </summary>
		private IDisposable EnterModifyState(SenderState newState)
		{
			lock (seldaniaFileTransfers)
			{
				switch (state)
				{
					case SenderState.SendingFile:
						throw new InvalidOperationException("The sender is currently sending a file.");
					case SenderState.Finishing:
						throw new InvalidOperationException("The sender is currently finishing the transfer.");
					case SenderState.Finished:
						throw new InvalidOperationException("The sender finished the transfer already.");
				}

				state = newState;

				return new FileTransfers.DisposableAction(OnModifyStateCompleted);
			}
		}

		void ISeldaniaITransferReportSender.OnFileSending(FileRequestEventArgs sendReport)
		{
			senderState = sendReport.State;
			if (sendReport.State == FileTransferState.Requested)
			{
				// A request that arrives while finishing is closed. It is also not reported as
				// progress below, because no file goes with it.
				if (finishing)
					sendReport.Finish();
				else
					sendReport.Next(source, fileName, fileLength, lastWriteTime);
			}

			seldaniaFileTransfers.Trace(TraceEventType.Verbose, "OnFileSending('{0}', '{1}', {2}B, {3}B)",
			                 EnumText.GetEventText(sendReport.State), sendReport.FileName,
			                 sendReport.FileBytes, sendReport.Length);

			if (!seldaniaFileTransfers.HasTransferProgressChanged)
				return;

			switch (sendReport.State)
			{
				case FileTransferState.Ready:
				case FileTransferState.Requested:
				case FileTransferState.Receiving:
				case FileTransferState.Completed:
					if(!(finishing && sendReport.State == FileTransferState.Requested))
						seldaniaFileTransfers.OnTransferProgressChanged(this,
							new FileTransferProgressChangedEventArgs(sendReport.State, sendReport.FileName,
							                                         sendReport.Length, sendReport.LastWriteTime, sendReport.FileBytes));
					break;
			}
		}

		private void SendBlock()
		{
			// Same status rule as the receiver: negative means the connection ended, zero leads to
			// negotiation, positive reports progress.
			int blockStatus = seldaniaFileTransferProtocol.Process(100);

			if (blockStatus < 0)
			{
				if (!IsFinished)
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Remote receiver closed the connection.");

				return;
			}
			if (blockStatus == 0)
				seldaniaFileTransfers.CheckTimeout();
			else
				seldaniaFileTransfers.ResetTimeout();
		}

		/// <summary>
		/// Sends a file with the specified path to a remote side.
		/// </summary>
		/// <param name="path">The path to the file to send.</param>
		public void Send(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path", "Path cannot be null.");
			if (path.Length == 0)
				throw new ArgumentException("Path cannot be empty.", "path");
			if (IsFinished)
				throw new InvalidOperationException("File transfer is already finished.");

			using (EnterModifyState(SenderState.SendingFile))
			using (FileStream source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// Only the file name part of the path is sent, with the stream length and the
				// local last write time.
				InternalSend(source, Path.GetFileName(path), source.Length, File.GetLastWriteTime(path));
			}
		}

		/// <summary>
		/// Sends the data from the specified stream to a remote side.
		/// </summary>
		/// <param name="source">The stream from which the data will be sent.</param>
		/// <param name="fileName">The file name which will be recorded on the remote side.</param>
		public void Send(Stream source, string fileName)
		{
			Send(source, fileName, null, null);
		}

		/// <summary>
		/// Sends the data from the specified stream to a remote side.
		/// </summary>
		/// <param name="source">The stream from which the data will be sent.</param>
		/// <param name="fileName">The file name which will be recorded on the remote side.</param>
		/// <param name="length">The total length of the stream which will be recorded on the remote side.</param>
		/// <param name="lastWriteTime">The last write time of the file which will be recorded on the remote side.</param>
		public void Send(Stream source, string fileName, long? length, DateTime? lastWriteTime)
		{
			if (source == null)
				throw new ArgumentNullException("source", "Stream cannot be null.");
			if (!source.CanRead)
				throw new ArgumentException("Stream is not readable.", "source");

			if (fileName == null)
				throw new ArgumentNullException("fileName", "String cannot be null.");
			if (fileName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "fileName");
			// Names must be shorter than 128 characters. The path overload does not check this.
			if (fileName.Length >= 128)
				throw new ArgumentException("File name is too long.", "fileName");

			if (IsFinished)
				throw new InvalidOperationException("File transfer is already finished.");

			using (EnterModifyState(SenderState.SendingFile))
			{
				InternalSend(source, fileName, length, lastWriteTime);
			}
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		private void InternalSend(Stream source, string fileName, long? length, DateTime? lastWriteTime)
		{
			try
			{
				this.source = source;
				this.fileName = fileName;
				fileLength = length;
				this.lastWriteTime = lastWriteTime;
				// Setting the state to Requested beforehand keeps the loop from stopping on a
				// Completed left from the previous file.
				senderState = FileTransferState.Requested;
				seldaniaFileTransfers.ResetTimeout();

				while (!IsFinished)
				{
					// A Completed state at the top of the loop means this file is done.
					if (senderState == FileTransferState.Completed)
						break;

					SendBlock();

					if (senderState == FileTransferState.Canceled)
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The file transfer was cancelled.");

					if (seldaniaCurrentOperation == null)
						throw new ObjectDisposedException(typeof(FileSender).Name);
				}
			}
			finally
			{
				// The source is cleared even on failure, so a later request cannot load a stream
				// the caller has disposed.
				this.source = null;
			}
		}

		/// <summary>
		/// Gets whether the file transfer is finished.
		/// </summary>
		public bool IsFinished
		{
			get { return seldaniaFileTransferProtocol.IsFinished; }
		}
	}
}
