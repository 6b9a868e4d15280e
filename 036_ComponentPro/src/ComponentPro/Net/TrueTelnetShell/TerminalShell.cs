/*
 * Adapts an SSH shell channel to the terminal connection types. TerminalConnection builds a
 * TerminalConnectionImpl around the client and channel and passes it to its TerminalShell base.
 * Send and Receive forward to the channel and trace both byte counts and payloads through the
 * client. A closed channel still reports readable data until Close sets the _closed flag, so a
 * reader can notice the end of the stream.
 */
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.TrueTelnetShell
{
	class TerminalConnection: TerminalShell
	{
		internal TerminalConnection(SshClient ssh, SecureShellChannel shell, TerminalConnectionSettings settings)
			: base(new TerminalConnectionImpl(ssh, shell, settings), ssh)
		{
		}
		/// <summary>
		/// Hides the inherited Run with an internal method that only forwards to the base
		/// implementation.
		/// </summary>
		internal new void Run()
		{
			base.Run();
		}
	}

	class TerminalConnectionImpl : TerminalConnectionBase
	{
		public const string TerminalEmulation = "vt100";
		public const int TerminalWidth = 80;
		public const int TerminalHeight = 25;

		/// <summary>
		/// These single control bytes are what Ctrl+C, Ctrl+X and Ctrl+Z type. GenerateBreak sends
		/// one of them when the break settings select that key.
		/// </summary>
		private readonly static byte[] BreakSignalSequenceETX = { 0x03 };
		private readonly static byte[] BreakSignalSequenceCAN = { 0x18 };
		private readonly static byte[] BreakSignalSequenceSUB = { 0x1a };

		private SshClient _ssh;
		private SecureShellChannel _shell;
		/// <summary>
		/// Only Close sets this flag. Until then, a channel in the Closed state is reported as
		/// ready to read.
		/// </summary>
		private bool _closed;
		private readonly TerminalConnectionSettings _settings;
		private readonly BreakSequenceSettings _breakSequenceSettings;

		// ========================================================

		internal TerminalConnectionImpl(SshClient ssh, SecureShellChannel shell, TerminalConnectionSettings settings)
			: this(ssh, shell, settings, null)
		{
		}

		internal TerminalConnectionImpl(SshClient ssh, SecureShellChannel shell, TerminalConnectionSettings settings, BreakSequenceSettings breakSequenceSettings)
		{
			_ssh = ssh;
			_shell = shell;
			_settings = settings;
			_breakSequenceSettings = breakSequenceSettings;
		}

		// ========================================================

		public override TerminalConnectionSettings ConnectionSettings
		{
			get { return _settings; }
		}

		public override int BytesAvailable
		{
			get { return _shell.GetAvailable(); }
		}

		public override bool DataAvailable
		{
			get
			{
				if (_shell.GetAvailable() > 0)
					return true;
				// The remote side may close the channel with nothing buffered. Reporting true here
				// lets the reader find the end of data; after Close, false is returned.
				if (_shell.State == SecureShellChannelState.Closed && !_closed)
					return true;
				return false;
			}
		}

		public override int ExitCode
		{
			get
			{
				SecureShellExitStatus status = _shell.ExitStatus;
				// The cast to object makes this a plain reference check that skips any overloaded
				// ==. If no exit status has arrived yet, 0 is returned.
				if ((object)status == null)
					return 0;
				return (int)status.ExitCode;
			}
		}

		public override int Width
		{
			get { return _shell.TerminalWidth; }
		}

		public override int Height
		{
			get { return _shell.TerminalHeight; }
		}

		public override ReadState GetReadState()
		{
			lock (_shell)
			{
				if (_shell.GetAvailable() > 0)
					return ReadState.Ready;
				if (_shell.State == SecureShellChannelState.Closed && !_closed)
					return ReadState.Ready;
				return ReadState.Empty;
			}
		}

		public override DataAvailability Poll(int time)
		{
			lock (_shell)
			{
				// A readable poll with no bytes available means the peer closed the channel, in
				// the manner of socket semantics.
				if (_shell.Poll(time, System.Net.Sockets.SelectMode.SelectRead))
				{
					if (_shell.Available > 0)
						return DataAvailability.Available;
					return DataAvailability.ConnectionClosed;
				}
				return DataAvailability.NotAvailable;
			}
		}

		public override int Send(byte[] b, int index, int length)
		{
			// n may be less than length. The trace covers only the n bytes starting at index.
			int n = _shell.Send(b, index, length);
			_ssh.Trace(TraceEventType.Verbose, 0, "Sent {0} bytes of data.", n);
			_ssh.Trace(TraceEventType.Transfer, 0, "Sent data: ", b, index, n);
			return n;
		}

		public override int Receive(byte[] b, int index, int length)
		{
			int n = _shell.Receive(b, index, length);
			_ssh.Trace(TraceEventType.Verbose, 0, "Received {0} bytes of data.", n);
			_ssh.Trace(TraceEventType.Transfer, 0, "Received data: ", b, index, n);
			return n;
		}

		public override void SetTerminalSize(int width, int height)
		{
			_shell.SetTerminalSize(width, height);
			_ssh.Trace(TraceEventType.Verbose, 0, "Set terminal size to {0}x{1}.", width, height);
		}

		public override void GenerateBreak(int length)
		{
			// The default branch covers RemoteDefault and any other value and uses the channel's
			// own break with the given length. The control-key cases ignore length.
			BreakSequence sequence = _breakSequenceSettings == null ? BreakSequence.RemoteDefault : _breakSequenceSettings.BreakSequence;
			switch (sequence)
			{
				default:
					_shell.SendBreak(length);
					break;
				case BreakSequence.CtrlC:
					Send(BreakSignalSequenceETX, 0, BreakSignalSequenceETX.Length);
					break;
				case BreakSequence.CtrlX:
					Send(BreakSignalSequenceCAN, 0, BreakSignalSequenceCAN.Length);
					break;
				case BreakSequence.CtrlZ:
					Send(BreakSignalSequenceSUB, 0, BreakSignalSequenceSUB.Length);
					break;
			}
		}

		public override bool EnableNagleAlgorithm
		{
			get { return _shell.NagleAlgorithm == NagleState.Enabled; }
			set
			{
				if (value)
					_shell.NagleAlgorithm = NagleState.Enabled;
				else
					_shell.NagleAlgorithm = NagleState.Disabled;
			}
		}

		public override void Close()
		{
			// Repeated calls return early. _closed is set even when there is no channel.
			if (_closed)
				return;
			if (_shell != null)
				_shell.Close();
			_closed = true;
		}
	}
}
