using System;
using System.Text;
using System.Security;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;
using ComponentPro.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

#pragma warning disable 0414 // private field assigned but not used.
#pragma warning disable 0067 // event never used.
#pragma warning disable 0168 // catch variable is never used.
#pragma warning disable 0219 // variable assigned but never used.

internal static class MathUtil
{
	/// <summary>
	/// Returns the smallest argument by CompareTo. At least one argument is required; an empty
	/// array throws IndexOutOfRangeException. On ties the first is kept.
	/// </summary>
	public static T Min<T>(params T[] arg0) where T : IComparable
	{
		T minimum = arg0[0];
		for (int index = 1; index < arg0.Length; index++)
		{
			if (minimum.CompareTo(arg0[index]) > 0)
			{
				minimum = arg0[index];
			}
		}
		return minimum;
	}
}
namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Represents the connection state of the Secure Shell server.
	/// </summary>
	[Serializable]
	public class SshConnectionState
	{
		private readonly bool _connected;
		private readonly int _nativeErrorCode;

		internal SshConnectionState(bool connected, int nativeErrorCode)
		{
			this._connected = connected;
			this._nativeErrorCode = nativeErrorCode;
		}
		/// <summary>
		/// Gets a value indicating whether the Secure Shell client is connected to the server.
		/// </summary>
		public bool Connected
		{
			get
			{
				return _connected;
			}
		}
		/// <summary>
		/// Gets the native diagnostic error code of the Secure Shell server.
		/// </summary>
		public int NativeErrorCode
		{
			get
			{
				return _nativeErrorCode;
			}
		}
		internal static readonly SshConnectionState Default = new SshConnectionState(true, 0);
	}
}
#if TERMINAL_SSH
namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Contains advanced configuration parameters of the <see cref="SshClient"/> class.
	/// </summary>
	[Serializable]
	public class SshConfig : SecureShellConfig
	{
		/// <summary>
		/// Gets or sets a value indicating whether signature padding support is enabled.
		/// </summary>
		public bool EnableSignaturePadding
		{
			get
			{
				return this._enableSignaturePadding;
			}
			set
			{
				_enableSignaturePadding = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether to validate the key of the connecting server is an acceptable key. This property is useful when you want to disable the algorithm switching feature.
		/// </summary>
		public bool EnsureKeyAcceptable
		{
			get
			{
				return _ensureKeyAcceptable;
			}
			set
			{
				_ensureKeyAcceptable = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether to postpone channel closing when the last byte of data is future than the close message.
		/// </summary>
		public bool PostponeChannelClose
		{
			get
			{
				return _postponeChannelClose;
			}
			set
			{
				_postponeChannelClose = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the events should be raised from the current thread.
		/// </summary>
		public bool RaiseEventsFromCurrentThread
		{
			get
			{
				return _raiseEventsFromCurrentThread;
			}
			set
			{
				_raiseEventsFromCurrentThread = value;
			}
		}
		/// <summary>
		/// Gets or sets a <see cref="SecureShellConfig"/> object to be used.
		/// </summary>
		public SecureShellConfig SecureShellConfig
		{
			get
			{
				return _secureShellConfig;
			}
			set
			{
				_secureShellConfig = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether to try password first to improve negotiation performance.
		/// </summary>
		/// <seealso cref="WaitForServerWelcomeMessage"/>
		public bool TryPasswordFirst
		{
			get
			{
				return _tryPasswordFirst;
			}
			set
			{
				_tryPasswordFirst = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether to wait until the welcome message of the connecting server has been retrieved to determine its protocol version.
		/// </summary>
		/// <seealso cref="TryPasswordFirst"/>
		public bool WaitForServerWelcomeMessage
		{
			get
			{
				return _waitForServerWelcomeMessage;
			}
			set
			{
				_waitForServerWelcomeMessage = value;
			}
		}
		/// <summary>
		/// Retrieves a copy of this object.
		/// </summary>
		/// <returns>An object that is a copy of this instance.</returns>
		public SshConfig Clone()
		{
			// Shallow copy; the SecureShellConfig reference is shared with the clone.
			return (SshConfig)(MemberwiseClone());
		}
		/// <summary>
		/// Turns the boolean settings into SshOptions flags. RaiseEventsFromCurrentThread and
		/// SecureShellConfig are not part of the result.
		/// </summary>
		internal SshOptions ToSshOptions()
		{
			SshOptions options = 0;
			if (WaitForServerWelcomeMessage)
			{
				options |= SshOptions.WaitForServerWelcomeMessage;
			}
			if (TryPasswordFirst)
			{
				options |= SshOptions.TryPasswordFirst;
			}
			if (PostponeChannelClose)
			{
				options |= SshOptions.PostponeChannelClose;
			}
			if (EnableSignaturePadding)
			{
				options |= SshOptions.EnableSignaturePadding;
			}
			if (EnsureKeyAcceptable)
			{
				options |= SshOptions.EnsureKeyAcceptable;
			}
			return options;
		}
		private bool _enableSignaturePadding;
		private bool _ensureKeyAcceptable;
		private bool _postponeChannelClose;
		private bool _raiseEventsFromCurrentThread;
		private SecureShellConfig _secureShellConfig;
		private bool _tryPasswordFirst;
		private bool _waitForServerWelcomeMessage;
	}
}
#endif
// c_cj is ShellChannel.cs's SshTerminalShell under another name, on a channel (c_ck) no part holds: not built.
#if TERMINAL_SSH_C_CJ
internal class c_cj : TerminalShell
{
	internal c_cj(SshClient client, SecureShellChannel channel, ShellChannelOptions options)
		: base(new c_ck(client, channel, options))
	{
	}
	internal void c_82bf3abb()
	{
		DetectKnownShell();
	}
}
#endif
namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Provides an encapsulation for interactive shell channels.
	/// </summary>
	public abstract class ShellChannel : IDisposable
	{
		private bool _seldaniaBoolean1;
		private bool _forceTelnetSendEscapeCr;

		/// <summary>
		/// Initializes a new instance of the <see cref="ShellChannel"/> class.
		/// </summary>
		protected ShellChannel()
		{
		}
		/// <summary>
		/// Closes the current connection and frees associated resources.
		/// </summary>
		public abstract void Close();
		/// <summary>
		/// Gets the status of the session.
		/// </summary>
		/// <returns>The state of the session.</returns>
		public abstract ShellChannelState GetSessionStatus();
		/// <summary>
		/// Polls the channel for the given time.
		/// </summary>
		/// <param name="microSeconds">The time to wait, in microseconds.</param>
		/// <returns>The result of the poll.</returns>
		public abstract PollResult Poll(int microSeconds);
		/// <summary>
		/// Receives data into the given buffer.
		/// </summary>
		/// <param name="buffer">The buffer to fill.</param>
		/// <param name="offset">The position in the buffer to start at.</param>
		/// <param name="count">The maximum number of bytes to receive.</param>
		/// <returns>The number of bytes received.</returns>
		public abstract int Receive(byte[] buffer, int offset, int count);
		/// <summary>
		/// Sends data from the given buffer.
		/// </summary>
		/// <param name="buffer">The buffer holding the data.</param>
		/// <param name="offset">The position in the buffer to start at.</param>
		/// <param name="count">The number of bytes to send.</param>
		/// <returns>The number of bytes sent.</returns>
		public abstract int Send(byte[] buffer, int offset, int count);
		/// <summary>
		/// Sets the size of the remote terminal.
		/// </summary>
		/// <param name="width">The width of the terminal.</param>
		/// <param name="height">The height of the terminal.</param>
		public abstract void SetTerminalSize(int width, int height);
		/// <summary>
		/// Gets the number of bytes available to read.
		/// </summary>
		public abstract int Available
		{
			get;
		}
		/// <summary>
		/// Gets a value indicating whether the channel is connected.
		/// </summary>
		public abstract bool Connected
		{
			get;
		}
		/// <summary>
		/// Gets the options of the channel.
		/// </summary>
		public abstract ShellChannelOptions Options
		{
			get;
		}
		/// <summary>
		/// Gets the height of the remote terminal.
		/// </summary>
		public abstract int TerminalHeight
		{
			get;
		}
		/// <summary>
		/// Gets the width of the remote terminal.
		/// </summary>
		public abstract int TerminalWidth
		{
			get;
		}
		/// <summary>
		/// Releases all the resources used by this instance.
		/// </summary>
		public virtual void Dispose()
		{
			// Disposing just calls Close, so derived Close implementations must allow being called
			// more than once.
			Close();
		}
		/// <summary>
		/// Gets a value indicating whether a given bit flag is set in the <see cref="Options"/> value.
		/// </summary>
		/// <param name="option">The flag to test.</param>
		/// <returns><b>true</b> if the given flag is set; <b>false</b> otherwise.</returns>
		public bool HasFlag(ShellChannelOptions option)
		{
			// True only if every bit in option is set; a zero option always gives true.
			return (Options & option) == option;
		}
		/// <summary>
		/// Sends a keep-alive message; the base implementation does nothing.
		/// </summary>
		public virtual void KeepAlive()
		{
		}
		/// <summary>
		/// Sends a break signal to the remote system.
		/// </summary>
		/// <param name="breakLength">Duration of the break, in milliseconds.</param>
		public virtual void SendBreak(int breakLength)
		{
		}
		internal bool SeldaniaBoolean1
		{
			get
			{
				return _seldaniaBoolean1;
			}
			set
			{
				_seldaniaBoolean1 = value;
			}
		}
		internal virtual PutBackMode SeldaniaTerminalPutBackMode
		{
			get
			{
				return PutBackMode.None;
			}
		}
		/// <summary>
		/// Gets the exit code of the remote process.
		/// </summary>
		public virtual int ExitCode
		{
			get
			{
				return 0;
			}
		}
		internal bool ForceTelnetSendEscapeCr
		{
			get
			{
				return _forceTelnetSendEscapeCr;
			}
			set
			{
				_forceTelnetSendEscapeCr = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether extended data is treated as normal data.
		/// </summary>
		public virtual bool TreatExtendedDataAsNormal
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
	}
}
// The SSH tunnel: SshTunnel is built (TERMINAL_SSH; its constructor, handler TunnelHandler and listener are written in
// SshTunnel.cs); c_e, an older copy of the relay TerminalShellPortForward on channel states and client members the
// SSH core has not (Connected channels, IsAlive), is not.
#if TERMINAL_SSH
namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Represents a Secure Shell port forwarding manager.
	/// </summary>
	public partial class SshTunnel : IDisposable, ITunnelOwner
	{
		/// <summary>
		/// Shut downs port forwarding over the specified local port.
		/// </summary>
		public void Close()
		{
			Shutdown(true);
		}
		private void HandleError(Exception error)
		{
			Trace(TraceEventType.Error, "Error while closing socket due to timeout", error);
		}
		void ITunnelOwner.Trace(TraceEventType level, string message, Exception error)
		{
			Trace(level, message, error);
		}
		/// <summary>
		/// Disposal passes false to the shared close routine, while Close passes true.
		/// </summary>
		void IDisposable.Dispose()
		{
			Shutdown(false);
		}
		private readonly SshClient _client;
		private bool _closed;
		private readonly IPEndPoint _localEndPoint;
		private readonly SecureShellForwardingHandle _forwardingHandle;
		private readonly string _host;
		private readonly int _port;
		private readonly SecureShellConnection _connection;
		private readonly TunnelHandler _handler;
	}
}
#endif
#if TERMINAL_SSH_TUNNEL_C_E
internal partial class c_e
{
	/// <summary>
	/// Proxies one accepted socket over one SSH channel. Each direction has its own 16384-byte
	/// buffer.
	/// </summary>
	private readonly byte[] _channelBuffer;
	private readonly byte[] _socketBuffer;
	private readonly SecureShellChannel _channel;
	private int _sentOffset;
	private bool _sending;
	private readonly int _id;
	private static int _lastId;
	private bool _eofReceived;
	private readonly Socket _socket;
	private readonly SshClient _client;
	private readonly object _syncRoot;
	private int _receivedCount;

	public c_e(SshClient client, Socket socket, SecureShellChannel channel)
	{
		// Ids come from a process-wide counter incremented atomically, so each instance gets a
		// distinct id even when created on different threads.
		this._id = Interlocked.Increment(ref _lastId);

		this._client = client;
		this._socket = socket;
		this._channel = channel;
		this._syncRoot = new object();

		this._channelBuffer = new byte[16384];
		this._socketBuffer = new byte[16384];

		// Extended data on stderr is discarded. Data and end-of-data reach this class through
		// ExtendedDataReceived, not by polling.
		this._channel.ExtendedDataMode = SecureShellChannelExtendedDataMode.DiscardDataOnStdErr
			| SecureShellChannelExtendedDataMode.HandleLocalEchoOnClientSide
			| SecureShellChannelExtendedDataMode.HandleTermcapOnClientSide
			| SecureShellChannelExtendedDataMode.HandleBreakOnClientSide;
		this._channel.ExtendedDataReceived += new EventHandler<SshExtendedDataReceivedEventArgs>(OnExtendedDataReceived);
		// Reading from the socket starts before the first pump, so both directions are active once
		// the constructor returns.
		this._socket.BeginReceive(this._socketBuffer, 0, this._socketBuffer.Length, SocketFlags.None, new AsyncCallback(OnReceiveCompleted), null);

		// Sends any channel data that arrived before the handler was attached.
		lock (this._syncRoot)
		{
			PumpToSocket();
		}
	}
	public int Id
	{
		get
		{
			return this._id;
		}
	}
	/// <summary>
	/// Treats as expected any SecureShellException raised after forwarding stopped, any
	/// ObjectDisposedException, and socket error 10053 (connection aborted by the local host).
	/// These end the tunnel without being logged.
	/// </summary>
	private bool IsExpectedError(Exception error)
	{
		bool expected;
		expected = (error is SecureShellException && !CanForward()) || error is ObjectDisposedException;
		bool handled = expected;
		bool result = expected;
		if ((!handled))
		{
			SocketException socketError;
			if ((socketError = error as SocketException) != null && socketError.ErrorCode == 10053)
			{
				result = true;
			}
		}
		return result;
	}
	/// <summary>
	/// Sends EOF then shuts down the channel, only while forwarding is still possible; all errors
	/// are swallowed so it can be called from error paths.
	/// </summary>
	internal void c_cfa1c227()
	{
		try
		{
			if (CanForward())
			{
				this._channel.SendEof();
				this._channel.Shutdown();
			}
		}
		catch
		{
		}
	}
	/// <summary>
	/// Closes the socket if still connected and swallows errors, so it can be called from catch
	/// blocks.
	/// </summary>
	internal void c_6f338774()
	{
		try
		{
			if (this._socket.Connected)
			{
				this._socket.Close();
			}
		}
		catch
		{
		}
	}
	/// <summary>
	/// Only type code 0 is handled. A zero-length event marks end of data; a broken channel is also
	/// reported to the client. Either way the pump then runs so buffered data is flushed or the
	/// socket is closed.
	/// </summary>
	private void OnExtendedDataReceived(object sender, SshExtendedDataReceivedEventArgs e)
	{
		try
		{
			if (e.TypeCode == 0)
			{
				lock (this._syncRoot)
				{
					if (e.Length == 0)
					{
						if (this._channel.State == SecureShellChannelState.Broken)
						{
							this._client.c_8843cbf9(this);
						}
						this._eofReceived = true;
					}
					PumpToSocket();
				}
			}
		}
		catch (Exception error)
		{
			try
			{
				if (!IsExpectedError(error))
				{
					c_aaa2aaab("Error while proxying data", error);
				}
				c_6f338774();
			}
			catch (Exception closeError)
			{
				c_aaa2aaab("Error while closing socket", closeError);
			}
		}
	}
	/// <summary>
	/// Clears _sending before anything else so PumpToSocket can start the next send. If the socket
	/// is no longer connected, EndSend is not called and the pump stops.
	/// </summary>
	private void OnSendCompleted(IAsyncResult result)
	{
		try
		{
			lock (this._syncRoot)
			{
				this._sending = false;
				if (this._socket.Connected)
				{
					this._sentOffset += this._socket.EndSend(result);
					PumpToSocket();
				}
			}
		}
		catch (Exception error)
		{
			if (!IsExpectedError(error))
			{
				c_aaa2aaab("Error while proxying data", error);
			}
			c_6f338774();
		}
	}
	/// <summary>
	/// Socket-to-channel direction. A zero read, a disconnected socket or a disposed socket all
	/// count as end of input and shut the channel down.
	/// </summary>
	private void OnReceiveCompleted(IAsyncResult result)
	{
		int received;
		try
		{
			try
			{
				if (!this._socket.Connected)
				{
					received = 0;
				}
				else
				{
					received = this._socket.EndReceive(result);
				}
			}
			catch (ObjectDisposedException)
			{
				received = 0;
			}
			if (received == 0)
			{
				if (CanForward())
				{
					this._channel.Shutdown();
				}
			}
			else
			{
				int offset = 0;
				// Channel.Send may accept only part of the data, so the loop keeps sending until
				// the whole read is pushed, stopping silently if forwarding ends part way.
				while (received > 0)
				{
					if (!CanForward())
					{
						return;
					}
					int sent = this._channel.Send(this._socketBuffer, offset, received);
					offset += sent;
					received -= sent;
				}
				try
				{
					if (this._socket.Connected)
					{
						// The next receive is posted only after the previous read is fully sent,
						// which is why a single socket buffer is enough.
						this._socket.BeginReceive(this._socketBuffer, 0, this._socketBuffer.Length, SocketFlags.None, new AsyncCallback(OnReceiveCompleted), null);
						return;
					}
				}
				catch
				{
				}
				// Reached when the socket is gone or BeginReceive threw; sends EOF and shuts the
				// channel down.
				c_cfa1c227();
			}
		}
		catch (Exception error)
		{
			bool expected = IsExpectedError(error);
			if (!(expected))
			{
				c_aaa2aaab("Error while proxying data", error);
			}
			c_cfa1c227();
		}
	}
	/// <summary>
	/// Forwarding stops once the channel reported end of data, leaves the Connected state, or the
	/// client is no longer alive.
	/// </summary>
	private bool CanForward()
	{
		return !this._eofReceived && this._channel.State == SecureShellChannelState.Connected && this._client.IsAlive;
	}

	/// <summary>
	/// Moves channel data to the socket; callers must hold _syncRoot. At most one BeginSend is
	/// outstanding, and _sending stays true until OnSendCompleted runs, so a second call in that
	/// window does nothing.
	/// </summary>
	private void PumpToSocket()
	{
		if (this._sending)
		{
			return;
		}

		// Returns early when there is nothing to read and the channel has not ended, so the EOF
		// path below runs only after a zero-length type-0 event.
		if (this._channel.Available <= 0 && !this._eofReceived)
		{
			return;
		}

		// The buffer is only rewound when everything received has been sent. Otherwise new channel
		// data is appended after _receivedCount, so an unsent tail is never overwritten.
		if (this._sentOffset == this._receivedCount)
		{
			this._receivedCount = 0;
			this._sentOffset = 0;
		}
		// Fills only the free space after _receivedCount. Once _eofReceived is set this call is
		// still made with no data available, so a zero result is expected here.
		this._receivedCount += this._channel.Receive(this._channelBuffer, this._receivedCount, this._channelBuffer.Length - this._receivedCount);
		if (!this._socket.Connected)
		{
			return;
		}
		// Equal counts after a receive mean the channel gave nothing new. Since the early return
		// above only lets this happen once EOF is seen, the socket's send side is shut and the
		// socket closed.
		if (this._receivedCount > this._sentOffset)
		{
			this._sending = true;
			// Sends the whole unsent range [_sentOffset, _receivedCount). EndSend may report fewer
			// bytes; OnSendCompleted adds the real count to _sentOffset and calls back here for
			// the rest.
			this._socket.BeginSend(this._channelBuffer, this._sentOffset, this._receivedCount - this._sentOffset, SocketFlags.None, new AsyncCallback(OnSendCompleted), null);
		}
		else
		{
			this._socket.Shutdown(SocketShutdown.Send);
			this._socket.Close();
		}
	}
}
#endif

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Provides data for the Secure Shell <b>ServerInstructionReceived</b> event.
	/// </summary>
	[Serializable]
	public class ServerInstructionReceivedEventArgs : EventArgs
	{
		private RequestedAction _action;
		private int _number;
		private int _number2;
		private string _text;
		internal ServerInstructionReceivedEventArgs(RequestedAction action)
		{
			this._action = action;
		}
		internal ServerInstructionReceivedEventArgs(RequestedAction action, string text)
			: this(action)
		{
			this._text = text;
		}
		internal ServerInstructionReceivedEventArgs(RequestedAction action, string text, int number, int number2)
			: this(action)
		{
			this._text = text;
			this._number = number;
			this._number2 = number2;
		}
		/// <summary>
		/// Gets the instruction requested by the remote side.
		/// </summary>
		public RequestedAction Action
		{
			get
			{
				return _action;
			}
		}
		/// <summary>
		/// Gets a number used in this instruction.
		/// </summary>
		public int Number
		{
			get
			{
				return _number;
			}
		}
		/// <summary>
		/// Gets the second number used in this instruction.
		/// </summary>
		public int Number2
		{
			get
			{
				return _number2;
			}
		}
		/// <summary>
		/// Gets a text string used in the instruction.
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
		}
	}
}
// The screen model and its GDI drawing surface (BatchingScreenHost, c_g) are built with the terminal controls.
#if TERMINAL_SCREEN
/// <summary>
/// Wraps a screen and buffers printable characters in _pending so they are written to the screen in
/// batches. It sets itself as the screen's window; calls it does not handle go on to the previous
/// window.
/// </summary>
internal class BatchingScreenHost : IScreenTarget, IScreenWindow
{
	private StringBuilder _pending;
	private bool _carriageReturnPending;
	private readonly ICellScreen _screen;
	private readonly object _syncRoot;
	private bool _redrawRequested;
	private object _redrawLock;
	private int _cursorLeft;
	private readonly IScreenWindow _window;

	public BatchingScreenHost(ICellScreen screen)
	{
		this._screen = screen;
		this._syncRoot = this._screen.SyncRoot;
		this._window = this._screen.Window;
		this._screen.Window = this;
		this._pending = new StringBuilder();

		this._cursorLeft = this._screen.RealCursorLeft;
		this._carriageReturnPending = false;
		this._screen.Resizing += new EventHandler(OnScreenResizing);
		this._screen.Resized += new EventHandler(OnScreenResized);
		this._redrawLock = new object();
	}
	protected virtual void OnCaretMoved()
	{
	}
	protected virtual void OnSizeChanged()
	{
	}
	protected virtual void OnBeforeChange()
	{
	}
	/// <summary>
	/// Screen operations flush pending text first so earlier characters are written before the
	/// change, keeping output in order.
	/// </summary>
	public void Clear(ScreenClearMode mode)
	{
		var syncRoot = this._syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			FlushPending();
			OnBeforeChange();
			this._screen.Clear(mode);
			OnDisplayUpdated();
			OnCaretMoved();
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(syncRoot);
			}
		}
	}
	public void EraseArea(int left, int top, int width, int height)
	{
		var syncRoot = this._syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			FlushPending();
			OnBeforeChange();
			this._screen.EraseArea(left, top, width, height);
			OnDisplayUpdated();
			OnCaretMoved();
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(syncRoot);
			}
		}
	}
	protected virtual void OnLineFeed()
	{
	}
	public void c_7c71ac0c()
	{
		this._window.Bell();
	}
	public void SetCursorMode(ScreenCursorMode mode)
	{
		var syncRoot = this._syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			FlushPending();
			OnBeforeChange();
			this._screen.SetCursorMode(mode);
			OnCaretMoved();
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(syncRoot);
			}
		}
	}
	public void FlushAndRedraw()
	{
		FlushPending();
		RedrawIfRequested();
	}
	/// <summary>
	/// Checks without the lock first so the common no-redraw case costs nothing. The flag is then
	/// read and cleared under _redrawLock, and the previous window is called outside the lock, so a
	/// request cannot be lost or run twice.
	/// </summary>
	public void RedrawIfRequested()
	{
		if (!this._redrawRequested)
		{
			return;
		}
		var redrawLock = this._redrawLock;
		bool lockTaken = false;
		bool requested;
		try
		{
			Monitor.Enter(redrawLock, ref lockTaken);
			requested = this._redrawRequested;
			this._redrawRequested = false;
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(redrawLock);
			}
		}
		if (requested)
		{
			this._window.RequestRedraw();
		}
	}
	/// <summary>
	/// Writes the batched text and then takes the column from the screen, because the screen's
	/// handling of wrap and control characters decides the real column.
	/// </summary>
	private void FlushPending()
	{
		var syncRoot = this._syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			if (this._pending.Length > 0)
			{
				this._screen.WriteText(this._pending.ToString());
				this._pending.Length = 0;
				this._cursorLeft = this._screen.RealCursorLeft;
			}
			this._carriageReturnPending = false;
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(syncRoot);
			}
		}
	}
	/// <summary>
	/// BEL, BS, TAB, LF, CR and DEL end a batch. VT and FF are listed only to return false, so they
	/// are buffered like printable text.
	/// </summary>
	private static bool IsControlCharacter(char value)
	{
		switch (value)
		{
			case (char)7:
			case (char)8:
			case (char)9:
			case (char)10:
			case (char)13:
			case (char)127:
				return true;
			case (char)11:
			case (char)12:
				return false;
		}
		return false;
	}
	public void SaveCursor()
	{
		this._screen.SaveCursor();
	}
	public void RestoreCursor()
	{
		this._screen.RestoreCursor();
	}
	public void MoveArea(int left, int top, int width, int height, int targetLeft, int targetTop)
	{
		var syncRoot = this._syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			FlushPending();
			OnBeforeChange();
			this._screen.MoveArea(left, top, width, height, targetLeft, targetTop);
			OnDisplayUpdated();
			OnCaretMoved();
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(syncRoot);
			}
		}
	}

	void IScreenTarget.OnServerInstruction(ServerInstructionReceivedEventArgs e)
	{
		this._window.OnServerInstructionReceived(e);
	}

	void IScreenTarget.SetSize(int columns, int rows)
	{
		this._screen.SetSize(columns, rows);
	}

	void IScreenWindow.c_60e2f633(ref int columns, ref int rows, bool query, out CursorStyle style)
	{
		this._window.c_60e2f633(ref columns, ref rows, query, out style);
	}

	void IScreenWindow.Bell()
	{
	}

	void IScreenWindow.OnMouseTrackingChanged()
	{
	}

	void IScreenWindow.OnServerInstructionReceived(ServerInstructionReceivedEventArgs e)
	{
	}

	/// <summary>
	/// Only records the request; the redraw happens in RedrawIfRequested.
	/// </summary>
	void IScreenWindow.RequestRedraw()
	{
		var redrawLock = this._redrawLock;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(redrawLock, ref lockTaken);
			this._redrawRequested = true;
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(redrawLock);
			}
		}
	}
	private void OnScreenResized(object sender, EventArgs e)
	{
		this._cursorLeft = this._screen.RealCursorLeft;
		OnDisplayUpdated();
		OnCaretMoved();
		OnSizeChanged();
	}

	/// <summary>
	/// Pending text is flushed before a resize, so it is written at the old size.
	/// </summary>
	private void OnScreenResizing(object sender, EventArgs e)
	{
		FlushPending();
		OnBeforeChange();
	}
	public void Bell()
	{
		this._screen.Bell();
	}
	public void SetCursorPosition(int column, int row)
	{
		var syncRoot = this._syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			FlushPending();
			OnBeforeChange();
			this._screen.SetCursorPosition(column, row);
			this._cursorLeft = this._screen.RealCursorLeft;
			OnDisplayUpdated();
			OnCaretMoved();
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(syncRoot);
			}
		}
	}
	public void Reset()
	{
		this._screen.Reset();
	}
	public void SetCharacterSet(CharacterSetState state, bool value)
	{
		var syncRoot = this._syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			FlushPending();
			OnBeforeChange();
			this._screen.SetCharacterSet(state, value);
			this._cursorLeft = this._screen.RealCursorLeft;
			OnDisplayUpdated();
			OnCaretMoved();
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(syncRoot);
			}
		}
	}
	protected virtual void OnDataComing(char value)
	{
	}
	protected virtual void OnDisplayUpdated()
	{
	}
	/// <summary>
	/// Appends the character and flushes on a control character other than CR, on the first
	/// character after a CR, or when the tracked column reaches the width. A lone CR only sets a
	/// flag so that CR LF is written in one batch.
	/// </summary>
	public virtual void WriteChar(char value)
	{
		var syncRoot = this._syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			OnBeforeChange();
			this._pending.Append(value);
			if (IsControlCharacter(value))
			{
				if (value == (char)13) {
					this._carriageReturnPending = true;
				} else
				{
					FlushPending();
					OnDisplayUpdated();
				}
			} else if (this._carriageReturnPending)
			{
				FlushPending();
				OnDisplayUpdated();
			} else
			{
				OnDataComing(value);
				// _cursorLeft tracks the column locally without asking the screen. With width 80
				// and the cursor at 79, one more character makes it 80 and forces a flush, after
				// which the column is re-read from the screen.
				this._cursorLeft = this._cursorLeft + 1;
				if (this._cursorLeft >= this._screen.Width)
				{
					FlushPending();
					OnDisplayUpdated();
				}
			}
			OnCaretMoved();
			switch (value)
			{
				case (char)10:
					OnLineFeed();
					OnDisplayUpdated();
					break;
				case (char)8:
				case (char)127:
					OnDisplayUpdated();
					break;
			}
		}
		finally
		{
			if (lockTaken) {
				Monitor.Exit(syncRoot);
			}
		}
	}
	public BlinkState SeldaniaConsoleBlink
	{
		get
		{
			return this._screen.SeldaniaConsoleBlink;
		}
		set
		{
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				FlushPending();
				this._screen.SeldaniaConsoleBlink = value;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
		}
	}

	public int CursorLeft
	{
		get
		{
			int cursorLeft;
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				// A pending CR has not yet moved the screen cursor, so it is flushed before the
				// position is read.
				if (this._carriageReturnPending)
				{
					FlushPending();
					OnDisplayUpdated();
				}
				// The column can equal the width after a character is written in the last cell;
				// the reported value is kept at Width - 1.
				cursorLeft = this._cursorLeft >= this._screen.Width ? this._screen.Width - 1 : this._cursorLeft;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
			return cursorLeft;
		}
	}
	public int CursorTop
	{
		get
		{
			int cursorTop;
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				if (this._carriageReturnPending)
				{
					FlushPending();
					OnDisplayUpdated();
				}
				cursorTop = this._screen.CursorTop;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
			return cursorTop;
		}
	}

	public bool CursorVisible
	{
		get
		{
			return this._screen.CursorVisible;
		}
		set
		{
			this._screen.CursorVisible = value;
		}
	}
	CharacterSetState IScreenTarget.FontState
	{
		get
		{
			return this._screen.FontState;
		}
	}
	public int Height
	{
		get
		{
			return this._screen.Height;
		}
	}
	PenIntensity IScreenTarget.Intensity
	{
		get
		{
			return this._screen.Intensity;
		}
		set
		{
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				FlushPending();
				this._screen.Intensity = value;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
		}
	}
	bool IScreenTarget.Italic
	{
		get
		{
			return this._screen.Italic;
		}
		set
		{
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				FlushPending();
				this._screen.Italic = value;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
		}
	}
	MouseTrackingState IScreenTarget.MouseTracking
	{
		get
		{
			return this._screen.MouseTracking;
		}
		set
		{
			// Only a real change reaches the screen and notifies the previous window.
			if (this._screen.MouseTracking == value) {
				return;
			}
			this._screen.MouseTracking = value;
			this._window.OnMouseTrackingChanged();
		}
	}
	int IScreenTarget.RealCursorLeft
	{
		get
		{
			int cursorLeft;
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				if (this._carriageReturnPending)
				{
					FlushPending();
					OnDisplayUpdated();
				}
				cursorLeft = this._cursorLeft;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
			return cursorLeft;
		}
	}
	int IScreenTarget.BackgroundColor
	{
		get
		{
			return this._screen.BackgroundColor;
		}
		set
		{
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				FlushPending();
				this._screen.BackgroundColor = value;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
		}
	}
	int IScreenTarget.ForegroundColor
	{
		get
		{
			return this._screen.ForegroundColor;
		}
		set
		{
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				FlushPending();
				this._screen.ForegroundColor = value;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
		}
	}
	int IScreenTarget.ScrollAreaBottom
	{
		get
		{
			return this._screen.ScrollAreaBottom;
		}
	}
	int IScreenTarget.ScrollAreaTop
	{
		get
		{
			return this._screen.ScrollAreaTop;
		}
	}
	ConsoleUnderline IScreenTarget.Underline
	{
		get
		{
			return this._screen.Underline;
		}
		set
		{
			var syncRoot = this._syncRoot;
			
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				FlushPending();
				this._screen.Underline = value;
			}
			finally
			{
				if (lockTaken) {
					Monitor.Exit(syncRoot);
				}
			}
		}
	}
	public int Width
	{
		get
		{
			return this._screen.Width;
		}
	}
}
#endif
// c_g, the GDI drawing surface, is not built: the controls draw through Screen's managed path.
#if TERMINAL_GDI
internal abstract class c_g : IDisposable
{
	private bool _isDummy;
	protected c_g()
	{
	}
	public abstract void c_87db2(c_db color, int left, int top, int width, int height);
	public abstract Rectangle[] c_4a30b7(int value1, int value2, int value3, int value4, int value5, int value6);
	public abstract void c_fc9aa2eb(char character, int left, int top, TerminalFont font, FontStyle style, c_db foreground, c_db background);
	/// <summary>
	/// The overload without arguments returns c_cq. The others throw on null and pick c_cw on
	/// Windows, c_cp elsewhere.
	/// </summary>
	public static c_g c_1af7db8()
	{
		return new c_cq();
	}
	public static c_g c_1af7db8(Control control)
	{
		if (control == null) {
			throw new ArgumentNullException("control");
		}
		if (c_bi.IsWindows)
		{
			return new c_cw(control);
		}
		return new c_cp(control);
	}
	public static c_g c_1af7db8(Bitmap bitmap)
	{
		if (bitmap == null) {
			throw new ArgumentNullException("bitmap");
		}
		if (c_bi.IsWindows)
		{
			return new c_cw(bitmap);
		}
		return new c_cp(bitmap);
	}
	internal static c_g c_1af7db8(Graphics graphics, bool flag)
	{
		if (graphics == null) {
			throw new ArgumentNullException("graphics");
		}
		if (c_bi.IsWindows)
		{
			return new c_cw(graphics, flag);
		}
		return new c_cp(graphics, flag);
	}
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
	}
	/// <summary>
	/// The finalizer runs Dispose(false); Dispose() stops it through SuppressFinalize.
	/// </summary>
	~c_g()
	{
		Dispose(false);
	}
	public virtual void c_75173379()
	{
	}
	public virtual void c_459dd83f()
	{
	}
	public virtual void c_eaa44d95(int x, int y)
	{
	}
	public virtual void c_5f186662()
	{
	}
	internal bool IsDummy
	{
		get
		{
			return this._isDummy;
		}
		set
		{
			this._isDummy = value;
		}
	}
}
#endif
