/*
 * Implements a Telnet client channel over a socket. The constructor connects and, depending on the
 * security mode, upgrades to SSL at once or after negotiating the Authentication option (37); it
 * then asks the server to echo. Poll reads raw bytes into receiveBuffer and feeds them to
 * ProcessReceivedData, a byte-by-byte state machine held in parserState that strips Telnet
 * commands, answers option negotiation through AcceptOption, RefuseOption and SendSubnegotiation,
 * and passes plain data to the caller's window. Receive alternates that parser with bulk copies up
 * to the next IAC or CR. Send doubles IAC bytes and may insert NUL after a bare CR, staging output
 * in sendBuffer before SendToSocket writes it, while syncRoot guards replacing or closing
 * channelSocket.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net.Sockets;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;

/// <summary>
/// Represents the Telnet channel of a Telnet session.
/// </summary>
internal partial class TelnetChannel : ShellChannel
{
	/// <summary>
	/// State Codes.
	/// </summary>
	private enum ReceiveState
	{
		/// <summary>
		/// Initial State.
		/// </summary>
		Initial = 0,
		/// <summary>
		/// Receiving Data.
		/// </summary>
		ReceivingData = 1,
		/// <summary>
		/// Received IAC
		/// </summary>
		ReceivedIac = 2,
		/// <summary>
		/// Received DO
		/// </summary>
		ReceivedDo = 3,
		/// <summary>
		/// Received DON'T
		/// </summary>
		ReceivedDont = 4,
		/// <summary>
		/// Received WILL
		/// </summary>
		ReceivedWill = 5,
		/// <summary>
		/// Received WON'T
		/// </summary>
		ReceivedWont = 6,
		/// <summary>
		/// Received SB
		/// </summary>
		ReceivedSb = 7,
		Reserved10 = 10,
		Reserved11 = 11,
		Reserved12 = 12,
		Reserved13 = 13,
		Reserved14 = 14,
		Reserved15 = 15
	}

	/// <summary>
	/// Parser State Codes.
	/// </summary>
	private enum ParserState : int
	{
		/// <summary>
		/// Initial State.
		/// </summary>
		Data = 0,
		/// <summary>
		/// CR byte Received.
		/// </summary>
		ReceivedCr = 99,
		/// <summary>
		/// IAC byte Received.
		/// </summary>
		ReceivedIac = 1,
		/// <summary>
		/// WILL
		/// </summary>
		ReceivedWill = 2,
		/// <summary>
		/// DO
		/// </summary>
		ReceivedDo = 3,
		/// <summary>
		/// WON'T
		/// </summary>
		ReceivedWont = 4,
		/// <summary>
		/// DON'T
		/// </summary>
		ReceivedDont = 5,
		/// <summary>
		/// SB
		/// </summary>
		ReceivedSb = 6,
		/// <summary>
		/// Option Subnegotiation Parameters
		/// </summary>
		SubnegotiationParameters = 7,
		/// <summary>
		/// IAC byte Received in Suboption Parameters.
		/// </summary>
		SubnegotiationIac = 8
	}

	/// <summary>
	/// State of Telnet Option.
	/// </summary>
	private enum OptionState
	{
		/// <summary>
		/// Initial State.
		/// </summary>
		Initial = 0,
		/// <summary>
		/// Request Sent.
		/// </summary>
		RequestSent = 1,
		/// <summary>
		/// Accepted.
		/// </summary>
		Accepted = 3,
		/// <summary>
		/// Refused.
		/// </summary>
		Refused = 4
	}

	/// <summary>
	/// Represents an Option to be sent to the peer.
	/// </summary>
	private abstract class OptionSide
	{
		/// <summary>
		/// The shared option this side belongs to; code and name are read through it, so both sides
		/// of one code report the same values.
		/// </summary>
		protected TelnetOption option;

		public OptionSide(TelnetOption option)
		{
			this.option = option;
		}

		/// <summary>
		/// Command byte sent to agree to this side: WILL (251) for the local side, DO (253) for the
		/// peer's side.
		/// </summary>
		public abstract byte AcceptCommand { get; }
		public abstract string AcceptCommandName { get; }

		public abstract bool IsLocal { get; }

		/// <summary>
		/// Command byte sent to decline this side: WON'T (252) locally, DON'T (254) for the peer.
		/// </summary>
		public abstract byte RefuseCommand { get; }

		public abstract string RefuseCommandName { get; }

		/// <summary>
		/// Starts at Initial. AcceptOption and RequestOption send a command only from Initial or
		/// Refused, which keeps the two ends from answering each other in a loop.
		/// </summary>
		private OptionState state;

		public byte get_Code()
		{
			return option.get_Code();
		}

		public string get_Name()
		{
			return option.get_Name();
		}

		public OptionState get_State()
		{
			return state;
		}

		public void set_State(OptionState value)
		{
			state = value;
		}
	}

	/// <summary>
	/// Side of an option that this client performs; incoming DO and DON'T target it, and it answers
	/// with WILL or WON'T.
	/// </summary>
	private class LocalOptionSide : OptionSide
	{
		public LocalOptionSide(TelnetOption option) : base(option)
		{
		}

		public override byte AcceptCommand {
			get { return 251; }
		}

		public override string AcceptCommandName {
			get { return "WILL"; }
		}

		public override bool IsLocal {
			get { return true; }
		}

		public override byte RefuseCommand {
			get { return 252; }
		}

		public override string RefuseCommandName {
			get { return "WON'T"; }
		}
	}

	/// <summary>
	/// Side of an option that the peer performs; incoming WILL and WON'T target it, and it answers
	/// with DO or DON'T.
	/// </summary>
	private class RemoteOptionSide : OptionSide
	{
		public RemoteOptionSide(TelnetOption option) : base(option)
		{
		}

		public override byte AcceptCommand {
			get { return 253; }
		}

		public override string AcceptCommandName {
			get { return "DO"; }
		}

		public override bool IsLocal {
			get { return false; }
		}

		public override byte RefuseCommand {
			get { return 254; }
		}

		public override string RefuseCommandName {
			get { return "DON'T"; }
		}
	}

	/// <summary>
	/// Represents a requested or supported Telnet Option.
	/// </summary>
	private class TelnetOption
	{
		/// <summary>
		/// Telnet option code, also the key under which GetOption stores this object in
		/// optionTable.
		/// </summary>
		private byte code;

		public TelnetOption(byte code)
		{
			this.code = code;
		}

		public byte get_Code()
		{
			return code;
		}

		private OptionSide localOption;

		/// <summary>
		/// Option on our side.
		/// </summary>
		public OptionSide get_LocalOption()
		{
			// Created once on first use and then reused, so this side's negotiation state survives
			// across messages.
			if (localOption == null)
				localOption = new LocalOptionSide(this);
			return localOption;
		}

		/// <summary>
		/// Turns known option codes into names for trace text. Codes 2, 4, 26 to 30, 34 and 38, and
		/// any code not matched, fall through to "Unknown". For example, 31 returns the window-size
		/// name, and 46 reaches the nested default and returns "Start TLS".
		/// </summary>
		public string get_Name()
		{
			byte k = code;
			switch (k) {
				case 0:
					return "Binary Transmission";
				case 1:
					return "Echo";
				case 2:
					break;
				case 3:
					return "Suppress Go Ahead";
				case 4:
					break;
				case 5:
					return "Status";
				default:
					byte l = k;
					switch (l) {
						case 24:
							return "Terminal type";
						case 25:
							return "End of record";
						case 26:
							break;
						case 27:
							break;
						case 28:
							break;
						case 29:
							break;
						case 30:
							break;
						case 31:
							return "Negotiate About Window Size";
						case 32:
							return "Terminal speed";
						case 33:
							return "Remote flow control";
						case 34:
							break;
						case 35:
							return "X display location";
						case 36:
							return "Environment";
						case 37:
							return "Authentication";
						case 38:
							break;
						case 39:
							return "New environment";
						default:
							if (k == 46)
								return "Start TLS";
							break;
					}
					break;
			}

			return "Unknown";
		}

		private OptionSide remoteOption;

		/// <summary>
		/// Option on peer's side.
		/// </summary>
		public OptionSide get_RemoteOption()
		{
			// Created once on first use, like the local side, so the peer's state persists.
			if (remoteOption == null)
				remoteOption = new RemoteOptionSide(this);
			return remoteOption;
		}
	}

	/// <summary>
	/// Single byte sent by SendBreak when BreakSequence.TelnetBreakCode is chosen.
	/// </summary>
	private static readonly byte[] TelnetBreakCodeBytes = new byte[] { 0x81 };
	/// <summary>
	/// IAC BRK: the default break sequence.
	/// </summary>
	private static readonly byte[] IacBreakBytes = new byte[] { 255, 243 };
	/// <summary>
	/// Ctrl-C byte.
	/// </summary>
	private static readonly byte[] ControlCBytes = new byte[] { 3 };
	// Cancel (CAN).
	private static readonly byte[] ControlXBytes = new byte[] { 24 };
	/// <summary>
	/// Ctrl-Z byte.
	/// </summary>
	private static readonly byte[] ControlZBytes = new byte[] { 26 };
	/// <summary>
	/// IAC NOP, sent by KeepAlive.
	/// </summary>
	private static readonly byte[] IacNopBytes = new byte[] { 255, 241 };
	/// <summary>
	/// Staging area for outgoing data in Send. The first sendBufferCount bytes are pending and are
	/// written whenever the 4096 bytes fill or FlushSend runs.
	/// </summary>
	private readonly byte[] sendBuffer;
	/// <summary>
	/// Raw bytes read from the socket. Bytes from receiveOffset up to receivedCount are not yet
	/// parsed, and Poll refills the buffer only once all of them are consumed.
	/// </summary>
	private readonly byte[] receiveBuffer;

	/// <summary>
	/// Parameter bytes of the subnegotiation being parsed, excluding the option code and the first
	/// (sub-command) byte. Escaped 255s are stored as a single 255.
	/// </summary>
	private readonly List<byte> subnegotiationData;

	/// <summary>
	/// First byte after the option code in an SB block; null means none has been seen yet. It is
	/// consumed and reset when the parser returns to Data.
	/// </summary>
	private byte? subnegotiationCommand;

	private int receivedCount;
	private readonly ShellChannelOptions channelOptions;

	private int terminalHeight;
	private readonly int channelId;
	private int sendBufferCount;

	/// <summary>
	/// Shared by all channels; Interlocked increments in the constructor give each channel a
	/// distinct channelId.
	/// </summary>
	private static int channelCounter;

	private readonly bool localEcho;
	/// <summary>
	/// Maps each option code (a boxed byte) to its single TelnetOption. GetOption fills it on
	/// demand.
	/// </summary>
	private readonly Hashtable optionTable;
	private readonly SslSecurityMode securityMode;
	private readonly string terminalType;

	/// <summary>
	/// Lazily allocated by get_OptionNegotiationBuffer and reused for every outgoing negotiation
	/// command.
	/// </summary>
	private byte[] optionNegotiationBuffer;

	private readonly TelnetClient telnetClient;
	/// <summary>
	/// Kept between calls, so a command split across two socket reads resumes where it stopped.
	/// </summary>
	private ParserState parserState;
	private ISocket channelSocket;

	/// <summary>
	/// Next unparsed position in receiveBuffer. Poll, Receive and Connected compare it with
	/// receivedCount.
	/// </summary>
	private int receiveOffset;

	/// <summary>
	/// Guards channelSocket and secureSocket in Close and UpgradeToSsl, so a close cannot
	/// interleave with the socket swap.
	/// </summary>
	private readonly object syncRoot;

	/// <summary>
	/// Option named by the most recent WILL, DO, WON'T, DON'T or SB. The end-of-subnegotiation
	/// dispatch uses it.
	/// </summary>
	private TelnetOption currentOption;
	private readonly c_bx channelParameters;
	private readonly SslConfigBase sslConfiguration;
	/// <summary>
	/// Non-null once UpgradeToSsl has run. Explicit mode checks it to know whether the TLS
	/// negotiation finished.
	/// </summary>
	private c_yq secureSocket;

	private int terminalWidth;

	/// <summary>
	/// Creates a new Telnet Channel.
	/// </summary>
	/// <param name="factory"></param>
	/// <param name="client"></param>
	/// <param name="secMode"></param>
	/// <param name="sslConfig"></param>
	internal TelnetChannel(ISocketFactory factory, TelnetClient client, SslSecurityMode secMode, SslConfigBase sslConfig)
		: this(factory, client, ShellChannelOptions.Shell | ShellChannelOptions.Terminal, null, -1, -1, secMode, sslConfig)
	{
	}

	/// <summary>
	/// Creates a new Telnet Channel.
	/// </summary>
	/// <param name="factory"></param>
	/// <param name="client"></param>
	/// <param name="parameters"></param>
	/// <param name="width"></param>
	/// <param name="height"></param>
	/// <param name="secMode"></param>
	/// <param name="sslConfig"></param>
	internal TelnetChannel(ISocketFactory factory, TelnetClient client, c_bx parameters, int width, int height, SslSecurityMode secMode, SslConfigBase sslConfig)
		: this(factory, client, ShellChannelOptions.Shell | ShellChannelOptions.Terminal, parameters, width, height, secMode, sslConfig)
	{
	}

	/// <summary>
	/// Creates a new Telnet Channel.
	/// </summary>
	/// <param name="factory"></param>
	/// <param name="client"></param>
	/// <param name="options"></param>
	/// <param name="parameters"></param>
	/// <param name="width"></param>
	/// <param name="height"></param>
	/// <param name="secMode"></param>
	/// <param name="sslConfig"></param>
	private TelnetChannel(ISocketFactory factory, TelnetClient client, ShellChannelOptions options, c_bx parameters, int width, int height, SslSecurityMode secMode, SslConfigBase sslConfig)
	{
		// Interlocked keeps ids distinct even when channels are created on several threads at
		// once.
		channelId = System.Threading.Interlocked.Increment(ref channelCounter);
		syncRoot = new object();
		telnetClient = client;
		sslConfiguration = sslConfig;
		securityMode = secMode;

		channelOptions = options;
		// A negative size means none was given, so the public constructor that passes -1 gets an
		// 80 by 25 terminal.
		terminalWidth = width < 0 ? 80 : width;
		terminalHeight = height < 0 ? 25 : height;
		channelParameters = parameters;

		optionTable = new Hashtable();
		subnegotiationData = new List<byte>();
		receiveBuffer = new byte[16384];
		sendBuffer = new byte[4096];

		// The first public constructor passes null parameters; terminalType and localEcho then
		// keep null and false.
		if (parameters != null) {
			terminalType = parameters.w;
			localEcho = parameters.p;
		}

		// A missing or whitespace-only type falls back to DEC-VT100.
		if (terminalType == null || terminalType.Trim().Length == 0)
			terminalType = "DEC-VT100";

		// Create Socket.
		if (factory == null)
			factory = new WebProxyEx();
		// Without a factory a WebProxyEx builds the socket. The client's Timeout is copied so
		// every later socket call uses it.
		channelSocket = factory.CreateSocket();
		channelSocket.Timeout = client.Timeout;

		c_aaa2aaab(TraceEventType.Verbose, "Connecting to {0}:{1} using {2}.", new object[] { client.HostName, client.Port, global::c_a.c_a0ef09c8() });

		// Connect failures of every kind become a TelnetException with ConnectionRefused status,
		// keeping the converted or original exception as the inner one.
		try {
			channelSocket.Connect(client.HostName, client.Port);
		} catch (ProxySocketException ex) {
			throw new TelnetException("Unable to connect to a remote host.", ToTelnetException(ex), NetworkExceptionStatus.ConnectionRefused);
		} catch (SocketException ex2) {
			throw new TelnetException("Unable to connect to a remote host.", c_41e9f7c6(ex2), NetworkExceptionStatus.ConnectionRefused);
		} catch (Exception ex3) {
			LogException(ex3);
			throw new TelnetException("Unable to connect to a remote host.", ex3, NetworkExceptionStatus.ConnectionRefused);
		}

		try {
			// Implicit starts the SSL handshake immediately. Explicit first negotiates
			// Authentication (37). Any other mode only sets OutOfBandInline on a ProxySocket, so
			// urgent bytes arrive in the normal stream.
			switch (secMode) {
				case SslSecurityMode.Implicit:
					// Perform Implicit SSL.
					try {
						UpgradeToSsl();
					} catch (TlsException ex4) {
						// Only a timeout is turned into the hint about explicit mode; other TLS
						// failures are rethrown unchanged.
						if (ex4.Status != NetworkExceptionStatus.TimedOut && !ex4.Message.Equals("The operation was not completed within the specified time limit."))
							throw;
						throw new TelnetException("Timeout exceeded while waiting for server response. Make sure your server supports Telnet/SSL in implicit security mode, or try using explicit security mode instead.", ex4, NetworkExceptionStatus.TimedOut);
					}
					break;
				default:
					var proxySocket = channelSocket as ProxySocket;
					if (proxySocket != null)
						proxySocket.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, 1);
					break;
				case SslSecurityMode.Explicit:
					// Sends IAC WILL 37. Poll then parses the server's answers: DO 37 is accepted
					// silently because the side is RequestSent, SB SEND is answered by
					// SendSubnegotiation, and SB REPLY reaches HandleAuthenticationReply, which
					// sets secureSocket. A WON'T or DON'T 37 throws inside Poll.
					OptionSide option = GetOption(37).get_LocalOption();
					RequestOption(option);
					// Wait for incoming response.
					PollResult result = Poll(client.Timeout * 1000);
					// A null secureSocket after Poll means the upgrade did not happen. NoData is
					// reported as a timeout and DataAvailable as refusal, while a Closed result
					// passes without an exception.
					if (secureSocket == null && result != PollResult.Closed) {
						if (result == PollResult.NoData)
							throw new TelnetException("Timeout exceeded while waiting for server response. Make sure your server supports Telnet/SSL in explicit security mode, or try using implicit security mode instead.", NetworkExceptionStatus.TimedOut);
						throw new TelnetException("Server didn't accept TLS/SSL negotiation. Make sure your server supports Telnet/SSL in explicit security mode, or try using implicit security mode instead.", NetworkExceptionStatus.FunctionNotSupported);
					}
					break;
			}
			// Without local echo, IAC DO ECHO asks the server to echo; its WILL ECHO then goes
			// through AcceptOption with no further message.
			if (!localEcho) {
				OptionSide echoOption = GetOption(0x1).get_RemoteOption();
				RequestOption(echoOption);
			}
		} catch (ProxySocketException ex5) {
			// Any setup failure closes the socket before the exception leaves the constructor, so
			// no half-open connection remains.
			Close();
			throw ToTelnetException(ex5);
		} catch (SocketException ex6) {
			Close();
			throw c_41e9f7c6(ex6);
		} catch (Exception ex7) {
			LogException(ex7);
			Close();
			throw;
		}
	}

	private void AcceptOption(OptionSide option)
	{
		// A reply goes out only from Initial or Refused. From RequestSent the peer's message
		// already answers our own request, and from Accepted there is nothing new to say. In every
		// case the side ends Accepted.
		OptionState state = option.get_State();
		if (state == OptionState.Initial || state == OptionState.Refused) {
			get_OptionNegotiationBuffer()[1] = option.AcceptCommand;
			get_OptionNegotiationBuffer()[2] = option.get_Code();
			c_aaa2aaab(TraceEventType.Parameters, "Sending {0} accept option for: {1} (0x{2:X2}).", new object[] { option.AcceptCommandName, option.get_Name(), option.get_Code() });
			SendToSocket(get_OptionNegotiationBuffer(), 0, 3, SocketFlags.None);
		}
		option.set_State(OptionState.Accepted);
		c_aaa2aaab(TraceEventType.Parameters, "Accepted: {0} (0x{1:X2}).", new object[] { option.get_Name(), option.get_Code() });
	}

	private void HandleAuthenticationReply(OptionSide option)
	{
		// Handles an Authentication REPLY. The stored parameters must be exactly 7, 0, 2 before
		// the socket is upgraded; any other content throws FunctionNotSupported.
		byte code = option.get_Code();
		if (code != 37)
			return;
		
		if (subnegotiationData.Count != 3 || (subnegotiationData[0] != 7 || subnegotiationData[1] != 0 || subnegotiationData[2] != 2))
			throw new TelnetException("Server uses unsupported TLS/SSL negotiation routine.", NetworkExceptionStatus.FunctionNotSupported);
		UpgradeToSsl();
	}

	/// <summary>
	/// Closes this Telnet Channel.
	/// </summary>
	public override void Close()
	{
		// Runs under syncRoot, so it cannot overlap the socket swap in UpgradeToSsl. Afterwards
		// both socket fields are null, which makes SendToSocket and ReceiveFromSocket throw
		// ObjectDisposedException and Poll return Closed. A second call does nothing.
		bool lockTaken = false;
		try {
			System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
			if (channelSocket != null) {
				channelSocket.Close();
				channelSocket = null;
				secureSocket = null;
			}
		} finally {
			if (lockTaken)
				System.Threading.Monitor.Exit(syncRoot);
		}
	}

	/// <summary>
	/// Writes the window-size payload: width, then height, each as a 16-bit big-endian value passed
	/// through EscapeByte. For 80x25 it writes 0, 80, 0, 25 and advances offset by 4; a width of
	/// 255 writes 0, 255, 255. It returns text such as "80x25".
	/// </summary>
	private string WriteWindowSize(byte[] buffer, ref int offset, bool escapeSe)
	{
		buffer[offset] = (byte)((terminalWidth >> 8) & 0xFF);
		EscapeByte(buffer, ref offset, escapeSe);

		buffer[offset] = (byte)((terminalWidth) & 0xFF);
		EscapeByte(buffer, ref offset, escapeSe);

		buffer[offset] = (byte)((terminalHeight >> 8) & 0xFF);
		EscapeByte(buffer, ref offset, escapeSe);

		buffer[offset] = (byte)((terminalHeight) & 0xFF);
		EscapeByte(buffer, ref offset, escapeSe);

		return string.Format("{0}x{1}", terminalWidth, terminalHeight);
	}

	/// <summary>
	/// True when get_CproBoolean1() is true, or when parameters exist with v set. Send then inserts
	/// NUL after a CR that is not followed by LF.
	/// </summary>
	private bool ShouldSendCrNul()
	{
		return get_CproBoolean1() || channelParameters != null && channelParameters.v;
	}

	/// <summary>
	/// Puts one decoded data byte in the caller's window. dataReceived is set even when the window
	/// is full. In that case the test drives remainingWindow to -1, sourceOffset steps back so the
	/// byte is parsed again on the next call, and the method returns false. For example, a window
	/// of 0 takes no byte at all.
	/// </summary>
	private bool CopyDataByte(byte value, byte[] buffer, ref int bufferOffset, ref int copiedCount, ref int sourceOffset, ref int remainingWindow, ref bool dataReceived)
	{
		dataReceived = true;
		if (remainingWindow-- == 0) {
			sourceOffset--;
			return false;
		}
		buffer[bufferOffset++] = value;
		copiedCount++;
		return true;
	}

	/// <summary>
	/// Adds one byte to sendBuffer. When this fills the 4096 bytes, the whole buffer is written and
	/// the written count is returned; otherwise 0 is returned.
	/// </summary>
	private int BufferSendByte(byte value)
	{
		sendBuffer[sendBufferCount++] = value;
		if (sendBufferCount == sendBuffer.Length) {
			sendBufferCount = 0;
			return SendToSocket(sendBuffer, 0, sendBuffer.Length, SocketFlags.None);
		}
		return 0;
	}

	/// <summary>
	/// Sends the tail of Send's input. With nothing staged it goes straight to the socket;
	/// otherwise it is appended behind the staged bytes so their order is kept, and everything is
	/// flushed, leaving sendBuffer empty.
	/// </summary>
	private int FlushSend(byte[] buffer, int offset, int count)
	{
		if (sendBufferCount == 0)
			return SendToSocket(buffer, offset, count, SocketFlags.None);

		int sent = BufferSendData(buffer, offset, count);
		if (sendBufferCount > 0) {
			sent += SendToSocket(sendBuffer, 0, sendBufferCount, SocketFlags.None);
			sendBufferCount = 0;
		}
		return sent;
	}

	/// <summary>
	/// Returns the absolute index of the first 255 (IAC) or 13 (CR) in the range, or a negative
	/// value if neither occurs. For 'a', 13, 255 at offset 0 it returns 1.
	/// </summary>
	private int FindSpecialByte(byte[] buffer, int offset, int count)
	{
		int iacIndex = Array.IndexOf(buffer, (byte)0xFF, offset, count);
		int crIndex = Array.IndexOf(buffer, (byte)13, offset, count);
		if (iacIndex < 0)
			return crIndex;

		if (crIndex < 0)
			return iacIndex;

		return Math.Min(iacIndex, crIndex);
	}

	/// <summary>
	/// Copies in chunks that fit the free space and writes the buffer each time it fills. It
	/// returns only the bytes written now, not those left staged. For example, with 100 bytes
	/// staged and 5000 added, 3996 fill the buffer, 4096 are sent and returned, and 1004 stay
	/// staged.
	/// </summary>
	private int BufferSendData(byte[] buffer, int offset, int count)
	{
		int sent = 0;
		while (count > 0) {
			int chunk = Math.Min(count, sendBuffer.Length - sendBufferCount);
			Array.Copy(buffer, offset, sendBuffer, sendBufferCount, chunk);
			sendBufferCount += chunk;
			offset += chunk;
			count -= chunk;

			if (sendBufferCount == sendBuffer.Length) {
				sent += SendToSocket(sendBuffer, 0, sendBufferCount, SocketFlags.None);
				sendBufferCount = 0;
			}
		}
		return sent;
	}

	private void EscapeByte(byte[] buffer, ref int offset, bool escapeSe)
	{
		// A 255, and with escapeSe also a 240, is followed by a copy of itself, so the caller's
		// buffer needs room for one extra byte per such value. Offset always ends past the last
		// byte written.
		if (buffer[offset] == 0xFF)
			buffer[++offset] = 0xFF;
		else if (escapeSe && buffer[offset] == 240)
			buffer[++offset] = 240;
		offset++;
	}

	/// <summary>
	/// Gets current session status.
	/// </summary>
	/// <returns>ShellChannelState</returns>
	public override ShellChannelState GetSessionStatus()
	{
		// The field is copied to a local so a concurrent Close cannot null it between the check
		// and the call.
		var currentSocket = channelSocket;
		if (currentSocket != null && c_jk.c_b981811f(currentSocket) != SocketState.Disconnected)
			return ShellChannelState.Connected;
		return ShellChannelState.NotConnected;
	}

	private TelnetOption GetOption(byte code)
	{
		// Returns the single TelnetOption for a code, creating and storing it on first use so both
		// its sides keep their state.
		var option = (TelnetOption)optionTable[code];
		if (option == null) {
			option = new TelnetOption(code);
			optionTable[code] = option;
		}
		return option;
	}

	/// <summary>
	/// Parses with no destination and a window of 0, so the first data byte is pushed back and
	/// parsing stops with dataReceived true. Poll relies on this to detect data while leaving it
	/// for Receive. One variable serves as both dataOffset and dataCount, and it is never written
	/// because the window is already full.
	/// </summary>
	public void ProcessReceivedData(byte[] commandBuffer, ref int commandOffset, int commandEnd, out bool dataReceived)
	{
		try {
			int n = default(int);
			ProcessReceivedData(commandBuffer, ref commandOffset, commandEnd, null, ref n, ref n, 0, out dataReceived);
		} catch (Exception ex) {
			LogException(ex);
			throw;
		}
	}

	/// <summary>
	/// Receives Telnet commands and data and copies the data to specified window.
	/// </summary>
	/// <param name="commandBuffer">Buffer consisting of Telnet commands and data.</param>
	/// <param name="commandOffset">Offset in the buffer indicating the start of the range.</param>
	/// <param name="commandEnd">Offset in the buffer indicating the end of the range.</param>
	/// <param name="dataBuffer">Destination window.</param>
	/// <param name="dataOffset">Offset in the window indicating the destination of copied data.</param>
	/// <param name="dataCount">Number of data bytes copied from command to data buffer.</param>
	/// <param name="dataWindowSize">Target data window size.</param>
	public void ProcessReceivedData(byte[] commandBuffer, ref int commandOffset, int commandEnd, byte[] dataBuffer, ref int dataOffset, ref int dataCount, int dataWindowSize)
	{
		// Drops dataReceived. Any exception is passed to LogException and rethrown.
		try {
			bool dataReceived;
			ProcessReceivedData(commandBuffer, ref commandOffset, commandEnd, dataBuffer, ref dataOffset, ref dataCount, dataWindowSize, out dataReceived);
		} catch (Exception ex) {
			LogException(ex);
			throw;
		}
	}

	/// <summary>
	/// Handles one step of the stream per call. The loop keeps reading only while a command is
	/// incomplete (after IAC, CR or WILL/DO/WON'T/DON'T, or inside SB) and returns once a single
	/// data byte, command or subnegotiation block is finished. Callers loop until their input is
	/// used up or the window is full.
	/// </summary>
	public void ProcessReceivedData(byte[] commandBuffer, ref int commandOffset, int commandEnd, byte[] dataBuffer, ref int dataOffset, ref int dataCount, int dataWindowSize, out bool dataReceived)
	{
		dataReceived = default(bool);

		subnegotiationData.Clear();
		while (commandOffset < commandEnd) {
			byte value = commandBuffer[commandOffset++];
			ParserState current = parserState;
			switch (current) {
				case ParserState.Data: {
					switch (value) {
						case 255:
							parserState = ParserState.ReceivedIac;
							break;
						// The CR itself is data. ReceivedCr then decides what happens to the byte
						// after it.
						case 13:
							if (!CopyDataByte(value, dataBuffer, ref dataOffset, ref dataCount, ref commandOffset, ref dataWindowSize, ref dataReceived))
								return;
							parserState = ParserState.ReceivedCr;
							break;
						// Any other byte is one data byte, and the call returns after it whether
						// or not it fit.
						default:
							CopyDataByte(value, dataBuffer, ref dataOffset, ref dataCount, ref commandOffset, ref dataWindowSize, ref dataReceived);
							return;
					}
				}
					break;
				case ParserState.ReceivedIac: {
					switch (value) {
						// IAC DM (242) is dropped, unless get_ForceTelnetSendEscapeCr() is set, in
						// which case it is passed on as data. If it does not fit, the state stays
						// ReceivedIac and the pair is parsed again next call.
						case 242:
							if (!get_ForceTelnetSendEscapeCr() || CopyDataByte(value, dataBuffer, ref dataOffset, ref dataCount, ref commandOffset, ref dataWindowSize, ref dataReceived)) {
								parserState = ParserState.Data;
								break;
							}
							return;
						// IAC IAC stands for a literal 255 data byte.
						case 255:
							if (!CopyDataByte(value, dataBuffer, ref dataOffset, ref dataCount, ref commandOffset, ref dataWindowSize, ref dataReceived))
								return;
							parserState = ParserState.Data;
							return;
						// Negotiation commands only change state; the option code comes in the
						// next byte.
						case 250:
							parserState = ParserState.ReceivedSb;
							break;
						case 251:
							parserState = ParserState.ReceivedWill;
							break;
						case 252:
							parserState = ParserState.ReceivedWont;
							break;
						case 253:
							parserState = ParserState.ReceivedDo;
							break;
						case 254:
							parserState = ParserState.ReceivedDont;
							break;
						// IAC EC (erase character) is passed on as DEL (0x7F).
						case 247:
							{
								if (!CopyDataByte(0x7F, dataBuffer, ref dataOffset, ref dataCount, ref commandOffset, ref dataWindowSize, ref dataReceived))
									return;
								parserState = ParserState.Data;
								return;
							}
						// Any other command after IAC, such as NOP, is discarded.
						default:
							parserState = ParserState.Data;
							return;
					}
				}
					break;
				// The peer offers to perform an option. Binary (0) and Suppress Go Ahead (3) are
				// accepted, Echo (1) is accepted unless local echo was chosen, and every other
				// option is answered with DON'T.
				case ParserState.ReceivedWill: {
					currentOption = GetOption(value);
					OptionSide option = currentOption.get_RemoteOption();
					c_aaa2aaab(TraceEventType.Parameters, "Received WILL option for: {0} (0x{1:X2}).", new object[] { option.get_Name(), option.get_Code() });
					switch (value) {
						case 0:
						case 3:
							AcceptOption(option);
							break;
						case 1:
							if (localEcho)
								RefuseOption(option);
							else
								AcceptOption(option);
							break;
						default:
							RefuseOption(option);
							break;
					}
					parserState = ParserState.Data;
					return;
				}
				// The peer asks this side to perform an option. Window size (31) is accepted and
				// the size sent right away. Binary, Suppress Go Ahead, Terminal type and Terminal
				// speed are accepted, with their values sent when the peer's SB SEND arrives.
				// Authentication is accepted only while explicit SSL is still pending, and
				// everything else gets WON'T.
				case ParserState.ReceivedDo: {
					currentOption = GetOption(value);
					OptionSide option = currentOption.get_LocalOption();
					c_aaa2aaab(TraceEventType.Parameters, "Received DO option for: {0} (0x{1:X2}).", new object[] { option.get_Name(), option.get_Code() });
					switch (value) {
						case 31:
							AcceptOption(option);
							SendSubnegotiation(option);
							break;
						case 0:
						case 3:
						case 24:
						case 32:
							AcceptOption(option);
							break;
						case 37:
							if (securityMode == SslSecurityMode.Explicit && secureSocket == null)
								AcceptOption(option);
							else
								RefuseOption(option);
							break;
						default:
							RefuseOption(option);
							break;
					}
					parserState = ParserState.Data;
					return;
				}
				// WON'T and DON'T mark the matching side Refused without any reply. For
				// Authentication while explicit SSL is pending, this aborts connection setup with
				// an exception.
				case ParserState.ReceivedWont:
				case ParserState.ReceivedDont: {
					currentOption = GetOption(value);
					OptionSide option = parserState == ParserState.ReceivedWont ? currentOption.get_RemoteOption() : currentOption.get_LocalOption();
					string commandName = parserState == ParserState.ReceivedWont ? "WON'T" : "DON'T";
					c_aaa2aaab(TraceEventType.Parameters, "Received {0} option for: {1} (0x{2:X2}).", new object[] { commandName, option.get_Name(), option.get_Code() });
					option.set_State(OptionState.Refused);
					c_aaa2aaab(TraceEventType.Parameters, "Refused: {0} (0x{1:X2}).", new object[] { option.get_Name(), option.get_Code() });
					if (value == 37 && securityMode == SslSecurityMode.Explicit && secureSocket == null) {
						throw new TelnetException("Server doesn't support Telnet/SSL.", NetworkExceptionStatus.FunctionNotSupported);
					}
					parserState = ParserState.Data;
					return;
				}
				// The byte after IAC SB is the option code. The next byte becomes
				// subnegotiationCommand and later bytes go to subnegotiationData.
				case ParserState.ReceivedSb:
					currentOption = GetOption(value);
					parserState = ParserState.SubnegotiationParameters;
					break;
				case ParserState.SubnegotiationParameters:
					if (value == 0xFF)
						parserState = ParserState.SubnegotiationIac;
					else if (subnegotiationCommand.HasValue)
						subnegotiationData.Add(value);
					else
						subnegotiationCommand = value;
					break;
				case ParserState.SubnegotiationIac: {
					switch (value) {
						// IAC IAC inside SB is a literal 255 parameter, and IAC SE ends the block.
						// Any other byte also returns to Data, so the block is still dispatched as
						// if it had ended.
						case 255:
							subnegotiationData.Add(value);
							parserState = ParserState.SubnegotiationParameters;
							break;
						case 240:
							parserState = ParserState.Data;
							break;
						default:
							{
								c_aaa2aaab(TraceEventType.Warning, "Unexpected byte ({0:X2}) received during option subnegotiation.", new object[] { value });
								parserState = ParserState.Data;
								break;
							}
					}
				}
					break;
				// Only ReceivedCr reaches here. A NUL after CR is dropped; any other byte, such as
				// LF, is passed on as data. If the byte does not fit, the state stays ReceivedCr
				// and it is parsed again.
				default:
					if (current != ParserState.ReceivedCr)
						throw new InvalidOperationException("Invalid Telnet State.");
					if (value != 0 && !CopyDataByte(value, dataBuffer, ref dataOffset, ref dataCount, ref commandOffset, ref dataWindowSize, ref dataReceived))
						return;
					parserState = ParserState.Data;
					return;
			}

			// After an SB block, the stored sub-command is dispatched. 1 (SEND) makes
			// SendSubnegotiation answer with this side's value, and 2 goes to
			// HandleAuthenticationReply; other values are ignored. The peer's side is the target
			// if it was accepted, otherwise this side. The command is cleared before dispatch, so
			// it is reset even if dispatch throws.
			if (parserState == ParserState.Data) {
				if (subnegotiationCommand != null) {
					byte subCommand = subnegotiationCommand.Value;
					subnegotiationCommand = null;
					OptionSide target = currentOption.get_RemoteOption().get_State() == OptionState.Accepted ? currentOption.get_RemoteOption() : currentOption.get_LocalOption();
					switch (subCommand) {
						case 0x1:
							SendSubnegotiation(target);
							break;
						case 0x2:
							HandleAuthenticationReply(target);
							break;
						default:
							break;
					}
				}
				return;
			}
		}
	}

	/// <summary>
	/// Sends keep alive request.
	/// </summary>
	public override void KeepAlive()
	{
		// IAC NOP carries no data, yet it sends bytes through the connection.
		SendToSocket(IacNopBytes, 0, IacNopBytes.Length, SocketFlags.None);
	}

	/// <summary>
	/// Polls the Telnet channel for incoming data.
	/// </summary>
	/// <param name="microSeconds">Maximum time to wait for incoming data.</param>
	/// <returns>Poll Result code.</returns>
	/// <seelaso cref="ShellChannel.Poll(int)"/>
	public override PollResult Poll(int microSeconds)
	{
		// Waits up to microSeconds for decoded data. Unparsed buffered bytes are handled first,
		// and the socket is read only once they are all consumed. Parsing with a zero window
		// answers negotiation here and leaves the first data byte unconsumed for Receive before
		// DataAvailable is returned.
		int start = Environment.TickCount, remaining = microSeconds;
		bool received = false;

		while (true) {
			if (receiveOffset == receivedCount) {
				try {
					ISocket currentSocket = channelSocket;
					if (currentSocket == null)
						return PollResult.Closed;

					// No readable data within the remaining time returns NoData, even if earlier
					// reads in this call held only commands.
					if (!currentSocket.Poll(remaining, SocketSelectMode.Read))
						return PollResult.NoData;

					received = true;

					receiveOffset = 0;
					receivedCount = ReceiveFromSocket(receiveBuffer, 0, receiveBuffer.Length);
					// A zero-byte read means the peer closed the connection.
					if (receivedCount == 0)
						return PollResult.Closed;
				} catch (ProxySocketException ex) {
					throw ToTelnetException(ex);
				} catch (SocketException ex2) {
					throw c_41e9f7c6(ex2);
				} catch (Exception ex3) {
					LogException(ex3);
					throw;
				}
			}

			while (receiveOffset < receivedCount) {
				bool dataAvailable;
				ProcessReceivedData(receiveBuffer, ref receiveOffset, receivedCount, out dataAvailable);
				if (dataAvailable)
					return PollResult.DataAvailable;
			}

			// TickCount is in milliseconds, so multiplying by 1000 gives microseconds. For
			// example, with a limit of 100000 and 30 ms gone, the next socket poll gets 70000.
			int elapsed = (Environment.TickCount - start) * 1000;
			if (elapsed < microSeconds) {
				remaining = microSeconds - elapsed;
				continue;
			}

			// Once time is up, NoData is returned if the socket was read during this call.
			// Otherwise the loop polls once more with a 1-microsecond limit.
			if (received)
				return PollResult.NoData;
			remaining = 1;
		}
	}

	/// <summary>
	/// Maps proxy failure statuses to network statuses. Authentication failures are kept apart from
	/// a general ProxyError, and each result wraps the original exception.
	/// </summary>
	private TelnetException ToTelnetException(ProxySocketException ex)
	{
		LogException(ex);
		switch (ex.Status) {
			case ProxySocketExceptionStatus.Unknown:
				return new TelnetException(ex.Message, ex, NetworkExceptionStatus.ConnectionRefused);
			case ProxySocketExceptionStatus.SocksAuthenticationFailure:
				return new TelnetException(ex.Message, ex, NetworkExceptionStatus.ProxyAuthenticationFailed);
			case ProxySocketExceptionStatus.HttpProxyAuthenticationFailure:
			case ProxySocketExceptionStatus.Auth:
				return new TelnetException(ex.Message, ex, NetworkExceptionStatus.ProxyAuthenticationRequired);
			case ProxySocketExceptionStatus.ConnectTimedOut:
				return new TelnetException(ex.Message, ex, NetworkExceptionStatus.TimedOut);
			default:
				return new TelnetException(ex.Message, ex, NetworkExceptionStatus.ProxyError);
		}
	}

	private void LogException(Exception ex)
	{
		// ex.ToString() is built only when XTrace.Default accepts the Warning level.
		if (XTrace.Default.ShouldLog(TraceEventType.Warning))
			c_aaa2aaab(TraceEventType.Warning, ex.ToString(), new object[0]);
	}

	/// <summary>
	/// Receives data and Telnet commands from Telnet server.
	/// </summary>
	/// <param name="buffer">Buffer to store received Telnet commands and data.</param>
	/// <param name="offset">Offset in the dataBuffer to receive incoming data at.</param>
	/// <param name="count">Maximum number of bytes to receive.</param>
	/// <returns>Actual number of received bytes.</returns>
	public override int Receive(byte[] buffer, int offset, int count)
	{
		// Fills buffer with decoded data. With nothing received yet it blocks; once some data is
		// in, it takes only what is ready at once. Each pass runs one parser step into the
		// caller's buffer and then bulk-copies the plain run up to the next IAC or CR.
		if (buffer == null)
			throw new ArgumentNullException("buffer");
		if (count < 0)
			throw new ArgumentOutOfRangeException("count");
		if (offset < 0)
			throw new ArgumentOutOfRangeException("offset");
		if (offset + count > buffer.Length)
			throw new ArgumentException("The sum of offset and count is larger than the buffer length.");

		int received = 0;
		while (received < count) {
			if (receiveOffset == receivedCount) {
				if (received == 0) {
					bool loop = true;
					while (loop) {
						// 60000000 microseconds is a 60-second slice. NoData just repeats the
						// wait, so only data or a close ends it, and a close returns 0.
						switch (Poll(60000000)) {
							case PollResult.DataAvailable:
								loop = false;
								break;
							case PollResult.Closed:
								return 0;
						}
					}
				} else {
					// After the first bytes, a 1-microsecond poll takes only data that is already
					// available.
					if (Poll(1) != PollResult.DataAvailable)
						return received;
				}
			}

			ProcessReceivedData(receiveBuffer, ref receiveOffset, receivedCount, buffer, ref offset, ref received, count - received);
			if (receiveOffset < receivedCount && received < count) {
				// Reaching here with input and room left means the parser finished a step in Data
				// state, so bytes before the next IAC or CR need no decoding. With receiveOffset
				// 10, a special byte at 25 and 100 bytes wanted, 15 bytes are copied. A special
				// byte right at receiveOffset copies nothing and leaves it to the parser, and with
				// none found the copy takes the lesser of the rest and the room left.
				int special = FindSpecialByte(receiveBuffer, receiveOffset, receivedCount - receiveOffset);
				int length;
				if (special > receiveOffset)
					length = Math.Min(special - receiveOffset, count - received);
				else if (special == receiveOffset)
					length = 0;
				else
					length = Math.Min(receivedCount - receiveOffset, count - received);

				if (length > 0) {
					Array.Copy(receiveBuffer, receiveOffset, buffer, offset, length);
					receiveOffset += length;
					offset += length;
					received += length;
				}
			}
		}
		return received;
	}

	private int ReceiveFromSocket(byte[] buffer, int offset, int count)
	{
		// The field is copied to a local so Close cannot null it mid-call. After Close this throws
		// ObjectDisposedException.
		var currentSocket = channelSocket;
		if (currentSocket == null)
			throw new ObjectDisposedException("Telnet channel has been already closed.");

		try {
			int received = currentSocket.Receive(buffer, offset, count, SocketFlags.None);
			c_aaa2aaab(TraceEventType.Parameters, "Received {0} bytes.", new object[] { received });
			c_aaa2aaab(TraceEventType.Data, "<= data: ", buffer, offset, received);
			return received;
		} catch (ProxySocketException ex) {
			throw ToTelnetException(ex);
		} catch (SocketException ex2) {
			throw c_41e9f7c6(ex2);
		} catch (Exception ex3) {
			LogException(ex3);
			throw;
		}
	}

	private void RefuseOption(OptionSide option)
	{
		// Unlike AcceptOption, this always sends the refusal, even when the side is already
		// Refused.
		get_OptionNegotiationBuffer()[1] = option.RefuseCommand;
		get_OptionNegotiationBuffer()[2] = option.get_Code();

		c_aaa2aaab(TraceEventType.Parameters, "Sending {0} refuse option for: {1} (0x{2:X2}).", new object[] { option.RefuseCommandName, option.get_Name(), option.get_Code() });
		SendToSocket(get_OptionNegotiationBuffer(), 0, 3, SocketFlags.None);

		option.set_State(OptionState.Refused);
		c_aaa2aaab(TraceEventType.Parameters, "Refused: {0} (0x{1:X2}).", new object[] { option.get_Name(), option.get_Code() });
	}

	private void RequestOption(OptionSide option)
	{
		// Sends WILL or DO only from Initial or Refused and marks the side RequestSent, so
		// repeating a pending or accepted request sends nothing.
		OptionState state = option.get_State();
		switch (state) {
			case OptionState.Initial:
			case OptionState.Refused:
				get_OptionNegotiationBuffer()[1] = option.AcceptCommand;
				get_OptionNegotiationBuffer()[2] = option.get_Code();

				c_aaa2aaab(TraceEventType.Parameters, "Sending {0} request option for: {1} (0x{2:X2}).", new object[] { option.AcceptCommandName, option.get_Name(), option.get_Code() });
				SendToSocket(get_OptionNegotiationBuffer(), 0, 3, SocketFlags.None);

				option.set_State(OptionState.RequestSent);
			break;
			default:
				break;
		}
	}

	/// <summary>
	/// Sends Telnet commands and data over the connected Telnet channel.
	/// </summary>
	/// <param name="buffer">Buffer containing commands and data to send.</param>
	/// <param name="offset">Offset in the buffer indicating the start of data to send.</param>
	/// <param name="count">Number of bytes to send.</param>
	/// <returns>Actual number of bytes sent.</returns>
	public override int Send(byte[] buffer, int offset, int count)
	{
		// Sends caller data with Telnet escaping. The returned count aims to count the caller's
		// bytes, not inserted ones.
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

		int sent = 0;
		int end = offset + count;
		while (count > 0) {
			// A negative index means no IAC or CR remains, so the rest goes out through FlushSend.
			int index = FindSpecialByte(buffer, offset, end - offset);
			if (index < offset)
				break;

			byte special = buffer[index++];
			// FindSpecialByte finds only IAC and CR, so a byte other than CR here is an IAC.
			if (special != 13) {
				if (special == 0xFF) {
					// Bytes up to and including the IAC are staged, and a second 255 follows it.
					// The -1 removes the inserted byte from the count. For a lone 255, sent is -1
					// here, and FlushSend later writes 2 bytes, so 1 is returned.
					sent += BufferSendData(buffer, offset, index - offset);
					sent += BufferSendByte(0xFF) - 1;
				}
			} else {
				// Bytes up to and including the CR are staged. In CR NUL mode, a CR that is last
				// or not followed by LF gets a NUL, so "a", CR, "b" goes out as a, CR, NUL, b.
				sent += BufferSendData(buffer, offset, index - offset);
				if (ShouldSendCrNul()) {
					if (index == end || buffer[index] != 10)
						sent += BufferSendByte(0) - 1;
				}
			}
			// Scanning continues after the special byte; the loop ends only when no IAC or CR is
			// left.
			offset = index;
		}

		// Sends the tail after the last special byte together with anything still staged.
		sent += FlushSend(buffer, offset, end - offset);
		// Max keeps the -1 adjustments from making the result negative.
		return Math.Max(0, sent);
	}

	/// <summary>
	/// Sends a BREAK signal.
	/// </summary>
	/// <seelaso cref="ShellChannel.SendBreak(int)"/>
	public override void SendBreak(int duration)
	{
		c_aaa2aaab(TraceEventType.Parameters, "Send BREAK.", new object[0]);
		// The byte sequence comes from channelParameters.e. Without parameters, IAC BRK (255, 243)
		// is sent.
		switch (channelParameters == null ? BreakSequence.Default : channelParameters.e) {
			case BreakSequence.TelnetBreakCode:
				SendToSocket(TelnetBreakCodeBytes, 0, TelnetBreakCodeBytes.Length, SocketFlags.None);
				break;
			case BreakSequence.ControlC:
				SendToSocket(ControlCBytes, 0, ControlCBytes.Length, SocketFlags.None);
				break;
			case BreakSequence.ControlX:
				SendToSocket(ControlXBytes, 0, ControlXBytes.Length, SocketFlags.None);
				break;
			case BreakSequence.ControlZ:
				SendToSocket(ControlZBytes, 0, ControlZBytes.Length, SocketFlags.None);
				break;
			default:
				SendToSocket(IacBreakBytes, 0, IacBreakBytes.Length, SocketFlags.None);
				break;
		}
	}

	private int SendToSocket(byte[] buffer, int offset, int count, SocketFlags flags)
	{
		// Loops until count bytes are written; a zero-byte send stops early with the partial
		// total. Socket errors become TelnetException, as in ReceiveFromSocket.
		var currentSocket = channelSocket;
		if (currentSocket == null)
			throw new ObjectDisposedException("Telnet channel has been already closed.");

		try {
			int total = 0;
			while (total < count) {
				int sent = currentSocket.Send(buffer, offset + total, count - total, flags);
				c_aaa2aaab(TraceEventType.Parameters, "Sent {0} byte(s) of data.", new object[] { sent });
				c_aaa2aaab(TraceEventType.Data, "data =>: ", buffer, offset + total, sent);
				if (sent == 0)
					return total;
				total += sent;
			}
			return total;
		} catch (ProxySocketException ex) {
			throw ToTelnetException(ex);
		} catch (SocketException ex2) {
			throw c_41e9f7c6(ex2);
		} catch (Exception ex3) {
			LogException(ex3);
			throw;
		}
	}

	public override void SetTerminalSize(int width, int height)
	{
		// The new size is stored first so the window-size message uses it. If the peer has
		// accepted the option the size is sent now; otherwise WILL 31 is offered, and the size
		// goes out when the peer replies DO.
		terminalWidth = width;
		terminalHeight = height;
		c_aaa2aaab(TraceEventType.Parameters, "Set terminal size to {0}x{1}.", new object[] { width, height });

		OptionSide option = GetOption(31).get_LocalOption();
		if (option.get_State() == OptionState.Accepted)
			SendSubnegotiation(option);
		else
			RequestOption(option);
	}

	private void SendSubnegotiation(OptionSide option)
	{
		// Builds IAC SB code, then the value, then IAC SE in the shared negotiation buffer.
		// Terminal type (24) and speed (32) put 0 at index 3 and the helper's bytes from index 4;
		// window size (31) writes from index 3. Codes with no case send nothing.
		var code = option.get_Code();
		switch (code) {
			case 24:
				{
					get_OptionNegotiationBuffer()[1] = 250;
					get_OptionNegotiationBuffer()[2] = option.get_Code();
					get_OptionNegotiationBuffer()[3] = 0;
					int length = 4;
					string description = c_5925f5b0(get_OptionNegotiationBuffer(), ref length, false);
					get_OptionNegotiationBuffer()[length++] = 255;
					get_OptionNegotiationBuffer()[length++] = 240;

					c_aaa2aaab(TraceEventType.Parameters, "Sending subnegotiation Terminal Type ({0}).", new object[] { description });
					SendToSocket(get_OptionNegotiationBuffer(), 0, length, SocketFlags.None);
				}
				break;
			case 31:
				{
					get_OptionNegotiationBuffer()[1] = 250;
					get_OptionNegotiationBuffer()[2] = option.get_Code();
					int length = 3;
					string description = WriteWindowSize(get_OptionNegotiationBuffer(), ref length, false);
					get_OptionNegotiationBuffer()[length++] = 255;
					get_OptionNegotiationBuffer()[length++] = 240;

					c_aaa2aaab(TraceEventType.Parameters, "Sending subnegotiation About Window Size ({0}).", new object[] { description });
					SendToSocket(get_OptionNegotiationBuffer(), 0, length, SocketFlags.None);
				}
				break;
			case 32:
				{
					get_OptionNegotiationBuffer()[1] = 250;
					get_OptionNegotiationBuffer()[2] = option.get_Code();
					get_OptionNegotiationBuffer()[3] = 0;
					int length = 4;
					string description = c_d7f7cf83(get_OptionNegotiationBuffer(), ref length, false);
					get_OptionNegotiationBuffer()[length++] = 255;
					get_OptionNegotiationBuffer()[length++] = 240;

					c_aaa2aaab(TraceEventType.Parameters, "Sending subnegotiation Terminal Speed ({0}).", new object[] { description });
					SendToSocket(get_OptionNegotiationBuffer(), 0, length, SocketFlags.None);
				}
				break;
			case 37:
				{
					// Check if peer uses SSL.
					bool found = false;
					// Scans subnegotiationData in pairs for type 7, whose following byte must be 0
					// if present. For data 6, 2, 7, 0 the second pair matches. The reply names
					// type 7 with bytes 0 and 1, and the handshake starts later when the server's
					// REPLY reaches HandleAuthenticationReply.
					for (int index = 0; index < subnegotiationData.Count; index += 2) {
						if (subnegotiationData[index] == 7) {
							if (index + 1 < subnegotiationData.Count && subnegotiationData[index + 1] != 0)
								throw new TelnetException("Server uses unsupported TLS/SSL negotiation routine.", NetworkExceptionStatus.FunctionNotSupported);

							found = true;
							break;
						}
					}
					if (!found)
						throw new TelnetException("Server doesn't support Telnet/SSL.", NetworkExceptionStatus.FunctionNotSupported);

					get_OptionNegotiationBuffer()[1] = 250;
					get_OptionNegotiationBuffer()[2] = option.get_Code();
					get_OptionNegotiationBuffer()[3] = 0;
					get_OptionNegotiationBuffer()[4] = 7;
					get_OptionNegotiationBuffer()[5] = 0;
					get_OptionNegotiationBuffer()[6] = 1;
					get_OptionNegotiationBuffer()[7] = 255;
					get_OptionNegotiationBuffer()[8] = 240;

					c_aaa2aaab(TraceEventType.Parameters, "Sending subnegotiation Authentication (SSL).", new object[0]);
					SendToSocket(get_OptionNegotiationBuffer(), 0, 9, SocketFlags.None);
				}
				break;
			default:
				break;
		}
	}

	private void UpgradeToSsl()
	{
		// The socket is wrapped in c_yq under syncRoot and keeps the old timeout. Because
		// channelSocket then points at the wrapper, every later send and receive goes through it.
		// c_d7acd670 runs after the lock is released, with sslConfiguration set as Parameters.
		bool lockTaken = false;
		try {
			System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
			if (channelSocket == null)
				throw new ObjectDisposedException("Telnet channel has been already closed.");

			c_aaa2aaab(TraceEventType.Parameters, "Upgrading connection to SSL.", new object[0]);

			secureSocket = new c_yq(channelSocket);
			secureSocket.Timeout = channelSocket.Timeout;
			channelSocket = secureSocket;
		} finally {
			if (lockTaken)
				System.Threading.Monitor.Exit(syncRoot);
		}

		// Do the handshake.
		secureSocket.Parameters = sslConfiguration;
		secureSocket.c_d7acd670();
	}

	/// <summary>
	/// Gets the number of bytes available to read.
	/// </summary>
	/// <seelaso cref="ShellChannel.Available"/>
	public override int Available {
		// Not a byte count: a 100-microsecond Poll gives 1 when decoded data is ready and 0
		// otherwise, and that poll may consume and answer negotiation commands.
		get {
			if (Poll(100) == PollResult.DataAvailable)
				return 1;
			return 0;
		}
	}

	/// <summary>
	/// Indicates whether Telnet Channel is connected to a remote host.
	/// </summary>
	/// <seelaso cref="ShellChannel.Connected"/>
	public override bool Connected {
		get {
			// Unparsed buffered bytes count as connected even after the socket has closed, so they
			// can still be read.
			if (receiveOffset < receivedCount)
				return true;
			var currentSocket = channelSocket;
			return currentSocket != null && currentSocket.Connected;
		}
	}

	internal override c_ca CproTerminalPutBackMode {
		get { return c_ca.c; }
	}

	private byte[] get_OptionNegotiationBuffer()
	{
		// Created on first use with IAC at index 0. Senders fill from index 1 and send a prefix,
		// so index 0 is never overwritten.
		if (optionNegotiationBuffer == null) {
			optionNegotiationBuffer = new byte[64];
			optionNegotiationBuffer[0] = 255;
		}
		return optionNegotiationBuffer;
	}

	/// <summary>
	/// Gets the Telnet channel options as they were set in the Open method call.
	/// </summary>
	/// <seelaso cref="ShellChannel.Options"/>
	public override ShellChannelOptions Options {
		get { return channelOptions; }
	}

	public override int TerminalHeight {
		// The last size given to SetTerminalSize, or the constructor value (25 when a negative
		// height was given).
		get { return terminalHeight; }
	}

	public override int TerminalWidth {
		// The last width given to SetTerminalSize, or the constructor value (80 when a negative
		// width was given).
		get { return terminalWidth; }
	}
}
