/*
 * Runs the SCP control protocol over one secure shell channel: ScpClientConnection turns
 * ScpCommandMessage objects into bytes and back, and moves file bodies in both directions.
 * Incoming bytes pass through a 2048-byte look-ahead buffer that ReadString fills while parsing
 * header lines. ReadWithCheck drains that buffer before touching the channel, so file data or a
 * status byte that arrived with a header is not lost. Each transfer follows a fixed handshake: a
 * header, a status reply, the raw bytes, then status bytes from both sides. Progress events and
 * cancellation checks are interleaved with every data block.
 */
namespace ComponentPro.IO {
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Text;

	using ComponentPro;
	using ComponentPro.Diagnostics;
	using ComponentPro.Net;

	/// <summary>
	/// Owns the protocol state for one channel; readBuffer always holds readBuffered unread bytes
	/// packed at its start, and every reader must keep that layout.
	/// </summary>
	internal class ScpClientConnection {
		private const int BufferSize = 2048;

		private ComponentPro.Net.SecureShellChannel channel;
		private AsyncOperation asyncOperation;
		private readonly byte[] readBuffer = new byte[BufferSize];
		private int readBuffered;
		private readonly Scp client;

		public ScpClientConnection(Scp client, ComponentPro.Net.SecureShellChannel channel, AsyncOperation asyncOperation) {
			this.client = client;
			this.channel = channel;
			this.asyncOperation = asyncOperation;
		}

		public void End() {
			this.channel.Shutdown();
		}

		public void SendMessage(ScpCommandMessage message) {
			this.SendMessage(message, false);
		}

		/// <summary>
		/// Copies exactly setupMessage.Length bytes into destStream in blocks of at most 16 KB, for
		/// example 40000 bytes as 16384, 16384 and 7232. The caller must already have received the
		/// CreateFile header. Cancellation returns the byte count early, without the closing status
		/// exchange.
		/// </summary>
		internal long DownloadSyncFileData(AsyncOperation asyncOperation, ref string taskInformation, ScpCommandMessage setupMessage, Stream destStream, ProgressFileItem destFile) {
			long bytesRead = 0;
			byte[] buffer = new byte[16 * 1024];
			int copied = 0;

			((ScpFileInfo)destFile.SourceFileInfo).InternalLength = setupMessage.Length;

			while (true) {
				long size = setupMessage.Length - bytesRead;
				// Progress is raised before each block, with the previous block's size, so a final
				// event reports the full total before the loop exits.
				FileSystemProgressEventArgs eventArgs = new FileSystemProgressEventArgs(asyncOperation, TransferState.Transferring, bytesRead, copied, destFile);
				FileSystemProgressEventArgs.RaiseEvent(eventArgs);

				if (destFile.CheckForCancellation()) {
					return bytesRead;
				}

				if (size == 0) break;
				copied = (int)Math.Min(size, buffer.Length);

				// read a block of data
				copied = ReadWithCheck(buffer, 0, copied);
				// Fewer bytes than requested are fine, but zero means the channel has ended before
				// the announced length arrived.
				if (copied == 0) {
					client.Trace(TraceEventType.Error, TraceVerb.None, "Connection has been closed.");
					throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
				}

				client.Trace(TraceEventType.DataTransfer, TraceVerb.Download, " {0} bytes", copied);
				bytesRead += copied;
				destStream.Write(buffer, 0, copied);
			}

			// read server's OK
			ScpCommandMessage downloadConfirm = this.ReceiveMessage();
			if (downloadConfirm.MessageType != ScpCommand.SetSuccess) {
				throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
			}

			// send OK to the server
			this.SendMessage(new ScpCommandMessage(ScpCommand.SetSuccess));

			return bytesRead;
		}

		/// <summary>
		/// Serves bytes left in the look-ahead buffer first and shifts the rest to the front. It
		/// only reads the channel when the buffer is empty, so one call never mixes both sources.
		/// </summary>
		private int ReadWithCheck(byte[] buff, int offset, int count) {
			client.VerifyConnected();
			int read = Math.Min(this.readBuffered, count);
			if (read > 0) {
				Array.Copy(this.readBuffer, 0, buff, offset, read);
				this.readBuffered -= read;
				Array.Copy(this.readBuffer, read, this.readBuffer, 0, this.readBuffered);
				return read;
			} else {
				return this.channel.Receive(buff, offset, count);
			}
		}

		internal ScpCommandMessage ReceiveMessage() {
			return this.ReceiveMessage(false);
		}

		/// <summary>
		/// Reads one command byte, then parses the rest of that line according to the command.
		/// handleConnectionClosed only turns a closed channel before the first byte into a null
		/// result. Failures while parsing the rest still throw.
		/// </summary>
		internal ScpCommandMessage ReceiveMessage(bool handleConnectionClosed) {
			byte[] temp = new byte[1];
			if (this.ReadWithCheck(temp, 0, 1) == 0) {
				client.Trace(TraceEventType.Error, TraceVerb.None, "Connection has been closed.");
				if (handleConnectionClosed) return null;
				throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
			}

			ScpCommand type = (ScpCommand)temp[0];
			// Called for every received command before it is traced or parsed.
			client.FlushLatestBuffers();
			switch (type) {
				case ScpCommand.SetSuccess:
					client.Trace(TraceEventType.Information, TraceVerb.Download, "{0}", ScpCommandMessage.CommandTypeString(type));
					return new ScpCommandMessage(type);

				case ScpCommand.SetWarning:
				case ScpCommand.SetFatalError: {
						// The text after a warning or fatal byte runs to the newline and becomes
						// the exception message, so neither type is ever returned.
						string error = this.ReadString('\n');
						client.Trace(TraceEventType.Information, TraceVerb.Download, "{0}{1}", ScpCommandMessage.CommandTypeString(type), error);
						throw new ScpException(error, ScpExceptionStatus.ProtocolError);
					}

				case ScpCommand.CreateFile:
				case ScpCommand.CreateDirectory: {
						// Header layout is "<mode> <size> <name>\n"; for "C0644 12 a.txt\n" this
						// yields mode "0644", size 12 and name "a.txt".
						string mode = this.ReadString(' ');
						string sizeStr = this.ReadString(' ');
						long size;
						if (!long.TryParse(sizeStr, out size)) {
							throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
						}
						string filename = this.ReadString('\n');
						ScpCommandMessage result = new ScpCommandMessage(type, mode, size, filename);
						client.Trace(TraceEventType.Information, TraceVerb.Download, "{0}", result);
						return result;
					}

				case ScpCommand.FinishDirectory:
					// Discards whatever follows the E up to the newline.
					this.ReadString('\n');
					client.Trace(TraceEventType.Information, TraceVerb.Download, "{0}", ScpCommandMessage.CommandTypeString(type));
					return new ScpCommandMessage(type);

				case ScpCommand.SetTime: {
						// Layout is "<mtime> <x> <atime> <x>\n"; the second and fourth fields are
						// read only to skip them.
						string mtimeStr = this.ReadString(' ');
						this.ReadString(' ');
						string atimeStr = this.ReadString(' ');
						this.ReadString('\n');
						long mtime;
						if (!long.TryParse(mtimeStr, out mtime)) {
							throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
						}
						long atime;
						if (!long.TryParse(atimeStr, out atime)) {
							throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
						}
						ScpCommandMessage result = new ScpCommandMessage(type, mtime, atime);
						client.Trace(TraceEventType.Information, TraceVerb.Download, "{0}", result);
						return result;
					}
			}
			client.Trace(TraceEventType.Information, TraceVerb.Download, "{0}", ScpCommandMessage.CommandTypeString((ScpCommand)temp[0]));
			throw new InvalidOperationException("Invalid command.");
		}

		/// <summary>
		/// Returns the decoded text before the next terminator and removes it, together with the
		/// terminator, from the buffer. With "0644 12 a.txt\n" buffered and ' ' as terminator, it
		/// returns "0644" and leaves "12 a.txt\n".
		/// </summary>
		private string ReadString(char terminator) {
			int offset = 0;

			while (true) {
				for (int index = offset; index < this.readBuffered; index++) {
					if (this.readBuffer[index] == terminator) {
						string response = this.client.Encoding.GetString(this.readBuffer, 0, index);
						index++;
						this.readBuffered -= index;
						Array.Copy(this.readBuffer, index, this.readBuffer, 0, this.readBuffered);
						return response;
					}
				}

				// Bytes already scanned are not scanned again after the next receive.
				offset = this.readBuffered;
				int toRead = this.readBuffer.Length - this.readBuffered;
				// A field that fills all 2048 buffer bytes without a terminator cannot be parsed,
				// so it is rejected.
				if (toRead == 0) {
					throw new ScpException("Unparsable server response.", ScpExceptionStatus.InvalidResponse);
				}

				int read = this.channel.Receive(this.readBuffer, this.readBuffered, toRead);
				if (read == 0) {
					throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
				}
				this.readBuffered += read;
			}
		}

		private void SendData(byte[] buffer, int offset, int count) {
			this.channel.Send(buffer, offset, count);
		}

		/// <summary>
		/// Status types go out as a single byte. Header types go out as their ToString text plus a
		/// newline, and any other type throws.
		/// </summary>
		public void SendMessage(ScpCommandMessage message, bool handleConnectionAbort) {
			client.VerifyConnected();
			try {
				switch (message.MessageType) {
					// 'send only' type
					case ScpCommand.SetSuccess:
					case ScpCommand.SetWarning:
					case ScpCommand.SetFatalError: {
							byte[] packed = new byte[1];
							packed[0] = (byte)message.MessageType;
							this.SendData(packed, 0, 1);
							client.Trace(TraceEventType.Information, TraceVerb.Upload, ScpCommandMessage.CommandTypeString((ScpCommand)message.MessageType));
						}
						break;

					// 'send and forget' type
					case ScpCommand.CreateFile:
					case ScpCommand.CreateDirectory:
					case ScpCommand.FinishDirectory:
					case ScpCommand.SetTime:
					default:
						if (message.MessageType != ScpCommand.SetTime && message.MessageType != ScpCommand.CreateDirectory && message.MessageType != ScpCommand.CreateFile && message.MessageType != ScpCommand.FinishDirectory) {
							throw new InvalidOperationException("Invalid command.");
						}
						byte[] line = message.ToArray(client.Encoding);
						this.SendData(line, 0, line.Length);
						client.Trace(TraceEventType.Information, TraceVerb.Upload, message.ToString());
						break;
				}
			} catch (SecureShellException) {
				// A send failure is ignored only when the channel is closed yet still holds unread
				// data, leaving that data for a later ReceiveMessage.
				if (this.channel.State == SecureShellChannelState.Closed && this.channel.Available > 0) {
					return;
				}
				throw;
			}
		}

		/// <summary>
		/// Announces the file with mode 0644, its length and destName, then waits for approval
		/// before sending. It streams at most 8 KB per block, so 20000 bytes go as 8192, 8192 and
		/// 3616. It closes with a success byte and expects one back.
		/// </summary>
		internal long UploadSyncFileData(AsyncOperation asyncOperation, string destName, string taskInformation, Stream sourceStream, ProgressFileItem sourceFile) {
			long bytesRead = 0;
			byte[] buffer = new byte[8 * 1024];

			this.SendMessage(new ScpCommandMessage(ScpCommand.CreateFile, "0644", sourceFile.Length, destName));

			ScpCommandMessage uploadConfirm = this.ReceiveMessage();
			if (uploadConfirm.MessageType != ScpCommand.SetSuccess) {
				throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
			}

			client.Trace(TraceEventType.Information, TraceVerb.None, "Uploading {0} bytes.", sourceFile.Length);

			int end = 0;
			while (true) {
				FileSystemProgressEventArgs eventArgs = new FileSystemProgressEventArgs(asyncOperation, TransferState.Transferring, bytesRead, end, sourceFile);
				FileSystemProgressEventArgs.RaiseEvent(eventArgs);

				end = buffer.Length;
				// A negative length means the size is unknown, so blocks are read at full size
				// until the stream returns 0.
				if (sourceFile.Length >= 0) {
					end = (int)Math.Min(sourceFile.Length - bytesRead, (long)end);
				}

				if (end > 0) {
					// Cancellation is checked only when a block is about to be read, and returns
					// without the closing handshake.
					if (sourceFile.CheckForCancellation()) return bytesRead;
					end = sourceStream.Read(buffer, 0, end);
					if (end == 0) break;
				} else {
					if (end == 0) break;
				}

				this.SendData(buffer, 0, end);

				client.Trace(TraceEventType.DataTransfer, TraceVerb.Upload, " {0} bytes", end);
				bytesRead += end;
			}

			this.SendMessage(new ScpCommandMessage(ScpCommand.SetSuccess));

			uploadConfirm = this.ReceiveMessage();
			if (uploadConfirm.MessageType != ScpCommand.SetSuccess) {
				throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
			}

			return bytesRead;
		}
	}

	/// <summary>
	/// Immutable SCP command. Each constructor accepts only the command types whose fields it sets,
	/// so unused fields keep their defaults.
	/// </summary>
	internal class ScpCommandMessage {
		private readonly long mtime;
		private readonly long atime;
		private readonly string filename;
		private readonly string message;
		private readonly string mode;
		private readonly long length;
		private readonly ScpCommand type;

		public ScpCommandMessage(ScpCommand type) {
			switch (type) {
				case ScpCommand.SetSuccess:
				case ScpCommand.FinishDirectory:
					this.type = type;
					break;

				default:
					throw new ArgumentException("Expected value is ScpCommand.SetSuccess or ScpCommand.FinishDirectory", "command");
			}
		}

		public ScpCommandMessage(ScpCommand type, string message) {
			if (type != ScpCommand.SetWarning && type != ScpCommand.SetFatalError) {
				throw new ArgumentException("Expected value is ScpCommand.SetWarning or ScpCommand.SetFatalError", "command");
			}
			if (message == null) {
				throw new ArgumentNullException("message");
			}
			this.type = type;
			this.message = message;
		}

		public ScpCommandMessage(ScpCommand type, long mtime, long atime) {
			if (type != ScpCommand.SetTime) {
				throw new ArgumentException("Expected value is ScpCommand.SetTime", "command");
			}
			this.type = type;
			this.mtime = mtime;
			this.atime = atime;
		}

		public ScpCommandMessage(ScpCommand type, string mode, long length, string filename) {
			if (type != ScpCommand.CreateFile && type != ScpCommand.CreateDirectory) {
				throw new ArgumentException("Expected value is ScpCommand.CreateFile or ScpCommand.CreateDirectory", "command");
			}
			if (mode == null) {
				throw new ArgumentNullException("mode");
			}
			if (filename == null) {
				throw new ArgumentNullException("filename");
			}
			this.type = type;
			this.mode = mode;
			this.length = length;
			this.filename = filename;
		}

		/// <summary>
		/// Produces the wire form of a header line, which is the ToString text followed by a
		/// newline.
		/// </summary>
		public byte[] ToArray(Encoding encoding) {
			string s = ToString() + "\n";
			return encoding.GetBytes(s);
		}

		/// <summary>
		/// Converts seconds since 1970-01-01 UTC; for example, 86400 gives 1970-01-02.
		/// </summary>
		private static DateTime TimeFromUnix(long unixTime) {
			DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return origin.AddSeconds(unixTime);
		}

		/// <summary>
		/// Directory headers always write 0 as the size, and time lines write 0 in both skipped
		/// fields. Every type without a text form, status types included, prints "X".
		/// </summary>
		public override string ToString() {
			switch (type) {
				case ScpCommand.CreateFile:
					return "C" + this.mode + " " + this.length + " " + this.filename;

				case ScpCommand.CreateDirectory:
					return "D" + this.mode + " 0 " + this.filename;

				case ScpCommand.FinishDirectory:
					return "E";

				case ScpCommand.SetTime:
					return "T" + this.mtime + " 0 " + this.atime + " 0";

				default:
					return "X";
			}
		}

		/// <summary>
		/// Trace label for a command byte: 0 is "OK" and printable bytes 33 to 126 appear as
		/// themselves. Any other byte becomes two hex digits in parentheses, so 1 gives "(01)".
		/// </summary>
		public static string CommandTypeString(ScpCommand type) {
			if (type == 0) {
				return "OK";
			}
			if ((byte)type > 32 && (byte)type < 127) {
				// can be represented w/o quoting
				return ((char)(byte)type).ToString();
			}
			CultureInfo info = CultureInfo.InvariantCulture;
			string format = "({0:X2})";
			object[] args = new object[1];
			args[0] = (int)(byte)type;
			return string.Format(info, format, args);
		}

		public long Length {
			get {
				return this.length;
			}
		}
		public string Filename {
			get {
				return this.filename;
			}
		}
		public DateTime Atime {
			get {
				return TimeFromUnix(this.atime);
			}
		}
		public DateTime Mtime {
			get {
				return TimeFromUnix(this.mtime);
			}
		}
		public string Message {
			get {
				return this.message;
			}
		}
		public string Mode {
			get {
				return this.mode;
			}
		}
		public ScpCommand MessageType {
			get {
				return this.type;
			}
		}
	}
}
