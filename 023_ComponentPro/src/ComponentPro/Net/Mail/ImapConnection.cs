/*
 * Wraps one network connection to an IMAP server, which can later be upgraded to TLS/SSL and
 * compressed, and turns it into lines and byte blocks for the owning ImapClient. The constructor
 * connects through a proxy object. UpgradeToSecure then wraps that same socket, and from then on
 * every read, write and poll uses the secure socket. ReadLine and Read share lineBuffer and
 * bufferedCount, so bytes received past a line end are kept for the next call. After
 * EnableCompression, Send passes data through the compressor and Receive through the decompressor.
 * Waits hand control to the client between 1 ms sleeps or one-second polls.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using ComponentPro.Net;
using System.Net.Mail;

namespace ComponentPro.Net.Mail
{
    internal class ImapConnection
    {
        /// <summary>
        /// Starting size of lineBuffer; EnableCompression also sizes its buffers from it: 3 * 32768
        /// / 2 = 49152 bytes for compressed input and 32768 &gt;&gt; 3 = 4096 bytes for each
        /// compressed output chunk.
        /// </summary>
        private const int BufferSize = 32768;
        private bool disposed;
        private c_Y socket;
        private EndPoint remoteEndPoint;
        /// <summary>
        /// Number of received bytes at the front of lineBuffer not yet handed out; ReadLine and
        /// Read remove bytes from the front and shift the rest down, so valid data always starts at
        /// index 0.
        /// </summary>
        private int bufferedCount;

        private ImapClient client;

        private c_UJ secureSocket;
        private c_KI debugHandler;
        private c_KI secureDebugHandler;
        private c_LK compressor;
        private c_OK decompressor;
        byte[] compressedBuffer;
        byte[] sendBuffer;
        private byte[] lineBuffer = new byte[BufferSize];
        private c_JI debugLevel = c_JI.D;

        public c_Y PlainSocket
        {
            get
            {
                return socket;
            }
        }

        public EndPoint LocalEndPoint
        {
            get
            {
                return socket.c_KOC;
            }
        }

        public EndPoint RemoteEndPoint
        {
            get
            {
                return remoteEndPoint;
            }
        }


        #region Construction/Destruction

        /// <summary>
        /// A null proxy is replaced by a new WebProxyEx, so the socket always comes from a proxy
        /// object; the connect is started asynchronously and waited on, and the socket field is set
        /// only after the connect finishes without error, so a failed constructor leaves no socket
        /// stored.
        /// </summary>
        public ImapConnection(ImapClient owner, c_X proxy, string host, int port)
        {
            if (proxy == null)
                proxy = new WebProxyEx();
            client = owner;
            c_Y newSocket = proxy.c_ENC();
            IAsyncResult token = newSocket.c_LNC(host, port, null, null);
            try
            {
                // WaitForCompletion returns only once IsCompleted is set; c_NNC is then called
                // with the same token, and anything thrown here reaches the catch below.
                WaitForCompletion(token);
                newSocket.c_NNC(token);
                remoteEndPoint = newSocket.c_MOC;
                socket = newSocket;
            }
            catch
            {
                // Releases the new socket through the same call Close uses, then rethrows the
                // original exception.
                newSocket.c_PKC();
                throw;
            }
            client.c_TQE(TraceEventType.Verbose, c_OM.Info, "Connection succeeded.");
        }

        public void Close()
        {
            if (disposed)
                return;

            // When a secure socket exists only it gets the release call; the plain socket it wraps
            // is not called separately here. The disposed flag makes repeated calls return at
            // once.
            if (secureSocket != null)
            {
                secureSocket.c_PKC();
                disposed = true;
                GC.SuppressFinalize(this);
                return;
            }
            socket.c_PKC();
            disposed = true;
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Always stores the handler and level, even before any secure socket exists, so
        /// UpgradeToSecure can apply them later by calling this method again. With a secure socket,
        /// OnSecureDebug is subscribed at most once: the first non-null handler subscribes it,
        /// later non-null handlers only change the level, and a null handler unsubscribes it and
        /// sets the level to 0.
        /// </summary>
        public void SetDebugHandler(c_JI level, c_KI handler)
        {
            debugHandler = handler;
            debugLevel = level;

            if (secureSocket == null)
                return;

            if (secureDebugHandler == null)
            {
                if (handler == null)
                    return;

                secureDebugHandler = OnSecureDebug;
                secureSocket.c_RXE = level;
                secureSocket.Debug += secureDebugHandler;
            }
            else
            {
                if (handler != null)
                {
                    secureSocket.c_RXE = level;
                    return;
                }
                secureSocket.Debug -= secureDebugHandler;
                secureDebugHandler = null;
                secureSocket.c_RXE = 0;
            }
        }

        private void OnSecureDebug(object sender, c_FI e)
        {
            // The field is read once into a local, so the null check and the call use the same
            // delegate even if SetDebugHandler replaces it in between.
            c_KI handler = debugHandler;
            if (handler == null)
                return;

            // The event is passed on with the owning client as sender, not the secure socket.
            handler(client, e);
        }

        public void UpgradeToSecure(c_SJ parameters)
        {
            client.c_TQE(TraceEventType.Verbose, c_OM.Info, "Upgrading connection to TLS/SSL.");

            // The secure socket wraps the existing plain socket, and debug settings are applied
            // before parameters and timeout, so a handler is already attached when c_DSE runs.
            secureSocket = new c_UJ(socket);
            SetDebugHandler(debugLevel, debugHandler);
            secureSocket.c_VOD = parameters;
            secureSocket.c_HOC = client.Timeout;
            try
            {
                secureSocket.c_DSE();
            }
            catch
            {
                // On failure the wrapper is released and the field reset to null, so Poll,
                // Receive, SendRaw and Close go back to the plain socket.
                secureSocket.c_PKC();
                secureSocket = null;
                throw;
            }
            client.c_TQE(TraceEventType.Verbose, c_OM.Info, "Connection upgraded to TLS/SSL.");
        }

        private void WaitForCompletion(IAsyncResult asyncResult)
        {
            // Waits in 1 ms steps and calls the client's c_H9E on each pass; there is no time
            // limit in this loop, so it lasts until the operation completes.
            while (!asyncResult.IsCompleted)
            {
                client.c_H9E();
                Thread.Sleep(1);

            }
        }

        internal bool Poll(int microseconds)
        {
            c_Y current = socket;
            // c_UJ is assignable to c_Y, so once the secure socket exists it replaces the plain
            // one for this check.
            if (secureSocket != null)
                current = secureSocket;
            return current.c_GNC(microseconds, c_W.A);
        }

        public string ReadLine(out int bytesRead)
        {
            bytesRead = 0;
            // Bytes left from an earlier call may already hold a full line, in which case nothing
            // is received.
            int lineEnd = FindLineEnd(lineBuffer, 0, bufferedCount);

            while (lineEnd < 0)
            {
                // New data is appended after the buffered bytes; bytesRead counts only bytes
                // received during this call, not leftovers.
                int read = Receive(lineBuffer, bufferedCount, lineBuffer.Length - bufferedCount);
                bufferedCount += read;
                bytesRead += read;

                lineEnd = FindLineEnd(lineBuffer, 0, bufferedCount);
                if (lineEnd >= 0)
                {
                    break;
                }
                // When the buffer fills without a CR LF it doubles in size (32768 to 65536, and so
                // on) and keeps the bytes it already holds, so a line longer than the buffer can
                // still be read.
                if (bufferedCount >= lineBuffer.Length)
                {
                    byte[] buffer = new byte[lineBuffer.Length << 1];
                    lineBuffer.CopyTo(buffer, 0);
                    lineBuffer = buffer;
                }
            }

            // lineEnd is the index just past the LF, so lineEnd - 2 drops the CR LF. Example:
            // buffered "* OK\r\n" plus 3 more bytes gives bufferedCount 9; FindLineEnd returns 6,
            // the string is "* OK", and bufferedCount becomes 3, with those bytes moved to index
            // 0.
            string line = client.Encoding.GetString(lineBuffer, 0, lineEnd - 2);
            bufferedCount -= lineEnd;
            Array.Copy(lineBuffer, lineEnd, lineBuffer, 0, bufferedCount);
            return line;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            // Bytes that ReadLine left in lineBuffer are returned first, up to count, and the
            // socket is read only when none remain, so data received past a line end is not lost;
            // a single call never combines both sources.
            int num = Math.Min(count, bufferedCount);
            if (num > 0)
            {
                Array.Copy(lineBuffer, 0, buffer, offset, num);
                bufferedCount -= num;
                Array.Copy(lineBuffer, num, lineBuffer, 0, bufferedCount);
                return num;
            }
            return Receive(buffer, offset, count);

        }

        public void EnableCompression()
        {
            compressor = new c_LK();
            decompressor = new c_OK();
            // Enables both directions at once: from here on Send goes through the compressor and
            // Receive through the decompressor, until Receive drops the decompressor in its
            // default case.
            compressedBuffer = new byte[3 * BufferSize / 2];
            sendBuffer = new byte[BufferSize >> 3];
        }

        private int Receive(byte[] buffer, int offset, int count)
        {
            int received;
            while (true)
            {
                bool flag = false;
                // In decompressor state B, polling is skipped because the switch below reads that
                // output straight from the decompressor. Otherwise it polls in one-second steps
                // (1000000 microseconds) and calls c_H9E after each poll that returns false.
                if (decompressor == null || decompressor.c_MB != c_TK.B)
                {
                    while (true)
                    {
                        flag = Poll(1000000);
                        if (flag)
                            break;
                        client.c_H9E();
                    }
                }
                if (decompressor == null)
                {
                    if (secureSocket != null)
                        received = secureSocket.c_BOC(buffer, offset, count, SocketFlags.None);
                    else
                        received = socket.c_BOC(buffer, offset, count, SocketFlags.None);

                    // A zero result leaves the loop with received 0, and the check after the loop
                    // turns that into a ConnectionClosed exception.
                    if (received <= 0)
                        break;

                    client.c_TQE(TraceEventType.Verbose, c_OM.Info, "Received data: ", buffer, offset, received);
                    return received;
                }

                // In state A, compressed data is read into compressedBuffer and fed to the
                // decompressor, repeating until its state changes or the socket returns 0.
                if (decompressor.c_MB == c_TK.A)
                    while (true)
                    {
                        if (secureSocket != null)
                            received = secureSocket.c_BOC(compressedBuffer, 0, compressedBuffer.Length, SocketFlags.None);
                        else
                            received = socket.c_BOC(compressedBuffer, 0, compressedBuffer.Length, SocketFlags.None);

                        if (received == 0)
                            break;

                        decompressor.c_O0E(compressedBuffer, 0, received, c_SK.A);
                        if (decompressor.c_MB != c_TK.A)
                            break;

                        client.c_H9E();
                    }

                // Still being in state A here means the socket returned 0, so received 0 leads to
                // the closed-connection exception. State B copies decompressed bytes into the
                // caller's buffer. Any other state calls c_H2B, drops the decompressor and
                // restarts the loop, so this read and all later ones use the socket directly.
                switch (decompressor.c_MB)
                {
                    case c_TK.B:
                        received = decompressor.c_TRE(buffer, offset, count);
                        break;
                    case c_TK.A:
                        received = 0;
                        break;
                    default:
                        decompressor.c_H2B();
                        decompressor = null;
                        continue;
                }
                break;
            }

            // Every path that ends with zero bytes, plain or compressed, throws an ImapException
            // instead of returning 0, so callers never get a zero-length read.
            if (received == 0)
            {
                client.c_TQE(TraceEventType.Verbose, c_OM.Info, "Connection closed.");
                throw new ImapException("The server has closed the connection.",
                                        MailClientExceptionStatus.ConnectionClosed);
            }
            return received;
        }

        /// <summary>
        /// Without compression, data goes straight to SendRaw. With compression, the whole input is
        /// handed to the compressor first, then output is drained in chunks of at most 4096 bytes
        /// while its state is B, so one Send can make several socket writes.
        /// </summary>
        public void Send(byte[] buffer, int offset, int count)
        {
            if (compressor == null)
                SendRaw(buffer, offset, count);
            else
            {
                compressor.c_O0E(buffer, offset, count, c_SK.B);
                while (compressor.c_MB == c_TK.B)
                {
                    int num = compressor.c_TRE(sendBuffer, 0, sendBuffer.Length);
                    SendRaw(sendBuffer, 0, num);
                }
            }
        }

        private void SendRaw(byte[] buffer, int offset, int count)
        {
            // A single write may take fewer bytes than asked, so offset and count advance by the
            // amount written until all bytes are gone; for example, 10000 bytes written as 8192
            // and then 1808 take two passes.
            while (count > 0)
            {
                int num;
                if (secureSocket != null)
                    num = secureSocket.c_WNC(buffer, offset, count, SocketFlags.None);
                else
                    num = socket.c_WNC(buffer, offset, count, SocketFlags.None);

                client.c_TQE(TraceEventType.Verbose, c_OM.Info, "Sent data: ", buffer, offset, num);

                offset += num;
                count -= num;
            }
        }

        /// <summary>
        /// Returns the index just after the first CR LF pair (bytes 13 then 10) in the range, or -1
        /// if there is none. The scan starts at offset + 1 because each LF is checked against the
        /// byte before it; bytes 'A', 13, 10 give 3.
        /// </summary>
        private static int FindLineEnd(byte[] buffer, int offset, int count)
        {
            int end = offset + count;
            for (int i = offset + 1; i < end; i++)
            {
                if (buffer[i] == 10 && buffer[i - 1] == 13)
                    return i + 1;
            }
            return -1;
        }

        public c_UJ SecureSocket
        {
            get
            {
                return secureSocket;
            }
        }


    }
}
