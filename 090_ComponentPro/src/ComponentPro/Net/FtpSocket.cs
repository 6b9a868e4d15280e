/*
 * Runs the FTP control connection: it creates the socket from a factory or from the owner's active
 * proxy, reads bytes, and builds them into complete server replies. ReceiveOneControlStreamLine
 * cuts one line from a character buffer, reports it to the owning Ftp object and appends it to the
 * reply text. ReceiveControlStream then uses _step (0 new reply, 1 first line read, 2 waiting for
 * the end of a multi-line reply) to decide when a reply is complete. _step, _controlChannel and
 * _response persist between calls, so a read that returns null resumes where it stopped, and
 * ClearState discards a partly read reply.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace ComponentPro.Net
{
    internal partial class FtpSocket
    {
		/// <summary>
		/// Static readonly, so every instance shares one copy of each array; readonly protects only
		/// the reference, so the bytes must not be changed.
		/// </summary>
		private readonly static byte[] _telnetAbortCommand={255,244,255,242,65,66,79,82,13,10};
        private readonly static byte[] _noopCommand={78,79,79,80,13,10};

		/// <summary>
		/// Set after the first well-formed reply line, so the SSH banner check runs on the first
		/// reply only; exposed through Active.
		/// </summary>
		private bool _activeCommandChannel;
		/// <summary>
		/// Decoded text that has been received but not yet used as a line; it may hold a partial
		/// line between calls.
		/// </summary>
		private string _bufferedChars="";
		/// <summary>
		/// Lines of the reply being built, each ending in CR LF; emptied when a new reply starts.
		/// </summary>
		private string _controlChannel;
		private ISocket _controlSocket;
		private ISocket _originalSocket;
		private bool _controlSocketClosed;
		/// <summary>
		/// Parse state: 0 = next line starts a reply, 1 = first line received, 2 = inside a
		/// multi-line reply.
		/// </summary>
		private int _step;
		/// <summary>
		/// Position of the first line's CR LF; in step 2 the search for the closing line starts
		/// here.
		/// </summary>
		private int _index;
		/// <summary>
		/// Closing marker of a multi-line reply, e.g. "\r\n211 " for a reply that opened with
		/// "211-".
		/// </summary>
		private string _endOfResponse;
		/// <summary>
		/// Raw receive buffer; each read is decoded into _bufferedChars right away, after which
		/// _readOffset is set back to 0.
		/// </summary>
		private byte[] _readBuffer=new byte[4096];
		private int _readOffset;
		private FtpResponse _response=new FtpResponse();
		private bool _securityOn;
		private ISocket _secureControlSocket;
        private int _lastResponse;
        private FtpSocketState _state;
        private Ftp owner;

		/// <summary>
		/// Creates a new control connection for the specified Ftp object.
		/// </summary>
		/// <param name="ftp">The Ftp object that owns the connection.</param>
		/// <param name="socketFactory">The factory used to create the socket, or <c>null</c> to use the active proxy.</param>
        public FtpSocket(Ftp ftp,ISocketFactory socketFactory)
        {
            _state = FtpSocketState.Idle;

            // With no factory, the owner's active proxy creates the socket, passing null as its
            // argument.
            if (socketFactory == null)
                _controlSocket = ftp.ActiveProxy.CreateSocket(null);
            else
                _controlSocket = socketFactory.CreateSocket();

            _originalSocket = _controlSocket;
            owner = ftp;
        }

        /// <summary>
        /// Closes Ftp socket.
        /// </summary>
        /// <exception cref="FtpException">Thrown when FTP protocol error occurs.</exception>
        /// <exception cref="SocketException">Thrown when socket error occurs.</exception>
        public void Close()
        {
            // Closes only once; later calls do nothing. When TLS is on, the secure socket is
            // closed and _securityOn cleared, otherwise the plain socket.
            if (!_controlSocketClosed)
            {
                if (_securityOn)
                {
                    _secureControlSocket.Close();
                    _controlSocketClosed = true;
                    _securityOn = false;
                    GC.SuppressFinalize(this);
                }
                else
                {
                    _controlSocket.Close();
                    _controlSocketClosed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        public FtpResponse CreateResponse()
        {
            // Hands out a clone because the shared _response is reset and refilled for each reply.
            return _response.Clone();
		}

        public bool IsConnected()
        {
            // Connected only if the socket state is Connected and either no read-readiness shows
            // up in the poll or SocketAvailable() is true; readable with nothing available counts
            // as closed.
            return SocketHelper.GetState(_controlSocket) == SocketState.Connected && (!_controlSocket.Poll(1000, SocketSelectMode.Read) || SocketAvailable());
        }

        private bool CanReceive(int microSeconds)
        {
            ISocket socket = _controlSocket;
            // With TLS on, poll the secure socket instead of the plain one.
            if (_securityOn)
                socket = _secureControlSocket;

            return socket.Poll(microSeconds, SocketSelectMode.Read);
        }

        public FtpResponse ReceiveControlStream(AsyncOperation asyncOp)
        {
            // Passes a fixed wait value of 1000000 to the private overload, which hands it down to
            // SocketSyncRead.
            return ReceiveControlStream(1000000, asyncOp);
		}

        private FtpResponse ReceiveControlStream(int seconds, AsyncOperation asyncOp)
        {
            // A new reply begins: clear the collected text, index, closing marker and response
            // state.
            if (_step == 0)
            {
                _controlChannel = "";
				_index=0;
                _endOfResponse = null;
                _response.ResetState();
            }

            // One line per pass; when a read returns 0 bytes the loop ends and null is returned
            // with all state kept for the next call.
            while (ReceiveOneControlStreamLine(ref _controlChannel,seconds,asyncOp))
            {
                if (_step == 1)
                {
                    _index = _controlChannel.IndexOf("\r\n", StringComparison.Ordinal);
                    // A reply needs three code characters and a separator before CR LF: "220
                    // Ready" gives 9 and passes, "22" gives 2 and throws with "B2".
                    if (_index < 4)
                        throw new FtpException(String.Format(FtpMessages.InvalidResponse, "B" + _index), FtpExceptionStatus.InvalidResponse);

                    if (!_activeCommandChannel)
                    {
                        _activeCommandChannel = true;
                        if (_controlChannel.StartsWith("SSH-", StringComparison.Ordinal))
                            throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateTerminal instead. They are available at http://www.vendor-site.example/sftp/ and http://www.vendor-site.example/terminal/", FtpExceptionStatus.InvalidResponse);
                    }

                    // The fourth character decides: a space ends a single-line reply, a dash opens
                    // a multi-line one.
                    switch (_controlChannel[3])
                    {
                        case ' ':
                            _response.FinalizeResponse(_controlChannel, _index);
                            _step = 0;
                            return _response.Clone();
                        case '-':
                            _response.FinalizeResponse(_controlChannel, _index);
                            _endOfResponse = "\r\n" + _response.Code + " ";
                            _step = 2;
                            break;
                        case 'E':
                            // A line starting "27 Entering" is accepted and its code set to 227.
                            if (_controlChannel.StartsWith("27 Entering", StringComparison.Ordinal))
                            {
                                _response.InitResponse(_controlChannel, -1);
                                _response.SetCode(227);
                                _step = 0;
                                return _response.Clone();
                            }
                            throw new FtpException(String.Format(FtpMessages.InvalidResponse, "A"), FtpExceptionStatus.InvalidResponse);
                        default:
                            throw new FtpException(String.Format(FtpMessages.InvalidResponse, "A"), FtpExceptionStatus.InvalidResponse);
                    }
                }

				if (_step==2)
				{
					// The search starts at the first CR LF, so the opening line cannot match. For
					// "211-Features\r\n MDTM\r\n211 End\r\n", _index is 12, the marker is found at
					// 19, and 21 is where "211 End" starts.
					int i=_controlChannel.IndexOf(_endOfResponse,_index, StringComparison.Ordinal);    
					if (i>=0) 
					{     
                        _step = 0;
						_response.InitResponse(_controlChannel, i+2);
						return _response.Clone();
					}
				}
			}
			// Null means no bytes came in; the partial reply stays for the next call.
			return null;
        }

        private bool ReceiveOneControlStreamLine(ref string line, int seconds, AsyncOperation asyncOp)
        {
            int idx;
            while (true)
            {
                // Use buffered text first; the socket is read only when no complete line is
                // waiting.
                if (_bufferedChars.Length > 0)
                {
                    idx = _bufferedChars.IndexOf('\n');
                    if (idx >= 0)
                        break;
                }

                var readCount = SocketSyncRead(seconds);
                if (readCount == 0)
                    return false;

                _bufferedChars += owner.GetTransferEncoding().GetString(_readBuffer, 0, readCount);
                _readOffset = 0;

                // Throws once the buffered text grows past 65536 characters.
                if (_bufferedChars.Length > 65536)
                    throw new FtpException("FTP response is too long.", FtpExceptionStatus.InvalidResponse);
            }

            string s;
            // Strips the line ending, LF or CR LF: "230 OK\r\n" becomes "230 OK".
            if (idx == 0)
                s = "";
            else if (_bufferedChars[idx - 1] == '\r')
                s = _bufferedChars.Substring(0, idx - 1);
            else
                s = _bufferedChars.Substring(0, idx);

            // FireFtpInfo may change s by ref; if it returns true, CRs are removed and each
            // LF-separated piece goes to HandleReplyReceipt separately, otherwise the line goes
            // through once.
            if (owner.FireFtpInfo(ref s))
            {
                s = s.Replace("\r", "");

                var responses = s.Split('\n');
                foreach (var response in responses)
                    owner.HandleReplyReceipt(response, asyncOp);
            }
            else
            {
                owner.HandleReplyReceipt(s, asyncOp);
            }

            // CR LF is added back so the searches in ReceiveControlStream find line ends; the line
            // is also removed from the buffer, including its LF.
            line += s + "\r\n";
            _bufferedChars = _bufferedChars.Substring(idx + 1);
            if (_step == 0)
                _step = 1;
            return true;
        }

        public void ClearState()
        {
            // Buffered text that has not been read yet is kept, so the next reply is parsed from
            // it.
            _step = 0;
            _response.ResetState();
        }

		private void SocketAsyncWait(IAsyncResult ar)
		{
			// Waits by polling every 1 ms and runs the owner's pending requests between polls.
			while (!ar.IsCompleted)
			{
				owner.ExecutePendingRequests();
				Thread.Sleep(1);
			}
		}

        public bool Active
        {
            get { return _activeCommandChannel; }
        }

        public int Available
        {
            get { return _readOffset; }
        }

        public ISocket ControlSocket
        {
            get { return _controlSocket; }
        }

        public int LastResponse
        {
            get { return _lastResponse; }
        }

        public EndPoint LocalEndPoint
        {
            get { return _controlSocket.LocalEndPoint; }
        }

        public EndPoint RemoteEndPoint
        {
            get { return _controlSocket.RemoteEndPoint; }
        }

        public ISocket SecureSocket
        {
            get { return _secureControlSocket; }
        }

        public int Step
        {
            get { return _step; }
        }
    }
}
