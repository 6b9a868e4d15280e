/*
 * Runs the FTP control channel. It connects through the configured proxy or directly, sends raw
 * command bytes and rebuilds server replies from the socket. Incoming bytes land in receiveBuffer,
 * are decoded into remainingResponse and split into lines by ReceiveResponsePart. The lines feed
 * the ReadResponse state machine, which builds single-line, multiline and code-less PASV replies
 * into lastResponse. The step field carries a partly read reply across calls, so a ReadResponse
 * that returns null resumes where it stopped, and Clear restarts it. Sends and receives use
 * activeSocket, while PollSocket chooses secureSocket whenever secured is set.
 */
using System;
using System.ComponentModel;
using System.Net;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    partial class FtpControlConnection
    {
        /// <summary>
        /// Raw bytes from the socket; available counts the filled prefix, which ReceiveResponsePart
        /// decodes and then empties.
        /// </summary>
        private byte[] receiveBuffer = new byte[4096];
        /// <summary>
        /// Reply text gathered so far for the reply in progress, one CRLF-terminated entry per
        /// received line.
        /// </summary>
        private string line = "";
        private ISocket controlSocket;
        private ISocket activeSocket;
        private Ftp ftp;
        private FtpResponse lastResponse = new FtpResponse();
        /// <summary>
        /// Reply parsing state: 0 means no reply has started, 1 means the first line has been
        /// received, and 2 means a multiline reply is waiting for its closing line.
        /// </summary>
        private int step = 0;
        public int Step { get { return step; } }
        private string multiline_response;
        private bool active;
        public bool Active { get { return active; } }
        /// <summary>
        /// Decoded text not yet split into lines; it can already hold the start of the next reply,
        /// and Clear keeps it.
        /// </summary>
        private string remainingResponse = "";
        private bool disposed;
        /// <summary>
        /// Index of the first CRLF in line; the multiline terminator is searched from here, so any
        /// later line can close the reply.
        /// </summary>
        private int responseEnd;
        private int available;
        public int Available { get { return available; } }
        /// <summary>
        /// Tick count of the last receive attempt, or of connecting, exposed through LastResponse.
        /// </summary>
        private int lastResponseTime;
        public int LastResponse { get { return lastResponseTime; } }
        private bool secured;
        private DISafeSocket secureSocket;
        public DISafeSocket SecureSocket { get { return secureSocket; } }

        public ISocket ControlSocket { get { return controlSocket; } }

        public System.Net.EndPoint RemoteEndPoint { get { return controlSocket.RemoteEndPoint; } }

        public System.Net.EndPoint LocalEndPoint { get { return controlSocket.LocalEndPoint; } }

        public FtpControlConnection (Ftp ftp, ISocketFactory socketFactory)
        {
            // Without a factory, the socket comes from the active proxy.
            if (socketFactory != null)
                controlSocket = socketFactory.CreateSocket();
            else
                controlSocket = ftp.ActiveProxy.CreateSocket(null);
            activeSocket = controlSocket;
            this.ftp = ftp;
        }

        public void Connect (string host, int port)
        {
            Ftp fs = ftp;

            string hostServer = fs.ActiveProxy.Server;
            int hostPort = fs.ActiveProxy.Port;
            // For the four listed proxy types the socket connects to the proxy's server and port;
            // any other type connects straight to host and port.
            switch (fs.ActiveProxy.ProxyType)
            {
                case FtpProxyType.Site:
                case FtpProxyType.User:
                case FtpProxyType.Open:
                case FtpProxyType.DoubleLogin:
                    break;
                default:
                    hostServer = host;
                    hostPort = port;
                    break;
            }

            // Establish the remote endpoint for the socket.
            fs.ResetConnection();

            // ParseEndPoint runs first so that its resolved address is available when
            // AlwaysResolveServerName asks to connect by address text instead of by name.
            IPEndPoint ep = Ftp.ParseEndPoint(hostServer, hostPort);
            if (fs.Config.AlwaysResolveServerName)
                hostServer = ep.Address.ToString();

            // Connect the socket to the remote endpoint.
            controlSocket.Timeout = fs.Timeout;
            controlSocket.Connect(hostServer, hostPort);
            ftp.Log(TraceEventType.Information, 0, "Connection established.");

            lastResponseTime = Environment.TickCount;
        }

        /// <summary>
        /// The first four bytes form the interrupt sequence sent as urgent data; bytes 4 to 9 spell
        /// ABOR followed by CR LF.
        /// </summary>
        static readonly byte[] TELNET_ABOR = new byte[] { 255, 244, 255, 242, (byte)'A', (byte)'B', (byte)'O', (byte)'R', 13, 10 };
        static readonly byte[] TELNET_NOOP = new byte[] { (byte)'N', (byte)'O', (byte)'O', (byte)'P', 13, 10 };

        /// <summary>
        /// Send ABOR command, optionally preceded by the TELNET interrupt sequence sent as urgent data.
        /// </summary>
        public void SendAbortOnly (bool sendTelnetSynch)
        {
            // The urgent bytes go out only on the plain socket and only when not secured; ABOR
            // itself always goes through activeSocket.
            if (sendTelnetSynch && !secured)
            {
                controlSocket.Send(TELNET_ABOR, 0, 4, SocketFlags.OutOfBand);
                ftp.Log(TraceEventType.Verbose, 0, "Data => ", TELNET_ABOR, 0, 4);
            }
            activeSocket.Send(TELNET_ABOR, 4, 6, SocketFlags.None);
            ftp.Log(TraceEventType.Verbose, 0, "Data => ", TELNET_ABOR, 4, 6);
        }

        public void Close ()
        {
            if (disposed)
                return;

            if (secured)
            {
                secureSocket.Close(); 
                disposed = true;
                secured = false;
                GC.SuppressFinalize(this);
            }
            else
            {
                controlSocket.Close();
                disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        public void ReInitSecurityContext()
        {
            ftp.Log(TraceEventType.Information, 0, "Downgrading from TLS/SSL.");

            // Cleared first, so PollSocket stops choosing secureSocket even if the downgrade call
            // below throws.
            secured = false;
            secureSocket.Timeout = ftp.Timeout;

            secureSocket.ReInitSecurityContext();
            // After the downgrade the secure wrapper is dropped. Later sends, receives and polls
            // go back to controlSocket.
            activeSocket = controlSocket;
            secureSocket = null;
            ftp.Log(TraceEventType.Information, 0, "downgraded.");
        }

        public FtpResponse GetLastResponse()
        {
            // Callers get Copy() rather than the shared lastResponse, which the next reply Resets
            // and reparses.
            return lastResponse.Copy();
        }

        public bool IsConnected()
        {
            if (SocketHelper.GetState(controlSocket) != SocketState.Connected)
                return false;

            // A readable socket with nothing to receive means the remote end has closed the connection.
            if (!controlSocket.Poll(1000, SocketSelectMode.SelectRead))
                return true;

            // Bytes read here stay in receiveBuffer and raise available, so the next ReadResponse
            // consumes them instead of losing them.
            return ReceiveControlData();
        }

        public bool IsResponseAvailable(int microseconds)
        {
            try
            {
                // Text or bytes already buffered count as an available reply without touching the socket.
                if (remainingResponse.Length > 0 || available > 0)
                    return true;
                return PollSocket(microseconds);
            }
            catch (TlsException ex)
            {
                if (ex.Status == NetworkExceptionStatus.ConnectionClosed)
                {
                    ftp.Log(TraceEventType.Information, 0, "Control connection was forcibly closed.");
                    throw new FtpException(ErrStr.SocketExceptionClosed, ex, FtpExceptionStatus.ConnectionClosed);
                }
                throw;
            }
        }

        public void SendNoop()
        {
            activeSocket.Send(TELNET_NOOP, 0, 6, SocketFlags.None);
            ftp.Log(TraceEventType.Verbose, 0, "Data => ", TELNET_NOOP, 0, 6);
        }

        private bool PollSocket(int microseconds)
        {
            ISocket socket = controlSocket;
            if (secured)
                socket = secureSocket;
            return socket.Poll(microseconds, SocketSelectMode.SelectRead);
        }

        /// <summary>
        /// Reads a response from the control connection.
        /// <para>Will return null if there is no response ready yet.</para>
        /// </summary>
        /// <param name="asyncOperation">The asynchronous operation used to raise events.</param>
        /// <returns>the response, or null if none is ready</returns>
        public FtpResponse ReadResponse(AsyncOperation asyncOperation)
        {
            // Waits up to 1,000,000 microseconds, one second, on each poll of the socket.
            return ReadResponse(1000000, asyncOperation);
        }

        FtpResponse ReadResponse(int microseconds, AsyncOperation asyncOperation)
        {
            // Only a fresh reply clears the accumulators; with step 1 or 2, the earlier lines of
            // an unfinished reply are kept.
            if (step == 0)
            {
                line = "";
                responseEnd = 0;
                multiline_response = null;
                lastResponse.Reset();
            }

            // Each iteration appends one more line. False from ReceiveResponsePart means no data
            // arrived within the timeout, which yields null and keeps the partial reply for the
            // next call.
            while (ReceiveResponsePart(ref line, microseconds, asyncOperation))
            {
                if (step == 1)
                {
                    // Example: "220 Ready\r\n" has its CRLF at index 9 and a space at index 3, so
                    // it is a complete single-line reply.
                    responseEnd = line.IndexOf("\r\n", StringComparison.Ordinal);

                    // We need 4 chars at least (1 before CRLF).
                    if (responseEnd < 4)
                        throw new FtpException(string.Format(ErrStr.FtpResponseTooShort, "B" + responseEnd), FtpExceptionStatus.InvalidResponse);

                    if (!active)
                    {
                        active = true;
                        if (line.StartsWith("SSH-", StringComparison.Ordinal))
                            throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateTerminal instead. They are available at http://www.componentpro.com/sftp/ and http://www.componentpro.com/terminal/", FtpExceptionStatus.InvalidResponse);
                    }

                    const string PasvResponseStart = "27 Entering";
                    // The fourth character decides the form: a space ends the reply, a hyphen
                    // opens a multiline reply, and anything else is accepted only for the
                    // code-less PASV line.
                    switch (line[3])
                    {
                        case ' ': // end of response
                            lastResponse.Parse(line, responseEnd);
                            step = 0;
                            return lastResponse.Copy();
                        case '-':
                            lastResponse.Parse(line, responseEnd);
                            // For "230-Hello" the terminator becomes CRLF followed by "230 ",
                            // which a later line such as "230 Done" matches.
                            multiline_response = "\r\n" + lastResponse.Code + " ";
                            step = 2;
                            break;
                        default:
                            // A line such as "27 Entering Passive Mode" has 'E' at index 3, so it
                            // is accepted here and given code 227.
                            if (line[3] == 'E' && line.StartsWith(PasvResponseStart, StringComparison.Ordinal))
                            {
                                // Some server send no code for the PASV response unfortunately and we 
                                // need to set the code to be able to parse it.
                                lastResponse.SetRawResponse(line, -1);
                                lastResponse.SetCode(227);
                                step = 0;
                                return lastResponse.Copy();
                            }
                            throw new FtpException(string.Format(ErrStr.FtpResponseTooShort, "A"), FtpExceptionStatus.InvalidResponse);
                    }
                }

                if (step == 2)
                {
                    // pos is the CRLF before the closing line, so pos + 2 marks where that line
                    // starts, and this is passed to SetRawResponse together with the full text.
                    int pos = line.IndexOf(multiline_response, responseEnd, StringComparison.Ordinal);
                    if (pos >= 0)
                    {
                        step = 0;
                        lastResponse.SetRawResponse(line, pos + 2);
                        return lastResponse.Copy();
                    }
                }
            }

            return null;
        }

        private bool ReceiveResponsePart(ref string response, int microseconds, AsyncOperation asyncOperation)
        {
            int index;
            while (true)
            {
                // A line is taken only once a '\n' is buffered; until then, more bytes are
                // received and appended.
                index = remainingResponse.IndexOf('\n');
                if (index >= 0)
                    break;

                int cnt = ReceiveControlData(microseconds);
                if (cnt == 0)
                    return false;

                // All buffered bytes are decoded at once with the Ftp object's encoding, after
                // which the byte buffer counts as empty.
                remainingResponse = remainingResponse + ftp.GetEncoding().GetString(receiveBuffer, 0, cnt);
                available = 0;

                if (remainingResponse.Length > 65536)
                    throw new FtpException(ErrStr.FtpResponseTooLong, FtpExceptionStatus.InvalidResponse);
            }

            string rawLine;

            // The line is cut before '\n' and before a '\r' directly in front of it, so lines
            // ending in a bare LF are accepted too.
            if (index == 0)
                rawLine = "";
            else if (remainingResponse[index - 1] == '\r')
                rawLine = remainingResponse.Substring(0, index - 1);
            else
                rawLine = remainingResponse.Substring(0, index);

            // When PreprocessResponseLine returns true, the possibly rewritten line is stripped of
            // '\r', and each of its '\n'-separated parts is raised as its own received line.
            if (ftp.PreprocessResponseLine(ref rawLine))
            {
                rawLine = rawLine.Replace("\r", "");
                string[] lines = rawLine.Split(new char[] { '\n' });
                foreach (string responseLine in lines)
                    ftp.RaiseOnCommandReceive(responseLine, asyncOperation);
            }
            else
            {
                ftp.RaiseOnCommandReceive(rawLine, asyncOperation);
            }

            // The line as preprocessed, not split, joins the reply text with a CRLF restored.
            response = response + rawLine + "\r\n";
            remainingResponse = remainingResponse.Substring(index + 1);

            // The first line of a reply moves step from 0 to 1; steps 1 and 2 are left to
            // ReadResponse.
            if (step == 0)
                step = 1;

            return true;
        }

        private int ReceiveControlData (int microsecond)
        {
            try
            {
                // With bytes already buffered, the poll does not wait, so those bytes come back
                // promptly.
                if (available > 0)
                    microsecond = 0;

                if (PollSocket(microsecond))
                {
                    // A readable socket that yields zero bytes means the server closed the
                    // connection.
                    if (!ReceiveControlData())
                        throw new FtpException(ErrStr.SocketExceptionClosed, FtpExceptionStatus.ConnectionClosed);

                    if (available == 0)
                        ftp.Log(TraceEventType.Verbose, 0, "No response available on control connection.");
                }

                // Returns everything buffered, including bytes left by earlier calls such as
                // IsConnected.
                return available;
            }
            catch (TlsException ex)
            {
                if (ex.Status == NetworkExceptionStatus.ConnectionClosed)
                {
                    ftp.Log(TraceEventType.Information, 0, "Control connection was forcibly closed.");
                    throw new FtpException(ErrStr.SocketExceptionClosed, ex, FtpExceptionStatus.ConnectionClosed);
                }
                throw;
            }
        }


        private bool ReceiveControlData ()
        {
            // Reads only into the free tail of the buffer; a full buffer skips the receive and
            // still counts as connected.
            int count = receiveBuffer.Length - available;
            if (count == 0)
                return true;
            int lenght = activeSocket.Receive(receiveBuffer, available, count, SocketFlags.None);
            lastResponseTime = Environment.TickCount;

            if (lenght == 0)
            {
                ftp.Log(TraceEventType.Information, 0, @"Control connection closed.");
                return false;
            }

            ftp.Log(TraceEventType.Verbose, 0, "Received data over control connection: ", receiveBuffer, available, lenght);
            available = available + lenght;
            return true;
        }

        public void Clear()
        {
            // Only the parse state is reset; remainingResponse and any buffered bytes remain for
            // the next ReadResponse.
            step = 0;
            lastResponse.Reset();
        }

        // Busy-waits for the operation, keeping the heartbeat going.
        private void WaitUntilComplete(System.IAsyncResult ar)
        {
            while (!ar.IsCompleted)
            {
                ftp.OnHeartBeat();
                ComponentPro.Thread.Sleep(1);
            }
        }

        public void SendControlData (byte[] msg, AsyncOperation asyncOperation)
        {
            // Drains a stale reply for up to 50,000 microseconds (50 ms) before sending. The
            // drained reply is only raised as received text and kept in lastResponse, and is not
            // returned to the caller.
            if (ftp.Config.EnableControlConnectionFlushing)
                ReadResponse(50000, asyncOperation);

            activeSocket.Send(msg, 0, msg.Length, SocketFlags.None);
            ftp.Log(TraceEventType.Verbose, 0, "Data => ", msg, 0, msg.Length);
        }
    }
}
