/*
 * Drives an FTP control connection and the data connections it opens. Each command goes out
 * through c_fcd1d74f, which moves the state held in ad from Sending to Reading. c_2f121b82 reads
 * replies and returns the state to Ready on final reply groups. c_708547cf guards every state
 * change and raises OnStateChanged. Before a transfer, the protection level (PBSZ/PROT), SSCN,
 * TYPE and MODE are brought in line with the wanted settings, and each is cached so unchanged
 * settings send nothing. Entry points that take the object's lock pair c_459dd83f with c_5f186662
 * in a finally block and route failures through ProcessException before rethrowing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Client implementation of the FTP protocol defined in RFC 959 and its extensions.
    /// </summary>
    public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable
    {
        /// <summary>
        /// Reads at most one reply, and only while the state is Ready or Reading; a disposed object
        /// throws ObjectDisposedException and any other state throws InvalidOperationException. A
        /// null result means no reply was taken, either because none was ready or because
        /// c_2e96036b claimed it.
        /// </summary>
        internal FtpResponse c_2f121b82(bool noWait, AsyncOperation asyncOperation)
        {
            switch (ad)
            {
                case RemoteFileSystemState.Ready:
                case RemoteFileSystemState.Reading:
                    // Keep-alive check: once more than df ticks have passed since o, the text NOOP
                    // goes to c_8156d3fe, eb.c_b85705d1 is called, o restarts at now and n is
                    // incremented. Subtracting TickCount values stays correct across the 32-bit
                    // wrap. For example, o = 1000, now = 31000 and df = 30000 give elapsed 30000,
                    // which is not greater than df, so nothing happens on this call.
                    if (df > 0)
                    {
                        int now = Environment.TickCount;
                        int elapsed = now - o;
                        if (elapsed > df)
                        {
                            c_8156d3fe("NOOP", asyncOperation);
                            eb.c_b85705d1();
                            o = now;
                            n++;
                        }
                    }

                    FtpResponse response;

                    // noWait passes 0 to eb.c_75b0d120, otherwise 1 is passed; when it returns
                    // false the method returns null without reading.
                    if (noWait)
                    {
                        if (!eb.c_75b0d120(0))
                        {
                            return null;
                        }
                    }
                    else
                    {
                        if (!eb.c_75b0d120(1))
                        {
                            return null;
                        }
                    }

                    try
                    {
                        response = eb.c_19bbef13(asyncOperation);
                    }
                    catch (FtpException ex)
                    {
                        // A closed connection found while reading tears the session down with
                        // c_j.b before the same exception is rethrown, so the object ends up
                        // Disconnected rather than stuck in Reading.
                        if (ex.Status == FtpExceptionStatus.ConnectionClosed)
                        {
                            c_45c6cb29(c_j.b, asyncOperation);
                        }

                        throw;
                    }
                    catch (SocketException ex)
                    {
                        // Socket errors also tear the session down, with c_j.c, and are wrapped so
                        // that callers only see FtpException with status SocketError.
                        c_45c6cb29(c_j.c, asyncOperation);
                        throw new FtpException(ex, FtpExceptionStatus.SocketError);
                    }

                    if (response != null && c_2e96036b(response))
                    {
                        response = null;
                    }

                    // Groups 2, 4 and 5 are final replies and put the state back to Ready. Groups
                    // 1 and 3 leave it at Reading, and c_708547cf refuses Sending from Reading, so
                    // another reply has to be read or the state reset before the next command.
                    if (response != null)
                    {
                        switch (response.Group)
                        {
                            case 2:
                            case 4:
                            case 5:
                                c_708547cf(RemoteFileSystemState.Ready, asyncOperation);
                                break;
                        }
                    }

                    return response;
                case RemoteFileSystemState.Disposed:
                    throw new ObjectDisposedException("Ftp");
                default:
                    throw new InvalidOperationException("No response from the server is expected.");
            }
        }

        /// <summary>
        /// Negotiates explicit TLS/SSL on the control connection. The config is first passed
        /// through c_b14e12ed, and the Tumbleweed tunnel type is handed entirely to c_fbdc931a.
        /// </summary>
        private void c_b06d9818(SslConfigBase config, FtpSslExplicitAuthType authType, AsyncOperation asyncOperation)
        {
            config = c_b14e12ed(config, asyncOperation);

            if (authType == FtpSslExplicitAuthType.TumbleweedTunnel)
            {
                c_fbdc931a(config, asyncOperation);
                return;
            }

            authType = authType & FtpSslExplicitAuthType.Any;

            FtpResponse response;

            // With authType Any, AUTH TLS is tried first; if the reply is neither group 2 nor 3,
            // authType becomes SSL and AUTH SSL is sent. A second rejection then throws because
            // authType is no longer Any. With TLS or SSL alone, the first rejection throws.
            while (true)
            {
                if (authType == FtpSslExplicitAuthType.SSL)
                {
                    c_fcd1d74f("AUTH SSL", asyncOperation);
                }
                else
                {
                    c_fcd1d74f("AUTH TLS", asyncOperation);
                }

                response = c_1a4378d4(0, asyncOperation);

                if (response.Group == 2)
                {
                    break;
                }

                // A group 3 reply is accepted as success, but the state has to be forced to Ready
                // because c_2f121b82 leaves it at Reading for group 3.
                if (response.Group == 3)
                {
                    c_708547cf(RemoteFileSystemState.Ready, asyncOperation);
                    break;
                }

                if (authType != FtpSslExplicitAuthType.Any)
                {
                    throw new FtpException(response);
                }

                authType = FtpSslExplicitAuthType.SSL;
            }

            // dw records that the server took AUTH SSL; c_ab09990d then tolerates a non-2 reply to
            // PBSZ.
            if (authType == FtpSslExplicitAuthType.SSL)
            {
                dw = true;
            }
            else
            {
                dw = false;
            }

            // eb.c_7f3b5988 is called with the config only after the server has accepted the AUTH
            // command.
            eb.c_7f3b5988(config);

            // The session kept in fa is later passed to dataConnection.c_7f3b5988 by c_4fc1ba04,
            // together with er.
            if (fb.ReuseSecureConnectionSession)
            {
                fa = eb.get_SecureSocket().Session;
            }

            er = config;
            // Resetting ew to Unknown makes the next c_ab09990d call send PBSZ and PROT whatever
            // protection is requested, because Unknown differs from both Private and Clear. ev
            // being true makes the transfer paths manage protection.
            ew = c_eu.Unknown;
            ev = true;
        }

        /// <summary>
        /// Locked entry point for switching the control connection to TLS/SSL. It fails early for
        /// FTP-level proxy types (site, user, open) and calls c_12c11e1d after a successful
        /// negotiation.
        /// </summary>
        private void c_533089b8(SslConfigBase config, FtpSslExplicitAuthType authType, AsyncOperation asyncOperation)
        {
            c_459dd83f();
            try
            {
                c_742f267c();

                FtpProxyType proxyType = dp.ProxyType;

                if (proxyType == FtpProxyType.FtpSite || proxyType == FtpProxyType.FtpUser || proxyType == FtpProxyType.FtpOpen)
                {
                    throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible.");
                }

                c_b06d9818(config, authType, asyncOperation);
                c_12c11e1d(asyncOperation);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                c_5f186662();
            }
        }

        /// <summary>
        /// Aborts the current transfer. The interrupt flag given to eb.c_5a40c2d0 is true only when
        /// SendTelnetInterruptSignal is set, a proxy is in use and the server type is not
        /// FileZilla. ABOR goes only to c_8156d3fe and does not pass through c_fcd1d74f, so the
        /// state is not moved to Sending, which c_708547cf would refuse while a reply is still
        /// pending.
        /// </summary>
        private void c_1117355c(AsyncOperation asyncOperation)
        {
            bool sendInterrupt = true;

            if (!fb.SendTelnetInterruptSignal)
            {
                sendInterrupt = false;
            }
            else if (dp.ProxyType == FtpProxyType.None)
            {
                sendInterrupt = false;
            }
            else
            {
                FtpServerType serverType = ez;

                if (serverType == FtpServerType.FileZilla)
                {
                    sendInterrupt = false;
                }
            }

            eb.c_5a40c2d0(sendInterrupt);
            c_8156d3fe("ABOR", asyncOperation);
        }

        /// <summary>
        /// Sends a caller-supplied command under the object's lock and leaves the state at Reading;
        /// the reply is not read here.
        /// </summary>
        private void c_ee960e24(string command, AsyncOperation asyncOperation)
        {
            c_459dd83f();
            try
            {
                c_742f267c();

                c_fcd1d74f(command, asyncOperation);

                // Commands that change the working directory (cwd followed by a space, cdup or
                // xcup, in any case) clear dm.
                if (command.StartsWith("cwd ", StringComparison.OrdinalIgnoreCase) ||
                    command.StartsWith("cdup", StringComparison.OrdinalIgnoreCase) ||
                    command.StartsWith("xcup", StringComparison.OrdinalIgnoreCase))
                {
                    dm = null;
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                c_5f186662();
            }
        }

        /// <summary>
        /// Copies a file directly between two servers: one side listens and the other connects to
        /// it. The transfer type and mode of both connections are set to the source's ei and eh,
        /// and each is sent only where the cached k or dq differs.
        /// </summary>
        private static void c_dc17b30f(string sourcePath, string targetPath, Ftp source, Ftp target, AsyncOperation asyncOperation)
        {
            bool sourcePassive = source.Passive;
            // The copy is protected only when source.ey is set and both connections have ev set.
            bool secure = source.ey && source.ev && target.ev;

            ComponentPro.IO.FileTransferType transferType = source.ei;
            if (source.k != (int)transferType)
            {
                source.c_de4f5b72(transferType, asyncOperation);
            }

            if (target.k != (int)transferType)
            {
                target.c_de4f5b72(transferType, asyncOperation);
            }

            FtpTransferMode transferMode = source.eh;
            if (source.dq != transferMode)
            {
                source.c_46685920(transferMode, asyncOperation);
            }
            if (target.dq != transferMode)
            {
                target.c_46685920(transferMode, asyncOperation);
            }

            // When protected, SSCN is turned on only on the passive (listening) side, since the
            // source gets sourcePassive and the target its opposite, and both sides get PROT P.
            // When not protected, SSCN is turned off on both sides and PROT C is sent only to a
            // side that has ev set.
            if (secure)
            {
                source.c_c7a9ab0a(sourcePassive, asyncOperation);
                target.c_c7a9ab0a(!sourcePassive, asyncOperation);
                source.c_ab09990d(secure, asyncOperation);
                target.c_ab09990d(secure, asyncOperation);
            }
            else
            {
                source.c_c7a9ab0a(false, asyncOperation);
                target.c_c7a9ab0a(false, asyncOperation);

                if (source.ev)
                {
                    source.c_ab09990d(false, asyncOperation);
                }

                if (target.ev)
                {
                    target.c_ab09990d(false, asyncOperation);
                }
            }

            FtpResponse sourceResponse, targetResponse;

            // Source listens. Its passive reply is turned into an endpoint, and the target is
            // pointed at it with the command built by c_f.c_fa7b3a41. STOR goes to the target
            // before RETR goes to the source, so the connecting side's command comes first. Only
            // the last reply, read with argument 0, is checked here, and it must be group 1 or 2.
            if (sourcePassive)
            {
                string command = source.c_3fd74d20(out IPEndPoint localEndPoint, out bool extended);
                source.c_fcd1d74f(command, asyncOperation);

                sourceResponse = source.c_1a4378d4(2, asyncOperation);

                // The listening server's reply is parsed into an endpoint built against its own
                // control address.
                EndPoint endPoint = c_f.c_f1f78eca(source.RemoteEndPoint, command, sourceResponse.RawResponse);

                target.c_fcd1d74f(c_f.c_fa7b3a41(endPoint, extended), asyncOperation);
                target.c_1a4378d4(2, asyncOperation);

                target.c_fcd1d74f("STOR " + targetPath, asyncOperation);
                targetResponse = target.c_1a4378d4(1, asyncOperation);

                source.c_fcd1d74f("RETR " + sourcePath, asyncOperation);
                sourceResponse = source.c_1a4378d4(0, asyncOperation);

                if (sourceResponse.Group != 1 && sourceResponse.Group != 2)
                {
                    throw new FtpException(sourceResponse);
                }
            }
            else
            {
                // Target listens, mirroring the branch above: the source receives the endpoint and
                // sends RETR first, and the target's STOR reply is the one checked for group 1 or
                // 2.
                string command = target.c_3fd74d20(out IPEndPoint localEndPoint, out bool extended);
                target.c_fcd1d74f(command, asyncOperation);

                targetResponse = target.c_1a4378d4(2, asyncOperation);

                EndPoint endPoint = c_f.c_f1f78eca(target.RemoteEndPoint, command, targetResponse.RawResponse);
                source.c_fcd1d74f(c_f.c_fa7b3a41(endPoint, extended), asyncOperation);
                source.c_1a4378d4(2, asyncOperation);

                source.c_fcd1d74f("RETR " + sourcePath, asyncOperation);
                sourceResponse = source.c_1a4378d4(1, asyncOperation);

                target.c_fcd1d74f("STOR " + targetPath, asyncOperation);
                targetResponse = target.c_1a4378d4(0, asyncOperation);

                if (targetResponse.Group != 1 && targetResponse.Group != 2)
                {
                    throw new FtpException(targetResponse);
                }
            }

            // abortSent means ABOR was actually sent. abortReplySkipped means the first source
            // reply after ABOR has been read and set aside. abortStartTime holds the TickCount
            // when aborting began.
            bool aborting = false;
            bool abortSent = false;
            bool abortReplySkipped = false;
            int abortStartTime = 0;

            // Polls both control connections every 10 ms until neither side holds a group 1 reply.
            // Each reply read sets that side's state to Ready.
            while (true)
            {
                if (sourceResponse.Group == 1 || abortSent && !abortReplySkipped)
                {
                    FtpResponse response = source.eb.c_19bbef13(asyncOperation);

                    if (response != null)
                    {
                        source.c_708547cf(RemoteFileSystemState.Ready, asyncOperation);

                        // The first source reply after ABOR is consumed without replacing
                        // sourceResponse, so later replies still update it and a failure reply
                        // caused by the abort is not reported.
                        if (abortSent && !abortReplySkipped)
                        {
                            abortReplySkipped = true;
                        }
                        else
                        {
                            sourceResponse = response;
                        }
                    }
                }

                if (targetResponse.Group == 1)
                {
                    FtpResponse response = target.eb.c_19bbef13(asyncOperation);

                    if (response != null)
                    {
                        target.c_708547cf(RemoteFileSystemState.Ready, asyncOperation);
                        targetResponse = response;
                    }
                }

                if (sourceResponse.Group != 1 && targetResponse.Group != 1)
                {
                    // Both sides have finished
                    break;
                }

                // Under the source's fe lock, a request seen by c_8408d488 starts aborting. ABOR
                // is sent only if c_59417c51 also returns true; otherwise the loop just waits for
                // both sides to finish.
                if (!aborting)
                {
                    lock (source.fe)
                    {
                        if (source.c_8408d488(asyncOperation))
                        {
                            if (source.c_59417c51())
                            {
                                source.c_1117355c(asyncOperation);
                                abortSent = true;
                            }

                            aborting = true;
                            abortStartTime = Environment.TickCount;
                        }
                    }
                }
                else if (Environment.TickCount - abortStartTime > source.dn)
                {
                    throw new FtpException("Abort timeout exceeded.", FtpExceptionStatus.OperationAborted);
                }

                Thread.Sleep(10);
            }

            // The target must end with group 2. The source may end otherwise only when its reply
            // was the one set aside after ABOR.
            if (targetResponse.Group != 2)
            {
                throw new FtpException(targetResponse);
            }

            if (sourceResponse.Group != 2 && !abortReplySkipped)
            {
                throw new FtpException(sourceResponse);
            }
        }

        /// <summary>
        /// Sets a remote file's modification time. MFMT is used when both fd and ek include Mfmt.
        /// Otherwise MDTM is used: a query first, whose reply goes to c_f.c_8f4664c3, then MDTM
        /// with the time and the path. That form must get a group 2 reply or the operation is
        /// reported as not supported.
        /// </summary>
        internal void c_30e7426e(string path, DateTime time, AsyncOperation asyncOperation)
        {
            c_459dd83f();
            try
            {
                c_742f267c();

                // Drops the fraction of a second but keeps Kind; for example 12:00:00.750 becomes
                // 12:00:00, so the later subtraction from the MLST time is not skewed by
                // sub-second ticks.
                time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Kind);
                string format = "yyyyMMddHHmmss";

                if ((fd & ek & FtpFeatures.Mfmt) != 0)
                {
                    // MFMT is sent in UTC, while the MDTM form below formats time without any
                    // conversion.
                    c_fcd1d74f("MFMT " + time.ToUniversalTime().ToString(format) + " " + path, asyncOperation);
                    c_1a4378d4(2, asyncOperation);
                }
                else
                {
                    c_fcd1d74f("MDTM " + path, asyncOperation);
                    FtpResponse response = c_1a4378d4(2, asyncOperation);

                    c_f.c_8f4664c3(response.RawResponse);

                    c_fcd1d74f("MDTM " + time.ToString(format) + " " + path, asyncOperation); // Set modification time
                    response = c_1a4378d4(0, asyncOperation);

                    if (response.Group != 2)
                    {
                        throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);
                    }

                    // When MLST is usable and ForceMdtm is off, the stored time is read back. If
                    // the time that c_9c6546e4 extracts differs by more than one minute, the
                    // difference is added and MDTM is sent again. For example, sending 12:00:00
                    // and reading back 10:00:00 gives +2 hours, so 14:00:00 is sent. A gap within
                    // one minute either way is left alone.
                    if (get_UseMlst() && !fb.ForceMdtm)
                    {
                        c_fcd1d74f("MLST " + c_527555cf(path), asyncOperation);         // Verify modification time
                        response = c_1a4378d4(2, asyncOperation);

                        DateTime serverTime = c_9c6546e4(response);
                        TimeSpan difference = time - serverTime;

                        if (Math.Abs(difference.TotalMinutes) > 1)
                        {
                            time += difference;

                            c_fcd1d74f("MDTM " + time.ToString(format) + " " + path, asyncOperation);   // Compensate for system time difference
                            response = c_1a4378d4(0, asyncOperation);

                            if (response.Group != 2)
                            {
                                throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);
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
                c_5f186662();
            }
        }

        /// <summary>
        /// The single gate for state changes. Setting the current state again does nothing and
        /// raises no event. From Disposed every change throws. From Disconnected only Connecting
        /// and Disposed are allowed. From any other state, Connecting is refused and Sending is
        /// allowed only from Ready or Processing; OnStateChanged is raised after ad is assigned.
        /// </summary>
        private void c_708547cf(RemoteFileSystemState state, AsyncOperation asyncOperation)
        {
            if (ad == state)
            {
                return;
            }

            RemoteFileSystemState previous = ad;

            switch (previous)
            {
                default:
                    switch (state)
                    {
                        case RemoteFileSystemState.Connecting:
                            throw new InvalidOperationException("Already connected to the server.");
                        case RemoteFileSystemState.Sending:
                            if (previous != RemoteFileSystemState.Ready && previous != RemoteFileSystemState.Processing)
                            {
                                throw new InvalidOperationException("Cannot send command to the server because the response for previous one was not received.");
                            }
                            break;
                    }

                    ad = state;

                    OnStateChanged(new RemoteFileSystemStateChangedEventArgs(previous, state, asyncOperation));
                    break;
                case RemoteFileSystemState.Disposed:
                    throw new ObjectDisposedException("Ftp");
                case RemoteFileSystemState.Disconnected:
                    switch (state)
                    {
                        case RemoteFileSystemState.Connecting:
                        case RemoteFileSystemState.Disposed:
                            ad = state;

                            OnStateChanged(new RemoteFileSystemStateChangedEventArgs(previous, state, asyncOperation));
                            break;
                        default:
                            throw new InvalidOperationException("Not connected to the server.");
                    }

                    break;
            }
        }

        /// <summary>
        /// Zlib falls back to Stream unless fd and ek both include Mode_Z, and Block falls back
        /// unless the server type is MsFtp7. If the resulting mode is already in dq, nothing is
        /// sent; for example, asking for Zlib without Mode_Z while dq is Stream returns at once.
        /// </summary>
        private void c_46685920(FtpTransferMode mode, AsyncOperation asyncOperation)
        {
            switch (mode)
            {
                case FtpTransferMode.Zlib:
                    if ((fd & ek & FtpFeatures.Mode_Z) == 0)
                    {
                        mode = FtpTransferMode.Stream;
                    }
                    break;
                case FtpTransferMode.Block:
                    if (ez != FtpServerType.MsFtp7)
                    {
                        mode = FtpTransferMode.Stream;
                    }
                    break;
            }

            if (dq == mode)
            {
                return;
            }

            char modeCode;
            switch (mode)
            {
                case FtpTransferMode.Stream:
                    modeCode = 'S';
                    break;
                case FtpTransferMode.Zlib:
                    modeCode = 'Z';
                    break;
                case FtpTransferMode.Block:
                    modeCode = 'B';
                    break;

                default:
                    throw new ArgumentOutOfRangeException("transferMode", mode, "Argument is out of range of valid values.");
            }

            c_fcd1d74f("MODE " + modeCode, asyncOperation);
            FtpResponse response = c_1a4378d4(0, asyncOperation);

            // dq changes only on a group 2 reply, so a rejected MODE leaves the cache as it was
            // and the mode is requested again before the next transfer.
            if (response.Group == 2)
            {
                dq = mode;
            }
        }

        /// <summary>
        /// Stores the transfer state in fg under the fe lock, the same lock c_dc17b30f holds while
        /// checking for an abort. The unlocked early return only skips a write that would change
        /// nothing.
        /// </summary>
        private void c_f85be4d3(TransferState state)
        {
            if (fg == state)
            {
                return;
            }

            lock (fe)
            {
                fg = state;
            }
        }

        private void c_de4f5b72(ComponentPro.IO.FileTransferType transferType, AsyncOperation asyncOperation)
        {
            char typeCode;

            switch (transferType)
            {
                case ComponentPro.IO.FileTransferType.Binary:
                    typeCode = 'I';
                    break;
                case ComponentPro.IO.FileTransferType.Text:
                    typeCode = 'A';
                    break;
                default:
                    throw new ArgumentOutOfRangeException("transferType", transferType, "Argument is out of range of valid values.");

            }

            c_fcd1d74f("TYPE " + typeCode, asyncOperation);
            c_1a4378d4(2, asyncOperation);
            k = (int)transferType;
        }

        /// <summary>
        /// Tears down a connection for the given reason. Both eb and ed are checked for null first.
        /// The transfer state is cleared, and the state is moved to Disconnected and c_97690b88
        /// called only when the object is not already disposed, because c_708547cf throws for any
        /// change from Disposed.
        /// </summary>
        private void c_45c6cb29(c_j reason, AsyncOperation asyncOperation)
        {
            eb?.c_ab5a39e1();
            ed?.c_45c6cb29(reason);

            c_f85be4d3(TransferState.None);
            if (ad != RemoteFileSystemState.Disposed)
            {
                c_708547cf(RemoteFileSystemState.Disconnected, asyncOperation);
                c_97690b88();
            }
        }

        /// <summary>
        /// Sends SITE with the given parameters through c_4d4a92be and returns the raw reply text.
        /// </summary>
        private string c_e4894d3c(string parameters, AsyncOperation asyncOperation)
        {
            return c_4d4a92be("SITE " + parameters, asyncOperation).RawResponse;
        }

        /// <summary>
        /// Asks for a passive endpoint and decides which address to connect to.
        /// </summary>
        private System.Net.IPEndPoint c_2db73630(AsyncOperation asyncOperation)
        {
            string command = c_3fd74d20(out System.Net.IPEndPoint serverEndPoint, out bool extended);

            c_fcd1d74f(command, asyncOperation);

            FtpResponse response = c_1a4378d4(2, asyncOperation);

            // For the EdiPubnet server type, if eb.c_75b0d120 reports true within the given wait,
            // one more reply is read. ad is assigned directly, which skips the checks and the
            // event of c_708547cf, so that the second read is accepted.
            if (ez == FtpServerType.EdiPubnet && eb.c_75b0d120(500000))
            {
                ad = RemoteFileSystemState.Reading;
                c_1a4378d4(2, asyncOperation);
            }

            bool overrideAddress = fb.get_OverridePassiveModeIpAddress();
            System.Net.IPEndPoint endPoint = c_f.c_f1f78eca(serverEndPoint, command, response.RawResponse);

            // With no control endpoint (serverEndPoint is null) and the override set, a direct,
            // SOCKS or HTTP CONNECT route replaces the address with IPAddress.None and keeps the
            // port; the trace message says the server name is used instead.
            if (serverEndPoint == null)
            {
                if (overrideAddress)
                {
                    FtpProxyType proxyType = dp.ProxyType;

                    if (proxyType == FtpProxyType.None || proxyType == FtpProxyType.Socks4 ||
                        proxyType == FtpProxyType.Socks4a || proxyType == FtpProxyType.Socks5 ||
                        proxyType == FtpProxyType.HttpConnect)
                    {
                        c_aaa2aaab(TraceEventType.Information, 0, "Server name '{0}' is used instead of received address {1}.", ServerName, endPoint.Address);
                        endPoint = new IPEndPoint(IPAddress.None, endPoint.Port);
                    }
                }
                return endPoint;
            }

            // Only IPv4 control connections go on to the address checks below; any other family
            // returns the parsed endpoint unchanged.
            if (serverEndPoint.AddressFamily != AddressFamily.InterNetwork)
                return endPoint;

            if (c_q.c_253312d6(endPoint.Address.GetAddressBytes(), IPAddress.Any.GetAddressBytes()))
            {
                return new IPEndPoint(IPAddress.None, endPoint.Port);
            }

            // Unless the workaround is disabled, the control address replaces the received one
            // when c_844b58fa is false for the control address and true for the received address.
            if (!overrideAddress && !fb.get_DisableInvalidPassiveModeAddressWorkaround())
            {
                overrideAddress = !c_844b58fa(serverEndPoint.Address) && c_844b58fa(endPoint.Address);
            }

            if (overrideAddress)
            {
                if (!ReferenceEquals(serverEndPoint.Address, endPoint.Address))
                {
                    c_aaa2aaab(TraceEventType.Information, 0, "Using server address {0} instead of received address {1}.", serverEndPoint.Address, endPoint.Address);
                }

                return new IPEndPoint(serverEndPoint.Address, endPoint.Port);
            }

            return endPoint;
        }

        /// <summary>
        /// Prepares and starts one data transfer. It aligns the protection level (PROT follows ey
        /// when ev is set), turns SSCN off, sets TYPE (text for ascii, otherwise ei) and MODE (eh),
        /// then opens or reuses the data connection and sends the command.
        /// dataConnection.c_f7b3d14f, given dq, en and ew, decides whether an existing connection
        /// is reused.
        /// </summary>
        private void c_4fc1ba04(string command, bool ascii, c_h dataConnection, long offset, TransferState transferState, AsyncOperation asyncOperation)
        {
            c_aaa2aaab(TraceEventType.Verbose, 0, "Data transfer begins.");

            if (ev)
            {
                c_ab09990d(ey, asyncOperation);

            }

            c_c7a9ab0a(false, asyncOperation);

            ComponentPro.IO.FileTransferType transferType;

            if (ascii)
            {
                transferType = ComponentPro.IO.FileTransferType.Text;
            }
            else
            {
                transferType = ei;
            }

            if ((int)transferType != k)
            {
                c_de4f5b72(transferType, asyncOperation);
            }

            if (eh != dq)
            {
                c_46685920(eh, asyncOperation);
            }

            bool reuseConnection = dataConnection.c_f7b3d14f(dq, en, ew);

            try
            {
                FtpResponse response;

                if (!reuseConnection)
                {
                    bool isXfb = ez == FtpServerType.Xfb;
                    // Connecting later, after the transfer command has been sent, is never used
                    // for the Xfb server type.
                    bool connectLater = fb.get_ConnectPassiveLater() && !isXfb;

                    bool passiveConfigured;
                    bool passive = passiveConfigured = es;
                    // Active mode is replaced by passive when the proxy allows passive only or
                    // when dataConnection.c_88d2c63c returns true for the control socket.
                    if (!passiveConfigured)
                    {
                        if (dp.get_PassiveOnly() || dataConnection.c_88d2c63c(eb.get_ControlSocket()))
                        {
                            c_aaa2aaab(TraceEventType.Information, 0, "Active mode is not supported by the transport layer, using passive mode instead.");
                            passive = true;
                        }
                    }

                    if (passive)
                    {
                        // PRET is sent first only when both fd and ek include Pret. After the
                        // endpoint is obtained, c_420b6760 is called with the offset before the
                        // transfer command itself.
                        if ((fd & ek & FtpFeatures.Pret) != 0)
                        {
                            c_5abcc181(command, asyncOperation);
                        }

                        IPEndPoint endPoint = c_2db73630(asyncOperation);
                        c_420b6760(command, offset, asyncOperation);

                        if (!connectLater)
                        {
                            dataConnection.c_9fc6f4b6(endPoint);
                        }
                        c_f85be4d3(transferState);

                        // For Xfb in passive mode with PROT P, TLS on the data connection is set
                        // up before the command is sent. For every other private case it is set up
                        // after the connection exists, further below.
                        if (ew == c_eu.Private && isXfb)
                        {
                            dataConnection.c_7f3b5988(er, fa, transferState, fb.get_PauseBeforeUploadClose());
                        }

                        c_fcd1d74f(command, asyncOperation);

                        if (connectLater)
                        {
                            dataConnection.c_9fc6f4b6(endPoint);
                        }

                        response = c_1a4378d4(0, asyncOperation);

                        if (response.Group != 1 && response.Group != 2)
                        {
                            throw new FtpException(response);
                        }
                    }
                    else
                    {
                        // Active mode: the data connection supplies a local endpoint, which
                        // c_48421a00 announces before the transfer command is sent. A timeout
                        // while waiting for the reply is rethrown with a hint that the server
                        // likely could not connect back.
                        EndPoint endPoint = dataConnection.c_a4ec4bc8(eb.get_ControlSocket());
                        c_48421a00(endPoint, asyncOperation);

                        c_420b6760(command, offset, asyncOperation);

                        c_fcd1d74f(command, asyncOperation);
                        try
                        {
                            response = c_1a4378d4(0, asyncOperation);
                        }
                        catch (FtpException ex)
                        {
                            if (ex.Status == FtpExceptionStatus.Timeout)
                            {
                                throw new FtpException("Timeout exceeded while waiting for server response. The server was probably unable to establish the active mode data connection.", ex, ex.Status);
                            }
                            else
                            {
                                throw new FtpException(ex);
                            }
                        }

                        if (response.Group != 1 && response.Group != 2)
                        {
                            throw new FtpException(response);
                        }

                        c_287f89e2();

                        IAsyncResult acceptResult = dataConnection.c_60586fb5();

                        // Waits for the server to connect. While the last reply was group 1 and
                        // more reply data is ready, the next reply is read; anything but group 2
                        // cancels the pending accept and throws. c_4d77c52 runs on every 1 ms
                        // pass.
                        while (!acceptResult.IsCompleted)
                        {
                            if (response.Group == 1 && eb.c_75b0d120(1))
                            {
                                response = c_1a4378d4(0, asyncOperation);

                                if (response.Group != 2)
                                {
                                    dataConnection.c_387bac88(acceptResult, true);
                                    throw new FtpException(response);
                                }
                            }

                            c_4d77c52();
                            Thread.Sleep(1);
                        }

                        dataConnection.c_387bac88(acceptResult, false);
                        c_f85be4d3(transferState);
                    }

                    // With PROT P, a TLS failure on the data connection waits up to the given time
                    // for a control reply. A group 4 or 5 reply is thrown as an FtpException;
                    // otherwise the failure is reported as ConnectionClosed.
                    if (ew == c_eu.Private && !(isXfb && passive))
                    {
                        try
                        {
                            dataConnection.c_7f3b5988(er, fa, transferState, fb.get_PauseBeforeUploadClose());
                        }
                        catch (TlsException ex)
                        {
                            if (eb.c_75b0d120(1000))
                            {
                                response = c_1a4378d4(0, asyncOperation);
                                if (response.Group == 4 || response.Group == 5)
                                {
                                    throw new FtpException(response);
                                }
                            }

                            throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
                        }
                    }
                }
                else
                {
                    c_420b6760(command, offset, asyncOperation);

                    c_f85be4d3(transferState);

                    c_fcd1d74f(command, asyncOperation);
                    response = c_1a4378d4(0, asyncOperation);

                    if (response.Group != 1 && response.Group != 2)
                    {
                        throw new FtpException(response);
                    }
                }

                // n and o are the same values c_2f121b82 compares with df, so the keep-alive
                // interval restarts from the start of the transfer.
                n = 0;
                o = Environment.TickCount;

                dataConnection.c_fe458bbc(response);
            }
            catch (Exception ex)
            {
                c_aaa2aaab(TraceEventType.Verbose, 0, "Error while starting data transfer: {0}", ex);
                c_f85be4d3(TransferState.None);
                dataConnection.c_45c6cb29(c_j.g);
                throw;
            }
        }

        /// <summary>
        /// Changes the data protection level only when it differs from ew, sending PBSZ 0 and then
        /// PROT P or PROT C. A non-2 reply to PBSZ is tolerated after AUTH SSL or under implicit
        /// security; a non-2 reply to PROT is tolerated only under implicit security. In both
        /// tolerated cases ew is still updated.
        /// </summary>
        private void c_ab09990d(bool protect, AsyncOperation asyncOperation)
        {
            c_eu level = protect ? c_eu.Private : c_eu.Clear;

            if (level != ew)
            {
                c_fcd1d74f("PBSZ 0", asyncOperation);
                FtpResponse response = c_1a4378d4(0, asyncOperation);

                if (!dw && ec != SslSecurityMode.Implicit && response.Group != 2)
                {
                    throw new FtpException(response);
                }

                if (protect)
                {
                    c_fcd1d74f("PROT P", asyncOperation);
                }
                else
                {
                    c_fcd1d74f("PROT C", asyncOperation);
                }

                response = c_1a4378d4(0, asyncOperation);

                if (ec != SslSecurityMode.Implicit && response.Group != 2)
                {
                    throw new FtpException(response);
                }

                ew = level;
            }
        }

        /// <summary>
        /// Turns SSCN on or off only when the request differs from the cached fc. The check for
        /// Sscn in both SupportedFeatures and EnabledFeatures comes before sending, so even turning
        /// it off throws without that feature. fc changes only after c_1a4378d4 returns.
        /// </summary>
        private void c_c7a9ab0a(bool enable, AsyncOperation asyncOperation)
        {
            if (enable == fc)
            {
                return;
            }

            if ((SupportedFeatures & EnabledFeatures & FtpFeatures.Sscn) == 0)
            {
                throw new FtpException("One or both servers do not support secure server-to-server transfers.", FtpExceptionStatus.OperationFailed);
            }

            if (enable)
            {
                c_fcd1d74f("SSCN ON", asyncOperation);
            }
            else
            {
                c_fcd1d74f("SSCN OFF", asyncOperation);
            }

            c_1a4378d4(2, asyncOperation);
            fc = enable;
        }

        /// <summary>
        /// Rewrites a reply line in place when eu is set and returns true; otherwise the line is
        /// left unchanged and false is returned. A line needs at least five characters, a '-' or
        /// space after the three-digit code, and must not have " Entering Passive Mode" starting
        /// right after the code.
        /// </summary>
        internal bool c_5c744700(ref string line)
        {
            if (eu == null)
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

            if (line.IndexOf(" Entering Passive Mode", StringComparison.Ordinal) == 3)
            {
                return false;
            }

            string text = line.Substring(4);

            // Pads the text after the code to a multiple of four; for example a 10-character text
            // gives (10 + 3) / 4 * 4 = 12, so two '=' characters are appended before Base64
            // decoding.
            text = text.PadRight((text.Length + 3) / 4 * 4, '=');

            byte[] data = Convert.FromBase64String(text);

            // The decoded bytes are transformed in place, turned into text with the encoding from
            // c_f9a7040b, stripped of trailing NUL characters and joined to the original
            // four-character prefix.
            eu.TransformBlock(data, 0, data.Length, data, 0);

            text = c_f9a7040b().GetString(data, 0, data.Length);

            line = line.Substring(0, 4) + text.TrimEnd('\0');
            return true;
        }

        /// <summary>
        /// Releases the object after a locked operation. When du is null and eq is false while
        /// still connected, the release is treated as unbalanced: it is traced and throws.
        /// Otherwise eq is cleared. When du is set, nothing is changed.
        /// </summary>
        private void c_5f186662()
        {
            lock (fe)
            {
                if (du == null)
                {
                    if (!eq && ad != RemoteFileSystemState.Disconnected && ad != RemoteFileSystemState.Disposed)
                    {
                        c_aaa2aaab(TraceEventType.Error, 0, "Ftp object is not locked.");
                        throw new InvalidOperationException("Ftp object is not locked.");
                    }

                    eq = false;
                }
            }
        }

        /// <summary>
        /// Passing null display text makes the command itself the text given to c_8156d3fe.
        /// </summary>
        private void c_fcd1d74f(string command, AsyncOperation asyncOperation)
        {
            c_fcd1d74f(command, null, asyncOperation);
        }

        /// <summary>
        /// Sends one command and leaves the state at Reading, so a reply must be read before the
        /// next send.
        /// </summary>
        private void c_fcd1d74f(string command, string displayCommand, AsyncOperation asyncOperation)
        {
            if (ad == RemoteFileSystemState.Disposed)
            {
                throw new ObjectDisposedException("Ftp");
            }

            // Line breaks are refused because c_1a13e1b9 appends CRLF; an embedded break would
            // split the text into two command lines on the wire.
            if (command != null && (command.IndexOf('\r') >= 0 || command.IndexOf('\n') >= 0))
            {
                throw new ArgumentException("The command must not contain line breaks.", "command");
            }

            // While eo has a value, replies from eb.c_19bbef13 are polled, with c_4d77c52 between
            // attempts, until one arrives. That reply is discarded and eo cleared before the new
            // command is sent.
            if (eo.HasValue)
            {
                c_287f89e2();
                while (eb.c_19bbef13(asyncOperation) == null)
                {
                    c_4d77c52();
                }

                eo = null;
            }

            try
            {
                // The move to Sending comes first, so a command sent while a reply is still
                // pending fails in c_708547cf before anything is written. The display text may
                // differ from what is actually sent.
                c_708547cf(RemoteFileSystemState.Sending, asyncOperation);
                c_287f89e2();
                c_1a13e1b9(command, asyncOperation);

                if (displayCommand != null)
                {
                    c_8156d3fe(displayCommand, asyncOperation);
                }
                else
                {
                    c_8156d3fe(command, asyncOperation);
                }

                c_708547cf(RemoteFileSystemState.Reading, asyncOperation);
            }
            catch (FtpException ex)
            {
                if (ex.Status == FtpExceptionStatus.ConnectionClosed)
                {
                    c_45c6cb29(c_j.b, asyncOperation);
                }

                c_4dc2070e(asyncOperation);
                throw;
            }
            catch (SocketException ex)
            {
                // Socket errors tear the session down with c_j.c and surface as FtpException with
                // status SendFailure.
                c_45c6cb29(c_j.c, asyncOperation);
                throw new FtpException(ex, FtpExceptionStatus.SendFailure);
            }
        }

        /// <summary>
        /// When fi is set, the command is first passed through c_51611138 with the encoding and fi.
        /// The result plus CRLF is encoded with c_f9a7040b and handed to eb.c_759a07c9.
        /// </summary>
        private void c_1a13e1b9(string command, AsyncOperation asyncOperation)
        {
            string text;
            if (fi != null)
            {
                text = c_51611138(command, c_f9a7040b(), fi);
            }
            else
            {
                text = command;
            }

            byte[] data = c_f9a7040b().GetBytes(text + "\r\n");
            eb.c_759a07c9(data, asyncOperation);
        }

        internal FtpProxy get_ActiveProxy()
        {
            return dp;
        }

        internal bool get_IsReady()
        {
            return ad == RemoteFileSystemState.Ready;
        }

        internal int get_ServerVersion()
        {
            return p;
        }

        /// <summary>
        /// MLST is used when both fd and ek include Mlst, except for the Gene6 server type with p
        /// below 302; for example, Gene6 with p = 301 gives false, and with p = 302 gives true.
        /// </summary>
        private bool get_UseMlst()
        {
            return (ez != FtpServerType.Gene6 || ez == FtpServerType.Gene6 && p >= 302) &&
                (fd & ek & FtpFeatures.Mlst) != 0;
        }

        /// <summary>
        /// A field holder whose field types suit a multi-part download: a result, error and
        /// completion handlers, a ManualResetEvent and an array of c_b parts. Only fl starts at a
        /// non-default value, -1.
        /// </summary>
        private sealed class c_a
        {
            public bool a;
            public int fj;
            public ManualResetEvent fk;
            public long b;
            public bool fm;
            public MultiPartDownloadResult fn;
            public string fo;
            public Ftp fp;
            public ProgressFileItem fq;
            public long c;
            public int fr;
            public long d;
            public MultiPartDownloadErrorEventHandler fs;
            public MultiPartDownloadCompletedEventHandler ft;
            public c_b[] fu;
            public long fl = -1;
        }

        private sealed partial class c_b
        {
            internal long a;
            internal long b;
            private readonly c_a fv;
            private Ftp fw;
            private int fx;
            private string fy;
            internal Exception fz;
            private long c;
            internal Stream ga;

            /// <summary>
            /// Each part keeps a reference to the shared c_a context, which stays fixed after
            /// construction, together with its own index and remote path; all other fields start at
            /// their defaults.
            /// </summary>
            public c_b(c_a context, int partIndex, string remotePath)
            {
                fv = context;
                fx = partIndex;
                fy = remotePath;
            }
        }
    }
}
