/*
 * Receives files from a remote sender through a YmodemReceiver protocol object that callers drive
 * step by step. Callers alternate ReadNext, which pumps the protocol until a new file header is
 * reported, with one of the Receive overloads, which pumps it until that file is reported
 * completed while the protocol writes into the given stream. The state field, read and changed
 * under a lock on the shared FileTransfers object, enforces this order: EnterModifyState checks
 * and advances the phase, and the object it returns moves to the next phase when disposed. The
 * protocol calls back into TransferReceived, which records the reported state and file details and
 * either defers the request or hands over the current destination stream.
 */
using System;
using System.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Represents a file receiver object that is used to receive files in a file transfer.
	/// </summary>
	public class FileReceiver : IDisposable, ISeldaniaITransferReportReceiver, ISeldaniaIFileTransferProgressChangedNotifiable
	{
		/// <summary>
		/// Caller-side phase, which cycles ReceiveFinished, ReadingHeader, HeaderRead, Receiving
		/// and back to ReceiveFinished; separate from receiverState, which holds what the protocol
		/// last reported.
		/// </summary>
		private enum ReceiverState
		{
			ReadingHeader = 1,
			HeaderRead = 2,
			Receiving = 3,
			ReceiveFinished = 4
		}

		/// <summary>
		/// True while ReadNext pumps, so TransferReceived defers the Requested report instead of
		/// accepting a stream; false while Receive pumps.
		/// </summary>
		private bool seldaniaReceiveNextBlock;
		private string fileName;
		private readonly FileTransfers seldaniaFileTransfers;
		private DateTime? lastWriteTime;
		private long? length;
		/// <summary>
		/// Non-null while the receiver is open; the pump loops check it after each block, so a
		/// Close from another thread makes them throw ObjectDisposedException.
		/// </summary>
		private volatile IDisposable seldaniaCurrentOperation;
		private readonly ISeldaniaIFileTransferProtocol seldaniaFileTransferProtocol;
		private ReceiverState state;
		private Stream destination;
		private FileTransferState receiverState;

		internal FileReceiver(FileTransfers server, IOutputChannel sender,
			ITransferInput receiver, IDisposable currentOperation)
		{
			seldaniaFileTransfers = server;
			seldaniaCurrentOperation = currentOperation;

			seldaniaFileTransferProtocol = new YmodemReceiver(server.TransReporter.SeldaniaTerminalPutBackMode,
				sender, receiver, this, SeldaniaTrace, server.EnableStreaming, true);

			// Starting at Completed and ReceiveFinished makes ReadNext the only valid first call
			// and lets its completed-file check pass.
			receiverState = FileTransferState.Completed;
			state = ReceiverState.ReceiveFinished;
		}

		/// <summary>
		/// Disposal callback from EnterModifyState; it runs even when the wrapped call throws, so a
		/// failed Receive still ends in ReceiveFinished.
		/// </summary>
		private void OnCreatingBlockOnUploadingCompleted()
		{
			lock(seldaniaFileTransfers)
			{
				switch (state)
				{
					case ReceiverState.ReadingHeader: state = ReceiverState.HeaderRead;
						break;
					case ReceiverState.Receiving: state = ReceiverState.ReceiveFinished;
						break;
					default: throw new InvalidOperationException("Invalid receiver state.");
				}
			}
		}

		/// <summary>
		/// Only the disposing path does work; clearing the field under the lock makes a second
		/// Close do nothing, and a failing Cancel is traced so the operation is still disposed.
		/// </summary>
		internal void SeldaniaInternalClose(bool disposing)
		{
			if (!disposing)
				return;

			IDisposable localOp;

			lock (seldaniaFileTransfers)
			{
				if (seldaniaCurrentOperation != null)
				{
					localOp = seldaniaCurrentOperation;
					seldaniaCurrentOperation = null;

					try
					{
						seldaniaFileTransferProtocol.Cancel();
					}
					catch (Exception ex)
					{
						seldaniaFileTransfers.Trace(TraceEventType.Error, "Error while closing receiver: {0}", ex);
					}

					seldaniaFileTransfers.Trace(TraceEventType.Verbose, "Receiver closed.");

					localOp.Dispose();
				}
			}
		}

		/// <summary>
		/// Receive is valid only after the protocol has reported the next file as Requested, which
		/// ReadNext waits for.
		/// </summary>
		private void SeldaniaCheckCanReceive()
		{
			if (IsFinished)
				throw new InvalidOperationException("File transfer is already finished.");

			if (receiverState != FileTransferState.Requested)
				throw new InvalidOperationException("Method called in an invalid state. Call ReadNext() method first.");
		}

		/// <summary>
		/// Closes the receiver.
		/// </summary>
		public void Close()
		{
			SeldaniaInternalClose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Example: at ReceiveFinished, ReadNext moves to ReadingHeader but Receive throws; at
		/// HeaderRead, only Receive is allowed and moves to Receiving; while reading or receiving,
		/// every call throws.
		/// </summary>
		private IDisposable EnterModifyState(ReceiverState newState)
		{
			lock (seldaniaFileTransfers)
			{
				switch (state)
				{
					case ReceiverState.ReadingHeader:
						throw new InvalidOperationException("The receiver is currently reading next file header.");
					case ReceiverState.HeaderRead:
						if (newState != ReceiverState.Receiving)
							throw new InvalidOperationException("Method called in an invalid state. Call Receive() method first.");

						state = ReceiverState.Receiving;
						break;
					case ReceiverState.Receiving:
						throw new InvalidOperationException("The receiver is currently receiving a file.");
					case ReceiverState.ReceiveFinished:
						if (newState !=  ReceiverState.ReadingHeader)
							throw new InvalidOperationException("Method called in an invalid state. Call ReadNext() method first.");

						state = ReceiverState.ReadingHeader;
						break;
				}

				return new FileTransfers.DisposableAction(OnCreatingBlockOnUploadingCompleted);
			}
		}

		private void SeldaniaTrace(TraceEventType eventType, string message)
		{
			seldaniaFileTransfers.Trace(eventType, message);
		}

		/// <summary>
		/// Runs one protocol step with an argument of 100. A negative result means the remote end
		/// closed, an error unless the protocol has finished; zero means no progress and checks the
		/// timeout; positive resets it.
		/// </summary>
		private void ReceiveBlock()
		{
			int blockStatus = seldaniaFileTransferProtocol.Process(100);

			if (blockStatus < 0)
			{
				if (!IsFinished)
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Remote sender closed the connection.");

				return;
			}

			if (blockStatus == 0)
				seldaniaFileTransfers.CheckTimeout();
			else
				seldaniaFileTransfers.ResetTimeout();
		}

		private void ReceiveNext(Stream target)
		{
			try
			{
				// Published for TransferReceived, which passes it to AcceptOutputStream; cleared
				// in finally so a later report cannot hand out a stream the caller has closed.
				destination = target;
				seldaniaReceiveNextBlock = false;
				seldaniaFileTransfers.ResetTimeout();

				// Ends when the protocol reports the file Completed or the whole transfer
				// finished.
				while(!IsFinished && receiverState != FileTransferState.Completed)
				{
					ReceiveBlock();

					if(receiverState == FileTransferState.Canceled)
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The file transfer was canceled.");

					if(seldaniaCurrentOperation == null)
						throw new ObjectDisposedException(typeof(FileReceiver).Name);
				}
			}
			finally
			{
				destination = null;
			}
		}

		/// <summary>
		/// Receives the next block of a remote file to this instance.
		/// </summary>
		/// <returns>true if a new file is received; false if the file transfer is completed.</returns>
		public bool ReadNext()
		{
			// Returning here, before EnterModifyState, avoids its state checks once the transfer
			// has ended.
			if (IsFinished)
				return false;

			using (EnterModifyState(ReceiverState.ReadingHeader))
			{
				if (IsFinished)
					return false;

				// The previous file must have been reported Completed; after a Receive that failed
				// partway it was not, so ReadNext throws.
				if (receiverState != FileTransferState.Completed)
					throw new InvalidOperationException("Method called in an invalid state. Call Receive() method first.");

				// Makes TransferReceived mark the Requested report as waiting, so the file is
				// accepted later by Receive rather than now.
				seldaniaReceiveNextBlock = true;
				seldaniaFileTransfers.ResetTimeout();
				while (!IsFinished && receiverState != FileTransferState.Requested)
				{
					ReceiveBlock();

					if (receiverState == FileTransferState.Canceled)
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The file transfer was cancelled.");

					if (seldaniaCurrentOperation == null)
						throw new ObjectDisposedException(typeof(FileReceiver).Name);
				}

				// True means FileName, Length and LastWriteTime now describe the next file.
				return !IsFinished;
			}
		}

		void ISeldaniaITransferReportReceiver.TransferReceived(FileReceiveReport receiveReport)
		{
			// Every report overwrites receiverState, which the pump loops test for Requested,
			// Completed and Canceled.
			receiverState = receiveReport.State;

			if (receiveReport.State == FileTransferState.Requested)
			{
				FileName = receiveReport.FileName;
				Length = receiveReport.Length;
				LastWriteTime = receiveReport.LastWriteTime;

				if (seldaniaReceiveNextBlock)
					receiveReport.WaitForExecution = true;
				else
					receiveReport.AcceptOutputStream(destination);
			}
			seldaniaFileTransfers.Trace(TraceEventType.Verbose, "OnFileReceiving('{0}', '{1}', {2}B, {3}B)",
			                        EnumText.GetEventText(receiveReport.State), receiveReport.FileName,
			                        receiveReport.FileBytes, receiveReport.Length);

			// Progress events are built only when HasTransferProgressChanged reports a listener.
			if (!seldaniaFileTransfers.HasTransferProgressChanged)
				return;

			switch (receiveReport.State)
			{
				case FileTransferState.Ready:
				case FileTransferState.Requested:
				case FileTransferState.Receiving:
				case FileTransferState.Completed:
					// A Requested report deferred during ReadNext raises no progress event here.
					if (!receiveReport.WaitForExecution)
						seldaniaFileTransfers.OnTransferProgressChanged(this,
						                                                new FileTransferProgressChangedEventArgs(receiveReport.State, receiveReport.FileName,
						                                                                                         receiveReport.Length, receiveReport.LastWriteTime, receiveReport.FileBytes));
					break;
			}
		}

		/// <summary>
		/// Receives a remote file to a file with the specified path.
		/// </summary>
		/// <param name="path">The location to write the file.</param>
		public void Receive(string path)
		{
			// FileMode.Create below replaces an existing file at this path.
			if (path == null)
				throw new ArgumentNullException("path", "Path cannot be null.");

			if (path.Length == 0)
				throw new ArgumentException("Path cannot be empty.", "path");

			if (IsFinished)
				throw new InvalidOperationException("File transfer is already finished.");

			using (EnterModifyState(ReceiverState.Receiving))
			{
				// The protocol state is checked after the phase is entered, so a failed check
				// still returns the phase to ReceiveFinished.
				SeldaniaCheckCanReceive();

				// The file is closed before the phase token is disposed, since the inner using
				// block ends first.
				using (FileStream destination = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					ReceiveNext(destination);
				}
			}
		}

		/// <summary>
		/// Receives a remote file to the specified stream.
		/// </summary>
		/// <param name="target">The stream which the data will be received to.</param>
		public void Receive(Stream target)
		{
			if (target == null)
				throw new ArgumentNullException("target", "Stream cannot be null.");

			if (!target.CanWrite)
				throw new ArgumentException("Stream is not writable.", "target");

			if (IsFinished)
				throw new InvalidOperationException("File transfer is already finished.");

			using (EnterModifyState(ReceiverState.Receiving))
			{
				SeldaniaCheckCanReceive();

				ReceiveNext(target);
			}
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		/// <summary>
		/// Gets the file name of the file being received.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
			private set { fileName = value; }
		}

		/// <summary>
		/// Gets whether the file transfer is finished.
		/// </summary>
		public bool IsFinished
		{
			// Finished status comes only from the protocol, so it turns true once the sender ends
			// the batch.
			get { return seldaniaFileTransferProtocol.IsFinished; }
		}

		/// <summary>
		/// Gets the write time of the file being received.
		/// </summary>
		public DateTime? LastWriteTime
		{
			get { return lastWriteTime; }
			private set { lastWriteTime = value; }
		}

		/// <summary>
		/// Gets the length in bytes of the file being received.
		/// </summary>
		public long? Length
		{
			get { return length; }
			private set { length = value; }
		}
	}
}
