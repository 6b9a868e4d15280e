/*
 * Implements a Telnet client channel over a socket. It connects, can secure the link with TLS
 * either at once or after a Telnet authentication exchange, and then lets callers send and receive
 * terminal data. Incoming bytes go into a receive buffer and are fed one item at a time through
 * ProcessData, a state machine that answers option negotiations and subnegotiations itself and
 * passes only user data on; Poll and Receive drive it. Outgoing data goes through Send, which
 * doubles IAC bytes and can add a NUL after a bare CR, staging bytes in a send buffer before
 * SendRaw writes them. Negotiation state for each option byte lives in Option objects kept for the
 * life of the channel. Close, UpgradeToSsl and the raw send and receive calls all work on the
 * current m_Socket, which UpgradeToSsl replaces with a TLS wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Only Close and UpgradeToSsl take m_SyncRoot. Poll, Receive, Send and ProcessData share
	/// m_State, the receive indexes and the send buffer without locking.
	/// </summary>
	internal class TelnetShellChannel : ShellChannel
	{
        /// <summary>
        /// Byte values compared against incoming bytes and written by the senders: Telnet command
        /// codes such as IAC (255), SB (250) and SE (240), option codes such as Echo (1) or Window
        /// Size (31), and the subnegotiation verbs IS (0), SEND (1) and the reply code (2).
        /// </summary>
        private const byte Null = 0;
        private const byte OptionStartTls = 46;
        private const byte ControlC = 3;
        private const byte Lf = 10;
        private const byte Cr = 13;
        private const byte SubnegotiationReply = 2;
        private const byte Delete = 127;
        /// <summary>
        /// The default width and height replace a negative size passed to the constructor. The
        /// default terminal type is used when settings give no name or a blank one. The two speeds
        /// are reported as "38400,38400" in the terminal-speed subnegotiation.
        /// </summary>
        public const int DefaultTerminalHeight = 25;
        public const string DefaultTerminalType = "DEC-VT100";
        public const int TransmitSpeed = 38400;
        public const int ReceiveSpeed = 38400;
        public const int DefaultTerminalWidth = 80;
        private const byte OptionAuthentication = 37;
        private const byte OptionBinaryTransmission = 0;
        private const byte OptionEcho = 1;
        private const byte OptionEnvironment = 36;
        private const byte OptionEndOfRecord = 25;
        private const byte OptionRemoteFlowControl = 33;
        private const byte OptionWindowSize = 31;
        private const byte OptionNewEnvironment = 39;
        private const byte OptionSuppressGoAhead = 3;
        private const byte OptionStatus = 5;
        private const byte OptionTerminalSpeed = 32;
        private const byte OptionTerminalType = 24;
        private const byte OptionXDisplayLocation = 35;
        private const byte AbortOutput = 245;
        private const byte AreYouThere = 246;
        private const byte Break = 243;
        private const byte DataMark = 242;
        private const byte Do = 253;
        private const byte Dont = 254;
        private const byte EraseCharacter = 247;
        private const byte EraseLine = 248;
        private const byte GoAhead = 249;
        private const byte Iac = 255;
        private const byte InterruptProcess = 244;
        private const byte Nop = 241;
        private const byte Sb = 250;
        private const byte Se = 240;
        private const byte SubnegotiationIs = 0;
        private const byte SubnegotiationSend = 1;
        private const byte Will = 251;
        private const byte Wont = 252;

        /// <summary>
        /// Canned sequences written straight to the socket. The first five are the break choices
        /// SendBreak picks from by BreakSequence, and the default is IAC BREAK. s_KeepAlive is IAC
        /// NOP, a command that carries no user data.
        /// </summary>
        private static readonly byte[] s_TelnetBreak = new byte[] { 129 };
        private static readonly byte[] s_DefaultBreak = new byte[] { Iac, Break };
        private static readonly byte[] s_ControlC = new byte[] { 3 };
        private static readonly byte[] s_ControlX = new byte[] { 24 };
        private static readonly byte[] s_ControlZ = new byte[] { 26 };
        private static readonly byte[] s_KeepAlive = new byte[] { Iac, Nop };

        /// <summary>
        /// Shared by all channels. The constructor increments it with Interlocked, so each instance
        /// gets a distinct m_Id even when channels are created on several threads.
        /// </summary>
        private static int s_IdCounter;

        /// <summary>
        /// Staging area for Send. m_SendBufferLength counts the bytes waiting in it. It is flushed
        /// whenever it fills and again at the end of each Send.
        /// </summary>
        private readonly byte[] m_SendBuffer;
        private int m_SendBufferLength;
        private readonly object m_SyncRoot;
        private readonly bool m_LocalEcho;
        /// <summary>
        /// Raw bytes read from the socket. The bytes from m_ReceiveOffset up to m_ReceiveLength
        /// have been received but not yet parsed. Poll resets both indexes only after the buffer is
        /// fully consumed.
        /// </summary>
        private readonly byte[] m_ReceiveBuffer;
        /// <summary>
        /// Maps an option byte to its Option. GetOption creates entries on demand, so each option's
        /// negotiation state lasts for the life of the channel.
        /// </summary>
        private readonly Hashtable m_Options;
        /// <summary>
        /// Payload of the subnegotiation being parsed. It holds the bytes after the command byte,
        /// with each doubled IAC stored as a single 255.
        /// </summary>
        private readonly List<byte> m_SubnegotiationData;
        private readonly SslSecurityMode m_SecurityMode;
        private readonly string m_TerminalType;
        private readonly TelnetClient m_Client;
        private readonly SslConfigBase m_SslConfig;
        private TlsSocket m_TlsSocket;
        /// <summary>
        /// Holds the first byte after SB and the option byte (IS, SEND or the reply code). It is
        /// null while no subnegotiation is pending, and ProcessData clears it when it dispatches
        /// the subnegotiation.
        /// </summary>
        private byte? m_SubnegotiationCommand;
        /// <summary>
        /// The option named by the most recent WILL, WONT, DO, DONT or SB. A finished
        /// subnegotiation is answered on this option.
        /// </summary>
        private Option m_CurrentOption;
        private int m_ReceiveLength;
        private readonly ShellChannelOptions m_ChannelOptions;
        private int m_TerminalHeight;
        private readonly int m_Id;
        private byte[] m_CommandBuffer;
        /// <summary>
        /// Parser position, kept in a field so that a command split across two reads resumes where
        /// the previous ProcessData call stopped.
        /// </summary>
        private TelnetState m_State;
        private ISocket m_Socket;
        private int m_ReceiveOffset;
        private readonly TerminalSettings m_Settings;
        private int m_TerminalWidth;

        /// <summary>
        /// Creates a shell terminal channel with no settings. This gives the default terminal type,
        /// an 80x25 size and a request for remote echo.
        /// </summary>
        internal TelnetShellChannel( ISocketFactory socketFactory, TelnetClient client, SslSecurityMode securityMode, SslConfigBase sslConfig )
            : this( socketFactory, client, ShellChannelOptions.Shell | ShellChannelOptions.Terminal, null, -1, -1, securityMode, sslConfig )
        {
        }

        /// <summary>
        /// settings may be null. A width or height below zero falls back to the defaults.
        /// </summary>
        internal TelnetShellChannel( ISocketFactory socketFactory, TelnetClient client, TerminalSettings settings, int width, int height, SslSecurityMode securityMode, SslConfigBase sslConfig )
            : this( socketFactory, client, ShellChannelOptions.Shell | ShellChannelOptions.Terminal, settings, width, height, securityMode, sslConfig )
        {
        }

        /// <summary>
        /// Connects first, then negotiates security. A connect failure becomes a TelnetException
        /// with ConnectionFailed. Once the connection is up, any later failure in this constructor
        /// closes the socket before the exception propagates.
        /// </summary>
        private TelnetShellChannel( ISocketFactory socketFactory, TelnetClient client, ShellChannelOptions channelOptions, TerminalSettings settings, int width, int height, SslSecurityMode securityMode, SslConfigBase sslConfig )
        {
            m_Id = System.Threading.Interlocked.Increment( ref s_IdCounter );
            m_SyncRoot = new object();
            m_Client = client;
            m_SslConfig = sslConfig;
            m_SecurityMode = securityMode;
            m_ChannelOptions = channelOptions;
            // The public overloads pass -1 to select the defaults. For example, width -1 gives 80,
            // while width 132 stays 132.
            m_TerminalWidth = width < 0 ? DefaultTerminalWidth : width;
            m_TerminalHeight = height < 0 ? DefaultTerminalHeight : height;
            m_Settings = settings;
            m_Options = new Hashtable();
            m_SubnegotiationData = new List<byte>();
            m_ReceiveBuffer = new byte[16384];
            m_SendBuffer = new byte[4096];

            if( settings != null )
            {
                m_TerminalType = settings.TerminalName;
                m_LocalEcho = settings.LocalEcho;
            }

            // A null or all-whitespace name falls back to DEC-VT100. This also covers the case
            // where settings is null, because the field is then never set.
            if( m_TerminalType == null || m_TerminalType.Trim().Length == 0 )
                m_TerminalType = DefaultTerminalType;

            // Without a factory, a WebProxyEx creates the socket.
            if( socketFactory == null )
                socketFactory = new WebProxyEx();

            m_Socket = socketFactory.CreateSocket();
            m_Socket.Timeout = client.Timeout;

            Log( TraceEventType.Information, "Connecting to {0}:{1} - {2} v{3} (Trial version).", client.HostName, client.Port, "Telnet", AssemblyInfo.GetVersion( GetType() ) );

            try
            {
                // Proxy and socket errors are first mapped and logged by CreateException, and the
                // mapped exception becomes the inner exception. Any other error is logged and
                // wrapped as it is.
                m_Socket.Connect( client.HostName, client.Port );
            }
            catch( ProxySocketException ex )
            {
                throw new TelnetException( "Unable to connect to a remote host.", CreateException( ex ), NetworkExceptionStatus.ConnectionFailed );
            }
            catch( SocketException ex )
            {
                throw new TelnetException( "Unable to connect to a remote host.", CreateException( ex ), NetworkExceptionStatus.ConnectionFailed );
            }
            catch( Exception ex )
            {
                LogException( ex );
                throw new TelnetException( "Unable to connect to a remote host.", ex, NetworkExceptionStatus.ConnectionFailed );
            }

            try
            {
                // Implicit mode starts TLS before any Telnet bytes are exchanged. Explicit mode
                // asks the server through the Authentication option and waits for the result. Any
                // other mode stays plain Telnet.
                switch( securityMode )
                {
                    case SslSecurityMode.Implicit:
                        try
                        {
                            // A TLS failure recognized as a timeout, by its status or its exact
                            // message text, is rethrown with a hint to try explicit mode. Any
                            // other TlsException propagates unchanged.
                            UpgradeToSsl();
                        }
                        catch( TlsException ex )
                        {
                            if( ex.Status != NetworkExceptionStatus.Timeout && !ex.Message.Equals( "The operation was not completed within the specified time limit." ) )
                                throw;

                            throw new TelnetException( "Timeout exceeded while waiting for server response. Make sure your server supports Telnet/SSL in implicit security mode, or try using explicit security mode instead.", ex, NetworkExceptionStatus.Timeout );
                        }
                        break;

                    case SslSecurityMode.Explicit:
                        // Sends WILL AUTHENTICATION. Poll then runs the parser over the server's
                        // replies. A DO, then the server's SEND subnegotiation, then its reply
                        // carrying 7,0,2 lead through HandleSubnegotiationReply to UpgradeToSsl,
                        // which sets m_TlsSocket. A DONT throws from inside ProcessData instead.
                        SidedOption authentication = GetOption( OptionAuthentication ).LocalOption;
                        RequestOption( authentication );

                        // The Poll budget in microseconds is client.Timeout times 1000. Poll can
                        // return early with DataAvailable, so success is judged by m_TlsSocket
                        // rather than by the poll result.
                        PollResult result = Poll( client.Timeout * 1000 );
                        // If the connection closed, neither error is raised here. Otherwise, a
                        // missing TLS socket means the server stayed silent (NoData) or answered
                        // without completing the upgrade.
                        if( m_TlsSocket == null && result != PollResult.Closed )
                        {
                            if( result == PollResult.NoData )
                                throw new TelnetException( "Timeout exceeded while waiting for server response. Make sure your server supports Telnet/SSL in explicit security mode, or try using implicit security mode instead.", NetworkExceptionStatus.Timeout );

                            throw new TelnetException( "Server didn't accept TLS/SSL negotiation. Make sure your server supports Telnet/SSL in explicit security mode, or try using implicit security mode instead.", NetworkExceptionStatus.ProtocolError );
                        }
                        break;

                    default:
                        // For a plain connection over a ProxySocket, OutOfBandInline makes urgent
                        // data arrive in the normal stream, so the parser sees it in sequence with
                        // the rest.
                        ProxySocket proxySocket = m_Socket as ProxySocket;
                        if( proxySocket != null )
                            proxySocket.InnerSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, 1 );
                        break;
                }

                // Unless local echo is configured, this asks the server to echo (DO ECHO). The
                // server's WILL ECHO is then accepted by the Will branch of ProcessData.
                if( !m_LocalEcho )
                {
                    SidedOption echo = GetOption( OptionEcho ).RemoteOption;
                    RequestOption( echo );
                }
            }
            catch( ProxySocketException ex )
            {
                Close();
                throw CreateException( ex );
            }
            catch( SocketException ex )
            {
                Close();
                throw CreateException( ex );
            }
            catch( Exception ex )
            {
                LogException( ex );
                Close();
                throw;
            }
        }

        /// <summary>
        /// Reports 1 or 0, not a byte count. It returns 1 when Poll finds user data within 100
        /// microseconds, and that Poll also processes any negotiation bytes waiting ahead of the
        /// data.
        /// </summary>
        public override int Available
        {
            get
            {
                if( Poll( 100 ) == PollResult.DataAvailable )
                    return 1;

                return 0;
            }
        }

        /// <summary>
        /// Unparsed bytes already in the receive buffer count as connected even after the socket
        /// has closed, so callers can still drain them with Receive.
        /// </summary>
        public override bool Connected
        {
            get
            {
                if( m_ReceiveOffset < m_ReceiveLength )
                    return true;

                ISocket socket = m_Socket;
                return socket != null && socket.Connected;
            }
        }

        /// <summary>
        /// A 64-byte scratch buffer for outgoing commands, shared by AcceptOption, RefuseOption,
        /// RequestOption and SendSubnegotiation. Index 0 holds IAC and no caller writes it, so each
        /// caller fills from index 1. The largest use is the terminal type: 4 header bytes, up to
        /// 40 name bytes and 2 trailer bytes, 46 in all.
        /// </summary>
        private byte[] CommandBuffer
        {
            get
            {
                if( m_CommandBuffer == null )
                {
                    m_CommandBuffer = new byte[64];
                    m_CommandBuffer[0] = Iac;
                }

                return m_CommandBuffer;
            }
        }

        public override ShellChannelOptions Options
        {
            get { return m_ChannelOptions; }
        }

        public override int TerminalHeight
        {
            get { return m_TerminalHeight; }
        }

        public override int TerminalWidth
        {
            get { return m_TerminalWidth; }
        }

        /// <summary>
        /// Sends WILL (local side) or DO (remote side) only if the option is in Initial or Refused.
        /// An option already Requested is accepted without a message, because the server's command
        /// answers our own request. The option always ends in Accepted.
        /// </summary>
        private void AcceptOption( SidedOption option )
        {
            Side state = option.State;
            if( state == Side.Initial || state == Side.Refused )
            {
                CommandBuffer[1] = option.WillDoByte;
                CommandBuffer[2] = option.OptionByte;
                Log( TraceEventType.Verbose, "Sending {0} accept option for: {1} (0x{2:X2}).", option.WillDoCommand, option.OptionDescription, option.OptionByte );
                SendRaw( CommandBuffer, 0, 3, SocketFlags.None );
            }

            option.State = Side.Accepted;
            Log( TraceEventType.Verbose, "Accepted: {0} (0x{1:X2}).", option.OptionDescription, option.OptionByte );
        }

        /// <summary>
        /// Always sends WONT or DONT, even if the option was already refused, and then marks it
        /// Refused.
        /// </summary>
        private void RefuseOption( SidedOption option )
        {
            CommandBuffer[1] = option.WontDontByte;
            CommandBuffer[2] = option.OptionByte;
            Log( TraceEventType.Verbose, "Sending {0} refuse option for: {1} (0x{2:X2}).", option.WontDontCommand, option.OptionDescription, option.OptionByte );
            SendRaw( CommandBuffer, 0, 3, SocketFlags.None );

            option.State = Side.Refused;
            Log( TraceEventType.Verbose, "Refused: {0} (0x{1:X2}).", option.OptionDescription, option.OptionByte );
        }

        /// <summary>
        /// Does nothing while the option is Requested or Accepted. From Initial or Refused it sends
        /// WILL or DO and marks the option Requested; the server's answer is handled later in
        /// ProcessData.
        /// </summary>
        private void RequestOption( SidedOption option )
        {
            Side state = option.State;
            if( state != Side.Initial && state != Side.Refused )
                return;

            CommandBuffer[1] = option.WillDoByte;
            CommandBuffer[2] = option.OptionByte;
            Log( TraceEventType.Verbose, "Sending {0} request option for: {1} (0x{2:X2}).", option.WillDoCommand, option.OptionDescription, option.OptionByte );
            SendRaw( CommandBuffer, 0, 3, SocketFlags.None );

            option.State = Side.Requested;
        }

        /// <summary>
        /// A second call does nothing. After Close, SendRaw, ReceiveRaw and UpgradeToSsl throw
        /// ObjectDisposedException and Poll returns Closed. m_TlsSocket is cleared as well, so the
        /// explicit-mode checks see no TLS.
        /// </summary>
        public override void Close()
        {
            lock( m_SyncRoot )
            {
                if( m_Socket != null )
                {
                    m_Socket.Close();
                    m_Socket = null;
                    m_TlsSocket = null;
                }
            }
        }

        /// <summary>
        /// Writes the ASCII name at offset, cut to 40 bytes so it fits CommandBuffer, and advances
        /// offset. It returns the full name for logging. For example, "DEC-VT100" writes 9 bytes
        /// and moves offset from 4 to 13.
        /// </summary>
        private string WriteTerminalType( byte[] buffer, ref int offset, bool escapeSe )
        {
            byte[] bytes = Encoding.ASCII.GetBytes( m_TerminalType );
            int length = Math.Min( 40, bytes.Length );
            Array.Copy( bytes, 0, buffer, offset, length );
            offset += length;
            return m_TerminalType;
        }

        /// <summary>
        /// Writes the 11 ASCII bytes of "38400,38400" at offset and advances offset past them.
        /// </summary>
        private string WriteTerminalSpeed( byte[] buffer, ref int offset, bool escapeSe )
        {
            string speed = string.Format( "{0},{1}", TransmitSpeed, ReceiveSpeed );
            byte[] bytes = Encoding.ASCII.GetBytes( speed );
            Array.Copy( bytes, 0, buffer, offset, bytes.Length );
            offset += bytes.Length;
            return speed;
        }

        /// <summary>
        /// Writes four bytes, width then height, each as high byte then low byte, passing each
        /// through EscapeByte. For example, 80x25 gives 0,80,0,25. A width of 255 gives 0,255,255,
        /// because 255 equals IAC and is doubled.
        /// </summary>
        private string WriteWindowSize( byte[] buffer, ref int offset, bool escapeSe )
        {
            buffer[offset] = (byte)( m_TerminalWidth >> 8 & 255 );
            EscapeByte( buffer, ref offset, escapeSe );
            buffer[offset] = (byte)( m_TerminalWidth & 255 );
            EscapeByte( buffer, ref offset, escapeSe );
            buffer[offset] = (byte)( m_TerminalHeight >> 8 & 255 );
            EscapeByte( buffer, ref offset, escapeSe );
            buffer[offset] = (byte)( m_TerminalHeight & 255 );
            EscapeByte( buffer, ref offset, escapeSe );
            return string.Format( "{0}x{1}", m_TerminalWidth, m_TerminalHeight );
        }

        /// <summary>
        /// Moves offset past the byte just written. If that byte equals IAC, or equals SE when
        /// escapeSe is set, it first writes a copy after it, so the receiver reads it as data. The
        /// buffer needs room for that extra byte.
        /// </summary>
        private void EscapeByte( byte[] buffer, ref int offset, bool escapeSe )
        {
            if( buffer[offset] == Iac )
                buffer[++offset] = Iac;

            if( escapeSe && buffer[offset] == Se )
                buffer[++offset] = Se;

            offset++;
        }

        internal override PutBackMode SeldaniaTerminalPutBackMode
        {
            get { return PutBackMode.Telnet; }
        }

        /// <summary>
        /// True when the channel options include SendCrNul or the settings ask for CR as CR NUL.
        /// Send then adds a NUL after any CR not followed by LF.
        /// </summary>
        private bool IsCrNulRequired()
        {
            return HasFlag( ShellChannelOptions.SendCrNul ) || m_Settings != null && m_Settings.SendCrAsCrNul;
        }

        /// <summary>
        /// Appends one byte. When the 4096-byte buffer becomes full, the length is reset and the
        /// whole buffer is written. It returns the bytes written by that flush, otherwise 0.
        /// </summary>
        private int BufferByte( byte value )
        {
            m_SendBuffer[m_SendBufferLength++] = value;
            if( m_SendBufferLength == m_SendBuffer.Length )
            {
                m_SendBufferLength = 0;
                return SendRaw( m_SendBuffer, 0, m_SendBuffer.Length, SocketFlags.None );
            }

            return 0;
        }

        /// <summary>
        /// Copies data in chunks that fill the remaining space, flushing each full buffer. It
        /// returns only the bytes flushed; a tail shorter than the free space stays staged. For
        /// example, with 100 bytes staged and 5000 added, 3996 fill the buffer and 4096 are sent,
        /// then 1004 stay staged, and the result is 4096.
        /// </summary>
        private int BufferBytes( byte[] data, int offset, int count )
        {
            int sent = 0;
            while( count > 0 )
            {
                int length = Math.Min( count, m_SendBuffer.Length - m_SendBufferLength );
                Array.Copy( data, offset, m_SendBuffer, m_SendBufferLength, length );
                m_SendBufferLength += length;
                offset += length;
                count -= length;

                if( m_SendBufferLength == m_SendBuffer.Length )
                {
                    sent += SendRaw( m_SendBuffer, 0, m_SendBufferLength, SocketFlags.None );
                    m_SendBufferLength = 0;
                }
            }

            return sent;
        }

        /// <summary>
        /// With nothing staged, sends the data directly without copying. Otherwise it appends the
        /// data and flushes everything, so the send buffer is empty when this returns normally.
        /// </summary>
        private int SendBuffered( byte[] data, int offset, int count )
        {
            if( m_SendBufferLength == 0 )
                return SendRaw( data, offset, count, SocketFlags.None );

            int sent = BufferBytes( data, offset, count );
            if( m_SendBufferLength > 0 )
            {
                sent += SendRaw( m_SendBuffer, 0, m_SendBufferLength, SocketFlags.None );
                m_SendBufferLength = 0;
            }

            return sent;
        }

        /// <summary>
        /// Returns the absolute index of the first IAC or CR in data[offset..offset+count), or -1
        /// if there is none, including when count is 0.
        /// </summary>
        private int FindSpecialByte( byte[] data, int offset, int count )
        {
            int iacIndex = Array.IndexOf<byte>( data, Iac, offset, count );
            int crIndex = Array.IndexOf<byte>( data, Cr, offset, count );

            if( iacIndex < 0 )
                return crIndex;

            if( crIndex < 0 )
                return iacIndex;

            return Math.Min( iacIndex, crIndex );
        }

        /// <summary>
        /// The parse-only form used by Poll. There is no output array and maxCount is 0, so the
        /// first user data byte sets hasData and is left unconsumed by stepping offset back.
        /// Commands before that byte are still handled.
        /// </summary>
        public void ProcessData( byte[] data, ref int offset, int length, out bool hasData )
        {
            try
            {
                int unused = 0;
                ProcessData( data, ref offset, length, null, ref unused, ref unused, 0, out hasData );
            }
            catch( Exception ex )
            {
                LogException( ex );
                throw;
            }
        }

        /// <summary>
        /// The form used by Receive, which writes user bytes to output and does not need hasData.
        /// </summary>
        public void ProcessData( byte[] data, ref int offset, int length, byte[] output, ref int outputOffset, ref int outputCount, int maxCount )
        {
            try
            {
                bool hasData;
                ProcessData( data, ref offset, length, output, ref outputOffset, ref outputCount, maxCount, out hasData );
            }
            catch( Exception ex )
            {
                LogException( ex );
                throw;
            }
        }

        /// <summary>
        /// Consumes input until one item is complete, then returns. An item is a data byte, a CR
        /// with its follower, a single command, an option command or a whole subnegotiation.
        /// maxCount limits the bytes written to output; at zero, the byte that would be written is
        /// put back by decrementing offset. If input runs out mid-item, m_State keeps the position
        /// for the next call.
        /// </summary>
        public void ProcessData( byte[] data, ref int offset, int length, byte[] output, ref int outputOffset, ref int outputCount, int maxCount, out bool hasData )
        {
            hasData = false;
            // Reset on every call, so payload from an earlier subnegotiation is not mixed into a
            // new one.
            m_SubnegotiationData.Clear();

            while( offset < length )
            {
                byte value = data[offset++];

                switch( m_State )
                {
                    case TelnetState.Normal:
                        // A CR is delivered and the parser moves to CarriageReturn. The break
                        // keeps the loop running, so the byte after the CR is handled in the same
                        // call if it is available.
                        if( value == Cr )
                        {
                            hasData = true;
                            // The post-decrement tests the old value. With maxCount 0 the test is
                            // true and the CR is put back; with maxCount 3 it is written and 2
                            // slots remain.
                            if( maxCount-- == 0 )
                            {
                                offset--;
                                return;
                            }

                            output[outputOffset++] = value;
                            outputCount++;
                            m_State = TelnetState.CarriageReturn;
                        }
                        else if( value == Iac )
                        {
                            // IAC emits nothing; the loop goes on to read the command byte.
                            m_State = TelnetState.Command;
                        }
                        else
                        {
                            hasData = true;
                            if( maxCount-- == 0 )
                            {
                                offset--;
                                return;
                            }

                            output[outputOffset++] = value;
                            outputCount++;
                            // A plain byte ends the call after one byte. Receive copies longer
                            // runs of plain bytes itself with Array.Copy.
                            return;
                        }
                        break;

                    case TelnetState.Command:
                        switch( value )
                        {
                            // Erase Character reaches the caller as DEL (127).
                            case EraseCharacter:
                                hasData = true;
                                if( maxCount-- == 0 )
                                {
                                    offset--;
                                    return;
                                }

                                output[outputOffset++] = Delete;
                                outputCount++;
                                m_State = TelnetState.Normal;
                                return;

                            case Sb:
                                m_State = TelnetState.SubnegotiationOption;
                                break;

                            case Will:
                                m_State = TelnetState.Will;
                                break;

                            case Wont:
                                m_State = TelnetState.Wont;
                                break;

                            case Do:
                                m_State = TelnetState.Do;
                                break;

                            case Dont:
                                m_State = TelnetState.Dont;
                                break;

                            // IAC IAC is an escaped literal 255, delivered as one data byte.
                            case Iac:
                                hasData = true;
                                if( maxCount-- == 0 )
                                {
                                    offset--;
                                    return;
                                }

                                output[outputOffset++] = value;
                                outputCount++;
                                m_State = TelnetState.Normal;
                                return;

                            // While a file is sent (FileSender sets ForceTelnetSendEscapeCr), a DATA MARK
                            // is passed on as data: the server sends it when the receiver ends.
                            case DataMark:
                                if( ForceTelnetSendEscapeCr )
                                {
                                    hasData = true;
                                    if( maxCount-- == 0 )
                                    {
                                        offset--;
                                        return;
                                    }

                                    output[outputOffset++] = value;
                                    outputCount++;
                                }
                                m_State = TelnetState.Normal;
                                return;

                            // Other single-byte commands (NOP, GA, BREAK and so on) are
                            // consumed silently.
                            default:
                                m_State = TelnetState.Normal;
                                return;
                        }
                        break;

                    // The server offers to enable an option on its side. Binary and Suppress Go
                    // Ahead are accepted, Echo is accepted unless local echo is on, and every
                    // other option is refused with DONT.
                    case TelnetState.Will:
                    {
                        m_CurrentOption = GetOption( value );
                        SidedOption remote = m_CurrentOption.RemoteOption;
                        Log( TraceEventType.Verbose, "Received WILL option for: {0} (0x{1:X2}).", remote.OptionDescription, remote.OptionByte );

                        switch( value )
                        {
                            case OptionBinaryTransmission:
                            case OptionSuppressGoAhead:
                                AcceptOption( remote );
                                break;

                            case OptionEcho:
                                if( m_LocalEcho )
                                    RefuseOption( remote );
                                else
                                    AcceptOption( remote );
                                break;

                            default:
                                RefuseOption( remote );
                                break;
                        }

                        m_State = TelnetState.Normal;
                        return;
                    }

                    // The server asks us to enable an option. Accepting Window Size is followed at
                    // once by the current size. Authentication is accepted only in explicit mode
                    // before TLS is up, so any later request for it is refused.
                    case TelnetState.Do:
                    {
                        m_CurrentOption = GetOption( value );
                        SidedOption local = m_CurrentOption.LocalOption;
                        Log( TraceEventType.Verbose, "Received DO option for: {0} (0x{1:X2}).", local.OptionDescription, local.OptionByte );

                        switch( value )
                        {
                            case OptionBinaryTransmission:
                            case OptionSuppressGoAhead:
                            case OptionTerminalType:
                            case OptionTerminalSpeed:
                                AcceptOption( local );
                                break;

                            case OptionWindowSize:
                                AcceptOption( local );
                                SendSubnegotiation( local );
                                break;

                            case OptionAuthentication:
                                if( m_SecurityMode == SslSecurityMode.Explicit && m_TlsSocket == null )
                                    AcceptOption( local );
                                else
                                    RefuseOption( local );
                                break;

                            default:
                                RefuseOption( local );
                                break;
                        }

                        m_State = TelnetState.Normal;
                        return;
                    }

                    // The server's WONT or DONT marks that side Refused without sending a reply.
                    // In explicit mode before TLS, refusing Authentication is fatal: the exception
                    // leaves Poll, and the constructor closes the socket.
                    case TelnetState.Wont:
                    case TelnetState.Dont:
                    {
                        m_CurrentOption = GetOption( value );
                        SidedOption option = m_State == TelnetState.Wont ? m_CurrentOption.RemoteOption : m_CurrentOption.LocalOption;
                        string command = m_State == TelnetState.Wont ? "WON'T" : "DON'T";
                        Log( TraceEventType.Verbose, "Received {0} option for: {1} (0x{2:X2}).", command, option.OptionDescription, option.OptionByte );

                        option.State = Side.Refused;
                        Log( TraceEventType.Verbose, "Refused: {0} (0x{1:X2}).", option.OptionDescription, option.OptionByte );

                        if( value == OptionAuthentication && m_SecurityMode == SslSecurityMode.Explicit && m_TlsSocket == null )
                            throw new TelnetException( "Server doesn't support Telnet/SSL.", NetworkExceptionStatus.ProtocolError );

                        m_State = TelnetState.Normal;
                        return;
                    }

                    // The byte after SB selects m_CurrentOption. The byte after it becomes the
                    // subnegotiation command.
                    case TelnetState.SubnegotiationOption:
                        m_CurrentOption = GetOption( value );
                        m_State = TelnetState.SubnegotiationData;
                        break;

                    // Inside a subnegotiation, the first byte after the option becomes
                    // m_SubnegotiationCommand, and later bytes are payload until an IAC.
                    case TelnetState.SubnegotiationData:
                        if( value == Iac )
                            m_State = TelnetState.SubnegotiationIac;
                        else if( m_SubnegotiationCommand.HasValue )
                            m_SubnegotiationData.Add( value );
                        else
                            m_SubnegotiationCommand = value;
                        break;

                    // After an IAC inside a subnegotiation: IAC IAC keeps one 255 and stays in the
                    // payload, IAC SE ends it, and anything else is logged and also ends it. In
                    // the last two cases the pending command is dispatched below.
                    case TelnetState.SubnegotiationIac:
                        if( value == Iac )
                        {
                            m_SubnegotiationData.Add( value );
                            m_State = TelnetState.SubnegotiationData;
                        }
                        else if( value == Se )
                        {
                            m_State = TelnetState.Normal;
                        }
                        else
                        {
                            Log( TraceEventType.Error, "Unexpected byte ({0:X2}) received during option subnegotiation.", value );
                            m_State = TelnetState.Normal;
                        }
                        break;

                    // After a CR, a NUL is dropped and any other byte is delivered. So CR NUL
                    // reaches the caller as CR, and CR LF reaches it as both bytes.
                    case TelnetState.CarriageReturn:
                        if( value != Null )
                        {
                            hasData = true;
                            if( maxCount-- == 0 )
                            {
                                offset--;
                                return;
                            }

                            output[outputOffset++] = value;
                            outputCount++;
                        }

                        m_State = TelnetState.Normal;
                        return;

                    default:
                        throw new InvalidOperationException( "Invalid Telnet State." );
                }

                // Reaching Normal here, after a break rather than a return, means a subnegotiation
                // just ended. Its command is answered before returning.
                if( m_State == TelnetState.Normal )
                {
                    if( m_SubnegotiationCommand.HasValue )
                    {
                        byte command = m_SubnegotiationCommand.Value;
                        m_SubnegotiationCommand = null;

                        // Answers on the remote side if the server's option was accepted,
                        // otherwise on our side. For example, after we accepted DO TERMINAL-TYPE,
                        // the remote side is not Accepted, so the local side is used.
                        SidedOption option = m_CurrentOption.RemoteOption.State == Side.Accepted ? m_CurrentOption.RemoteOption : m_CurrentOption.LocalOption;

                        // SEND makes us reply with our value, and the reply code goes to
                        // HandleSubnegotiationReply. IS and any other command are ignored.
                        if( command == SubnegotiationSend )
                            SendSubnegotiation( option );
                        else if( command == SubnegotiationReply )
                            HandleSubnegotiationReply( option );
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Under the lock, replaces m_Socket with a TLS wrapper around the current stream socket
        /// and copies its timeout, so every later SendRaw and ReceiveRaw goes through TLS. The
        /// handshake in Secure runs outside the lock with parameters from the SSL config. After
        /// Close, this throws ObjectDisposedException.
        /// </summary>
        private void UpgradeToSsl()
        {
            lock( m_SyncRoot )
            {
                if( m_Socket == null )
                    throw new ObjectDisposedException( "Telnet channel has been already closed." );

                Log( TraceEventType.Verbose, "Upgrading connection to SSL." );
                m_TlsSocket = new TlsSocket( (IStreamSocket)m_Socket );
                m_TlsSocket.Timeout = m_Socket.Timeout;
                m_Socket = m_TlsSocket;
            }

            m_TlsSocket.Parameters = m_SslConfig.CreateParameters();
            m_TlsSocket.Secure();
        }

        /// <summary>
        /// Logs the exception, then maps the proxy status. UnknownProxyHost and SocketError are
        /// both reported as UnknownHost, and any unlisted status becomes SocketError.
        /// </summary>
        private TelnetException CreateException( ProxySocketException exception )
        {
            LogException( exception );

            switch( exception.Status )
            {
                case ProxySocketExceptionStatus.ConnectionFailed:
                    return new TelnetException( exception.Message, exception, NetworkExceptionStatus.ConnectionFailed );

                case ProxySocketExceptionStatus.UnknownHost:
                    return new TelnetException( exception.Message, exception, NetworkExceptionStatus.UnknownHost );

                case ProxySocketExceptionStatus.UnknownProxyHost:
                case ProxySocketExceptionStatus.SocketError:
                    return new TelnetException( exception.Message, exception, NetworkExceptionStatus.UnknownHost );

                case ProxySocketExceptionStatus.Timeout:
                    return new TelnetException( exception.Message, exception, NetworkExceptionStatus.Timeout );

                default:
                    return new TelnetException( exception.Message, exception, NetworkExceptionStatus.SocketError );
            }
        }

        /// <summary>
        /// Logs the exception and uses the text from SocketErrors.GetMessage as the message.
        /// </summary>
        private TelnetException CreateException( SocketException exception )
        {
            LogException( exception );
            return new TelnetException( SocketErrors.GetMessage( exception ), exception, NetworkExceptionStatus.SocketError );
        }

        /// <summary>
        /// The level is checked first, so exception.ToString is only built when errors are actually
        /// logged.
        /// </summary>
        private void LogException( Exception exception )
        {
            if( XTrace.Default.ShouldLog( TraceEventType.Error ) )
                Log( TraceEventType.Error, exception.ToString() );
        }

        /// <summary>
        /// Builds IAC SB option ... IAC SE in CommandBuffer and writes it. For options other than
        /// the four handled below, nothing is sent. Every caller here passes escapeSe as false.
        /// </summary>
        private void SendSubnegotiation( SidedOption option )
        {
            byte[] buffer = CommandBuffer;
            int length;

            switch( option.OptionByte )
            {
                // IAC SB 24 IS, then the terminal name, then IAC SE.
                case OptionTerminalType:
                {
                    buffer[1] = Sb;
                    buffer[2] = option.OptionByte;
                    buffer[3] = SubnegotiationIs;
                    length = 4;
                    string terminalType = WriteTerminalType( buffer, ref length, false );
                    buffer[length++] = Iac;
                    buffer[length++] = Se;

                    Log( TraceEventType.Verbose, "Sending subnegotiation Terminal Type ({0}).", terminalType );
                    SendRaw( buffer, 0, length, SocketFlags.None );
                    break;
                }

                // Window size has no IS byte: IAC SB 31, then width high and low, height high and
                // low, then IAC SE. For 80x25 that is 9 bytes.
                case OptionWindowSize:
                {
                    buffer[1] = Sb;
                    buffer[2] = option.OptionByte;
                    length = 3;
                    string windowSize = WriteWindowSize( buffer, ref length, false );
                    buffer[length++] = Iac;
                    buffer[length++] = Se;

                    Log( TraceEventType.Verbose, "Sending subnegotiation About Window Size ({0}).", windowSize );
                    SendRaw( buffer, 0, length, SocketFlags.None );
                    break;
                }

                // IAC SB 32 IS "38400,38400" IAC SE, 17 bytes in all.
                case OptionTerminalSpeed:
                {
                    buffer[1] = Sb;
                    buffer[2] = option.OptionByte;
                    buffer[3] = SubnegotiationIs;
                    length = 4;
                    string speed = WriteTerminalSpeed( buffer, ref length, false );
                    buffer[length++] = Iac;
                    buffer[length++] = Se;

                    Log( TraceEventType.Verbose, "Sending subnegotiation Terminal Speed ({0}).", speed );
                    SendRaw( buffer, 0, length, SocketFlags.None );
                    break;
                }

                // Reads the payload of the server's SEND as byte pairs and needs a pair starting
                // with 7 whose second byte, if present, is 0. For example, 7,0 passes, while 7,2
                // throws. If no pair starts with 7, it throws. It then sends a fixed 9-byte IS
                // answer carrying 7,0,1.
                case OptionAuthentication:
                {
                    bool sslSupported = false;
                    for( int i = 0; i < m_SubnegotiationData.Count; i += 2 )
                    {
                        if( m_SubnegotiationData[i] == 7 )
                        {
                            if( i + 1 < m_SubnegotiationData.Count && m_SubnegotiationData[i + 1] != 0 )
                                throw new TelnetException( "Server uses unsupported TLS/SSL negotiation routine.", NetworkExceptionStatus.ProtocolError );

                            sslSupported = true;
                            break;
                        }
                    }

                    if( !sslSupported )
                        throw new TelnetException( "Server doesn't support Telnet/SSL.", NetworkExceptionStatus.ProtocolError );

                    buffer[1] = Sb;
                    buffer[2] = option.OptionByte;
                    buffer[3] = SubnegotiationIs;
                    buffer[4] = 7;
                    buffer[5] = 0;
                    buffer[6] = 1;
                    buffer[7] = Iac;
                    buffer[8] = Se;

                    Log( TraceEventType.Verbose, "Sending subnegotiation Authentication (SSL)." );
                    SendRaw( buffer, 0, 9, SocketFlags.None );
                    break;
                }
            }
        }

        /// <summary>
        /// Acts only on Authentication. The payload must be exactly 7,0,2, or a protocol error is
        /// thrown. On a match, TLS starts at once, which sets m_TlsSocket for the constructor's
        /// check.
        /// </summary>
        private void HandleSubnegotiationReply( SidedOption option )
        {
            if( option.OptionByte != OptionAuthentication )
                return;

            if( m_SubnegotiationData.Count != 3 || m_SubnegotiationData[0] != 7 || m_SubnegotiationData[1] != 0 || m_SubnegotiationData[2] != 2 )
                throw new TelnetException( "Server uses unsupported TLS/SSL negotiation routine.", NetworkExceptionStatus.ProtocolError );

            UpgradeToSsl();
        }

        /// <summary>
        /// Unlike Connected, this looks only at the socket and ignores unread buffered bytes.
        /// </summary>
        public override ShellChannelState GetSessionStatus()
        {
            ISocket socket = m_Socket;
            if( socket != null && socket.Connected )
                return ShellChannelState.Connected;

            return ShellChannelState.NotConnected;
        }

        /// <summary>
        /// m_Options is keyed by the boxed byte. The first lookup creates and stores an Option, and
        /// later lookups return the same instance, so state changes stick.
        /// </summary>
        private Option GetOption( byte optionByte )
        {
            Option option = (Option)m_Options[optionByte];
            if( option == null )
            {
                option = new Option( optionByte );
                m_Options[optionByte] = option;
            }

            return option;
        }

        /// <summary>
        /// IAC NOP is written directly with SendRaw, not through the send buffer.
        /// </summary>
        public override void KeepAlive()
        {
            SendRaw( s_KeepAlive, 0, s_KeepAlive.Length, SocketFlags.None );
        }

        /// <summary>
        /// The level is checked before formatting, so arguments are only formatted when the level
        /// is enabled.
        /// </summary>
        internal void Log( TraceEventType level, string format, params object[] args )
        {
            if( XTrace.Default.ShouldLog( level ) )
                XTrace.Default.WriteLine( this, level, LogCategory.Telnet.ToString(), format, args );
        }

        /// <summary>
        /// Overload for transfer logs, which writes the given slice of a byte array.
        /// </summary>
        internal void Log( TraceEventType level, string message, byte[] data, int offset, int count )
        {
            if( XTrace.Default.ShouldLog( level ) )
                XTrace.Default.WriteLine( this, level, LogCategory.Telnet.ToString(), message, data, offset, count );
        }

        /// <summary>
        /// Waits up to microSeconds for user data and processes negotiation bytes along the way.
        /// DataAvailable leaves that data byte unread for Receive. Closed means the socket is gone
        /// or a read returned 0. Elapsed time comes from Environment.TickCount in milliseconds
        /// times 1000, so it moves in whole milliseconds.
        /// </summary>
        public override PollResult Poll( int microSeconds )
        {
            int start = Environment.TickCount;
            int remaining = microSeconds;
            bool received = false;

            while( true )
            {
                // A new read happens only once every buffered byte is parsed, so overwriting the
                // buffer from index 0 loses nothing.
                if( m_ReceiveOffset == m_ReceiveLength )
                {
                    try
                    {
                        ISocket socket = m_Socket;
                        if( socket == null )
                            return PollResult.Closed;

                        if( !socket.Poll( remaining, SelectMode.SelectRead ) )
                            return PollResult.NoData;

                        received = true;
                        m_ReceiveOffset = 0;
                        m_ReceiveLength = ReceiveRaw( m_ReceiveBuffer, 0, m_ReceiveBuffer.Length );
                        if( m_ReceiveLength == 0 )
                            return PollResult.Closed;
                    }
                    catch( ProxySocketException ex )
                    {
                        throw CreateException( ex );
                    }
                    catch( SocketException ex )
                    {
                        throw CreateException( ex );
                    }
                    catch( Exception ex )
                    {
                        LogException( ex );
                        throw;
                    }
                }

                // Feeds items one at a time; commands and subnegotiations are answered inside
                // ProcessData as they come.
                while( m_ReceiveOffset < m_ReceiveLength )
                {
                    bool hasData;
                    ProcessData( m_ReceiveBuffer, ref m_ReceiveOffset, m_ReceiveLength, out hasData );
                    if( hasData )
                        return PollResult.DataAvailable;
                }

                // For example, Poll(100000) after 30 ms gives elapsed 30000 and remaining 70000.
                // Once the budget is spent, it returns NoData if a read happened. Otherwise it
                // checks the socket once more with 1 microsecond, so a call that began with
                // buffered bytes still looks at the socket.
                int elapsed = ( Environment.TickCount - start ) * 1000;
                if( elapsed < microSeconds )
                {
                    remaining = microSeconds - elapsed;
                }
                else
                {
                    if( received )
                        return PollResult.NoData;

                    remaining = 1;
                }
            }
        }

        /// <summary>
        /// Blocks until at least one user byte arrives or the connection closes. It returns 0 only
        /// on close or when count is 0, and otherwise returns the bytes copied, possibly fewer than
        /// count.
        /// </summary>
        public override int Receive( byte[] buffer, int offset, int count )
        {
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( count < 0 )
                throw new ArgumentOutOfRangeException( "count" );

            if( offset < 0 )
                throw new ArgumentOutOfRangeException( "offset" );

            if( offset + count > buffer.Length )
                throw new ArgumentException( "The sum of offset and count is larger than the buffer length." );

            int total = 0;
            while( total < count )
            {
                // With the buffer empty and nothing copied yet, it waits in rounds of
                // Poll(60000000), that is 60 seconds each, until data arrives or the connection
                // closes. Once some bytes are copied, it makes only a 1-microsecond check and
                // returns what it has.
                if( m_ReceiveOffset == m_ReceiveLength )
                {
                    if( total == 0 )
                    {
                        bool waiting = true;
                        while( waiting )
                        {
                            switch( Poll( 60000000 ) )
                            {
                                case PollResult.DataAvailable:
                                    waiting = false;
                                    break;

                                case PollResult.Closed:
                                    return 0;
                            }
                        }
                    }
                    else if( Poll( 1 ) != PollResult.DataAvailable )
                    {
                        return total;
                    }
                }

                // Handles at most one item, advancing offset and total. Passing count - total as
                // maxCount keeps output within the caller's range.
                ProcessData( m_ReceiveBuffer, ref m_ReceiveOffset, m_ReceiveLength, buffer, ref offset, ref total, count - total );

                // Fast path: copies the run of plain bytes up to the next IAC or CR. For example,
                // with "abc\r\n" and count 10, ProcessData gives 'a', this copies "bc", and the
                // next ProcessData gives CR and LF, for 5 bytes.
                if( m_ReceiveOffset < m_ReceiveLength && total < count )
                {
                    int special = FindSpecialByte( m_ReceiveBuffer, m_ReceiveOffset, m_ReceiveLength - m_ReceiveOffset );
                    int length;
                    if( special > m_ReceiveOffset )
                        length = Math.Min( special - m_ReceiveOffset, count - total );
                    else if( special == m_ReceiveOffset )
                        length = 0;
                    else
                        length = Math.Min( m_ReceiveLength - m_ReceiveOffset, count - total );

                    if( length > 0 )
                    {
                        Array.Copy( m_ReceiveBuffer, m_ReceiveOffset, buffer, offset, length );
                        m_ReceiveOffset += length;
                        offset += length;
                        total += length;
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// One socket read, which may return fewer bytes than asked. Poll treats 0 as a closed
        /// connection. Socket and proxy exceptions are mapped as in SendRaw.
        /// </summary>
        private int ReceiveRaw( byte[] buffer, int offset, int count )
        {
            ISocket socket = m_Socket;
            if( socket == null )
                throw new ObjectDisposedException( "Telnet channel has been already closed." );

            try
            {
                int received = socket.Receive( buffer, offset, count, SocketFlags.None );
                Log( TraceEventType.Verbose, "Received {0} bytes.", received );
                Log( TraceEventType.Transfer, "<= data: ", buffer, offset, received );
                return received;
            }
            catch( ProxySocketException ex )
            {
                throw CreateException( ex );
            }
            catch( SocketException ex )
            {
                throw CreateException( ex );
            }
            catch( Exception ex )
            {
                LogException( ex );
                throw;
            }
        }

        /// <summary>
        /// Returns the number of the caller's bytes written, not the wire bytes. For example,
        /// "a\rb" with CR NUL on: "a\r" is staged, NUL is staged with sent -1, then SendBuffered
        /// adds 'b' and flushes 4 bytes, so the result is 3.
        /// </summary>
        public override int Send( byte[] buffer, int offset, int count )
        {
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( count < 0 )
                throw new ArgumentOutOfRangeException( "count" );

            if( offset < 0 )
                throw new ArgumentOutOfRangeException( "offset" );

            if( offset + count > buffer.Length )
                throw new ArgumentException( "The sum of offset and count is larger than the buffer length." );

            if( count == 0 )
                return 0;

            int sent = 0;
            int end = offset + count;
            while( count > 0 )
            {
                int index = FindSpecialByte( buffer, offset, end - offset );
                // -1 means no IAC or CR remains. count never changes inside the loop, so this
                // break is its only exit; the rest goes out through SendBuffered.
                if( index < offset )
                    break;

                byte value = buffer[index++];
                if( value == Cr )
                {
                    // index is already past the CR, so the CR itself is staged with the bytes
                    // before it.
                    sent += BufferBytes( buffer, offset, index - offset );
                    if( IsCrNulRequired() )
                    {
                        // A CR at the very end also gets a NUL, because an LF in the next Send
                        // call cannot be seen here.
                        if( index == end || buffer[index] != Lf )
                            sent += BufferByte( Null ) - 1;
                    }
                }
                else if( value == Iac )
                {
                    sent += BufferBytes( buffer, offset, index - offset );
                    // Staging a second IAC turns a data 255 into IAC IAC.
                    sent += BufferByte( Iac ) - 1;
                }

                offset = index;
            }

            sent += SendBuffered( buffer, offset, end - offset );
            // Math.Max keeps the result from going below zero.
            return Math.Max( 0, sent );
        }

        /// <summary>
        /// The sequence comes from settings.BreakSequence. Null settings or an unlisted value give
        /// IAC BREAK. The bytes are written directly, not through the send buffer.
        /// </summary>
        public override void SendBreak( int breakLength )
        {
            Log( TraceEventType.Verbose, "Send BREAK." );

            switch( m_Settings == null ? BreakSequence.Default : m_Settings.BreakSequence )
            {
                case BreakSequence.TelnetBreakCode:
                    SendRaw( s_TelnetBreak, 0, s_TelnetBreak.Length, SocketFlags.None );
                    return;

                case BreakSequence.ControlC:
                    SendRaw( s_ControlC, 0, s_ControlC.Length, SocketFlags.None );
                    return;

                case BreakSequence.ControlX:
                    SendRaw( s_ControlX, 0, s_ControlX.Length, SocketFlags.None );
                    return;

                case BreakSequence.ControlZ:
                    SendRaw( s_ControlZ, 0, s_ControlZ.Length, SocketFlags.None );
                    return;

                default:
                    SendRaw( s_DefaultBreak, 0, s_DefaultBreak.Length, SocketFlags.None );
                    return;
            }
        }

        /// <summary>
        /// Loops until count bytes are written, logging each chunk. It returns a partial total if
        /// the socket reports 0 bytes sent. After Close, it throws ObjectDisposedException.
        /// </summary>
        private int SendRaw( byte[] buffer, int offset, int count, SocketFlags flags )
        {
            ISocket socket = m_Socket;
            if( socket == null )
                throw new ObjectDisposedException( "Telnet channel has been already closed." );

            try
            {
                int total = 0;
                while( total < count )
                {
                    int sent = socket.Send( buffer, offset + total, count - total, flags );
                    Log( TraceEventType.Verbose, "Sent {0} byte(s) of data.", sent );
                    Log( TraceEventType.Transfer, "data =>: ", buffer, offset + total, sent );

                    if( sent == 0 )
                        return total;

                    total += sent;
                }

                return total;
            }
            catch( ProxySocketException ex )
            {
                throw CreateException( ex );
            }
            catch( SocketException ex )
            {
                throw CreateException( ex );
            }
            catch( Exception ex )
            {
                LogException( ex );
                throw;
            }
        }

        /// <summary>
        /// Stores the new size. If the server has already accepted window size, the new size is
        /// sent at once. Otherwise WILL is requested (a no-op while already Requested), and the
        /// size goes out when the server's DO arrives.
        /// </summary>
        public override void SetTerminalSize( int width, int height )
        {
            m_TerminalWidth = width;
            m_TerminalHeight = height;
            Log( TraceEventType.Verbose, "Set terminal size to {0}x{1}.", width, height );

            SidedOption windowSize = GetOption( OptionWindowSize ).LocalOption;
            if( windowSize.State == Side.Accepted )
            {
                SendSubnegotiation( windowSize );
                return;
            }

            RequestOption( windowSize );
        }

        /// <summary>
        /// Parser position. Command follows an IAC. Will, Do, Wont and Dont wait for the option
        /// byte. The Subnegotiation states cover SB ... SE. CarriageReturn follows a delivered CR.
        /// </summary>
        private enum TelnetState
        {
            Normal = 0,
            CarriageReturn = 99,
            Command = 1,
            Will = 2,
            Do = 3,
            Wont = 4,
            Dont = 5,
            SubnegotiationOption = 6,
            SubnegotiationData = 7,
            SubnegotiationIac = 8
        }

        /// <summary>
        /// One direction of an option. The local side is ours (WILL/WONT), and the remote side is
        /// the server's (DO/DONT). State starts at Initial, the default value of Side.
        /// </summary>
        private abstract class SidedOption
        {
            protected Option m_Option;
            private Side m_Side;

            public SidedOption( Option option )
            {
                m_Option = option;
            }

            /// <summary>
            /// The command bytes and names used when requesting or accepting (WillDo) or refusing
            /// (WontDont) this side.
            /// </summary>
            public abstract byte WillDoByte { get; } 
            public abstract string WillDoCommand { get; } 
            public abstract bool IsLocal { get; }
            public abstract byte WontDontByte { get; }
            public abstract string WontDontCommand { get; }

            public byte OptionByte
            {
                get { return m_Option.OptionByte; }
            }

            public string OptionDescription
            {
                get { return m_Option.Description; }
            }

            public Side State
            {
                get { return m_Side; }
                set { m_Side = value; }
            }
        }

        /// <summary>
        /// We send WILL.
        /// </summary>
        private class LocalOption : SidedOption
        {
            public LocalOption( Option option )
                : base( option )
            {
            }

            public override byte WillDoByte
            {
                get { return Will; }
            }

            public override string WillDoCommand
            {
                get { return "WILL"; }
            }

            public override bool IsLocal
            {
                get { return true; }
            }

            public override byte WontDontByte
            {
                get { return Wont; }
            }

            public override string WontDontCommand
            {
                get { return "WON'T"; }
            }
        }


        /// <summary>
        /// We receive WILL or send DO.
        /// </summary>
        private class RemoteOption : SidedOption
        {
            public RemoteOption( Option option )
                : base( option )
            {
            }

            public override byte WillDoByte
            {
                get { return Do; }
            }

            public override string WillDoCommand
            {
                get { return "DO"; }
            }

            public override bool IsLocal
            {
                get { return false; }
            }

            public override byte WontDontByte
            {
                get { return Dont; }
            }

            public override string WontDontCommand
            {
                get { return "DON'T"; }
            }
        }


        /// <summary>
        /// Negotiation record for one option byte. Each side is created once on first use, so its
        /// State carries over between commands.
        /// </summary>
        private class Option
        {
            private byte m_OptionByte;
            private RemoteOption m_RemoteOption;
            private LocalOption m_LocalOption;

            public Option( byte optionByte )
            {
                m_OptionByte = optionByte;
            }

            public byte OptionByte
            {
                get { return m_OptionByte; }
            }

            public RemoteOption RemoteOption
            {
                get
                {
                    if( m_RemoteOption == null )
                        m_RemoteOption = new RemoteOption( this );

                    return m_RemoteOption;
                }
            }

            public LocalOption LocalOption
            {
                get
                {
                    if( m_LocalOption == null )
                        m_LocalOption = new LocalOption( this );

                    return m_LocalOption;
                }
            }


            /// <summary>
            /// Name used in log messages. Unlisted option bytes are reported as "Unknown".
            /// </summary>
            public string Description
            {
                get
                {
                    switch( m_OptionByte )
                    {
                        case 0:
                            return "Binary Transmission";

                        case 1:
                            return "Echo";

                        case 3:
                            return "Suppress Go Ahead";

                        case 5:
                            return "Status";

                        case 24:
                            return "Terminal type";

                        case 25:
                            return "End of record";

                        case 31:
                            return "Negotiate About Window Size";

                        case 32:
                            return "Terminal speed";

                        case 33:
                            return "Remote flow control";

                        case 35:
                            return "X display location";

                        case 36:
                            return "Environment";

                        case 37:
                            return "Authentication";

                        case 39:
                            return "New environment";
                                
                        case 46:
                            return "Start TLS";
                    }

                    return "Unknown";
                }
            }
        }


        /// <summary>
        /// Initial until negotiated. Requested after we sent WILL or DO. Accepted after agreement.
        /// Refused after either party declines; RequestOption may ask again from Refused.
        /// </summary>
        private enum Side
        {
            Initial = 0,
            Requested = 1,
            Accepted = 3,
            Refused = 4
        }
}
}
