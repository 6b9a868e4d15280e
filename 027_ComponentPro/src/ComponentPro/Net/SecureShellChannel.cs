using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace ComponentPro.Net
{
	/// <summary>
	/// A session channel of an SSH connection (RFC 4254): exec and subsystem requests, data both ways within the
	/// windows of each side, end of data and close. The connection's reader thread hands in the channel's messages.
	/// </summary>
	public class SecureShellChannel : IDisposable
	{
		private const byte MsgOpenConfirmation = 91, MsgOpenFailure = 92, MsgWindowAdjust = 93, MsgData = 94,
			MsgExtendedData = 95, MsgEof = 96, MsgClose = 97, MsgRequest = 98, MsgSuccess = 99, MsgFailure = 100;

		private readonly SecureShellConnection connection;
		private readonly object sync = new object();
		private readonly Queue<byte[]> data = new Queue<byte[]>();
		private readonly StringBuilder errorOutput = new StringBuilder();
		private readonly int windowSize;
		private byte[] current;
		private int currentOffset;
		private int available;
		private int consumed;
		private uint remoteId;
		private long remoteWindow;
		private int remoteMaxPacket;
		private bool eof, closeReceived, closeSent, eofSent;
		private int? requestResult;
		private string openError;

		internal SecureShellChannel(SecureShellConnection connection, uint localId, int windowSize)
		{
			this.connection = connection;
			LocalId = localId;
			this.windowSize = windowSize;
			State = SecureShellChannelState.None;
		}

		internal uint LocalId { get; private set; }

		public SecureShellChannelState State { get; private set; }

		public SecureShellConnection Connection { get { return connection; } }

		/// <summary>The exit status or signal the command sent, or null.</summary>
		public SecureShellExitStatus ExitStatus { get; private set; }

		/// <summary>The terminal size of the pseudo-terminal, in characters.</summary>
		public int TerminalWidth { get; private set; }

		public int TerminalHeight { get; private set; }

		/// <summary>What the command wrote to its error output so far.</summary>
		public string ErrorOutput
		{
			get { lock (sync) return errorOutput.ToString(); }
		}

		/// <summary>Bytes received and not yet read.</summary>
		public int Available
		{
			get { lock (sync) return available; }
		}

		/// <summary>Normal reads the error output as data; StdError (the default) keeps it in ErrorOutput.</summary>
		public SecureShellChannelExtendedDataMode ExtendedDataMode { get; set; } = SecureShellChannelExtendedDataMode.StdError;

		/// <summary>Waits up to the milliseconds for data to read or the end of data.</summary>
		public bool Poll(int milliseconds)
		{
			return Poll(milliseconds, System.Net.Sockets.SelectMode.SelectRead);
		}

		public int GetAvailable()
		{
			return Available;
		}

		/// <summary>
		/// Waits up to the milliseconds for data to read (SelectRead: data or end of data) or for room to send.
		/// </summary>
		public bool Poll(int milliseconds, System.Net.Sockets.SelectMode mode)
		{
			lock (sync)
			{
				Func<bool> ready = mode == System.Net.Sockets.SelectMode.SelectWrite ? (Func<bool>)(() => remoteWindow > 0 || closeReceived)
					: () => available > 0 || eof;
				DateTime limit = DateTime.UtcNow.AddMilliseconds(Math.Max(milliseconds, 0));
				while (!ready() && State != SecureShellChannelState.Broken)
				{
					TimeSpan left = limit - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						return false;
					Monitor.Wait(sync, left);
				}
				return true;
			}
		}

		private int Timeout { get { return connection.Timeout; } }

		internal void Handle(byte[] message)
		{
			SshDataReader r = new SshDataReader(message, 5, message.Length - 5);
			lock (sync)
			{
				switch (message[0])
				{
					case MsgOpenConfirmation:
						remoteId = r.ReadUInt32();
						remoteWindow = r.ReadUInt32();
						remoteMaxPacket = (int)Math.Min(r.ReadUInt32(), 32768);
						State = SecureShellChannelState.Opened;
						break;
					case MsgOpenFailure:
						uint code = r.ReadUInt32();
						openError = string.Format(Secure.SecureShell.ExceptionMessage.ChannelOpenFailure, code, r.ReadString());
						State = SecureShellChannelState.Closed;
						break;
					case MsgWindowAdjust:
						remoteWindow += r.ReadUInt32();
						break;
					case MsgData:
						byte[] bytes = r.ReadBinary();
						if (bytes.Length > 0)
						{
							data.Enqueue(bytes);
							available += bytes.Length;
						}
						break;
					case MsgExtendedData:
						r.ReadUInt32();
						byte[] error = r.ReadBinary();
						if (ExtendedDataMode != SecureShellChannelExtendedDataMode.StdError && error.Length > 0)
						{
							data.Enqueue(error);
							available += error.Length;
							break;
						}
						errorOutput.Append(connection.Encoding.GetString(error));
						consumed += error.Length;
						break;
					case MsgEof:
						eof = true;
						break;
					case MsgClose:
						eof = true;
						closeReceived = true;
						break;
					case MsgRequest:
						string type = r.ReadString();
						bool wantReply = r.ReadBoolean();
						if (type == "exit-status")
							ExitStatus = new SecureShellExitStatus(r.ReadUInt32(), null);
						else if (type == "exit-signal")
							ExitStatus = new SecureShellExitStatus(128, r.ReadString());
						if (wantReply)
							connection.SendPacket(new SshDataWriter(MsgFailure).Write(remoteId).ToArray());
						break;
					case MsgSuccess:
						requestResult = 1;
						break;
					case MsgFailure:
						requestResult = 0;
						break;
				}
				Monitor.PulseAll(sync);
			}
			if (message[0] == MsgClose)
				Close();
			else
				AdjustWindow();
			EventHandler<SshExtendedDataReceivedEventArgs> received = ExtendedDataReceived;
			int length = message[0] == MsgData ? message.Length - 9 : 0;
			if (received != null && (length > 0 || message[0] == MsgEof || message[0] == MsgClose))
				received(this, new SshExtendedDataReceivedEventArgs(null, 0, message, 9, length));
		}

		/// <summary>Raised on the connection's reader thread when data or the end of data came.</summary>
		public event EventHandler<SshExtendedDataReceivedEventArgs> ExtendedDataReceived;

		internal void Break()
		{
			lock (sync)
			{
				eof = true;
				closeReceived = true;
				if (State != SecureShellChannelState.Closed)
					State = SecureShellChannelState.Broken;
				Monitor.PulseAll(sync);
			}
		}

		private void Wait(Func<bool> done)
		{
			DateTime limit = Timeout > 0 ? DateTime.UtcNow.AddMilliseconds(Timeout) : DateTime.MaxValue;
			while (!done())
			{
				if (State == SecureShellChannelState.Broken)
					throw connection.Failure;
				TimeSpan left = limit - DateTime.UtcNow;
				if (left <= TimeSpan.Zero)
					throw new SecureShellException("The server did not answer in time.", SecureShellExceptionStatus.Timeout);
				Monitor.Wait(sync, left > TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : left);
			}
		}

		internal void WaitOpen()
		{
			lock (sync)
			{
				Wait(() => State != SecureShellChannelState.None);
				if (State != SecureShellChannelState.Opened)
					throw new SecureShellException(openError ?? Secure.SecureShell.ExceptionMessage.ChannelClosed, SecureShellExceptionStatus.OpenChannelFailed);
			}
		}

		private void Request(string type, Action<SshDataWriter> body, bool wantReply = true)
		{
			SshDataWriter request = new SshDataWriter(MsgRequest).Write(remoteId).WriteString(type).Write(wantReply);
			body(request);
			if (!wantReply)
			{
				connection.SendPacket(request.ToArray());
				return;
			}
			lock (sync)
			{
				if (State != SecureShellChannelState.Opened)
					throw new SecureShellException(Secure.SecureShell.ExceptionMessage.ChannelNotConnected, SecureShellExceptionStatus.CommandFailed);
				requestResult = null;
				connection.SendPacket(request.ToArray());
				Wait(() => requestResult != null || closeReceived);
				if (requestResult != 1)
					throw new SecureShellException(Secure.SecureShell.ExceptionMessage.ChannelRequestFailure, SecureShellExceptionStatus.CommandFailed);
				if (type != "pty-req")
					State = SecureShellChannelState.Transmit;
			}
		}

		/// <summary>
		/// Asks for a pseudo-terminal of the type and size (in characters) for a shell or command.
		/// </summary>
		public void RequestPseudoTerminal(string terminalType, int columns, int rows)
		{
			Request("pty-req", w => w.WriteString(terminalType).Write((uint)columns).Write((uint)rows).Write(0u).Write(0u).WriteString(new byte[] { 0 }));
			TerminalWidth = columns;
			TerminalHeight = rows;
		}

		public void RequestShell()
		{
			Request("shell", w => { });
		}

		/// <summary>
		/// Tells the server the terminal's new size (window-change).
		/// </summary>
		public void SetTerminalSize(int width, int height)
		{
			Request("window-change", w => w.Write((uint)width).Write((uint)height).Write(0u).Write(0u), false);
			TerminalWidth = width;
			TerminalHeight = height;
		}

		/// <summary>
		/// Sends a break of the length in milliseconds (RFC 4335).
		/// </summary>
		public void SendBreak(int duration)
		{
			Request("break", w => w.Write((uint)duration), false);
		}

		public void RequestExec(string command)
		{
			Request("exec", w => w.WriteString(command, connection.Encoding));
		}

		public void RequestSubsystem(string subsystem)
		{
			Request("subsystem", w => w.WriteString(subsystem));
		}

		/// <summary>
		/// Reads what the server sent, waiting for at least one byte; zero means the server sent end of data.
		/// </summary>
		public int Receive(byte[] buffer, int offset, int count)
		{
			if (count == 0)
				return 0;
			int read = 0;
			lock (sync)
			{
				Wait(() => available > 0 || eof);
				// The exit status comes between the server's end of data and its close: a short wait for the close
				// lets a reader that got to the end find it.
				DateTime closeLimit = DateTime.UtcNow.AddSeconds(1);
				while (available == 0 && !closeReceived && DateTime.UtcNow < closeLimit)
					Monitor.Wait(sync, 100);
				while (read < count && available > 0)
				{
					if (current == null)
					{
						current = data.Dequeue();
						currentOffset = 0;
					}
					int n = Math.Min(count - read, current.Length - currentOffset);
					Buffer.BlockCopy(current, currentOffset, buffer, offset + read, n);
					currentOffset += n;
					read += n;
					available -= n;
					consumed += n;
					if (currentOffset == current.Length)
						current = null;
				}
			}
			AdjustWindow();
			return read;
		}

		private void AdjustWindow()
		{
			uint add = 0;
			lock (sync)
			{
				if (consumed >= windowSize / 2 && !closeReceived)
				{
					add = (uint)consumed;
					consumed = 0;
				}
			}
			if (add > 0)
				connection.SendPacket(new SshDataWriter(MsgWindowAdjust).Write(remoteId).Write(add).ToArray());
		}

		/// <summary>
		/// Sends all the bytes, in packets the server's window and packet size allow.
		/// </summary>
		public int Send(byte[] buffer, int offset, int count)
		{
			int sent = 0;
			while (sent < count)
			{
				int n;
				lock (sync)
				{
					Wait(() => remoteWindow > 0 || closeReceived);
					if (closeReceived || eofSent)
						throw new SecureShellException(Secure.SecureShell.ExceptionMessage.ChannelClosed, SecureShellExceptionStatus.ConnectionClosed);
					n = (int)Math.Min(Math.Min(count - sent, remoteMaxPacket), remoteWindow);
					remoteWindow -= n;
				}
				connection.SendPacket(new SshDataWriter(MsgData).Write(remoteId).WriteString(buffer, offset + sent, n).ToArray());
				sent += n;
			}
			return sent;
		}

		/// <summary>
		/// Tells the server that no more data follows.
		/// </summary>
		public void SendEof()
		{
			lock (sync)
			{
				if (eofSent || closeReceived)
					return;
				eofSent = true;
			}
			connection.SendPacket(new SshDataWriter(MsgEof).Write(remoteId).ToArray());
		}

		/// <summary>
		/// Ends the channel: end of data, close, and a short wait for the server's close.
		/// </summary>
		public void Shutdown()
		{
			lock (sync)
			{
				if (State == SecureShellChannelState.Closed || State == SecureShellChannelState.Broken)
					return;
				State = SecureShellChannelState.ShuttingDown;
			}
			try
			{
				SendEof();
				Close();
				lock (sync)
					if (!closeReceived)
						Monitor.Wait(sync, 1000);
			}
			catch (SecureShellException) { }
			finally
			{
				lock (sync)
					State = SecureShellChannelState.Closed;
				connection.RemoveChannel(this);
			}
		}

		/// <summary>
		/// Sends the channel's close at once, with no end of data before it.
		/// </summary>
		public void Close()
		{
			lock (sync)
			{
				if (closeSent)
					return;
				closeSent = true;
			}
			try
			{
				connection.SendPacket(new SshDataWriter(MsgClose).Write(remoteId).ToArray());
			}
			catch (SecureShellException) { }
			if (closeReceived)
			{
				lock (sync)
				{
					State = SecureShellChannelState.Closed;
					Monitor.PulseAll(sync);
				}
				connection.RemoveChannel(this);
			}
		}

		public void Dispose()
		{
			Shutdown();
		}
	}

	/// <summary>
	/// How a remote command ended: its exit code, or the signal that ended it (exit code 128 then).
	/// </summary>
	public class SecureShellExitStatus
	{
		internal SecureShellExitStatus(uint exitCode, string signal)
		{
			ExitCode = exitCode;
			Signal = signal;
		}

		public uint ExitCode { get; private set; }

		public string Signal { get; private set; }
	}
}
