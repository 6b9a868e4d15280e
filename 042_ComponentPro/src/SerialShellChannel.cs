/*
 * Presents a serial port as a shell channel. The constructor opens the port, retrying on
 * access-denied errors. Poll keeps at most one asynchronous read pending and moves completed bytes
 * into receiveMemory, which Receive and Available drain. Send writes straight to the port's base
 * stream, and the terminal size is only stored.
 */
using System;
using System.Threading;
using ComponentPro.Net.Terminal;
using ComponentPro.Diagnostics;

internal partial class SerialShellChannel : ShellChannel
{
	/// <summary>
	/// A read left pending by a timed-out Poll is reused by the next Poll, so two reads never run
	/// at once.
	/// </summary>
	private IAsyncResult asyncResult;
	private byte[] buffer;
	private int width;
	private int height;

	private readonly int id;
	private readonly ShellChannelOptions options;
	private readonly System.IO.Ports.SerialPort port;
	private readonly SerialPortChannel portChannel;
	private ManagedMemoryStream receiveMemory;

	/// <summary>
	/// Shared across instances and incremented with Interlocked, so each channel gets a distinct
	/// id.
	/// </summary>
	private static int GId;

	internal SerialShellChannel(SerialPortChannel portChannel) : this(portChannel, ShellChannelOptions.Shell | ShellChannelOptions.Terminal, -1, -1)
	{ }

	internal SerialShellChannel(SerialPortChannel portChannel, int width, int height) : this(portChannel, ShellChannelOptions.Shell | ShellChannelOptions.Terminal, width, height)
	{ }

	private SerialShellChannel(SerialPortChannel portChannel, ShellChannelOptions options, int width, int height)
	{
		id = Interlocked.Increment(ref GId);
		this.portChannel = portChannel;
		this.options = options;
		// Negative sizes, such as the -1 passed by the first constructor, fall back to 80 by 24.
		this.width = width >= 0 ? width : 80;
		this.height = height >= 0 ? height : 24;
		port = portChannel.Port;
		receiveMemory = new ManagedMemoryStream();
		buffer = new byte[4096];
		
		if (!port.IsOpen)
		{
			int tries = 1;

			while (!port.IsOpen)
			{
				// multiple instances of serial clients can try and open port at same time
				// on NT platform kernel driver returns "access denied" exception when attempting to open devices from different processes at same moment
				try
				{
					port.Open();
					break; // if attempt is successful, break out of loop
				}
				catch (System.UnauthorizedAccessException) // catch specific exception for "access denied", all others are a cause for panic and outright failure
				{
					Trace(TraceEventType.Verbose, "Attempt {0} to open serial port failed.", tries);

					// At most ten attempts 100 ms apart; the tenth failure rethrows the original
					// exception.
					if (tries >= 10) // give up if we reach our limit
						throw;

					++tries;
					System.Threading.Thread.Sleep(100);  // just give it a little time and try again
				}
			}
		}
	}

	public override void Close()
	{
		port.Close();
	}

	public override ShellChannelState GetSessionStatus()
	{
		if (port.IsOpen)
			return ShellChannelState.Connected;

		return ShellChannelState.NotConnected;
	}

	public override PollResult Poll(int timeout)
	{
		// Buffered bytes are reported first, so no read is started while data is still unread.
		if (receiveMemory.Length > 0)
			return PollResult.DataAvailable;

		if (!port.IsOpen)
			return PollResult.Closed;

		if(asyncResult == null)
			asyncResult = port.BaseStream.BeginRead(buffer, 0, buffer.Length, null, null);

		// A positive timeout is divided by 1000, for example 5000 becomes a 5 ms wait; 0 and -1
		// pass through, and -1 makes WaitOne wait without limit.
		int timeoutInSafeMilliseconds = timeout > 0 ? timeout/1000 : timeout;
		if (!asyncResult.AsyncWaitHandle.WaitOne(timeoutInSafeMilliseconds)) 
			return PollResult.NoData;

		try
		{
			int read = port.BaseStream.EndRead(asyncResult);

			Trace(TraceEventType.Verbose, "Received {0} byte(s) of data.", read);
			Trace(TraceEventType.Transfer, "Received data: ", buffer, 0, read);

			// A zero-byte read with the port still open counts as no data; the 1 ms sleep applies
			// only to positive timeouts.
			if (read <= 0)
			{
				if (!port.IsOpen)
					return PollResult.Closed;

				if(timeoutInSafeMilliseconds > 0)
					Thread.Sleep(1);

				return PollResult.NoData;
			}

			receiveMemory.Write(buffer, 0, read);

			return PollResult.DataAvailable;
		}
		finally
		{
			// Reached only after the wait succeeded, so the next Poll starts a new read.
			asyncResult = null;
		}
	}

	public override int Receive(byte[] buffer, int offset, int count)
	{
		if (buffer == null)
			throw new ArgumentNullException("buffer");
		if (count < 0)
			throw new ArgumentOutOfRangeException("count");
		if (offset < 0)
			throw new ArgumentOutOfRangeException("offset");
		if (offset + count > buffer.Length)
			throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
		if(count == 0)
			return 0;

		if (receiveMemory.Length == 0)
		{
			// Blocks until the port yields data or closes; a closed port returns 0.
			if (Poll(-1) == PollResult.Closed)
				return 0;
		}

		return receiveMemory.Read(buffer, offset, count);
	}

	public override int Send(byte[] buffer, int offset, int count)
	{
		if (buffer == null)
			throw new ArgumentNullException("buffer");
		if (count < 0)
			throw new ArgumentOutOfRangeException("count");
		if (offset < 0)
			throw new ArgumentOutOfRangeException("offset");
		if (offset + count > buffer.Length)
			throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
		if (count == 0)
			return 0;

		port.BaseStream.Write(buffer, offset, count);

		Trace(TraceEventType.Verbose, "Sent {0} byte(s) of data.", count);
		Trace(TraceEventType.Transfer, "Sent data: ", buffer, offset, count);

		return count;
	}

	/// <summary>
	/// These values are only stored; nothing in this class sends them to the port.
	/// </summary>
	public override void SetTerminalSize(int width, int height)
	{
		this.width = width;
		this.height = height;
	}

	public override int Available
	{
		get
		{
			// Polls with timeout 0 only when the buffer is empty.
			if (receiveMemory.Length == 0)
				Poll(0);

			// Clamps the buffer's long length to int range.
			return (int)Math.Min(receiveMemory.Length, int.MaxValue);
		}
	}

	public override bool Connected
	{
		get { return port.IsOpen; }
	}

	public override ShellChannelOptions Options
	{
		get { return options; }
	}

	public override int TerminalHeight
	{
		get { return height; }
	}

	public override int TerminalWidth
	{
		get { return width; }
	}
}
