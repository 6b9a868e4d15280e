/*
 * Part of the FTP client that drives the control connection: it sends commands, moves the
 * connection state machine, and sets TYPE, MODE, PBSZ/PROT, SSCN and SITE. It also decodes
 * base64-protected replies into an MD5 hash and sets a remote file's modification time through
 * MFMT or MDTM, checking the result with MLST. Each command goes through SendCommand, which moves
 * the state to Sending and then Receiving, and is followed by a ReceiveResponse call. Fields such
 * as _transferMode, _securityLevel and _secureChannel record what the server last accepted, so
 * repeated requests send nothing. A nested worker downloads one byte range of a file on its own
 * connection, and the last part to finish builds the shared result.
 */
namespace ComponentPro.Net
{
	using System;
	using System.IO;
	using System.Net.Sockets;
	using System.Threading;
	using ComponentPro;
	using ComponentPro.Diagnostics;
	using ComponentPro.IO;

	public partial class Ftp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ITraceSource
	{
		internal FtpProxy ActiveProxy
		{
			get { return _activeProxy; }
		}

		internal bool IsReady
		{
			// True only in the Ready state; states such as Received or Receiving count as not
			// ready.
			get { return _state == RemoteFileSystemState.Ready; }
		}

		internal int ServerVersion
		{
			get { return _serverVersion; }
		}

		private bool UseMlst
		{
			get
			{
				// MLST is used when the feature is both supported and enabled, except on Gene6
				// servers below version 302; for example, a Gene6 server reporting 301 gives
				// false.
				return (_serverType != FtpServerType.Gene6 || _serverType == FtpServerType.Gene6 && _serverVersion >= 302) &&
					(_supportedFeatures & EnabledFeatures & FtpFeatures.Mlst) != 0;
			}
		}

		internal void CalculateServerFileTime(string fileName, DateTime appFileTime, AsyncOperation asyncOp)
		{
			EnsureNotDisposed();
			const string format = "yyyyMMddHHmmss";
			try
			{
				InitiateReceive();
				// Drops the sub-second part because the timestamp format has one-second
				// resolution, so 12:00:05.750 becomes 12:00:05.
				appFileTime = new DateTime(appFileTime.Year, appFileTime.Month, appFileTime.Day, appFileTime.Hour, appFileTime.Minute, appFileTime.Second, appFileTime.Kind);
				// With time-zone-aware MDTM support, one MFMT carrying the UTC time is sent and
				// nothing is corrected afterwards.
				if ((_supportedFeatures & EnabledFeatures & FtpFeatures.MdtmTimeZone) != 0)
				{
					// Convert to UTC.
					SendCommand("MFMT " + appFileTime.ToUniversalTime().ToString(format) + " " + fileName, asyncOp);
					ReceiveResponse(2, asyncOp);
				}
				else
				{
					// Queries the file's current time first and requires a 2xx reply before the
					// time is changed.
					SendCommand("MDTM " + fileName, asyncOp);
					FtpResponse response = ReceiveResponse(2, asyncOp);

					// Check Raw Response not null
					Utils.AssertNonNull(response.RawResponse);

					// Uses the two-argument MDTM form with the local time; the reply group is
					// checked here, so any non-2xx reply becomes a 'not supported' exception.
					SendCommand("MDTM " + appFileTime.ToString(format) + " " + fileName, asyncOp);
					response = ReceiveResponse(0, asyncOp);
					if (response.Group != 2)
						throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);

					// If server supports the MLST command, synchronizes local
					// time with server time, and calculates server time properly.
					if (UseMlst && !_ftpEventParams.ForceMdtm)
					{
						SendCommand("MLST " + PathName(fileName), asyncOp);
						response = ReceiveResponse(2, asyncOp);
						DateTime serverTime = GetServerTimeFromResponse(response);
						// If the server stored the time shifted by an offset, adding the
						// difference cancels it. Example: 10:00:00 was sent and MLST reports
						// 07:00:00, so the difference is +3h and 13:00:00 is sent, which the
						// server then shows as 10:00:00. A difference of exactly one minute is not
						// corrected.
						TimeSpan timeDifference = appFileTime - serverTime;
						// Synched if time difference is less than 1 minute.
						if (Math.Abs(timeDifference.TotalMinutes) > 1)
						{
							appFileTime += timeDifference;
							SendCommand("MDTM " + appFileTime.ToString(format) + " " + fileName, asyncOp);
							response = ReceiveResponse(0, asyncOp);
							if (response.Group != 2)
								throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Lets shared handling see the failure, then rethrows with the original stack; the
				// finally block releases the gate on every path.
				ProcessException(ex);
				throw;
			}
			finally
			{
				ReleaseSynchMethodGate();
			}
		}

		private void CommandTransferMode(FtpTransferMode transferMode, AsyncOperation asyncOp)
		{
			// Modes the session can't use fall back to Stream: Zlib needs data compression to be
			// supported and enabled, and Block is kept only for MsFtp7 servers.
			switch (transferMode)
			{
				case FtpTransferMode.Zlib:
					if ((_supportedFeatures & EnabledFeatures & FtpFeatures.DataTransferCompression) == 0)
						transferMode = FtpTransferMode.Stream;
					break;
				case FtpTransferMode.Block:
					if (_serverType != FtpServerType.MsFtp7)
						transferMode = FtpTransferMode.Stream;
					break;
			}
			// No command is sent when the mode after fallback already matches the last one the
			// server accepted.
			if (_transferMode == transferMode)
				return;

			char modeChar;
			switch (transferMode)
			{
				case FtpTransferMode.Stream:
					modeChar = 'S';
					break;
				case FtpTransferMode.Zlib:
					modeChar = 'Z';
					break;
				case FtpTransferMode.Block:
					modeChar = 'B';
					break;
				default:
					throw new ArgumentOutOfRangeException("transferMode", "Argument is out of range of valid values.");
			}

			SendCommand("MODE " + modeChar, asyncOp);
			FtpResponse response = ReceiveResponse(0, asyncOp);

			// If the command was succeeded, saves current transfer mode.
			// If the server does not implement the command, it does not matter.
			if (response.Group == 2)
				_transferMode = transferMode;
		}

		private void ChangeState(RemoteFileSystemState newState, AsyncOperation asyncOp)
		{
			// Asking for the current state returns at once and raises no StateChanged event.
			if (_state == newState)
				return;

			RemoteFileSystemState oldState = _state;
			RemoteFileSystemState state = oldState;
			// From NotConnected, only Connected or Disposed are allowed and any other target
			// throws. From another state, a Disposed object throws, Connected throws 'already
			// connected', and Sending needs the previous reply to have been received (Ready or
			// Received).
			if (state != RemoteFileSystemState.NotConnected)
			{
				if (state == RemoteFileSystemState.Disposed)
					throw new ObjectDisposedException("Ftp");

				switch (newState)
				{
					case RemoteFileSystemState.Connected:
						throw new InvalidOperationException("Already connected to the server.");
					case RemoteFileSystemState.Sending:
						if (oldState != RemoteFileSystemState.Ready && oldState != RemoteFileSystemState.Received)
							throw new InvalidOperationException("Cannot send command to the server because the response for previous one was not received.");
						break;
				}
				// The field is set before handlers run, so they see the new state.
				_state = newState;
				this.OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOp));
			}
			else
			{
				switch (newState)
				{
					case RemoteFileSystemState.Connected:
					case RemoteFileSystemState.Disposed:
						_state = newState;
						this.OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOp));
						break;

					default:
						throw new InvalidOperationException("Not connected to the server.");
				}
			}
		}

		private void SetTransferState(TransferState newState)
		{
			// The early check is made without the lock, and only the write happens under
			// _transferStateLock.
			if (_transferState == newState)
				return;

			lock (_transferStateLock)
			{
				_transferState = newState;
			}
		}

		private void CommandTransferType(FileTransferType transferType, AsyncOperation asyncOp)
		{
			char typeChar;
			// 'A' selects ASCII and 'I' selects image (binary) type. The command is sent even if
			// that type is already set, and the type is stored only after a 2xx reply.
			switch (transferType)
			{
				case FileTransferType.Ascii:
					typeChar = 'A';
					break;
				case FileTransferType.Binary:
					typeChar = 'I';
					break;
				default:
					throw new ArgumentOutOfRangeException("transferType", "Argument is out of range of valid values.");
			}

			SendCommand("TYPE " + typeChar, asyncOp);
			ReceiveResponse(2, asyncOp);
			_transferType = (int)transferType;
		}

		// Should be called when the close command is sent to the FTP server.
		private void CompleteClosingCommand(CloseReason closeReason, AsyncOperation asyncOp)
		{
			// Closes the control connection and ends any open data socket with the given reason,
			// then resets the transfer state to its default value.
			_controlConnection?.Close();
			_activePassiveSocket?.End(closeReason);
			SetTransferState(default(TransferState));
			// A disposed object stays Disposed; otherwise it moves to NotConnected and the
			// connection details are reset.
			if (_state != RemoteFileSystemState.Disposed)
			{
				ChangeState(RemoteFileSystemState.NotConnected, asyncOp);
				ResetConnectionInfo();
			}
		}

		private string CommandSite(string command, AsyncOperation asyncOp)
		{
			// Prefixes 'SITE ' and returns the reply's raw text to the caller.
			return this.SendCommandAndGetResponse("SITE " + command, asyncOp).RawResponse;
		}

		private void CommandProtocolBufferSize(bool securePrivateLink, AsyncOperation asyncOp)
		{
			_SecurityLevel newSecurityLevel = securePrivateLink ? _SecurityLevel.SecureDataConnection : _SecurityLevel.InsecureDataConnection;
			// PBSZ and PROT are sent only when the wanted data-channel protection differs from the
			// current level.
			if (newSecurityLevel != _securityLevel)
			{
				SendCommand("PBSZ 0", asyncOp);
				FtpResponse response = ReceiveResponse(0, asyncOp);

				// Ignores PBSZ execution failure when AUTH 'ADAT' command was executed successfully.
				// No need to execute PBSZ command after performing ADAT command.
				if (!_secure && _securityMode != SslSecurityMode.KerberosGss && response.Group != 2)
					throw new FtpException(response);

				// Sets data channel protection level.
				if (securePrivateLink)
					SendCommand("PROT P", asyncOp);
				else
					SendCommand("PROT C", asyncOp);

				response = ReceiveResponse(0, asyncOp);
				// Under Kerberos GSS a failed PROT reply is also ignored, and the new level is
				// still recorded.
				if (_securityMode != SslSecurityMode.KerberosGss && response.Group != 2)
					throw new FtpException(response);

				_securityLevel = newSecurityLevel;
			}
		}
        
		private void CommandSecureServerCommandChannel(bool enableSecureChannel, AsyncOperation asyncOp)
		{
			// The cached flag skips the command when the channel is already in the wanted state.
			if (enableSecureChannel == _secureChannel)
				return;

			// Needs the secure server channel feature to be both supported and enabled; SSCN is
			// sent otherwise.
			if ((SupportedFeatures & EnabledFeatures & FtpFeatures.SecureServerChannel) == 0)
				throw new FtpException("One or both servers do not support secure server-to-server transfers.", FtpExceptionStatus.OperationFailed);

			if (enableSecureChannel)
				SendCommand("SSCN ON", asyncOp);
			else
				SendCommand("SSCN OFF", asyncOp);
			ReceiveResponse(2, asyncOp);
			_secureChannel = enableSecureChannel;
		}


		internal bool CheckEncodedDataPossible(ref string responseString)
		{
			// Decoding applies only when an MD5 hash computer exists.
			if (_md5HashComputer == null)
				return false;
			// The reply needs at least a three-digit code, a separator and one character, and the
			// separator must be '-' (continued line) or ' ' (final line).
			if (responseString.Length < 5)
				return false;
			if (responseString[3] != '-' && responseString[3] != ' ')
				return false;
			// A passive-mode reply, where the text follows the code directly, is kept as it is.
			if (responseString.IndexOf(" Entering Passive Mode", StringComparison.Ordinal) == 3)
				return false;

			string encodedData = responseString.Substring(4);

			// Fixes padding and converts the data back to bytes.
			encodedData = encodedData.PadRight(((encodedData.Length + 3) / 4) * 4, '=');
			byte[] responseBytes = Convert.FromBase64String(encodedData);

			// Calculates its Md5 hash using responses and relocate them.
			_md5HashComputer.TransformBlock(responseBytes, 0, responseBytes.Length, responseBytes, 0);

			// Removes useless data from the decoded response.
			encodedData = GetEncoding().GetString(responseBytes, 0, responseBytes.Length);
			string front = responseString.Substring(0, 4);
			string back = encodedData;
			// A one-element char array holds '\0', so trailing NUL characters are trimmed. The ref
			// string is rewritten as code, separator and decoded text.
			char[] trimChars = new char[1];
			responseString = front + back.TrimEnd(trimChars);

			// Returns true if the current response was successfully decoded.
			return true;
		}

		private void SendCommand(string command, AsyncOperation asyncOp)
		{
			// Passing no log text means the command itself is traced.
			SendCommand(command, null, asyncOp);
		}

		private void SendCommand(string command, string commandForLog, AsyncOperation asyncOp)
		{
			if (_state == RemoteFileSystemState.Disposed)
				throw new ObjectDisposedException("Ftp");

			// A pending keep-alive request is stopped, and its reply is read off the control
			// connection first, so the next reply read belongs to this command.
			if (_scheduledKeepAliveRequestTime != null)
			{
				// Stops keep alive mechanism.
				StopKeepAlive();

				while (_controlConnection.ReceiveInternal(asyncOp) == null)
					WaitForKeepAliveResponse();
				_scheduledKeepAliveRequestTime = null;
			}

			try
			{
				// Sending is checked against ChangeState's rules before any bytes go out.
				// Receiving is set only after the send succeeds.
				ChangeState(RemoteFileSystemState.Sending, asyncOp);
				StopKeepAlive();

				StartSendingCommand(command, asyncOp);
				if (commandForLog == null)
					TraceCommand(command, asyncOp);
				else
					TraceCommand(commandForLog, asyncOp);
				ChangeState(RemoteFileSystemState.Receiving, asyncOp);
			}
			catch (FtpException ex)
			{
				// A closed connection is torn down; for any FtpException the keep-alive timer is
				// restarted before rethrowing.
				if (ex.Status == FtpExceptionStatus.ConnectionClosed)
					this.CompleteClosingCommand(CloseReason.ConnectionClosed, asyncOp);

				this.RestartKeepAliveTimer(asyncOp);
				throw;
			}
			catch (SocketException socketE)
			{
				// A socket failure closes the session with SendFailure and is wrapped in an
				// FtpException.
				this.CompleteClosingCommand(CloseReason.SendFailure, asyncOp);
				throw new FtpException(socketE, FtpExceptionStatus.SendFailure);
			}
		}

		private void StartSendingCommand(string commandText, AsyncOperation asyncOp)
		{
			// Changes command text using encoding.
			string commandText2;
			// With an explicit _encoding set, the text is converted by RemoveEncoding before being
			// encoded. CRLF is appended as the line terminator.
			if (_encoding != null)
				commandText2 = RemoveEncoding(commandText, GetEncoding(), _encoding);
			else
				commandText2 = commandText;

			byte[] commandBytes = GetEncoding().GetBytes(commandText2 + "\r\n");
			_controlConnection.SendInternal(commandBytes, asyncOp);
		}

		private sealed partial class MultipartDownloadState
		{
			public MultipartDownloadState()
			{
				// The length starts at -1 until it is assigned.
				FileLength = -1;
			}
		}

		private sealed partial class MultipartDownloadPart
		{
			public MultipartDownloadPart(Ftp.MultipartDownloadState owner, int threadIndex, string fileName)
			{
				_owner = owner;
				_threadIndex = threadIndex;
				_fileName = fileName;
			}

			public void Run()
			{
				// connected turns true only for cloned clients, which are the ones disconnected at
				// the end.
				bool connected = false;
				_bytesDownloaded = 0L;
				Stream remoteStream = null;
				bool failed = false;
				if (_threadIndex == 0)
				{
					// Part 0 reuses the owner's client and its connection instead of cloning.
					_client = _owner.Client;
				}
				else
				{
					while (true)
					{
						try
						{
							_client = (Ftp)_owner.Client.Clone();
							_client.EnsureFileSystem(_owner.Client, _owner.Client._relatedFileSystem1, _owner.Client._relatedFileSystem2);
							try
							{
								// A failure to enter the remote directory is ignored; the part
								// continues with the clone's current directory.
								_client.SetCurrentDirectorySync(_owner.RemoteDirectory, null);
							}
							catch { }
							_client.ThreadId = _threadIndex;
							connected = true;
						}
						catch (Exception ex)
						{
							if (_owner.ErrorHandler != null)
							{
								MultiPartDownloadErrorEventArgs connectError = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.Connecting, ex, _client, _threadIndex);
								_owner.ErrorHandler(connectError);
								// The error handler can ask for another connect attempt. Without a
								// retry, Aborted is set so the other parts stop reading, and this
								// part skips its download.
								if (connectError.Retry)
									continue;
							}
							_owner.Aborted = true;
							_error = ex;
							failed = true;
						}
						break;
					}
				}

				if (!failed)
				{
					int bufferSize = _client.DownloadBufferSize;
					byte[] buffer = new byte[bufferSize];
					bool reopen = true;
					while (reopen)
					{
						reopen = false;
						if (remoteStream != null)
						{
							try
							{
								remoteStream.Close();
							}
							catch { }
							remoteStream = null;
						}
						try
						{
							// Opening at _startPosition + _bytesDownloaded lets a retried open
							// resume where this part stopped. Example: start 1,000,000 with 65,536
							// already read reopens at 1,065,536.
							remoteStream = _client.OpenReadAt(_fileName, SeekOrigin.Begin, _startPosition + _bytesDownloaded, null);
						}
						catch (Exception ex)
						{
							if (_owner.ErrorHandler != null)
							{
								MultiPartDownloadErrorEventArgs openError = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.Reading, ex, _client, _threadIndex);
								_owner.ErrorHandler(openError);
								if (openError.Retry)
								{
									reopen = true;
									continue;
								}
							}
							_error = ex;
							_owner.Aborted = true;
							break;
						}
						// The loop ends when any part sets Aborted, at end of stream, or when this
						// part's length is done.
						while (!_owner.Aborted)
						{
							// The last read is clamped to what remains. Example: length 100,000,
							// already read 98,304 and a 32,768 buffer give a count of 1,696.
							int count = _bytesDownloaded + bufferSize > _length ? (int)(_length - _bytesDownloaded) : bufferSize;
							int read;
							try
							{
								read = remoteStream.Read(buffer, 0, count);
							}
							catch (Exception ex)
							{
								if (_owner.ErrorHandler != null)
								{
									MultiPartDownloadErrorEventArgs readError = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.Reading, ex, _client, _threadIndex);
									_owner.ErrorHandler(readError);
									if (readError.Retry)
									{
										reopen = true;
										break;
									}
								}
								_error = ex;
								_owner.Aborted = true;
								break;
							}
							if (read == 0)
								break;
							// The position is saved so a retried write can rewind and write the
							// same bytes again.
							long position = _outputStream.Position;
							bool written = false;
							while (true)
							{
								try
								{
									_outputStream.Write(buffer, 0, read);
									written = true;
								}
								catch (Exception ex)
								{
									if (_owner.ErrorHandler != null)
									{
										MultiPartDownloadErrorEventArgs writeError = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.Writing, ex, _client, _threadIndex);
										_owner.ErrorHandler(writeError);
										if (writeError.Retry)
										{
											bool restored = true;
											try
											{
												_outputStream.Position = position;
											}
											catch (Exception)
											{
												// If the stream can't be rewound, the retry is
												// dropped and the part aborts.
												restored = false;
											}
											if (restored)
												continue;
										}
									}
									_error = ex;
									_owner.Aborted = true;
								}
								break;
							}
							if (!written)
								break;
							_bytesDownloaded += read;
							_owner.BytesTransferred += read;
							// Progress is raised at most once per ProgressInterval milliseconds
							// across all parts, and each event reports the bytes counted since the
							// last report.
							if (Environment.TickCount - _owner.LastProgressTick >= _client.ProgressInterval)
							{
								_owner.LastProgressTick = Environment.TickCount;
								FileSystemProgressEventArgs progress = new FileSystemProgressEventArgs(null, TransferState.MultiPartDownloading, _owner.BytesTransferred, _owner.BytesTransferred - _owner.ReportedBytes, _owner.ProgressItem);
								_owner.ProgressItem.TransferStatistics.TotalBytesTransferred = _owner.BytesTransferred;
								FileSystemProgressEventArgs.RaiseEvent(progress);
								_owner.ReportedBytes = _owner.BytesTransferred;
							}
							if (_bytesDownloaded >= _length)
								break;
						}
					}
				}

				if (remoteStream != null)
				{
					try
					{
						remoteStream.Close();
					}
					catch { }
				}
				// Only cloned connections are disconnected; part 0's client belongs to the owner.
				// Cleanup errors are kept only when no earlier error was recorded.
				if (connected)
				{
					try
					{
						_client.Disconnect();
					}
					catch (Exception ex)
					{
						if (_error == null)
							_error = ex;
					}
				}
				try
				{
					_outputStream.Close();
				}
				catch (Exception ex)
				{
					if (_error == null)
						_error = ex;
				}
				// The lock makes exactly one part, the last to finish, build the result. The
				// Completed flag stops it from being built twice.
				lock (_owner)
				{
					Interlocked.Increment(ref _owner.CompletedParts);
					if (_owner.CompletedParts == _owner.Parts.Length && !_owner.Completed)
					{
						FileSystemProgressEventArgs completed = new FileSystemProgressEventArgs(null, TransferState.MultiPartDownloadCompleted, _owner.BytesTransferred, 0L, _owner.ProgressItem);
						FileSystemProgressEventArgs.RaiseEvent(completed);
						Exception[] errors = new Exception[_owner.Parts.Length];
						long totalBytes = 0L;
						bool hasError = _owner.Aborted;
						for (int i = 0; i < _owner.Parts.Length; i++)
						{
							Ftp.MultipartDownloadPart part = _owner.Parts[i];
							if (part._error != null)
							{
								errors[i] = part._error;
								hasError = true;
							}
							totalBytes += part._bytesDownloaded;
						}
						// The error array, indexed by part, is returned only if any part failed or
						// the download was aborted; otherwise errors is null.
						MultiPartDownloadResult result = new MultiPartDownloadResult(totalBytes, hasError ? errors : null);
						_owner.Result = result;
						_owner.CompletedHandler?.Invoke(result);
						_owner.Completed = true;
						// Wakes any thread waiting on the whole multipart download.
						_owner.CompletedEvent.Set();
					}
				}
			}
		}

		/// <summary>
		/// Remote file operation that sets permissions on one path, optionally recursively. It
		/// reports the SettingPermissions, PermissionsSet and SettingPermissionsFailed states, and
		/// the permission text is kept in _argument.
		/// </summary>
		private sealed class SetPermissionsOperation : RemoteFileOperation
		{
			public SetPermissionsOperation(string permissions, bool recursive, AsyncOperation asyncOp, FileSystem fileSystem, ProgressFileItem progressItem)
				: base(null, null, true, recursive, asyncOp, fileSystem, progressItem, default(TransferConfirmNextActions), TransferState.SettingPermissions, TransferState.PermissionsSet, TransferState.SettingPermissionsFailed, TransferConfirmReason.SetPermissionsFailed, FileSystemExceptionStatus.SetPermissionsFailed)
			{
				_argument = permissions;
			}

			public override string GetErrorMessage()
			{
				// For a file named a.txt this gives "Unable to set file permissions file or
				// directory 'a.txt'."
				return string.Format("Unable to {0} file or directory '{1}'.", "set file permissions", _fileName);
			}
		}
	}
}
