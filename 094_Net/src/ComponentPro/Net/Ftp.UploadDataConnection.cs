/*
 * Sends upload data over an FTP data channel, either as a raw stream or framed in block mode, and
 * closes the channel in the way each server type needs. Write checks its arguments and either
 * frames the data or passes it straight to DoWrite. DoWrite sends through the TLS wrapper when one
 * exists, or through the plain socket otherwise. After each send, CheckClosed polls the control
 * channel for an early server reply. DoClose ends the transfer and reports the final remote size
 * to the session, and isComplete is shared by the close and write paths. StateChanged records TLS
 * state that DoClose reads later.
 */
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;

namespace ComponentPro.Net
{
    partial class Ftp
    {
    #region Upload
        #region Data Connection
        class UploadDataConnection : DataConnection
        {
            /// <summary>
            /// Set when the end of the upload has been reported to the session, either by DoClose
            /// or by DoWrite after a reset connection; once it is true, DoClose does nothing beyond
            /// the base close.
            /// </summary>
            bool isComplete;
            /// <summary>
            /// TickCount of the last control-channel check in CheckClosed; it starts at zero, so
            /// the first write checks as soon as the tick count is more than 5000 ms away from
            /// zero.
            /// </summary>
            int lastClosedCheckTime;
            /// <summary>
            /// Copied from startSent when TLS connects; when true, DoClose waits 500 ms before
            /// shutting down the send side.
            /// </summary>
            bool commPortActive;

            public UploadDataConnection(bool fireCommEvents, Ftp session, DataConnection parent,
                string localFile, long localFileLength,
                string remoteFile, long remoteFileLength, AsyncOperation asyncOp)
                : base(fireCommEvents, session, parent, localFile, localFileLength, remoteFile, remoteFileLength, asyncOp)
            {
            }

            protected override void DoClose()
            {
                // The base close runs first, even when the upload is already complete, so a
                // repeated close repeats only that part.
                base.DoClose();
                if (isComplete)
                    return;

                session.TraceEvent(TraceEventType.Verbose, "Closing uploading data connection.");
                try
                {
                    try
                    {
                        // Block mode ends with a three-byte header and no data. The return below
                        // still runs the finally, so completion is reported, but this path does
                        // not close the socket and skips the final trace.
                        if (transferMode == FtpTransferMode.Block)
                        {
                            // Send the block with an empty data array and descriptor code EOD
                            blockHeader[0] = 0x40;
                            blockHeader[1] = 0x00;
                            blockHeader[2] = 0x00;

                            DoWrite(blockHeader, 0, 3);
                            lastProgressTime = Environment.TickCount;
                            isComplete = true;
                            return;
                        }

                        try
                        {
                            // For GlobalScape over TLS, an empty record is written before closing,
                            // matching the workaround in StateChanged.
                            if (ssl != null && session.ServerType == FtpServerType.GlobalScape)
                                ssl.Write(new byte[0]);

                            if (commPortActive)
                                Thread.Sleep(500);
                            // Half-closing the plain socket marks the end of data to the server;
                            // failures in these steps are only traced, so the close still goes on.
                            if (ssl == null && socket != null)
                                socket.Shutdown(SocketShutdown.Send);
                        }
                        catch (Exception ex)
                        {
                            const string errorMessage = "Error while closing data connection: {0}";
                            session.TraceEvent(TraceEventType.Transfer, errorMessage, ex);
                        }

                        // Closing the TLS wrapper also clears the socket reference, so both fields
                        // end up null in either branch.
                        if (ssl != null)
                        {
                            ssl.Close();
                            ssl = null;
                            socket = null;
                        }
                        else if (socket != null)
                        {
                            socket.Close();
                            socket = null;
                        }
                        isClosed = true;
                    }
                    finally
                    {
                        isComplete = true;
                        // The remote size reported is the starting remote length plus the bytes
                        // sent, for example 1000 + 500 = 1500 for a resumed upload; false here,
                        // against true in DoWrite's reset path, marks an orderly close.
                        session.OnUploadCompleted(this, localFile, localFileLength,
                            remoteFileLength + totalLength, markerPosition, false, localAsyncFile, asyncOp);
                    }

                    session.TraceEvent(TraceEventType.Verbose, "Data connection closed.");
                }
                catch (Exception ex)
                {
                    session.TraceEvent(TraceEventType.Error, "Error while closing data connection: {0}", ex);
                    throw;
                }
            }
            
            void CheckClosed()
            {
                // The subtraction copes with TickCount wrapping: a negative difference forces a
                // check, otherwise checks happen at most once every 5000 ms.
                int now = Environment.TickCount;
                int msElapsed = now - lastClosedCheckTime;
                if (msElapsed < 0 || msElapsed > 5000)
                {
                    // Check the socket connection on the official channel by waiting for a 
                    // response to see if the data channel is still being sent out.
                    lastClosedCheckTime = now;
                    FtpResponse response = session.GetResponse(true, asyncOp);

                    // Any control reply that arrives while data is still flowing ends the upload:
                    // a 2xx reply is treated as premature success, and any other reply becomes an
                    // FtpException built from it.
                    if (response != null)
                    {
                        RaiseDataEndEvent(FtpAsyncOperation.Upload);
                        if (response.Group == 2)
                        {
                            throw new FtpException(
                                "Premature success response was received from the server even though the upload is still in progress.",
                                FtpExceptionStatus.OperationFailed);
                        }
                        else
                        {
                            throw new FtpException(response);
                        }
                    }
                }
            }

            void DoWrite(byte[] buffer, int offset, int count)
            {
                if (socket == null)
                    throw new ObjectDisposedException("FtpStream");

                try
                {
                    if (ssl != null)
                    {
                        // With TLS, a 1 microsecond poll checks for incoming data without
                        // blocking, and up to 1024 bytes are read and traced; a read that fills
                        // the whole buffer fails the upload as a real incoming stream.
                        if (socket.Poll(1, SocketSelectMode.SelectRead))
                        {
                            // Data available to read...this is an unexpected situation
                            const int bufferSize = 1024;
                            byte[] readBuffer = new byte[bufferSize];                         
                            int readCount = ssl.Read(readBuffer, 0, readBuffer.Length, true);
                            if (readCount > 0)
                            {
                                session.TraceEvent(
                                    TraceEventType.Verbose, 
                                    "Received unexpected data from data channel while uploading:", 
                                    readBuffer, 0, readCount);
                                if (readCount >= bufferSize)
                                    throw new FtpException(
                                        "Incoming data detected during upload.",
                                        FtpExceptionStatus.SocketError);
                            }
                        }

                        ssl.Send(buffer, offset, count, SocketFlags.None);
                    }
                    else
                    {
                        socket.Send(buffer, offset, count, SocketFlags.None);
                    }
                    // totalLength grows by every byte passed in here, so in Block mode it includes
                    // each 3-byte header.
                    this.totalLength += count;
                    session.SetActivity();
                }
                catch (SocketException ex)
                {
                    int socketError = CommonUtil.GetSocketError(ex);
                    // A reset or abort by the peer is taken as the server ending the upload: the
                    // socket is dropped and completion is reported with true instead of
                    // rethrowing. Any other socket error closes the socket and propagates.
                    if (socketError == WinsockErrors.WSAECONNRESET || socketError == WinsockErrors.WSAECONNABORTED)
                    {
                        session.TraceEvent(TraceEventType.Verbose, 
                            "Data connection closed: {0}", ex);

                        socket.Close();
                        socket = null;
                        isComplete = true;
                        session.OnUploadCompleted(this, localFile, localFileLength, 
                            totalLength + remoteFileLength, markerPosition, true,
                            localAsyncFile, asyncOp);
                    }
                    else
                    {
                        socket.Close();
                        socket = null;
                        throw;
                    }
                }
            }

            public override void StateChanged(SslConfigBase config, TlsSession tlsSession, TransferState transferState, bool startSent)
            {
                base.StateChanged(config, tlsSession, transferState, startSent);

                // For MsFtp7, when the negotiated protocol value is 0x0302, the TLS layer is told
                // to ignore the record layer version.
                if (session.ServerType == FtpServerType.MsFtp7 &&
                    (int)ssl.Cipher.Protocol == 0x0302)
                {
                    ssl.Parameters.Options |= TlsOptions.IgnoreTls11RecordLayerVersion;
                }

                if (transferState == TransferState.TlsConnected)
                {
                    // DoClose reads this to decide whether to pause before shutting down.
                    commPortActive = startSent;
                    // Special: GlobalScape's server does not like seeing close-notify in the 
                    // uploading direction. Send an empty SSL packet as a workaround.
                    switch (session.ServerType)
                    {
                        case FtpServerType.GlobalScape:
                            ssl.Write(new byte[0]);
                            break;
                        // Nofeel servers get a 500 ms pause after the TLS connection is set up.
                        case FtpServerType.Nofeel:
                            Thread.Sleep(500);
                            break;
                    }
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                // Arguments must give a non-negative offset and count whose range fits inside the
                // buffer; a zero count sends nothing in Block mode but still calls DoWrite in
                // stream mode.
                if (buffer == null)
                    throw new ArgumentNullException("buffer", "Buffer cannot be null.");
                if (offset < 0)
                    throw new ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values."); 
                if (count < 0)
                    throw new ArgumentOutOfRangeException("count", count, 
                        "Argument is out of range of valid values."); 
                if (buffer.Length - offset < count)
                    throw new ArgumentException("Invalid offset.", "offset");

                try
                {
                    if (transferMode == FtpTransferMode.Block)
                    {
                        // Each block holds at most 16384 bytes behind a header of a zero
                        // descriptor and a big-endian length. For example, 40000 bytes go out as
                        // 16384, 16384 and 7232, the last with header 00 1C 40. The data is copied
                        // after the header so each block is one send.
                        while (count > 0)
                        {
                            // Cap block size at 16KB.
                            int blockLen = Math.Min(count, 16 * 1024);
               
                            // Send the block with the actual count of bytes
                            blockHeader[0] = 0x00;
                            blockHeader[1] = (byte)(blockLen >> 8 & 0xFF);
                            blockHeader[2] = (byte)(blockLen & 0xFF);
                            Array.Copy(buffer, offset, blockHeader, 3, blockLen);

                            DoWrite(blockHeader, 0, blockLen + 3);
                            session.TraceEvent(TraceEventType.Transfer,
                                "Sent {0} bytes of data through data connection.", blockLen + 3);
                            count -= blockLen;
                            offset += blockLen;

                            // The control channel is checked after every block, so an early server
                            // reply stops a long write partway.
                            CheckClosed();
                        }   
                    }
                    else
                    {
                        DoWrite(buffer, offset, count);
                        session.TraceEvent(TraceEventType.Transfer,
                            "Sent {0} bytes of data through data connection.", count);
                        CheckClosed();
                    }
                }
                catch (Exception ex)
                {
                    session.TraceEvent(TraceEventType.Error, 
                        "Error while writing data: {0}", ex);
                    throw;
                }
            }
           
            /// <summary>
            /// Upload connections always report that they accept writes.
            /// </summary>
            public override bool CanWrite
            {
                get { return true; }
            }
        }
        #endregion
    #endregion
    }
}
