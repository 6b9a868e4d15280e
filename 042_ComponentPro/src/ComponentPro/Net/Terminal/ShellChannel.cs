/*
 * Adapts an SSH session channel to the terminal shell API. SshTerminalShell hands its base class a
 * ShellChannelImp2 built over the given channel. That class forwards state queries, reads, writes,
 * breaks and resizes to the SecureShellChannel, and traces each transfer through the owning
 * client. Connection state combines unread data, the channel state and a local closed flag, so a
 * channel still reports connected while buffered data remains, even after Close.
 */
using System.Net.Sockets;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;

//
// Private classes for SshClient implementation.
//
namespace ComponentPro.Net.Terminal
{
	//
	// The TerminalShell running on an SSH channel.
	//
	class SshTerminalShell : TerminalShell
	{
		/// <summary>
		/// Uses the three-argument channel constructor, so the channel gets no client shell options
		/// and SendBreak goes to the channel's own break request.
		/// </summary>
		internal SshTerminalShell(SshClient client, SecureShellChannel secureChannel, ShellChannelOptions options)
			: base(new ShellChannelImp2(client, secureChannel, options))
		{
		}

		/// <summary>
		/// Gives callers inside the assembly access to the inherited shell detection.
		/// </summary>
		internal void DetectShell()
		{
			DetectKnownShell();
		}
	}

	//
	// The ShellChannel implementation.
	//
	class ShellChannelImp2 : ShellChannel
	{
		public const int DefaultTerminalHeight = 25;
		public const string DefaultTerminalType = "vt100";
		public const int DefaultTerminalWidth = 80;

		private SecureShellChannel sshChannel = null;
		private SecureShellConnection connection;
		/// <summary>
		/// Set by Close and never reset; after that, state queries report connected only while
		/// unread data remains.
		/// </summary>
		private bool closed = false;
		private readonly ShellChannelOptions options;
		/// <summary>
		/// Null when built through the three-argument constructor; SendBreak then skips the
		/// configured break sequence.
		/// </summary>
		private readonly SshClientShellOptions clientOptions;

		private SshClient client;

		internal ShellChannelImp2(SshClient client, SecureShellChannel secureChannel, ShellChannelOptions options)
			: this(client, secureChannel, options, null)
		{
		}

		internal ShellChannelImp2(SshClient client, SecureShellChannel secureChannel, ShellChannelOptions options, SshClientShellOptions clientOptions)
		{
			this.client = client;
			// Captured once here, so KeepAlive uses the connection the client held at construction
			// time.
			this.connection = client.Connection;
			this.sshChannel = secureChannel;
			this.options = options;
			this.clientOptions = clientOptions;
		}

		/// <summary>
		/// Same rule as Connected, but evaluated under the channel's lock: pending data counts as
		/// connected; otherwise the channel must be Opened or Transmit and not closed locally.
		/// </summary>
		public override ShellChannelState GetSessionStatus()
		{
			lock (sshChannel)
			{
				if (sshChannel.GetAvailable() > 0)
				{
					return ShellChannelState.Connected;
				}
				else if ((sshChannel.State == SecureShellChannelState.Opened || sshChannel.State == SecureShellChannelState.Transmit) && !closed)
				{
					return ShellChannelState.Connected;
				}
				else
				{
					return ShellChannelState.NotConnected;
				}
			}
		}

		public override ShellChannelOptions Options
		{
			get
			{
				return options;
			}
		}

		public override int ExitCode
		{
			get
			{
				// No reported exit status maps to 0, which callers cannot tell apart from a real
				// zero exit code.
				SecureShellExitStatus status = sshChannel.ExitStatus;
				if (status == null)
				{
					return 0;
				}
				return (int)status.ExitCode;
			}
		}

		/// <summary>
		/// The timeout goes from microseconds to the channel's milliseconds by integer division, so
		/// 1500 becomes 1 and anything under 1000 becomes 0. A ready channel with no bytes to read
		/// is reported as Closed.
		/// </summary>
		public override PollResult Poll(int microSeconds)
		{
			lock (sshChannel)
			{
				if (!this.sshChannel.Poll(microSeconds / 1000))
				{
					return PollResult.NoData;
				}
				if (this.sshChannel.Available > 0)
				{
					return PollResult.DataAvailable;
				}
				return PollResult.Closed;
			}
		}

		public override void Close()
		{
			// Repeat calls return early, so the channel is closed at most once.
			if (this.closed)
			{
				return;
			}
			if (this.sshChannel != null)
			{
				this.sshChannel.Close();
			}
			this.closed = true;
		}

		public override bool Connected
		{
			get
			{
				if (this.sshChannel.GetAvailable() > 0)
				{
					// there is data waiting.
					return true;
				}
				
				if ((this.sshChannel.State == SecureShellChannelState.Opened || this.sshChannel.State == SecureShellChannelState.Transmit) && !this.closed)
				{
					// channel is open and not closed.
					return true;
				}
				return false;
			}
		}

		public override int Available
		{
			get
			{
				return this.sshChannel.GetAvailable();
			}
		}

		public override void KeepAlive()
		{
			this.connection.KeepAlive();
		}

		public override int Receive(byte[] buffer, int offset, int count)
		{
			int count2 = sshChannel.Receive(buffer, offset, count);
			client.TraceEvent(TraceEventType.Verbose, 0, "Received {0} bytes.", count2);
			client.TraceEvent(TraceEventType.Transfer, 0, "<= data: ", buffer, offset, count2);
			return count2;
		}

		public override int Send(byte[] buffer, int offset, int count)
		{
			int count2 = sshChannel.Send(buffer, offset, count);
			client.TraceEvent(TraceEventType.Verbose, 0, "Sent {0} bytes of data.", count2);
			client.TraceEvent(TraceEventType.Transfer, 0, "data =>: ", buffer, offset, count2);
			return count2;
		}

		private static readonly byte[] _ControlC = new byte[] { 0x3 };
		private static readonly byte[] _ControlX = new byte[] { 0x18 };
		private static readonly byte[] _ControlZ = new byte[] { 0x1A };

		/// <summary>
		/// A configured sequence sends its single control byte as ordinary data through Send, so it
		/// is traced. With no client options, or any other sequence value, the channel's break
		/// request with the given length is used instead.
		/// </summary>
		public override void SendBreak(int breakLength)
		{
			if (clientOptions != null)
			{
				switch (clientOptions.BreakSequence)
				{
					case BreakSequence.ControlC:
						Send(_ControlC, 0, _ControlC.Length);
						return;

					case BreakSequence.ControlX:
						Send(_ControlX, 0, _ControlX.Length);
						return;

					case BreakSequence.ControlZ:
						Send(_ControlZ, 0, _ControlZ.Length);
						return;
				}
			}
			this.sshChannel.SendBreak(breakLength);
		}

		public override void SetTerminalSize(int width, int height)
		{
			this.sshChannel.SetTerminalSize(width, height);
			client.TraceEvent(TraceEventType.Verbose, 0, "Set terminal size to {0}x{1}.", width, height);
		}

		/// <summary>
		/// True merges extended data into the normal stream; false keeps it apart as stderr.
		/// </summary>
		public override bool TreatExtendedDataAsNormal
		{
			get
			{
				return sshChannel.ExtendedDataMode == SecureShellChannelExtendedDataMode.Normal;
			}
			set
			{
				if (value)
				{
					sshChannel.ExtendedDataMode = SecureShellChannelExtendedDataMode.Normal;
				}
				else
				{
					sshChannel.ExtendedDataMode = SecureShellChannelExtendedDataMode.StdError;
				}
			}
		}

		public override int TerminalHeight
		{
			get
			{
				return sshChannel.TerminalHeight;
			}
		}

		public override int TerminalWidth
		{
			get
			{
				return sshChannel.TerminalWidth;
			}
		}
	}
}
