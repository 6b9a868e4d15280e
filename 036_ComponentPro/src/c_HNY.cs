/// <summary>
/// Adapts one SSH channel to the c_JNX terminal interface. Reads, writes, polling, resizing and
/// break signals pass straight to the channel, and each send or receive is logged through the
/// owning client. Readiness checks report data when bytes are buffered, or when the channel has
/// closed while this adapter is still open. Closing through c_Q2 closes the channel once and marks
/// the adapter closed.
/// </summary>
internal class c_HNY : c_JNX
{
	internal c_HNY(ComponentPro.Net.Terminal.SshClient client, ComponentPro.Net.SecureShellChannel channel, c_PNX settings) : this(client, channel, settings, null)
	{
	}

	/// <summary>
	/// Only this overload stores shell settings. When they are null, c_SNX falls back to the
	/// channel's protocol break.
	/// </summary>
	internal c_HNY(ComponentPro.Net.Terminal.SshClient client, ComponentPro.Net.SecureShellChannel channel, c_PNX settings, c_KNX shellSettings)
	{
		m_client = client;
		m_channel = channel;
		_terminalSettings = settings;
		_shellSettings = shellSettings;
	}

	public override c_PNX c_PMD
	{
		get
		{
			return _terminalSettings;
		}
	}

	public override int c_T2
	{
		get
		{
			return m_channel.GetAvailable();
		}
	}

	public override bool c_Q1
	{
		get
		{
			if (m_channel.GetAvailable() > 0)
			{
				return true;
			}
			// A channel closed by the other side, but not yet closed here, still counts as ready,
			// so a caller goes on to read and sees the close.
			if (m_channel.State == ComponentPro.Net.SecureShellChannelState.Closed && !m_disposed)
			{
				return true;
			}
			return false;
		}
	}

	public override int c_ZNX
	{
		get
		{
			ComponentPro.Net.SecureShellExitStatus exitStatus = m_channel.ExitStatus;
			// Until the channel has an exit status, 0 is reported.
			if (exitStatus == null)
			{
				return 0;
			}
			return (int)exitStatus.ExitCode;
		}
	}

	public override int c_COX
	{
		get
		{
			return m_channel.TerminalWidth;
		}
	}

	public override int c_DOX
	{
		get
		{
			return m_channel.TerminalHeight;
		}
	}

	public override c_LZX c_U1()
	{
		// Same test as c_Q1, but taken under the channel lock, so it does not interleave with a
		// poll in c_V1.
		lock (m_channel)
		{
			if (m_channel.GetAvailable() > 0)
			{
				return c_LZX.Data;
			}
			if (m_channel.State == ComponentPro.Net.SecureShellChannelState.Closed && !m_disposed)
			{
				return c_LZX.Data;
			}
			return c_LZX.Timeout;
		}
	}

	public override c_MNX c_V1(int milliseconds)
	{
		lock (m_channel)
		{
			bool flag = m_channel.Poll(milliseconds, System.Net.Sockets.SelectMode.SelectRead);
			c_MNX result;
			if (!flag)
			{
				result = c_MNX.Timeout;
			}
			else if (m_channel.Available > 0)
			{
				result = c_MNX.Data;
			}
			else
			{
				result = c_MNX.EndOfTransmission;
			}
			return result;
		}
	}

	public override int c_L2(byte[] buffer, int offset, int length)
	{
		int retval = m_channel.Send(buffer, offset, length);
		// Both log entries use the count Send returned, so the data trace covers only the bytes
		// actually sent from offset.
		m_client.c_NCA(ComponentPro.Diagnostics.TraceEventType.Verbose, default(c_LCA), "Sent {0} bytes of data.", retval);
		m_client.c_NCA(ComponentPro.Diagnostics.TraceEventType.Data, default(c_LCA), "Sent data: ", buffer, offset, retval);
		return retval;
	}

	public override int c_O2(byte[] buffer, int offset, int length)
	{
		int retval = m_channel.Receive(buffer, offset, length);
		m_client.c_NCA(ComponentPro.Diagnostics.TraceEventType.Verbose, default(c_LCA), "Received {0} bytes of data.", retval);
		m_client.c_NCA(ComponentPro.Diagnostics.TraceEventType.Data, default(c_LCA), "Received data: ", buffer, offset, retval);
		return retval;
	}

	public override void c_RNX(int width, int height)
	{
		m_channel.SetTerminalSize(width, height);
		m_client.c_NCA(ComponentPro.Diagnostics.TraceEventType.Verbose, default(c_LCA), "Set terminal size to {0}x{1}.", width, height);
	}

	public override void c_SNX(int timeout)
	{
		// Break and any unlisted value use the channel's break with the timeout. ControlC,
		// ControlX and ControlZ instead send the one byte 3, 24 or 26 as ordinary data and ignore
		// the timeout.
		switch ((_shellSettings == null) ? ComponentPro.Net.Terminal.BreakSequence.Break : _shellSettings.c_L5X)
		{
		default:
			m_channel.SendBreak(timeout);
			break;
		case ComponentPro.Net.Terminal.BreakSequence.ControlC:
			this.c_L2(ControlCCharacters, 0, ControlCCharacters.Length);
			break;
		case ComponentPro.Net.Terminal.BreakSequence.ControlX:
			this.c_L2(ControlXCharacters, 0, ControlXCharacters.Length);
			break;
		case ComponentPro.Net.Terminal.BreakSequence.ControlZ:
			this.c_L2(ControlZCharacters, 0, ControlZCharacters.Length);
			break;
		}
	}

	public override bool c_EOX
	{
		get
		{
			// True only when the mode is Required. Setting false stores Preferred.
			return m_channel.c_HND == c_LKD.Required;
		}
		set
		{
			m_channel.c_HND = (value ? c_LKD.Required : c_LKD.Preferred);
		}
	}

	public override void c_Q2()
	{
		// Repeated calls return early, so the channel is closed at most once.
		if (m_disposed)
		{
			return;
		}
		if (m_channel != null)
		{
			m_channel.Close();
		}
		// This is set even when the channel is null. From then on, c_Q1 and c_U1 no longer treat a
		// closed channel as ready.
		m_disposed = true;
	}

	public const string c_KNY = "vt100";

	public const int c_MNY = 80;

	public const int c_LNY = 25;

	private ComponentPro.Net.Terminal.SshClient m_client;

	private ComponentPro.Net.SecureShellChannel m_channel;

	private bool m_disposed;

	private readonly c_PNX _terminalSettings;

	private readonly c_KNX _shellSettings;

	private static readonly byte[] ControlCCharacters = new byte[] { 3 };

	private static readonly byte[] ControlXCharacters = new byte[] { 24 };

	private static readonly byte[] ControlZCharacters = new byte[] { 26 };
}
