using System;
using System.Collections.Generic;
using System.Net.Sockets;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net {
	#region Sockets.

	#region Forwarded sockets.

	internal partial class ForwardedSocketSubsystem : SecureSocketSubsystem {
		#region Impl.

		public event EventHandler<PayloadEventArgs<Exception>> Closed;

		// Stops forwarding.
		void SecureSocketSubsystem.Close()
		{
			OnClose(default(Exception));
		}

		// Gets name of the subsystem.
		string SecureSocketSubsystem.Name
		{
			get
			{
				return "direct-tcpip";
			}
		}

		// Buffer size.
		int SecureSocketSubsystem.WindowSize
		{
			get
			{
				return 65536;
			}
		}

		// Terminal size does not apply to forwarding.
		void SecureSocketSubsystem.OnTerminalSize(string terminal, int columns, int rows)
		{
		}


		#endregion

		#region

		public ForwardedSocketSubsystem(Socket remoteSocket, int sendBufferBize)
		{
			// Get parameters.
			receiveBufferSize = sendBufferBize;
			syncRoot = new object();
			// Store info.
			this.remoteSocket = remoteSocket;
		}

		#endregion

		#region Utilities.

		// Starts receiving from the forwarded socket.
		void OnReceive()
		{
			// Connection closed.
			if (closed)
				return;

			// Close if unconnected.
			if (!remoteSocket.Connected)
			{
				OnClose(default(Exception));
				return;
			}

			// Receive.
			try
			{
				remoteSocket.BeginReceive(fromServerBuffer, 0, fromServerBuffer.Length,
				                          SocketFlags.None, Receive, null);
			}
			catch (Exception ex)
			{
				OnClose(ex);
			}
		}

		#endregion

		#region Members.

		private readonly int receiveBufferSize;
		private readonly Socket remoteSocket;
		private byte[] fromServerBuffer;
		private SecureShellChannelInfo channel;
		private volatile bool closed;
		internal object userState;
		internal XTrace trace;
		private readonly object syncRoot;

		#endregion
	}

	#endregion

	#region Utilities.
	// Session channel.
	internal partial class ChannelContext : SecureShellSessionChannel, SecureShellChannelInfo
	{
		internal ChannelContext(SecureShellCommonChannel channel, SecureShellChannelManager manager,
			SecureShellChannelOpen open, SecureShellChannelOpenConfirmation confirmation, bool locallyOpened)
		{
			openTime = DateTime.Now.ToUniversalTime();
			if (locallyOpened)
			{
				remoteChannel = confirmation.SenderChannel;
				remoteWindow = confirmation.InitialWindowSize;
				localChannel = open.SenderChannel;
				localWindow = open.InitialWindowSize;
				maxPacketSize = Math.Min(32768u, Math.Max(confirmation.MaximumPacketSize, 256u));
			}
			else
			{
				remoteChannel = open.SenderChannel;
				remoteWindow = open.InitialWindowSize;
				localChannel = confirmation.SenderChannel;
				localWindow = confirmation.InitialWindowSize;
				maxPacketSize = Math.Min(32768u, Math.Max(open.MaximumPacketSize, 256u));
			}
			packetBuffer = new CommonSocketPacketBuffer(remoteChannel);
			this.channel = channel;
			this.manager = manager;
			pendingReplies = new Queue<PendingReply>();
		}

		// Passes received data to the subsystem.
		private void OnDataReceived(byte[] buffer, int offset, int count)
		{
			subsystem.OnData(buffer, offset, count);
			AdjustWindow();
		}

		public int Send(byte[] buffer, int offset, int count)
		{
			return SendData(-1, buffer, offset, count);
		}

		private void SendPacket(SecureShellPacketType packetType)
		{
			lock (packetBuffer)
			{
				packetBuffer.SetPacketType(packetType);
				channel.Write(packetBuffer);
			}
		}

		private void SendMessage(SecureShellMessage message)
		{
			lock (packetBuffer)
			{
				packetBuffer.SetMessage(message);
				channel.Write(packetBuffer);
			}
		}

		internal void Abort()
		{
			lock (syncRoot)
			{
				state |= ChannelState.Aborted;
				if (subsystem == null)
					return;
			}
			subsystem.Close();
		}

		internal bool AttachSubsystem(SecureSocketSubsystem subsystem)
		{
			if (subsystem == null)
				throw new ArgumentNullException("subsystem");

			lock (syncRoot)
			{
				if (state != 0)
					return false;
				if (this.subsystem != null)
					return false;
			}

			this.subsystem = subsystem;

			lock (syncRoot)
			{
				state |= ChannelState.Opened;
				this.subsystem.OnOpened();
				AdjustWindow();
			}
			return true;
		}

		public void Close(int? exitStatus)
		{
			lock (syncRoot)
			{
				if ((state & ChannelState.CloseSent) != ChannelState.CloseSent &&
				    (state & ChannelState.Aborted) != ChannelState.Aborted)
				{
					state |= ChannelState.CloseSent;
					if (exitStatus.HasValue)
						SendMessage(new SecureShellChannelRequest("exit-status", exitStatus.Value));
					SendPacket(SecureShellPacketType.ChannelClose);
				}
			}
		}

		internal void Dispatch(SecureShellPacketType packetType, SecureShellData data)
		{
			if ((state & ChannelState.Aborted) == ChannelState.Aborted)
				throw new SshServerKeyExchangeException(true, SecureShellStatus.ByApplication,
					"Received packet in an unsuitable channel state.");

			switch (packetType)
			{
				case SecureShellPacketType.ChannelWindowAdjust:
					uint increment = data.ReadUInt32();
					remoteWindow += increment;
					if (remoteWindow > 4294967295L)
						throw new SshServerKeyExchangeException(true, SecureShellStatus.ProtocolError,
							"Remote window size overflow.");
					return;

				case SecureShellPacketType.ChannelExtendedData:
				case SecureShellPacketType.ChannelData:
					// Skip the data type code.
					if (packetType == SecureShellPacketType.ChannelExtendedData)
						data.ReadInt32();

					int length = data.ReadInt32();
					if (length == 0)
						return;

					lock (syncRoot)
					{
						if ((state & (ChannelState.Opened | ChannelState.EofReceived)) != ChannelState.Opened)
							throw new SshServerKeyExchangeException(true, SecureShellStatus.ProtocolError,
								"Received data in an unsuitable channel state.");
						if (length > localWindow)
							throw new SshServerKeyExchangeException(true, SecureShellStatus.ProtocolError,
								"Received too much data, exceeding the local window size.");
						localWindow -= length;
						bytesReceived += length;
					}

					OnDataReceived(data.GetBuffer(), data.Index, length);
					data.Skip(length);
					return;

				case SecureShellPacketType.ChannelEof:
					lock (syncRoot)
					{
						if ((state & ChannelState.EofReceived) == ChannelState.EofReceived)
							throw new SshServerKeyExchangeException(true, SecureShellStatus.ProtocolError,
								"Received EOF in an unsuitable channel state.");
						state |= ChannelState.EofReceived;
						if (subsystem == null)
						{
							Close(null);
							return;
						}
					}
					subsystem.OnEof();
					return;

				case SecureShellPacketType.ChannelClose:
					lock (syncRoot)
					{
						if ((state & ChannelState.CloseReceived) == ChannelState.CloseReceived)
							throw new SshServerKeyExchangeException(true, SecureShellStatus.ProtocolError,
								"Received EOF in an unsuitable channel state.");
						state |= ChannelState.CloseReceived;
						if (subsystem == null)
							return;
					}
					subsystem.Close();
					return;

				case SecureShellPacketType.ChannelRequest:
					SecureShellChannelRequest request = new SecureShellChannelRequest(data);
					switch (request.RequestType)
					{
						case "shell":
							if (StartSubsystem(null, null, request.WantReply))
								return;
							break;
						case "exec":
							if (StartSubsystem(null, request.Argument, request.WantReply))
								return;
							break;
						case "subsystem":
							if (StartSubsystem(request.Argument, null, request.WantReply))
								return;
							break;
						case "pty-req":
							if (subsystem == null)
							{
								terminal = request.Argument;
								terminalColumns = request.Width;
								terminalRows = request.Height;
								if (request.WantReply)
									SendPacket(SecureShellPacketType.ChannelSuccess);
								return;
							}
							break;
						case "window-change":
							if (terminal != null)
							{
								terminalColumns = request.Width;
								terminalRows = request.Height;
								if (subsystem != null)
									subsystem.OnTerminalSize(terminal, terminalColumns, terminalRows);
								if (request.WantReply)
									SendPacket(SecureShellPacketType.ChannelSuccess);
								return;
							}
							break;
					}

					// Request not handled.
					if (request.WantReply)
						SendPacket(SecureShellPacketType.ChannelFailure);
					return;

				case SecureShellPacketType.ChannelSuccess:
				case SecureShellPacketType.ChannelFailure:
					PendingReply pending = PendingReply.None;
					lock (syncRoot)
					{
						if (pendingReplies.Count > 0)
							pending = pendingReplies.Dequeue();
					}

					if (pending != PendingReply.Subsystem)
						throw new SshServerKeyExchangeException(true, SecureShellStatus.ProtocolError,
							"Unexpected packet received.");

					if (packetType == SecureShellPacketType.ChannelSuccess)
					{
						lock (syncRoot)
						{
							state |= ChannelState.Opened;
						}
						subsystem.OnOpened();
						AdjustWindow();
						return;
					}

					subsystem.Close();
					return;

				default:
					throw new SshServerKeyExchangeException(true, SecureShellStatus.ProtocolError,
						"Unknown packet received.");
			}
		}

		public void AdjustWindow()
		{
			lock (syncRoot)
			{
				uint increment = 0u;
				int windowSize = subsystem.WindowSize;
				if (windowSize >= localWindow && localWindow < windowSize / 2)
				{
					increment = (uint)(windowSize - localWindow);
					localWindow = windowSize;
				}

				if (increment > 0u)
					SendMessage(new SecureShellWindowAdjust(increment));
			}
		}

		public void SendEof()
		{
			lock (syncRoot)
			{
				if ((state & ChannelState.EofSent) != ChannelState.EofSent &&
				    (state & ChannelState.Aborted) != ChannelState.Aborted)
				{
					state |= ChannelState.EofSent;
					SendPacket(SecureShellPacketType.ChannelEof);
				}
			}
		}

		void SecureShellSessionChannel.RequestSubsystem(SecureSocketSubsystem subsystem, string command)
		{
			lock (syncRoot)
			{
				if (state != 0)
					throw new SshServerKeyExchangeException(true, SecureShellStatus.ByApplication,
						"Subsystem cannot be requested in the current state.");
				if (this.subsystem != null)
					throw new SshServerKeyExchangeException(true, SecureShellStatus.ByApplication,
						"Subsystem was already requested.");
				this.subsystem = subsystem;
			}

			this.subsystem.OnTerminalSize(terminal, terminalColumns, terminalRows);

			string requestType = subsystem.Name;
			if (requestType != null && requestType != "exec" && requestType != "shell")
			{
				this.subsystem.Start(this, null);
				command = subsystem.Name;
				requestType = "subsystem";
			}
			else
			{
				this.subsystem.Start(this, command);
				if (command == null)
					requestType = "shell";
				else
					requestType = "exec";
			}

			lock (syncRoot)
			{
				SecureShellChannelRequest request = new SecureShellChannelRequest(requestType, command);
				SendMessage(request);
				pendingReplies.Enqueue(PendingReply.Subsystem);
			}
		}

		string SecureShellChannelInfo.ClientName
		{
			get { return channel.PeerName; }
		}

		bool SecureShellChannelInfo.IsClosed
		{
			get { return (state & ChannelState.CloseReceived) == ChannelState.CloseReceived; }
		}

		DateTime SecureShellSessionChannel.OpenTime
		{
			get { return openTime; }
		}

		int SecureShellChannelInfo.ChannelId
		{
			get { return localChannel; }
		}

		public int LocalChannel
		{
			get { return localChannel; }
		}

		public int RemoteChannel
		{
			get { return remoteChannel; }
		}

		long SecureShellSessionChannel.BytesIn
		{
			get { return bytesReceived; }
		}

		long SecureShellSessionChannel.BytesOut
		{
			get { return bytesSent; }
		}

		string SecureShellSessionChannel.RequestTypeString
		{
			get
			{
				if (subsystem == null)
					return "none";
				return subsystem.Name;
			}
		}

		SecureSocketSubsystem SecureShellSessionChannel.Manager
		{
			get { return subsystem; }
		}

		// Channel packet.
		private class CommonSocketPacketBuffer : PacketBuffer
		{
			private SecureShellMessage message;
			private int dataOffset;
			private int dataLength;
			private int dataType;
			private byte[] data;
			private readonly int remoteChannel;

			public CommonSocketPacketBuffer(int remoteChannel)
				: base(default(SecureShellPacketType))
			{
				this.remoteChannel = remoteChannel;
			}

			public void SetMessage(SecureShellMessage message)
			{
				this.message = message;
				data = null;
				PacketType = message.PacketType;
			}

			public void SetPacketType(SecureShellPacketType packetType)
			{
				message = null;
				data = null;
				PacketType = packetType;
			}

			// Print contents.
			protected override void WriteContents(SecureShellData output)
			{
				// Recipient channel.
				output.WriteInt32(remoteChannel);

				if (message != null)
				{
					message.WriteTo(output);
					return;
				}

				// Print applicable data.
				if (data != null)
				{
					if (dataType != -1)
						output.WriteInt32(dataType);
					output.WriteBytes(data, dataOffset, dataLength);
				}
			}

			// Can ignore.
			public override bool Ignorable
			{
				get
				{
					if (message == null)
						return true;
					SecureShellChannelRequest request =
						message
						as SecureShellChannelRequest;
					return request == null || request.WantReply;
				}
			}
		}

		private enum PendingReply
		{
			None = 0,
			Subsystem = 1,
		}

		#region Members.

		// State of this channel.
		private ChannelState state;
		private long bytesSent;
		private long bytesReceived;
		private string terminal;
		private int terminalRows;
		private int terminalColumns;

		// Subsystem.
		private SecureSocketSubsystem subsystem;

		private readonly SecureShellChannelManager manager;
		private readonly DateTime openTime;
		private readonly CommonSocketPacketBuffer packetBuffer;
		private readonly SecureShellCommonChannel channel;
		private readonly Queue<PendingReply> pendingReplies;
		private readonly int localChannel;
		private readonly int remoteChannel;
		private long localWindow;
		private readonly uint maxPacketSize;
		private long remoteWindow;

		private object syncRoot = new object();

		#endregion
	}

	#endregion

	#endregion
}
