/*
 * Runs the FTP control connection: it opens the socket, can wrap it in TLS/SSL and later unwrap
 * it, sends raw commands, aborts and keep-alives, and reads server replies. Received bytes gather
 * in a fixed buffer, are decoded into pending text, cut into lines and appended to the current
 * reply. A small state machine closes that reply on a single-line reply or on the matching
 * terminator of a multi-line one. Reply state lives in fields, so a read that times out returns
 * null and the next read continues the same reply.
 */
#pragma warning disable 675
#region Using directives
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using ComponentPro;
using ComponentPro.Diagnostics;
#endregion


namespace ComponentPro.Net.Internal
{
	internal class c_FLC
	{
        /// <summary>
        /// Cap on decoded text that may pile up without a complete line; past it ReadLine gives up
        /// with an InvalidResponse error.
        /// </summary>
        private const int MaxResponseLength = 65536;
		private const int BufferSize = 4096;
        /// <summary>
        /// c_ZLC sends the first four bytes out-of-band on the plain socket and the last six
        /// in-band.
        /// </summary>
        private static readonly byte[] AbortCommand = new byte[] { 255, 244, 255, 242, 65, 66, 79, 82, 13, 10 }; // IAC, IP, IAC, DM, A, B, O, R, CRLF 
        private static readonly byte[] NoopCommand = new byte[] { 78, 79, 79, 80, 13, 10 }; // N,O,O,P,CRLF
		private byte[] _receiveBuffer = new byte[BufferSize];
		private bool _disposed;
		private Ftp _ftp;
        private c_FOC _socket;
		private string _pending = "";
		private string _response;
		private bool _secured;
		private c_GOC _secureSocket;
		private c_FOC _activeSocket;
		private bool _welcomeReceived;
		private int _firstLineEnd;
		private string _terminator;
		/// <summary>
		/// 0 means no reply is in progress, 1 means only the first line has been read, and 2 means
		/// inside a multi-line reply that is still awaiting its terminator.
		/// </summary>
		private int _state;
		private FtpResponse _ftpResponse = new FtpResponse();
		/// <summary>
		/// Count of undecoded bytes at the start of _receiveBuffer; ReadLine resets it to zero
		/// after decoding them.
		/// </summary>
		private int _received;
		private int _lastActivity;
		private c_XWC _dataHandler;
		private c_AXC _dataCallback;
		private c_YWC _dataDirection = c_YWC._c2;

        public c_FLC(Ftp ftp, c_WWC socketFactory)
		{
			if (socketFactory != null)
			{
                _socket = socketFactory.c_P4();
			}
			else
			{
                _socket = ftp.c_HWC.c_P4(null);
			}

			_activeSocket = _socket;
			_ftp = ftp;
		}

		/// <summary>
		/// With a Site, User, Open or DoubleLogin proxy the socket goes to the configured server
		/// and port; for any other type the given host and port are used. The connect is begun
		/// asynchronously, polled to completion and then ended. On failure the socket is closed
		/// before the error is rethrown.
		/// </summary>
		public void c_J9(string hostName, int portNumber)
		{
            string server = _ftp.c_HWC.Server;
            int port = _ftp.c_HWC.Port;
            switch (_ftp.c_HWC.ProxyType)
            {
                case FtpProxyType.Site:
                    break;
                case FtpProxyType.User:
                    break;
                case FtpProxyType.Open:
                    break;
                case FtpProxyType.DoubleLogin:
                    break;
                default:
                    server = hostName;
                    port = portNumber;
                    break;
            }

            _ftp.c_MLC();
			IAsyncResult asyncResult = _socket.c_V5(server, port, null, null);
			try
			{
				WaitForCompletion(asyncResult);
				_socket.c_B6(asyncResult);
			}
			catch
			{
				_socket.c_E6();
				throw;
			}

			_ftp.c_NL(TraceEventType.Information, default(c_TS), "Connection established.");
			_lastActivity = Environment.TickCount;
		}

		/// <summary>
		/// Closes the outermost socket once; later calls return at once because _disposed is set.
		/// </summary>
		public void c_GLC()
		{
			if (_disposed)
			{
				return;
			}
					
			if (_secured)
			{
				_secureSocket.c_E6();
				_disposed = true;
				_secured = false;
				GC.SuppressFinalize(this);
			}
			else
			{
				_socket.c_E6();
				_disposed = true;
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Stores the handler and direction even without TLS, so c_QNC can reapply them later. When
		/// secured, a first non-null handler subscribes OnSecureDataReceived and a later non-null
		/// one only updates the direction. A null handler unsubscribes and resets the direction to
		/// c_YWC._c0.
		/// </summary>
		public void c_HNC(c_YWC direction, c_XWC handler)
		{
			_dataHandler = handler;
			_dataDirection = direction;

			if (!_secured)
			{
				return;
			}

			if (_dataCallback == null)
			{
				if (handler == null)
				{
					return;
				}

				_dataCallback = new c_AXC(OnSecureDataReceived);
				_secureSocket.c_EYC = direction;
				_secureSocket.c_FYC += _dataCallback;
			}
			else
			{
				if (handler != null)
				{
					_secureSocket.c_EYC = direction;
				}
				else
				{
					_secureSocket.c_FYC -= _dataCallback;
					_dataCallback = null;
					_secureSocket.c_EYC = c_YWC._c0;
				}
			}
		}

		private void OnSecureDataReceived(object sender, c_CXC e)
		{
			// Read once into a local, so clearing the field through c_HNC meanwhile cannot make
			// the call below use null.
			c_XWC handler = _dataHandler;
			if (handler == null)
			{
				return;
			}

			byte[] data = e.c_DXC();
			c_EXC args;
            if (data == null)
            {
                args = new c_EXC(c_FXC.c_GXC, e);
            }
            else
            {
                args = new c_EXC(c_FXC.c_GXC, e, data);
            }
			handler(_ftp, args);
		}

		public void c_QNC(SslConfig sslConfig)
		{
			_ftp.c_NL(TraceEventType.Information, default(c_TS), "Securing control connection.");
			_secureSocket = new c_GOC(_socket);
			_activeSocket = _secureSocket;
			_secured = true;

			// Must come after _secured is set, since c_HNC returns early on an unsecured
			// connection.
			c_HNC(_dataDirection, _dataHandler);

			_secureSocket.c_TUC = sslConfig;
			_secureSocket.c_Q5 = _ftp.Timeout;

			try
			{
				_secureSocket.c_KOC();
			}
			catch
			{
				_secured = false;
				_secureSocket.c_E6();
				throw;
			}

			_ftp.c_NL(TraceEventType.Information, default(c_TS), "Control connection secured.");
		}

		/// <summary>
		/// Needs a prior successful c_QNC, as it dereferences _secureSocket. After c_LOC runs on
		/// the secure socket, the data subscription is removed and the plain socket becomes active
		/// again.
		/// </summary>
		public void c_JYC()
		{
			_ftp.c_NL(TraceEventType.Information, default(c_TS), "Downgrading control connection from TLS/SSL.");
			_secured = false;
			
            _secureSocket.c_Q5 = _ftp.Timeout;
			_secureSocket.c_LOC();
			
			if (_dataCallback != null)
			{
				_secureSocket.c_FYC -= _dataCallback;
				_dataCallback = null;
			}
            _secureSocket = null;
			_activeSocket = _socket;

			_ftp.c_NL(TraceEventType.Information, default(c_TS), "Control connection downgraded to unsecure.");
		}

		/// <summary>
		/// Busy-waits in 1 ms sleeps, calling _ftp.c_LLC on each round, until the operation
		/// completes.
		/// </summary>
		private void WaitForCompletion(IAsyncResult asyncResult)
		{
			while (!asyncResult.IsCompleted)
			{
				_ftp.c_LLC();
                Thread.Sleep(1);
            }
		}		

		public void c_ZLC(bool sendUrgent)
		{
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                sendUrgent = false;
            }

            // The out-of-band part is sent only without TLS, on the underlying socket; over TLS
            // just the in-band part goes through the secure socket.
            if (sendUrgent && !_secured)
            {
                _socket.c_R9(AbortCommand, 0, 4, SocketFlags.OutOfBand);
                _ftp.c_NL(TraceEventType.Verbose, default(c_TS), "Data sent: ", AbortCommand, 0, 4);
            }

			_activeSocket.c_R9(AbortCommand, 4, 6, SocketFlags.None);
			_ftp.c_NL(TraceEventType.Verbose, default(c_TS), "Data sent: ", AbortCommand, 4, 6);
		}

		public void c_QLC()
		{
			_activeSocket.c_R9(NoopCommand, 0, 6, SocketFlags.None);
			_ftp.c_NL(TraceEventType.Verbose, default(c_TS), "Data sent: ", NoopCommand, 0, 6);
		}

		public FtpResponse c_DNC()
		{
			return _ftpResponse.c_PDA();
		}

		public void c_Z1()
		{
			_state = 0;
			_ftpResponse.c_Z1();
		}

		public bool c_QYC { get { return _welcomeReceived; } }

		public int c_RYC { get { return _state; } }

		public int c_J6 { get { return _received; } }

		public int c_WVC { get { return _lastActivity; } }

		public EndPoint c_MBA { get { return _socket.c_MBA; } }
		
        public EndPoint c_KBA { get { return _socket.c_KBA; } }

        public c_FOC c_ZSC { get { return _socket; } }
        
        public c_GOC c_STC { get { return _secureSocket; } }

        /// <summary>
        /// Returns false when the socket's c_HXC state is not c_JXC.c_GXC, or when a read finds the
        /// peer has closed. Returns true when nothing is readable within the 1000 timeout or when
        /// the read succeeds.
        /// </summary>
        public bool c_BPC()
		{
			if (_socket.c_HXC() != c_JXC.c_GXC)
            {
				return false;
			}
			
			if (!_socket.c_KXC(1000, SelectMode.SelectRead))
			{
				return true;
			}
			return ReceiveData();
		}

		private bool ReceiveData()
		{
			// A full buffer returns true without reading; the bytes stay there until ReadLine
			// decodes and clears them.
			int space = _receiveBuffer.Length - _received;
			if (space == 0)
			{
				return true;
			}

			int count = _activeSocket.c_VAA(_receiveBuffer, _received, space, SocketFlags.None);
			_lastActivity = Environment.TickCount;
			if (count == 0)
			{
				_ftp.c_NL(TraceEventType.Information, default(c_TS), "Control connection closed.");
				return false;
			}

			_received += count;
			_ftp.c_NL(TraceEventType.Verbose, default(c_TS), "Data received: ", _receiveBuffer, _received - count, count);
			return true;
		}

		public void c_YRA(byte[] command, AsyncOperation operation)
		{
			// First reads any reply already waiting, with a 50000 timeout, and discards it so it
			// is not taken as the answer to this command.
			if (_ftp.EnableControlConnectionFlushing)
			{
				ReadResponse(50 * 1000, operation);
			}
			_activeSocket.c_R9(command, 0, command.Length, SocketFlags.None);
			_ftp.c_NL(TraceEventType.Verbose, default(c_TS), "Data sent: ", command, 0, command.Length);
		}

		private int ReceiveData(int timeout)
		{
			try
			{
				if (_received > 0)
				{
					timeout = 0;
				}

				if (Poll(timeout))
				{
					bool received = ReceiveData();
					if (!received)
					{
						throw new FtpException("The server has closed the connection.", FtpExceptionStatus.ConnectionClosed);
					}
						
					if (_received == 0)
					{
						_ftp.c_NL(TraceEventType.Verbose, default(c_TS), "No more response available.");
					}
				}
				return _received;
			}
			catch (c_AEC ex)
			{
				// A forced close becomes an FtpException with ConnectionClosed; other network
				// errors pass on unchanged.
				if (ex.Status == NetworkExceptionStatus.ConnectionClosedForcibly)
				{
					_ftp.c_NL(TraceEventType.Information, default(c_TS), "Control connection closed forcibly.");
					throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
				}
				throw;
			}
		}

		private bool Poll(int timeout)
		{
			c_FOC socket = _socket;
			if (_secured)
			{
				socket = _secureSocket;
			}
			return socket.c_KXC(timeout, SelectMode.SelectRead);
		}

		public bool c_RLC(int timeout)
		{
			try
			{
				if (_pending.Length > 0)
				{
					return true;
				}
				return Poll(timeout);
			}
			catch (c_AEC ex)
			{
				if (ex.Status == NetworkExceptionStatus.ConnectionClosedForcibly)
				{
					_ftp.c_NL(TraceEventType.Information, default(c_TS), "Control connection closed forcibly.");
					throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
				}
				throw;
			}
		}

		/// <summary>
		/// Moves one line from _pending into response without its CR or LF and appends CRLF; each
		/// line also goes to _ftp.c_JPC, split per line when _ftp.c_ERC returns true. Without a
		/// full line it receives more bytes and decodes them with _ftp.c_D0(). It returns false
		/// when nothing arrives in time. For "220-Hi\r\n220 OK\r\n" it yields "220-Hi" and leaves
		/// "220 OK\r\n".
		/// </summary>
		private bool ReadLine(ref string response, int timeout, AsyncOperation operation)
		{
			do
			{
				if (_pending.Length > 0)
				{
					int lineEnd = _pending.IndexOf('\n');
					if (lineEnd >= 0)
					{
						string line;
						if (lineEnd == 0)
						{
							line = "";
						}
						else
						{
							if (_pending[lineEnd - 1] == '\r')
							{
								line = _pending.Substring(0, lineEnd - 1);
							}
							else
							{
								line = _pending.Substring(0, lineEnd);
							}
						}
                        
						if (_ftp.c_ERC(ref line))
						{
							line = line.Replace("\r", "");
							string[] lines = line.Split('\n');
							for (int i = 0; i < lines.Length; i++)
							{
								_ftp.c_JPC(lines[i], operation);
							}
						}
						else
						{
							_ftp.c_JPC(line, operation);
						}

						response = response + line + "\r\n";

						_pending = _pending.Substring(lineEnd + 1);
						if (_state == 0)
						{
							_state = 1;
						}
						return true;
					}
				}

				int count = ReceiveData(timeout);
				if (count == 0)
				{
					return false;
				}

				_pending = _pending + _ftp.c_D0().GetString(_receiveBuffer, 0, count);
				_received = 0;
                
			} while (_pending.Length <= MaxResponseLength);
			
			throw new FtpException("FTP response is too long.", FtpExceptionStatus.InvalidResponse);
		}

		public FtpResponse c_SKC(AsyncOperation operation)
		{
			return ReadResponse(1000 * 1000, operation);
		}

		/// <summary>
		/// At state 0 the per-reply fields are reset; otherwise a reply interrupted by a timeout is
		/// continued. Null means no complete reply yet.
		/// </summary>
		private FtpResponse ReadResponse(int timeout, AsyncOperation operation)
		{
			if (_state == 0)
			{
				_response = "";
				_firstLineEnd = 0;
				_terminator = null;
				_ftpResponse.c_Z1();
			}

			while (true)
			{
				if (!ReadLine(ref _response, timeout, operation))
				{
					return null;
				}

				if (_state == 1)
				{
					_firstLineEnd = _response.IndexOf("\r\n", StringComparison.Ordinal);
					// Fewer than four characters before CRLF cannot hold a three-digit code plus a
					// separator; "12\r\n" gives offset 2 and the marker B2.
					if (_firstLineEnd < 4)
					{
						throw new FtpException(string.Format("Invalid FTP response ({0}).", "B" + _firstLineEnd), FtpExceptionStatus.InvalidResponse);
					}
					
					// Only the first reply on the connection is checked for an SSH banner.
					if (!_welcomeReceived)
					{
						_welcomeReceived = true;

						if (_response.StartsWith("SSH-", StringComparison.Ordinal))
						{
							throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. " +
								"Please use UltimateSftp or UltimateSsh instead. They are available at " +
								"http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/",
								FtpExceptionStatus.InvalidResponse);
						}
					}
					
					_ftpResponse.c_D7A(_response, _firstLineEnd);
					// The fourth character decides. A space ends a single-line reply. A hyphen
					// opens a multi-line reply closed by a line starting with the same code and a
					// space, so code 220 gives the terminator "\r\n220 ".
					switch (_response[3])
					{
						case ' ':
							_state = 0;
							return _ftpResponse.c_PDA();

						case '-':
							_terminator = "\r\n" + _ftpResponse.Code + " ";
							_state = 2;
							break;

						default:
							throw new FtpException(string.Format("Invalid FTP response ({0}).", "A"), FtpExceptionStatus.InvalidResponse);
					}                        
				}

				if (_state == 2)
				{
					// The search starts at the first line's CRLF, so that CRLF can begin the
					// terminator. For "220-Welcome\r\n220 Ready\r\n", _firstLineEnd is 11, the
					// match is at 11, and c_LXC gets 13, the start of the last line.
					int terminatorIndex = _response.IndexOf(_terminator, _firstLineEnd, StringComparison.Ordinal);
					if (terminatorIndex >= 0)
					{
						_state = 0;
						_ftpResponse.c_LXC(_response, terminatorIndex + 2);
						return _ftpResponse.c_PDA();
					}
				}
			}
		}
	}
}
