using ComponentPro.Diagnostics;
using ComponentPro.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    public partial class Ftp : FileSystem
    {
#if FTP_UNBUILT // the engine of the obfuscated rendering (transfers between servers, data transfer start, command writer): it rests on a transaction and data-connection layer no part holds; Ftp.Engine.cs does its work for the built jobs
        /// <summary>
        /// Copies a file directly from one server to another. One server is put in passive mode and
        /// its listening address is sent to the other server as a PORT argument, so the data never
        /// passes through this client. Both sessions must be connected and idle on entry.
        /// </summary>
        private static void TransferBetweenServers(string sourcePath, string destPath, Ftp sourceFtp,
            Ftp destFtp, AsyncOperation asyncOp)
        {
            // The source's passive setting decides which server listens. When it is true the
            // source listens; otherwise the destination does.
            bool originPassive = sourceFtp.Passive;
            // Protection is switched to Private on both servers only when all three flags hold.
            // Otherwise the data channel is left or set to Clear.
            bool ccc = sourceFtp.eu && sourceFtp.es && destFtp.es;

            FileTransferType requiredType;
            FtpTransferMode requiredMode;

            // Both servers must agree on type and mode, so the source's settings are applied to
            // both. A server is only contacted when its current value differs.
            requiredType = sourceFtp.ef;
            if (sourceFtp.k != (int)requiredType)
            {
                sourceFtp.SetTransferType(requiredType, asyncOp);
            }
            if (destFtp.k != (int)requiredType)
            {
                destFtp.SetTransferType(requiredType, asyncOp);
            }

            requiredMode = sourceFtp.ee;
            if (sourceFtp.dm != requiredMode)
            {
                sourceFtp.SetTransferMode(requiredMode, asyncOp);
            }
            if (destFtp.dm != requiredMode)
            {
                destFtp.SetTransferMode(requiredMode, asyncOp);
            }

            if (ccc)
            {
                // With SSCN the two servers must take opposite roles, so the destination always
                // gets the inverse of the source's passive flag. SSCN has to be on before PROT P
                // for the two TLS endpoints to pair up.
                sourceFtp.SetChannelSosoEventModeForControlConnection(originPassive, asyncOp);
                destFtp.SetChannelSosoEventModeForControlConnection(!originPassive, asyncOp);
                sourceFtp.SetChannelProtectionLevel(ccc, asyncOp);
                destFtp.SetChannelProtectionLevel(ccc, asyncOp);
            }
            else
            {
                // SSCN is turned off on both servers here. Without that, a mode left over from an
                // earlier secure transfer would still apply.
                sourceFtp.SetChannelSosoEventModeForControlConnection(false, asyncOp);
                destFtp.SetChannelSosoEventModeForControlConnection(false, asyncOp);
                // Protection is only cleared on a server where the flag es is set. A server for
                // which es is false is never sent PBSZ or PROT.
                if (sourceFtp.es)
                {
                    sourceFtp.SetChannelProtectionLevel(false, asyncOp);
                }
                if (destFtp.es)
                {
                    destFtp.SetChannelProtectionLevel(false, asyncOp);
                }
            }

            string response;
            IPEndPoint originEndPoint;
            bool clearIp;
            FtpResponse sourceResponse;
            FtpResponse destResponse;
            string destResponseInCaseOfPassive;
            EndPoint destinationSocketEndPoint;
            IPEndPoint passiveEndPoint;
            bool passiveClearIp;
            EndPoint sourceSocketEndPoint;
            if (originPassive)
            {
                // The source is the listener. Its PASV reply is rewritten into a PORT argument for
                // the destination, so the destination connects to the source's data port.
                response = sourceFtp.PasvFwd(out originEndPoint, out clearIp);
                sourceFtp.ServerReply(response, asyncOp);
                sourceResponse = sourceFtp.CompleteTransaction(2, asyncOp);
                destinationSocketEndPoint = FtpUtil.CreateEndPointFromPortPasvResponse(
                    sourceFtp.RemoteEndPoint, response, sourceResponse.RawResponse);
                destFtp.ServerReply(FtpUtil.FormatPortPasvResponse(destinationSocketEndPoint, clearIp), asyncOp);
                destFtp.CompleteTransaction(2, asyncOp);

                // STOR goes to the connecting side first and must come back with a preliminary
                // reply (group 1) before RETR is sent. RETR's reply is taken whatever its group
                // and checked just below.
                destFtp.ServerReply("STOR " + destPath, asyncOp);
                destResponse = destFtp.CompleteTransaction(1, asyncOp);
                sourceFtp.ServerReply("RETR " + sourcePath, asyncOp);
                sourceResponse = sourceFtp.CompleteTransaction(0, asyncOp);

                if (sourceResponse.Group != 1 && sourceResponse.Group != 2)
                {
                    throw new FtpException(sourceResponse);
                }
            }
            else
            {
                // Mirror image of the branch above. The destination listens and the source is told
                // to connect to it, so RETR is issued first and must be preliminary.
                destResponseInCaseOfPassive  = destFtp.PasvFwd(out passiveEndPoint, out passiveClearIp);
                destFtp.ServerReply(destResponseInCaseOfPassive, asyncOp);
                destResponse = destFtp.CompleteTransaction(2, asyncOp);
                sourceSocketEndPoint = FtpUtil.CreateEndPointFromPortPasvResponse(
                    destFtp.RemoteEndPoint, destResponseInCaseOfPassive, destResponse.RawResponse);
                sourceFtp.ServerReply(
                    FtpUtil.FormatPortPasvResponse(sourceSocketEndPoint, passiveClearIp), asyncOp);
                sourceFtp.CompleteTransaction(2, asyncOp);

                sourceFtp.ServerReply("RETR " + sourcePath, asyncOp);
                sourceResponse = sourceFtp.CompleteTransaction(1, asyncOp);

                destFtp.ServerReply("STOR " + destPath, asyncOp);
                destResponse = destFtp.CompleteTransaction(0, asyncOp);

                if (destResponse.Group != 1 && destResponse.Group != 2)
                {
                    throw new FtpException(destResponse);
                }
            }

            // Once an abort has been sent, the source's next completion reply belongs to the abort
            // and not to RETR. ignoreOpComplete records that this reply was consumed, so the final
            // check must not judge the source by it.
            bool abortRequested = false, abortSent = false, ignoreOpComplete = false;
            int startTime = 0;

            // Polls both control connections every 10 ms until neither is still in a preliminary
            // (group 1) state. Each side returns to Ready as its final reply arrives.
            while (true)
            {
                if (sourceResponse.Group == 1 || (abortSent && !ignoreOpComplete))
                {
                    FtpResponse tempSourceResponse = sourceFtp.dy.CheckOperationComplete(asyncOp);
                    if (tempSourceResponse != null)
                    {
                        sourceFtp.ChangeState(IO.RemoteFileSystemState.Ready, asyncOp);
                        if (abortSent && !ignoreOpComplete)
                        {
                            ignoreOpComplete = true;
                        }
                        else
                        {
                            sourceResponse = tempSourceResponse;
                        }
                    }
                }

                if (destResponse.Group == 1)
                {
                    FtpResponse tempDestResponse = destFtp.dy.CheckOperationComplete(asyncOp);
                    if (tempDestResponse != null)
                    {
                        destFtp.ChangeState(IO.RemoteFileSystemState.Ready, asyncOp);
                        destResponse = tempDestResponse;
                    }
                }

                if (sourceResponse.Group != 1 && destResponse.Group != 1)
                {
                    break;
                }

                // The abort request is checked at most once. Once it has been seen, every later
                // pass only enforces the abort timeout.
                if (!abortRequested)
                {
                    lock (sourceFtp.fb)
                    {
                        if (sourceFtp.OnAbortForDestinationConnectionsRequired(asyncOp))
                        {
                            // When the server cannot take an abort command, the request is still
                            // recorded and the loop waits for the transfer to end by itself, but
                            // only up to the timeout.
                            if (sourceFtp.ServerCanReceiveAbortCommand())
                            {
                                sourceFtp.HandleAbortTransfer(asyncOp);
                                abortSent = true;
                            }
                            abortRequested = true;
                            startTime = Environment.TickCount;
                        }
                    }
                }
                else if (Environment.TickCount - startTime > sourceFtp.dk)
                {
                    throw new FtpException(
                        "Abort timeout exceeded.", FtpExceptionStatus.OperationAborted);
                }

                Thread.Sleep(10);
            }

            // The destination must end with a 2xx reply. The source's final reply is only checked
            // when no abort reply has replaced it.
            if (destResponse.Group != 2)
            {
                throw new FtpException(destResponse);
            }
            if (sourceResponse.Group != 2 && !ignoreOpComplete)
            {
                throw new FtpException(sourceResponse);
            }
        }

        /// <summary>
        /// Sets the remote modification time of a file. The whole sequence runs while the object is
        /// locked, and on failure ProcessException runs before the exception is rethrown.
        /// </summary>
        internal void Mdtm(string path, DateTime modified, AsyncOperation asyncOp)
        {
            LockObject();
            try
            {
                Connection();
                // Drops the sub-second part because the command format only carries whole seconds.
                // For example, 12:30:45.678 becomes 12:30:45, which keeps the later one-minute
                // comparison on whole seconds.
                modified = new DateTime(
                    modified.Year, modified.Month, modified.Day, modified.Hour, modified.Minute, modified.Second, modified.Kind);
                string dateFormat = "yyyyMMddHHmmss";

                // MFMT takes UTC time, so the value is converted. The MDTM path further down sends
                // the value in its own Kind without conversion.
                if ((fa & eh & FtpFeatures.Mfmt) != 0)
                {
                    ServerReply("MFMT " + modified.ToUniversalTime().ToString(dateFormat) + " " + path, asyncOp);
                    CompleteTransaction(2, asyncOp);
                }
                else
                {
                    // A plain MDTM probe comes first. CheckFileModificationDateSupport inspects
                    // its reply before any attempt to set the time.
                    ServerReply("MDTM " + path, asyncOp);
                    FtpResponse tempResult = CompleteTransaction(2, asyncOp);

                    FtpUtil.CheckFileModificationDateSupport(tempResult.RawResponse);

                    ServerReply("MDTM " + modified.ToString(dateFormat) + " " + path, asyncOp);
                    tempResult = CompleteTransaction(0, asyncOp);
                    if (tempResult.Group != 2)
                    {
                        throw new FtpException(
                            "The requested operation is not supported.", FtpExceptionStatus.OperationFailed, tempResult);
                    }

                    // Some servers treat the MDTM time as local time. MLST reads back what was
                    // actually stored. If it differs by more than a minute, the difference is
                    // added and the time is sent once more. For example, sending 10:00 and reading
                    // back 08:00 gives a difference of +2 h, so 12:00 is sent.
                    if (UseMlst && !ey.ForceMdtm)
                    {
                        ServerReply("MLST " + PrepareArgForMlst(path), asyncOp);
                        tempResult = CompleteTransaction(2, asyncOp);

                        DateTime serverTime = DateTimeFromMlstResponse(tempResult);
                        TimeSpan timeZoneDiff = modified - serverTime;
                        if (Math.Abs(timeZoneDiff.TotalMinutes) > 1)
                        {
                            modified += timeZoneDiff;
                            ServerReply("MDTM " + modified.ToString(dateFormat) + " " + path, asyncOp);
                            tempResult = CompleteTransaction(0, asyncOp);
                            if (tempResult.Group != 2)
                            {
                                throw new FtpException(
                                    "The requested operation is not supported.", FtpExceptionStatus.OperationFailed, tempResult);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                UnlockObject();
            }
        }

        /// <summary>
        /// Enforces the allowed state changes. From Disconnected, only Connecting or Disposed is
        /// allowed. From Disposed, every change throws. From any other state, Connecting throws,
        /// and Sending requires Ready or Processing. Setting the current state again is a no-op and
        /// raises no event.
        /// </summary>
        private void ChangeState(IO.RemoteFileSystemState newState, AsyncOperation asyncOp)
        {
            if (ad == newState)
            {
                return; // already current state
            }

            IO.RemoteFileSystemState oldState = ad;

            if (oldState == IO.RemoteFileSystemState.Disconnected)
            {
                switch (newState)
                {
                    case IO.RemoteFileSystemState.Connecting:
                    case IO.RemoteFileSystemState.Disposed:
                        break;

                    default:
                        throw new InvalidOperationException("Not connected to the server.");
                }
            }
            else
            {
                if (oldState == IO.RemoteFileSystemState.Disposed)
                {
                    throw new ObjectDisposedException("Ftp");
                }

                switch (newState)
                {
                    case IO.RemoteFileSystemState.Connecting:
                        throw new InvalidOperationException("Already connected to the server.");

                    case IO.RemoteFileSystemState.Sending:
                        if (oldState != IO.RemoteFileSystemState.Ready &&
                            oldState != IO.RemoteFileSystemState.Processing)
                        {
                            throw new InvalidOperationException(
                                "Cannot send command to the server because the response for previous one was not received.");
                        }
                        break;
                }
            }

            // The event is raised only after the field has been updated, so handlers see the new
            // state.
            ad = newState;
            OnStateChanged(new IO.RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOp));
        }

        /// <summary>
        /// Sets the transfer mode. Zlib falls back to Stream unless the feature is both supported
        /// and enabled. Block falls back to Stream on any server type other than MsFtp7.
        /// </summary>
        private void SetTransferMode(FtpTransferMode transferMode, AsyncOperation asyncOp)
        {
            switch (transferMode)
            {
                case FtpTransferMode.Zlib:
                    if ((fa & eh & FtpFeatures.Mode_Z) == 0) // zlib not supported
                    {
                        transferMode = FtpTransferMode.Stream;
                    }
                    break;

                case FtpTransferMode.Block:
                    if (ev != FtpServerType.MsFtp7)
                    {
                        transferMode = FtpTransferMode.Stream;
                    }
                    break;
            }

            // The fallback can turn the request into the current mode, and then nothing is sent.
            if (dm == transferMode)
            {
                return; // already current transfer mode
            }

            char strTransferMode;
            switch (transferMode)
            {
                case FtpTransferMode.Stream:
                    strTransferMode = 'S';
                    break;

                case FtpTransferMode.Zlib:
                    strTransferMode = 'Z';
                    break;

                case FtpTransferMode.Block:
                    strTransferMode = 'B';
                    break;

                default:
                    throw new ArgumentOutOfRangeException("transferMode", transferMode, "Argument is out of range of valid values.");
            }

            ServerReply("MODE " + strTransferMode, asyncOp);
            // A non-2xx reply does not throw. The stored mode is simply left unchanged, so the
            // next transfer tries the command again.
            if (CompleteTransaction(0, asyncOp).Group == 2)
            {
                dm = transferMode;
            }
        }

        /// <summary>
        /// The write happens under the same lock that the abort polling in TransferBetweenServers
        /// takes, so readers holding that lock see a consistent value.
        /// </summary>
        private void ChangeDataConnectionState(IO.TransferState changingToState)
        {
            if (fd == changingToState)
            {
                return; // already current state
            }

            lock (fb)
            {
                fd = changingToState;
            }
        }

        private void SetTransferType(FileTransferType transferType, AsyncOperation asyncOp)
        {
            char strTransferType;
            switch (transferType)
            {
                case FileTransferType.Binary:
                    strTransferType = 'I';
                    break;

                case FileTransferType.Ascii:
                    strTransferType = 'A';
                    break;

                default:
                    throw new ArgumentOutOfRangeException("transferType", transferType, "Argument is out of range of valid values.");
            }

            ServerReply("TYPE " + strTransferType, asyncOp);
            CompleteTransaction(2, asyncOp);
            // The stored type is updated only after CompleteTransaction(2, ...) returns.
            k = (int)transferType;
        }

        /// <summary>
        /// Tears down the control connection first and then the data handler, and resets the data
        /// state. The state changes to Disconnected only when the object is not already Disposed,
        /// because ChangeState throws for every change out of Disposed.
        /// </summary>
        private void CloseDataConnection(AbortTransferReason abortReason, AsyncOperation asyncOp)
        {
            ControlConnection control = dy;
            if (control != null)
            {
                control.Abort();
            }

            DataConnectionSocketHandler dataHandler = ea;
            if (dataHandler != null)
            {
                dataHandler.CloseDataConnection(abortReason);
            }

            ChangeDataConnectionState(IO.TransferState.None);

            if (ad != IO.RemoteFileSystemState.Disposed)
            {
                ChangeState(IO.RemoteFileSystemState.Disconnected, asyncOp);
                CleanupAfterClose();
            }
        }

        private string SendSystemCommand(string cmd, AsyncOperation asyncOp)
        {
            FtpResponse tempResult = CompleteTransactionSimple("SITE " + cmd, asyncOp);
            return tempResult.RawResponse;
        }

        /// <summary>
        /// Prepares and opens the data connection for one command. If any step fails, the data
        /// state is reset and the handler is closed with StartFailed before the exception is
        /// rethrown.
        /// </summary>
        private void StartDataTransfer(
            string cmd,
            bool isListCommand,
            DataConnectionSocketHandler handler,
            long startPosition,
            IO.TransferState dataConnectionNewState,
            AsyncOperation asyncOp)
        {
            TraceEvent(TraceEventType.Verbose, TraceCategory.General, "Data transfer begins.");

            if (es)
            {
                SetChannelProtectionLevel(eu, asyncOp);
            }
            SetChannelSosoEventModeForControlConnection(false, asyncOp);

            // Listings always use ASCII, whatever type is configured for file transfers.
            FileTransferType requiredType = isListCommand ? FileTransferType.Ascii : ef;
            if ((int)requiredType != k)
            {
                SetTransferType(requiredType, asyncOp);
            }

            if (ee != dm)
            {
                SetTransferMode(ee, asyncOp);
            }

            // When the handler reports that it is already prepared, no new data socket is
            // negotiated and only the command is sent.
            bool prepared = handler.StartPreparation(dm, ek, et);

            try
            {
                FtpResponse tempResult;

                if (!prepared)
                {
                    bool xfb = ev == FtpServerType.Xfb;

                    // ConnectPassiveLater is ignored for Xfb servers. For those, the data
                    // connection is always opened before the command is sent.
                    bool connectPassiveLater = ey.ConnectPassiveLater && !xfb;

                    bool howToConnect = ep;
                    if (!howToConnect)
                    {
                        // Even when active mode is configured, passive mode is forced if the proxy
                        // or the transport cannot accept incoming connections.
                        if (dl.PassiveOnly || handler.ShouldUsePassive(dy.ControlSocket))
                        {
                            TraceEvent(TraceEventType.Information, TraceCategory.General,
                                       "Active mode is not supported by the transport layer, using passive mode instead.");
                            howToConnect = true;
                        }
                    }

                    if (howToConnect)
                    {
                        if ((fa & eh & FtpFeatures.Epsv) != 0)
                        {
                            ServerReplyCheckConnectivity(cmd, asyncOp);
                        }
                        IPEndPoint passiveSocketEndPoint = CreatePassiveDataTransferSocket(asyncOp);
                        SendBaseInformation(cmd, startPosition, asyncOp);
                        if (!connectPassiveLater)
                        {
                            handler.ConnectPassive(passiveSocketEndPoint);
                        }

                        ChangeDataConnectionState(dataConnectionNewState);
                        // With Private protection on an Xfb server in passive mode, TLS is started
                        // before the command is sent. The TLS block after the branches skips this
                        // case so the handshake does not run twice.
                        if (et == DataChannelProtection.Private && xfb)
                        {
                            handler.OfSecureConnectionStarted(
                                eo, ew, dataConnectionNewState, ey.PauseBeforeUploadClose);
                        }
                        ServerReply(cmd, asyncOp);
                        if (connectPassiveLater)
                        {
                            handler.ConnectPassive(passiveSocketEndPoint);
                        }

                        // The reply must be preliminary (1xx) or final success (2xx). Anything
                        // else throws, and the catch below closes the data handler.
                        tempResult = CompleteTransaction(0, asyncOp);
                        if (tempResult.Group != 1 && tempResult.Group != 2)
                        {
                            throw new FtpException(tempResult);
                        }
                    }
                    else
                    {
                        EndPoint socketEndPoint = handler.CreateActiveDataTransferSocket(dy.ControlSocket);
                        CreateActiveDataTransferSocket(socketEndPoint, asyncOp);
                        SendBaseInformation(cmd, startPosition, asyncOp);
                        ServerReply(cmd, asyncOp);

                        try
                        {
                            // A timeout here usually means the server could not connect back to
                            // the client. It is rethrown with a message that says so, keeping the
                            // Timeout status.
                            tempResult = CompleteTransaction(0, asyncOp);
                        }
                        catch (FtpException ex)
                        {
                            if (ex.Status == FtpExceptionStatus.Timeout)
                            {
                                throw new FtpException(
                                    "Timeout exceeded while waiting for server response. The server was probably unable to establish the active mode data connection.", ex, ex.Status);
                            }
                            
                            throw new FtpException(ex);
                        }
                        if (tempResult.Group != 1 && tempResult.Group != 2)
                        {
                            throw new FtpException(tempResult);
                        }

                        FlushControlConnection();

                        // Waits for the server to connect back. Meanwhile it keeps reading the
                        // control connection so that a final error reply, which arrives when the
                        // server gives up, cancels the pending accept instead of waiting forever.
                        IAsyncResult connectionEstablish = handler.BeginListenAccept();

                        while (!connectionEstablish.IsCompleted)
                        {
                            if (tempResult.Group == 1 && dy.CheckConnectionStatus(1))
                            {
                                tempResult = CompleteTransaction(0, asyncOp);
                                if (tempResult.Group != 2)
                                {
                                    handler.EndListenAccept(connectionEstablish, true);
                                    throw new FtpException(tempResult);
                                }
                            }

                            CheckTransfersForErrors();
                            Thread.Sleep(1);
                        }

                        handler.EndListenAccept(connectionEstablish, false);
                        ChangeDataConnectionState(dataConnectionNewState);
                    }

                    if (et == DataChannelProtection.Private && !(xfb && howToConnect))
                    {
                        try
                        {
                            handler.OfSecureConnectionStarted(
                                eo, ew, dataConnectionNewState, ey.PauseBeforeUploadClose);
                        }
                        catch (TlsException ex)
                        {
                            // A failed TLS handshake often means the server has rejected the
                            // transfer. When a reply arrives in time, a 4xx or 5xx reply is
                            // reported in place of the TLS error.
                            if (dy.CheckConnectionStatus(1000))
                            {
                                tempResult = CompleteTransaction(0, asyncOp);
                                if (tempResult.Group == 4 || tempResult.Group == 5)
                                {
                                    throw new FtpException(tempResult);
                                }
                            }
                            throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
                        }
                    }
                }
                else
                {
                    SendBaseInformation(cmd, startPosition, asyncOp);
                    ChangeDataConnectionState(dataConnectionNewState);
                    ServerReply(cmd, asyncOp);

                    tempResult = CompleteTransaction(0, asyncOp);
                    if (tempResult.Group != 1 && tempResult.Group != 2)
                    {
                        throw new FtpException(tempResult);
                    }
                }

                // Progress counters are reset only after the data connection has been fully
                // established.
                n = 0;
                o = Environment.TickCount;
                handler.OfStartAchieved(tempResult);
            }
            catch (Exception ex)
            {
                TraceEvent(TraceEventType.Verbose, TraceCategory.General,
                    "Error while starting data transfer: {0}", ex);
                ChangeDataConnectionState(IO.TransferState.None);
                handler.CloseDataConnection(AbortTransferReason.StartFailed);
                throw;
            }
        }

        /// <summary>
        /// PROT must be preceded by PBSZ 0. A non-2xx reply is tolerated only in implicit TLS mode,
        /// and also for PBSZ when dt is set. The stored level changes only after both commands have
        /// succeeded.
        /// </summary>
        private void SetChannelProtectionLevel(bool ccc, AsyncOperation asyncOp)
        {
            DataChannelProtection channelProtLevel = ccc ? DataChannelProtection.Private : DataChannelProtection.Clear;
            if (channelProtLevel != et)
            {
                ServerReply("PBSZ 0", asyncOp);
                FtpResponse tempResult = CompleteTransaction(0, asyncOp);
                if (!dt && dz != SslSecurityMode.Implicit &&
                    tempResult.Group != 2)
                {
                    throw new FtpException(tempResult);
                }

                if (ccc)
                {
                    ServerReply("PROT P", asyncOp);
                }
                else
                {
                    ServerReply("PROT C", asyncOp);
                }

                tempResult = CompleteTransaction(0, asyncOp);
                if (dz != SslSecurityMode.Implicit &&
                    tempResult.Group != 2)
                {
                    throw new FtpException(tempResult);
                }

                et = channelProtLevel;
            }
        }

        private void SetChannelSosoEventModeForControlConnection(bool setSoso, AsyncOperation asyncOp)
        {
            if (setSoso == ez)
            {
                return;
            }

            // The feature must be both supported and enabled. Otherwise it throws before anything
            // is sent. No check is made when the requested mode is already current.
            if ((SupportedFeatures & EnabledFeatures & FtpFeatures.SscnEventMode) == 0)
            {
                throw new FtpException(
                    "One or both servers do not support secure server-to-server transfers.",
                    FtpExceptionStatus.OperationFailed);
            }

            if (setSoso)
            {
                ServerReply("SSCN ON", asyncOp);
            }
            else
            {
                ServerReply("SSCN OFF", asyncOp);
            }

            CompleteTransaction(2, asyncOp);
            ez = setSoso;
        }

        /// <summary>
        /// Decodes a reply line protected by the security layer, in place. It returns false and
        /// leaves the line untouched when er is null, when the line is shorter than five characters
        /// (a three-digit code, a separator and at least one character), or when the fourth
        /// character is neither '-' nor ' '.
        /// </summary>
        internal bool DecodeProtectedReply(ref string line)
        {
            if (er == null)
            {
                return false;
            }

            if (line.Length < 5)
            {
                return false;
            }

            if (line[3] != '-' && line[3] != ' ')
            {
                return false;
            }

            // Lines such as "227 Entering Passive Mode" are left as they are, not Base64-decoded.
            if (line.IndexOf(" Entering Passive Mode", StringComparison.Ordinal) == 3)
            {
                return false;
            }

            string encoded = line.Substring(4);
            // Missing Base64 padding is restored first. For example, a length of 6 becomes
            // (6+3)/4*4 = 8, so two '=' are appended. The bytes are then transformed in their own
            // buffer, and trailing NULs from block padding are trimmed.
            byte[] data = Convert.FromBase64String(encoded.PadRight((encoded.Length + 3) / 4 * 4, '='));
            er.TransformBlock(data, 0, data.Length, data, 0);
            string decoded = GetEncoding().GetString(data, 0, data.Length);
            line = line.Substring(0, 4) + decoded.TrimEnd('\0');
            return true;
        }

        /// <summary>
        /// Throws only when the object is neither locked nor in a Disconnected or Disposed state.
        /// This allows unlocking after the connection has already closed.
        /// </summary>
        private void UnlockObject()
        {
            lock (fb)
            {
                if (dr == null)
                {
                    if (!en && ad != IO.RemoteFileSystemState.Disconnected && ad != IO.RemoteFileSystemState.Disposed)
                    {
                        TraceEvent(TraceEventType.Error, TraceCategory.General, "Ftp object is not locked.");
                        throw new InvalidOperationException("Ftp object is not locked.");
                    }
                    en = false;
                }
            }
        }

        private void ServerReply(string command, AsyncOperation asyncOp)
        {
            ServerReply(command, null, asyncOp);
        }

        private void ServerReply(string command, string traceText, AsyncOperation asyncOp)
        {
            if (ad == IO.RemoteFileSystemState.Disposed)
            {
                throw new ObjectDisposedException("Ftp");
            }

            // While an earlier operation is still pending, its completion reply has to be consumed
            // first. Otherwise that reply would be read as the answer to the new command.
            if (el.HasValue)
            {
                FlushControlConnection();
                while (dy.CheckOperationComplete(asyncOp) == null)
                {
                    CheckTransfersForErrors();
                }
                el = null;
            }

            try
            {
                // Sending requires Ready or Processing. The state becomes Reading only after the
                // write succeeds. A socket failure closes the data connection and is rethrown as a
                // SendFailure FtpException.
                ChangeState(IO.RemoteFileSystemState.Sending, asyncOp);
                FlushControlConnection();
                WriteCommand(command, asyncOp);
                // traceText lets the reported command differ from the text actually sent.
                if (traceText != null)
                {
                    OnCommandSent(traceText, asyncOp);
                }
                else
                {
                    OnCommandSent(command, asyncOp);
                }
                ChangeState(IO.RemoteFileSystemState.Reading, asyncOp);
            }
            catch (FtpException ex)
            {
                if (ex.Status == FtpExceptionStatus.ConnectionClosed)
                {
                    CloseDataConnection(AbortTransferReason.ConnectionClosed, asyncOp);
                }
                HandleCommandError(asyncOp);
                throw;
            }
            catch (SocketException ex)
            {
                CloseDataConnection(AbortTransferReason.SendFailed, asyncOp);
                throw new FtpException(ex, FtpExceptionStatus.SendFailure);
            }
        }

        private void WriteCommand(string command, AsyncOperation asyncOp)
        {
            string line;
            if (ff != null)
            {
                line = EncodeProtectedCommand(command, GetEncoding(), ff);
            }
            else
            {
                line = command;
            }

            // Each command is terminated with CRLF, and any protection encoding is applied before
            // the terminator is added.
            byte[] data = GetEncoding().GetBytes(line + "\r\n");
            dy.Send(data, asyncOp);
        }

        ///<exclude/>
        internal FtpProxy ActiveProxy
        {
            get
            {
                return dl;
            }
        }

        ///<exclude/>
        internal bool IsReady
        {
            get
            {
                return ad == IO.RemoteFileSystemState.Ready;
            }
        }
      
        ///<exclude/>
        internal int ServerVersion
        {
            get
            {
                return p;
            }
        }

        private bool UseMlst  
        {
            get
            {
                // MLST is used only when the feature is supported and enabled. On Gene6 servers it
                // also requires p to be at least 302.
                return (ev != FtpServerType.Gene6 || (ev == FtpServerType.Gene6 && p >= 302)) &&
                       (fa & eh & FtpFeatures.Mlst) != 0;
            }
        }

#endif
        private sealed class MultiPartDownloadState
        {
            public bool Aborted;
            public int RunningParts;
            public ManualResetEvent CompletedEvent;
            public long BytesTransferred;
            public bool Failed;
            public MultiPartDownloadResult Result;
            public string RemotePath;
            public Ftp Client;
            public ProgressFileItem FileItem;
            public long StartPosition;
            public int PartCount;
            public long Length;
            public MultiPartDownloadErrorEventHandler ErrorHandler;
            public MultiPartDownloadCompletedEventHandler CompletedHandler;
            public DownloadPart[] Parts;
            public long FileSize = -1L;
        }

        private sealed partial class DownloadPart
        {
            internal long Offset;
            internal long Length;
            private readonly MultiPartDownloadState m_owner;
            private Ftp m_client;
            private int m_index;
            private string m_localPath;
            internal Exception Error;
            private long m_transferred;
            internal Stream Output;

            public DownloadPart(MultiPartDownloadState owner, int index, string localPath)
            {
                m_owner = owner;
                m_index = index;
                m_localPath = localPath;
            }
        }

#if FTP_UNBUILT // the multi-file permission operation of Ftp.PermissionsAndAbort.cs (out of the build), on a FileSystemOperation constructor and transfer states the FileSystem unit does not have
        private sealed partial class SetFilePermissionsOperation : FileSystemOperation
        {
            private string m_permissions;

            public SetFilePermissionsOperation(string permissions, bool recursive, AsyncOperation asyncOp, FileSystem fileSystem, ProgressFileItem item)
                : base(null, null, true, recursive, asyncOp, fileSystem, item,
                    TransferConfirmNextActions.None,
                    IO.TransferState.SettingFilePermissions,
                    IO.TransferState.FilePermissionsSet,
                    IO.TransferState.SettingFilePermissionsFailed,
                    TransferConfirmReason.SetFilePermissionsFailed,
                    FileSystemExceptionStatus.SetFilePermissionsFailed)
            {
                m_permissions = permissions;
            }

            public override string GetErrorMessage()
            {
                return string.Format("Unable to {0} file or directory '{1}'.", "set file permissions", SourcePath);
            }
        }
#endif

        private enum Stage
        {
            Stage0 = 0,
            Stage1 = 1,
            Stage2 = 2,
        }

        private enum Step
        {
            Step0 = 0,
            Step1 = 1,
            Step2 = 2,
            Step3 = 3,
            Step4 = 4,
            Step5 = 5,
            Step6 = 6,
            Step7 = 7,
            Step8 = 8,
            Step9 = 9,
            Step10 = 10,
            Step11 = 11,
            Step12 = 12,
            Step13 = 13,
            Step14 = 14,
            Step15 = 15,
            Step16 = 16,
            Step17 = 17,
            Step18 = 18,
            Step19 = 19,
            Step20 = 20,
            Step21 = 21,
            Step22 = 22,
            Step23 = 23,
            Step24 = 24,
            Step25 = 25,
            Step26 = 26,
            Step27 = 27,
            Step28 = 28,
        }
    }

    public class FtpFileInfoParseEventArgs : AsyncEventArgs
    {
        readonly string m_rawLine;
        FtpFileInfo m_item;

        ///<exclude/>
        internal FtpFileInfoParseEventArgs(AsyncOperation asyncOp, string rawLine, FtpFileInfo item)
            : base(asyncOp)
        {
            m_rawLine = rawLine;
            m_item = item;
        }

        public string RawLine
        {
            get
            {
                return m_rawLine;
            }
        }

        public FtpFileInfo Item
        {
            get
            {
                return m_item;
            }
            set
            {
                m_item = value;
            }
        }
    }

    public class FtpListItemReceivedEventArgs : AsyncEventArgs
    {
        readonly FtpListingType m_listingType;
        readonly string m_rawMessage;
        readonly FtpFileInfo m_fileInfo;
        bool m_aborted;
        bool m_ignored;

        ///<exclude/>
        internal FtpListItemReceivedEventArgs(AsyncOperation asyncOp, FtpListingType listingType, string rawMessage, FtpFileInfo fileInfo)
            : base(asyncOp)
        {
            m_listingType = listingType;
            m_rawMessage = rawMessage;
            m_fileInfo = fileInfo;
        }

        public FtpListingType ListingType
        {
            get
            {
                return m_listingType;
            }
        }

        public string RawLine
        {
            get
            {
                return m_rawMessage;
            }
        }

        public FtpFileInfo File
        {
            get
            {
                return m_fileInfo;
            }
        }

        /// <summary>
        /// Ignore and Abort only set flags. The listing code reads them back through Ignored and
        /// Aborted after the handler returns.
        /// </summary>
        public void Ignore()
        {
            m_ignored = true;
        }

        public void Abort()
        {
            m_aborted = true;
        }

        ///<exclude/>
        internal bool Ignored
        {
            get
            {
                return m_ignored;
            }
        }

        ///<exclude/>
        internal bool Aborted
        {
            get
            {
                return m_aborted;
            }
        }
    }

    public class FtpFileInfoCollection : FileInfoCollection<FtpFileInfo>
    {
        public FtpFileInfoCollection()
            : base()
        {
        }

        public FtpFileInfoCollection(string[] rawList)
            : this(rawList, FtpListingType.List)
        {
        }

        /// <summary>
        /// Parses each raw line in order. A null array throws, and an empty array produces an empty
        /// collection.
        /// </summary>
        public FtpFileInfoCollection(string[] rawList, FtpListingType listingType)
            : this()
        {
            if (rawList == null)
            {
                throw new ArgumentNullException("rawList");
            }

            TransferListParser parser = new TransferListParser(this, listingType);

            for (int i = 0; i < rawList.Length; i++)
            {
                parser.ParseLine(rawList[i]);
            }
        }
    }

    public class FtpConfig : SslConfigBase
    {
        int m_compressionLevel;
        bool m_clearStateOnError;
        bool m_highSpeedNetOptimization;
        bool m_reuseSessionsForDataTransfers = true;
        string m_storCommand;
        bool m_forceMdtm;
        string m_as400DateFormat;
        bool m_disableAs400NameFormatCommand;
        FtpSslExplicitAuthType m_sslAuthType;
        bool m_enableMultipleBlockingCallsOnTheSameObject;
        bool m_sendTelnetInterruptSignal = true;
        OptionValue m_sendAbortCommand;
        bool m_reuseSecureConnectionSession;
        bool m_cwdDirExists;
        bool m_forceSilentCcc;
        bool m_activeClearCommandChannel;
        bool m_detectFeatures = true;
        bool m_overridePosvModeIp;
        bool m_disableInvalidPasvModeAddressWorkaround;
        bool m_pauseBeforeUploadClose;
        bool m_listHiddenFiles;
        bool m_enableControlConnectionFlushing;
        bool m_connectPassiveLater;
        bool m_useListWhenSizeNotAvailable;
        bool? m_enableFacts;
        bool m_forceEpsvCommand;
        bool m_alwaysResolveServerName;
        bool m_alwaysIncludeRawName;

        public FtpConfig()
            : base()
        {
            m_sslAuthType = FtpSslExplicitAuthType.Any;
            m_reuseSecureConnectionSession = true;
            m_clearStateOnError = true;
            m_storCommand = "STOR";
            m_compressionLevel = 6;
        }

        public bool ClearStateOnError
        {
            get
            {
                return m_clearStateOnError;
            }
            set
            {
                m_clearStateOnError = value;
            }
        }

        public bool HighSpeedNetworkOptimization
        {
            get
            {
                return m_highSpeedNetOptimization;
            }
            set
            {
                m_highSpeedNetOptimization = value;
            }
        }

        /// <summary>
        /// Must be a non-empty string. The default is "STOR".
        /// </summary>
        public string StorCommand
        {
            get
            {
                return m_storCommand;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (value.Length == 0)
                {
                    throw new ArgumentException("Argument cannot be empty.", "value");
                }
                m_storCommand = value;
            }
        }

        public bool ForceMdtm
        {
            get
            {
                return m_forceMdtm;
            }
            set
            {
                m_forceMdtm = value;
            }
        }

        public string As400DateFormat
        {
            get
            {
                return m_as400DateFormat;
            }
            set
            {
                if (value == null)
                {
                    m_as400DateFormat = null;
                    return;
                }

                // Exactly three letters are required. Y, M and D weigh 4, 2 and 1, so the sum is 7
                // only when each letter appears once. "YMD" gives 7, while "YYD" gives 9 and is
                // rejected. Case is ignored for the check, and the value is stored as given. Null
                // clears the setting.
                if (value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                }

                int checkSum = 0;

                string val = value.ToLowerInvariant();
                for (int i = 0; i < val.Length; i++)
                {
                    switch (val[i])
                    {
                        case 'm':
                            checkSum += 2;
                            break;

                        case 'd':
                            checkSum += 1;
                            break;

                        case 'y':
                            checkSum += 4;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                    }
                }

                if (checkSum != 7)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
                }

                m_as400DateFormat = value;
            }
        }

        public bool DisableAs400NameFormatCommand
        {
            get
            {
                return m_disableAs400NameFormatCommand;
            }
            set
            {
                m_disableAs400NameFormatCommand = value;
            }
        }

        public FtpSslExplicitAuthType SslExplicitAuthType
        {
            get
            {
                return m_sslAuthType;
            }
            set
            {
                // Only the values 1 through 4 are accepted.
                if ((int)value < 1 || (int)value > 4)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Unsupported upgrade type.");
                }
                m_sslAuthType = value;
            }
        }

        public bool SslReuseSessionsForDataTransfers
        {
            get
            {
                return m_reuseSessionsForDataTransfers;
            }
            set
            {
                m_reuseSessionsForDataTransfers = value;
            }
        }

        ///<exclude/>
        internal bool EnableMultipleBlockingCalls
        {
            get
            {
                return m_enableMultipleBlockingCallsOnTheSameObject;
            }
            set
            {
                m_enableMultipleBlockingCallsOnTheSameObject = value;
            }
        }

        public bool SendTelnetInterruptSignal
        {
            get
            {
                return m_sendTelnetInterruptSignal;
            }
            set
            {
                m_sendTelnetInterruptSignal = value;
            }
        }

        public OptionValue SendAbortCommand
        {
            get
            {
                return m_sendAbortCommand;
            }
            set
            {
                m_sendAbortCommand = value;
            }
        }

        public bool ReuseSecureConnectionSession
        {
            get
            {
                return m_reuseSecureConnectionSession;
            }
            set
            {
                m_reuseSecureConnectionSession = value;
            }
        }

        public bool CwdDirectoryExists
        {
            get
            {
                return m_cwdDirExists;
            }
            set
            {
                m_cwdDirExists = value;
            }
        }

        ///<exclude/>
        internal bool ForceSilentCcc
        {
            get
            {
                return m_forceSilentCcc;
            }
            set
            {
                m_forceSilentCcc = value;
            }
        }

        ///<exclude/>
        internal bool ActiveClearCommandChannel
        {
            get
            {
                return m_activeClearCommandChannel;
            }
            set
            {
                m_activeClearCommandChannel = value;
            }
        }

        public bool DetectFeatures
        {
            get
            {
                return m_detectFeatures;
            }
            set
            {
                m_detectFeatures = value;
            }
        }

        ///<exclude/>
        internal bool OverridePassiveModeIpAddress
        {
            get
            {
                return m_overridePosvModeIp;
            }
            set
            {
                m_overridePosvModeIp = value;
            }
        }

        ///<exclude/>
        internal bool DisableInvalidPassiveModeAddressWorkaround
        {
            get
            {
                return m_disableInvalidPasvModeAddressWorkaround;
            }
            set
            {
                m_disableInvalidPasvModeAddressWorkaround = value;
            }
        }

        ///<exclude/>
        internal bool PauseBeforeUploadClose
        {
            get
            {
                return m_pauseBeforeUploadClose;
            }
            set
            {
                m_pauseBeforeUploadClose = value;
            }
        }

        public bool ListHiddenFiles
        {
            get
            {
                return m_listHiddenFiles;
            }
            set
            {
                m_listHiddenFiles = value;
            }
        }

        ///<exclude/>
        internal bool EnableControlConnectionFlushing
        {
            get
            {
                return m_enableControlConnectionFlushing;
            }
            set
            {
                m_enableControlConnectionFlushing = value;
            }
        }

        ///<exclude/>
        internal bool ConnectPassiveLater
        {
            get
            {
                return m_connectPassiveLater;
            }
            set
            {
                m_connectPassiveLater = value;
            }
        }

        public bool UseListWhenSizeNotAvailable
        {
            get
            {
                return m_useListWhenSizeNotAvailable;
            }
            set
            {
                m_useListWhenSizeNotAvailable = value;
            }
        }

        ///<exclude/>
        internal bool? EnableFactsNegotiation
        {
            get
            {
                return m_enableFacts;
            }
            set
            {
                m_enableFacts = value;
            }
        }

        ///<exclude/>
        internal bool ForceExtendedDataChannelCommand
        {
            get
            {
                return m_forceEpsvCommand;
            }
            set
            {
                m_forceEpsvCommand = value;
            }
        }

        ///<exclude/>
        internal bool AlwaysResolveServerName
        {
            get
            {
                return m_alwaysResolveServerName;
            }
            set
            {
                m_alwaysResolveServerName = value;
            }
        }

        public int CompressionLevel
        {
            get
            {
                return m_compressionLevel;
            }
            set
            {
                // Only levels 0 to 9 are allowed. The default is 6.
                if (value < 0 || value > 9)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Invalid compression level. Possible values are 0-9.");
                }
                m_compressionLevel = value;
            }
        }

        ///<exclude/>
        internal bool AlwaysIncludeRawName
        {
            get
            {
                return m_alwaysIncludeRawName;
            }
            set
            {
                m_alwaysIncludeRawName = value;
            }
        }
    }
}
