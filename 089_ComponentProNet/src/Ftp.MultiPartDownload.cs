/*
 * Downloads one remote file as several byte ranges in parallel, with one worker per part. Worker 0
 * reuses the shared client, and every other worker clones it and connects on its own. Each worker
 * reads its range from _offset for _length bytes into its own output stream. Read, write and
 * connect failures go to an optional error handler that can ask for a retry. A shared Aborted flag
 * stops all workers after a final failure. The last worker to finish builds the result and signals
 * completion.
 */
namespace ComponentPro.Net {
	/// <summary>Implements the File Transfer Protocol (FTP).
	/// </summary>
	public partial class Ftp: ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, global::System.IDisposable, ComponentPro.Diagnostics.ITraceSource {
		/// <summary>
		/// A file-operation step that sets permissions on one item, passing fixed state, reason and
		/// status codes to the base and keeping the path as TargetPath.
		/// </summary>
		private sealed class SetPermissionsOperation : global::FileOperationStep {
			private const global::ComponentPro.IO.TransferConfirmNextActions NoNextActions = 0;
			private const global::ComponentPro.IO.TransferState PermissionsStartState = (global::ComponentPro.IO.TransferState)9;
			private const global::ComponentPro.IO.TransferState PermissionsEndState = (global::ComponentPro.IO.TransferState)69;
			private const global::ComponentPro.IO.TransferState PermissionsErrorState = (global::ComponentPro.IO.TransferState)98;
			private const global::ComponentPro.IO.TransferConfirmReason PermissionsConfirmReason = (global::ComponentPro.IO.TransferConfirmReason)14;
			private const global::ComponentPro.IO.FileSystemExceptionStatus PermissionsFailureStatus = (global::ComponentPro.IO.FileSystemExceptionStatus)11;

			public override string GetErrorMessage() {
				// For an item named a.txt this gives "Unable to set file permissions file or
				// directory 'a.txt'."
				return string.Format("Unable to {0} file or directory '{1}'.", "set file permissions", base.ItemName);
			}

			public SetPermissionsOperation(string path, bool notify, global::System.ComponentModel.AsyncOperation asyncOperation, global::ComponentPro.IO.FileSystem fileSystem, global::ComponentPro.IO.ProgressFileItem item) : base(null, null, true, notify, asyncOperation, fileSystem, item, NoNextActions, PermissionsStartState, PermissionsEndState, PermissionsErrorState, PermissionsConfirmReason, PermissionsFailureStatus) {
				TargetPath = path;
			}
		}

		private sealed partial class MultiPartDownloadWorker {
			private const global::ComponentPro.IO.TransferState TransferringState = (global::ComponentPro.IO.TransferState)40;
			private const global::ComponentPro.IO.TransferState AllPartsDoneState = (global::ComponentPro.IO.TransferState)61;

			public void Run() {
				// True only for a cloned connection, which this worker must disconnect; worker 0
				// borrows the shared client and leaves it open.
				bool ownsClient = false;
				bool connected = true;
				// _transferred is both the progress count and the resume point inside the part, so
				// it must start at zero.
				_transferred = 0L;
				global::System.IO.Stream input = null;
				if (_threadId == 0) {
					_client = _state.Client;
				} else {
					ownsClient = ConnectClone();
					connected = ownsClient;
				}
				if (connected) {
					Transfer(ref input);
				}
				if (input != null) {
					try {
						input.Close();
					} catch {
					}
				}
				// Disconnect and close errors are kept only when no earlier error exists, so the
				// first failure is the one reported.
				if (ownsClient) {
					try {
						_client.Disconnect();
					} catch (global::System.Exception disconnectError) {
						if (_error == null) {
							_error = disconnectError;
						}
					}
				}
				try {
					_output.Close();
				} catch (global::System.Exception closeError) {
					if (_error == null) {
						_error = closeError;
					}
				}
				// Under the lock, increment and check happen together, so only the worker whose
				// increment reaches Workers.Length calls CompleteDownload; Completed blocks a
				// second call.
				lock (_state) {
					global::System.Threading.Interlocked.Increment(ref _state.FinishedCount);
					if (_state.FinishedCount == _state.Workers.Length && !_state.Completed) {
						CompleteDownload();
					}
				}
			}

			/// <summary>
			/// Loops until the clone connects or the handler declines a retry; a decline sets
			/// Aborted so the other workers leave their read loops.
			/// </summary>
			private bool ConnectClone() {
				while (true) {
					try {
						_client = (global::ComponentPro.Net.Ftp)_state.Client.Clone();
						_client.EnsureFileSystem(_state.Client, _state.Client._fileSystemState, _state.Client._fileSystemOptions);
						try {
							// A failed directory change is ignored, and the clone keeps its own
							// current directory.
							_client.SetCurrentDirectorySync(_state.WorkingDirectory, null);
						} catch {
						}
						_client.ThreadId = _threadId;
						return true;
					} catch (global::System.Exception connectError) {
						if (RetryAfter(global::ComponentPro.Net.MultiPartDownloadErrorType.Connect, connectError)) {
							continue;
						}
						_state.Aborted = true;
						_error = connectError;
						return false;
					}
				}
			}

			private void Transfer(ref global::System.IO.Stream input) {
				int bufferSize = _client.DownloadBufferSize;
				byte[] buffer = new byte[bufferSize];
				bool reopen = true;
				while (reopen) {
					reopen = false;
					if (input != null) {
						try {
							input.Close();
						} catch {
						}
						input = null;
					}
					try {
						// Opens at _offset + _transferred, so a reopen after a retry skips bytes
						// already written; with offset 1000 and 300 bytes done, it reopens at
						// 1300.
						input = _client.OpenReadStream(_remotePath, global::System.IO.SeekOrigin.Begin, _offset + _transferred, null);
					} catch (global::System.Exception openError) {
						if (RetryAfter(global::ComponentPro.Net.MultiPartDownloadErrorType.Read, openError)) {
							reopen = true;
							continue;
						}
						_error = openError;
						_state.Aborted = true;
						return;
					}
					// Aborted is shared, so a final failure in any worker stops this loop on its
					// next pass.
					while (!_state.Aborted) {
						// Never reads past the part end: with length 1000, 900 done and a
						// 4096-byte buffer, count is 100.
						int count = _transferred + bufferSize > _length ? (int)(_length - _transferred) : bufferSize;
						int read;
						try {
							read = input.Read(buffer, 0, count);
						} catch (global::System.Exception readError) {
							if (RetryAfter(global::ComponentPro.Net.MultiPartDownloadErrorType.Read, readError)) {
								reopen = true;
								break;
							}
							_error = readError;
							_state.Aborted = true;
							return;
						}
						// A read of zero means the server ended the stream early. The part ends
						// with an error, which aborts the download.
						if (read == 0) {
							if (_transferred < _length) {
								_error = new global::System.IO.EndOfStreamException("The data stream ended before the whole part was read.");
								_state.Aborted = true;
							}
							return;
						}
						// WriteChunk has already set _error and Aborted when it returns false.
						if (!WriteChunk(buffer, read)) {
							return;
						}
						_transferred += read;
						// TotalTransferred is shared by all workers, so it is added atomically.
						global::System.Threading.Interlocked.Add(ref _state.TotalTransferred, (long)read);
						// The shared tick limits progress events to about one per ProgressInterval
						// milliseconds, and each event carries the bytes since the last report.
						if ((global::System.Environment.TickCount - _state.LastProgressTick) >= _client.ProgressInterval) {
							_state.LastProgressTick = global::System.Environment.TickCount;
							global::ComponentPro.IO.FileSystemProgressEventArgs progress = new global::ComponentPro.IO.FileSystemProgressEventArgs(null, TransferringState, _state.TotalTransferred, _state.TotalTransferred - _state.LastReported, _state.ProgressItem);
							_state.ProgressItem.TransferStatistics.TotalBytesTransferred = _state.TotalTransferred;
							global::ComponentPro.IO.FileSystemProgressEventArgs.RaiseEvent(progress);
							_state.LastReported = _state.TotalTransferred;
						}
						if (_transferred >= _length) {
							return;
						}
					}
				}
			}

			private bool WriteChunk(byte[] buffer, int count) {
				// The saved position lets a retried write put the same bytes in the same place; if
				// it cannot be restored, the failure becomes final.
				long position = _output.Position;
				while (true) {
					try {
						_output.Write(buffer, 0, count);
						return true;
					} catch (global::System.Exception writeError) {
						if (RetryAfter(global::ComponentPro.Net.MultiPartDownloadErrorType.Write, writeError)) {
							bool restored = false;
							try {
								_output.Position = position;
								restored = true;
							} catch (global::System.Exception) {
							}
							if (restored) {
								continue;
							}
						}
						_error = writeError;
						_state.Aborted = true;
						return false;
					}
				}
			}

			/// <summary>
			/// Without a handler, every error is final; otherwise the handler gets the error type,
			/// exception, client and thread id, and sets Retry.
			/// </summary>
			private bool RetryAfter(global::ComponentPro.Net.MultiPartDownloadErrorType type, global::System.Exception error) {
				if (_state.ErrorHandler == null) {
					return false;
				}
				global::ComponentPro.Net.MultiPartDownloadErrorEventArgs args = new global::ComponentPro.Net.MultiPartDownloadErrorEventArgs(type, error, _client, _threadId);
				_state.ErrorHandler(args);
				return args.Retry;
			}

			private void CompleteDownload() {
				global::ComponentPro.IO.FileSystemProgressEventArgs done = new global::ComponentPro.IO.FileSystemProgressEventArgs(null, AllPartsDoneState, _state.TotalTransferred, 0L, _state.ProgressItem);
				global::ComponentPro.IO.FileSystemProgressEventArgs.RaiseEvent(done);
				// Errors are stored at each worker's index, and the array goes into the result
				// only when something failed; otherwise the result gets null.
				global::System.Exception[] errors = new global::System.Exception[_state.Workers.Length];
				long total = 0L;
				bool failed = _state.Aborted;
				for (int i = 0; i < _state.Workers.Length; i++) {
					global::ComponentPro.Net.Ftp.MultiPartDownloadWorker worker = _state.Workers[i];
					if (worker._error != null) {
						errors[i] = worker._error;
						failed = true;
					}
					total += worker._transferred;
				}
				global::ComponentPro.Net.MultiPartDownloadResult result = new global::ComponentPro.Net.MultiPartDownloadResult(total, failed ? errors : null);
				_state.Result = result;
				if (_state.CompletedHandler != null) {
					_state.CompletedHandler(result);
				}
				// Completed and the event are set after Result and the handler, so waiters find
				// the result ready.
				_state.Completed = true;
				_state.CompletedEvent.Set();
			}
		}
	}
}
