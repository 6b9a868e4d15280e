/*
 * Drives the FTP control channel and prepares data transfers. Commands go out through
 * SendControlCommand, which may encrypt the argument, stamps c_VNF for timeout tracking, writes
 * the line through c_C1H and moves the state to Reading. Replies come back through the
 * ReadControlResponse overloads, which poll c_C1H, drop keep-alive NOOP replies and set the state
 * from the reply group. SetupDataTransferChannel orders the preparatory commands (PBSZ/PROT, TYPE,
 * MODE, PRET, PASV/EPSV or PORT, REST) ahead of the transfer command, and AbortTransfer winds a
 * transfer down with ABOR and the replies that follow. The methods share the state c_VQB, the
 * last-command tick c_VNF, the timeouts c_O2B and c_EOF, the NOOP bookkeeping c_M6K/c_K6K, and the
 * lock c_AQB used by the reset and the timeout check.
 */
namespace ComponentPro.Net {
    using ComponentPro.Diagnostics;
    using ComponentPro.IO;
    using ComponentPro.Net;
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;

    public partial class Ftp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable {

        // Methods
        private void InitializeProperties() {
            // Resets each per-connection field to its default under c_AQB, the same lock
            // CheckControlCommandTimeout takes, so a timeout check on another thread waits until
            // the whole reset is done.
            lock (c_AQB) {
                c_C1H = null;
                c_DNF = false;
                c_VNF = 0;
                c_RNF = false;
                c_K1E = false;
                c_QDC = null;
                c_C6K = false;
                c_D6K = null;
                c_U5K.c_V5K = FtpFeatures.c_U3.A;
                // c_E6K holds the int value of the last TYPE the server accepted;
                // SetupDataTransferChannel sends TYPE whenever the requested type differs from it,
                // so this reset makes the next transfer send TYPE again.
                c_E6K = -1;
                // c_F6K records the MODE last accepted; starting at Stream means SetTransferMode
                // sends nothing while Stream is requested.
                c_F6K = FtpTransferMode.Stream;
                c_G6K = false;
                c_Y5K = null;
                c_H6K = null;
                c_J6K = null;
                // c_K6K is the tick from which the NOOP keep-alive interval is measured and c_M6K
                // counts NOOP replies still owed; zeroing both drops any pending keep-alive
                // bookkeeping.
                c_K6K = 0;
                c_M6K = 0;
                c_L6K = FtpServerType.GenericFtp;
                c_S2K = new c_D4(this);
                c_N6K = c_NJ.C;
                c_O6K = c_NJ.C;
                c_P6K = c_NJ.C;
                // PRET is tried again in each new session; TrySendPret clears this flag after a
                // 5xx reply.
                c_Q6K = true;
                // While c_R6K has a value, SendControlCommand first reads and drops one
                // outstanding reply, then clears it.
                c_R6K = null;
                c_S6K = null;
                c_R9B = null;
                c_X0E = 0;
                c_U3B = null;
                c_DOF = false;
                // c_T6K tracks the protection level last set with PBSZ/PROT; c_LJ.C is neither of
                // the two levels SetProtectionLevel picks from, so its next call sends the
                // commands.
                c_T6K = c_LJ.C;

                // ssl
                c_HCD = null;
                c_U6K = false;
                c_UTE = null;
                c_Z6H = FtpSecurityMode.None;
                // Clearing c_Y0E and c_Z0E turns off the reply decoding in ProcessEpsvAll and the
                // argument encoding in SendCommand.
                c_Y0E = null;
                c_Z0E = null;

                c_X2K = null;
                c_O2K = false;
            }
        }

        /// <summary>
        /// Returns the start of the current timeout window. The tick is refreshed only while
        /// base.c_NWK(c_BMB) is false; while it is true the earlier start is kept, so
        /// CheckControlCommandTimeout measures the abort timeout from that fixed point.
        /// </summary>
        internal int NotifyControlCommandSent() {
            if (!base.c_NWK(c_BMB)) {
                c_VNF = Environment.TickCount;
            }
            return c_VNF;
        }

        internal void CheckControlCommandTimeout() {
            int startTicks;

            lock (c_AQB) {
                // check start of control command timeout
                startTicks = Environment.TickCount - c_VNF;
                // A c_O2B of zero or less turns the general timeout off.
                if (c_O2B > 0 && startTicks > c_O2B) {
                    c_Q4B(TraceEventType.Information, c_OJ.A, "Timeout exceeded.");
                    throw new FtpException("Timeout exceeded.", FtpExceptionStatus.Timeout);
                }

                // check for abortion timeout while aborting.
                if (base.c_NWK(c_BMB) && c_EOF > 0 && startTicks > c_EOF) {
                    // The second limit applies only while base.c_NWK(c_BMB) holds and c_EOF is
                    // positive; it raises FileSystemOperationCancelledException with no file
                    // attached instead of an FtpException.
                    c_Q4B(TraceEventType.Information, c_OJ.A, "Abort timeout exceeded.");
                    throw new FileSystemOperationCancelledException("Abort timeout exceeded.", (AbstractFileInfo)null);
                }
            }
        }

        /// <summary>
        /// Logs the exception at Error level. If the object was disposed mid-operation, anything
        /// other than ObjectDisposedException is replaced by an OperationFailed FtpException that
        /// is thrown right here; otherwise the same exception is returned for the caller to throw.
        /// </summary>
        internal override Exception c_XVE(Exception e) {
            c_Q4B(TraceEventType.Error, c_OJ.A, e.ToString());

            if (c_VQB == RemoteFileSystemState.Disposed && !(e is ObjectDisposedException)) {
                throw new FtpException("Ftp object was disposed while an operation was in progress.", e, FtpExceptionStatus.OperationFailed);
            }
            return e;
        }

        /// <summary>
        /// Encrypts only the argument of a command line. The text after the first space is encoded,
        /// zero-padded to a multiple of OutputBlockSize, transformed in place and Base64-encoded
        /// with trailing '=' removed, while the verb and the space stay readable. A line with no
        /// space, or with nothing after it, is returned unchanged.
        /// </summary>
        private string Apply(string line, Encoding encoding, ICryptoTransform crypto) {
            int commandEnd = line.IndexOf(' ');
            if (commandEnd < 0) return line;

            string command = line.Substring(commandEnd + 1);
            if (command.Length == 0) return line;

            int blockSize = crypto.OutputBlockSize;
            byte[] bytes = encoding.GetBytes(command);
            // Example: with a block size of 16, a 20-byte argument gets a 32-byte buffer (16 * (20
            // / 16 + 1)) whose last 12 bytes are zero; a 32-byte argument is used as is.
            if (bytes.Length % blockSize != 0) {
                byte[] ciphertext = new byte[blockSize * (bytes.Length / blockSize + 1)];
                bytes.CopyTo(ciphertext, 0);
                bytes = ciphertext;
            }
            crypto.TransformBlock(bytes, 0, bytes.Length, bytes, 0);
            // The '=' padding is stripped here; ProcessEpsvAll puts it back with PadRight before
            // it decodes a reply.
            return line.Substring(0, commandEnd + 1) + Convert.ToBase64String(bytes).TrimEnd('=');
        }

        /// <summary>
        /// Turns the possibly encrypted line into bytes with the Encoding from c_MQB(), appends
        /// CRLF and writes the result through c_C1H.c_CYB.
        /// </summary>
        private void SendCommand(string command, AsyncOperation operation) {
            string encryptedCommand;
            // When c_Z0E is set, the argument goes through Apply; CRLF is added afterwards, so the
            // line terminator is never encrypted.
            if (c_Z0E != null) {
                encryptedCommand = Apply(command, c_MQB(), c_Z0E);
            } else {
                encryptedCommand = command;
            }

            byte[] bytes = c_MQB().GetBytes(encryptedCommand + "\r\n");
            c_C1H.c_CYB(bytes, operation);
        }

        /// <summary>
        /// Uses the command itself as the text passed to c_VPF.
        /// </summary>
        internal void SendControlCommand(string command, AsyncOperation operation) {
            SendControlCommand(command, null, operation);
        }

        /// <summary>
        /// When logCommand is given, c_VPF receives it in place of the command actually sent.
        /// </summary>
        private void SendControlCommand(string command, string logCommand, AsyncOperation operation) {
            // check whether the control channel is running.
            if (c_VQB == RemoteFileSystemState.Disposed) {
                throw new ObjectDisposedException(c_LZ);
            }

            // A reply still outstanding from earlier is drained first, so it is not mistaken for
            // the new command's reply. c_FYB returns null until a full reply is there, and each
            // empty poll runs the timeout check on a freshly started window.
            if (c_R6K.HasValue) {
                NotifyControlCommandSent();

                while (true) {
                    FtpResponse r = c_C1H.c_FYB(operation);
                    if (r != null) break;
                    CheckControlCommandTimeout();
                }
                c_R6K = null;
            }

            try {
                // The state is Sending while the line is written and Reading afterwards. The
                // blocking ReadControlResponse accepts only Reading, so a reply can be read only
                // after a command has gone through here.
                c_ONF(RemoteFileSystemState.Sending, operation);

                // timestamp must be updated, so that the timeout handling works properly.
                NotifyControlCommandSent();
                SendCommand(command, operation);

                if (logCommand != null) {
                    // c_VPF is reached only after the bytes have been written without an
                    // exception.
                    c_VPF(logCommand, operation);
                } else {
                    c_VPF(command, operation);
                }

                c_ONF(RemoteFileSystemState.Reading, operation);
            } catch (FtpException e) {
                // connection was closed by server or network error occurred.
                if (e.Status == FtpExceptionStatus.ConnectionClosed) {
                    // Only a ConnectionClosed status triggers c_GWB(c_A3.B); other FtpException
                    // statuses skip it.
                    c_GWB(c_A3.B, operation);
                }

                // flush out the remaining data, if any transfer is abruptly aborted.
                FlushUpload(operation);

                // The bare throw rethrows the original FtpException after the flush attempt and
                // keeps its stack trace.
                throw;
            } catch (SocketException e) {
                // Socket errors are passed to c_GWB(c_A3.C) and wrapped as SendFailure, so they
                // reach callers as FtpException.
                c_GWB(c_A3.C, operation);
                throw new FtpException(e, FtpExceptionStatus.SendFailure);
            }
        }

        /// <summary>
        /// Treats a reply as the answer to a keep-alive NOOP only while NOOPs are owed (c_M6K &gt;
        /// 0) and c_A7K, the NOOP interval used by the peek read, is positive. Codes 211–213, a 200
        /// whose text starts with one of the listed phrases, and a 451 about another pending
        /// command all match, and each match uses up one owed NOOP.
        /// </summary>
        private bool IsNoopCommandResponse(FtpResponse response) {
            if (c_M6K > 0 && c_A7K > 0) {
                // Example: with c_M6K = 2, "200 NOOP ok" returns true and leaves c_M6K at 1, while
                // "200 Type set to I" matches no prefix and is passed on as a real reply.
                if (response.Code >= 211 && response.Code <= 213
                    || (response.Code == 200
                        && (response.Description.StartsWith("OK", StringComparison.Ordinal)
                            || response.Description.StartsWith("NOOP", StringComparison.Ordinal)
                            || response.Description.StartsWith("Command NOOP succeed", StringComparison.Ordinal)
                            || response.Description.StartsWith("No-operation ", StringComparison.Ordinal)
                            || response.Description.StartsWith("No operation ", StringComparison.Ordinal)
                            || response.Description.StartsWith("Ok. Parameter was ", StringComparison.Ordinal)
                            || response.Description.StartsWith("Command okay", StringComparison.Ordinal)
                        ))
                    || (response.Code == 451 && response.Description.StartsWith("Another command is currently pending", StringComparison.Ordinal))
                ) {
                    c_Q4B(TraceEventType.Verbose, c_OJ.A, "NOOP response detected.");
                    c_M6K--;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Non-blocking poll used between commands. It may first send a keep-alive NOOP, then
        /// returns null when no reply is ready, or reads one reply. Only Ready and Reading are
        /// accepted; Disposed throws ObjectDisposedException and every other state throws
        /// InvalidOperationException.
        /// </summary>
        internal FtpResponse ReadControlResponse(bool peek, AsyncOperation operation) {
            switch (c_VQB) {
                case RemoteFileSystemState.Disposed:
                    throw new ObjectDisposedException(c_LZ);

                case RemoteFileSystemState.Ready:
                case RemoteFileSystemState.Reading:
                    if (c_A7K > 0) {
                        int now = Environment.TickCount;
                        int elapsed = now - c_K6K;
                        // The NOOP goes out through c_C1H.c_D7K instead of SendControlCommand, so
                        // the state is not switched to Sending. Example: c_A7K = 30000, c_K6K =
                        // 10000, now = 45000 gives elapsed 35000, so a NOOP is sent, c_K6K becomes
                        // 45000 and c_M6K goes up by one.
                        if (elapsed > c_A7K) {
                            c_VPF("NOOP", operation);
                            c_C1H.c_D7K();
                            c_K6K = now;
                            c_M6K++;
                        }
                    }

                    // read response or abort depending on "peek" argument.
                    int peekTime;
                    if (peek) {
                        peekTime = 0;
                    } else {
                        peekTime = 1;
                    }

                    // c_E7K gets a wait of 0 when peeking and 1 otherwise; when it returns false
                    // nothing is read and null is returned.
                    if (!c_C1H.c_E7K(peekTime)) return null; // no response available

                    FtpResponse response;
                    try {
                        response = c_C1H.c_FYB(operation);
                    } catch (FtpException e) {
                        // connection was closed by server or network error.
                        if (e.Status == FtpExceptionStatus.ConnectionClosed) {
                            c_GWB(c_A3.B, operation);
                        }
                        throw;
                    } catch (SocketException e) {
                        c_GWB(c_A3.C, operation);
                        throw new FtpException(e, FtpExceptionStatus.SocketError);
                    }

                    // A NOOP reply is swallowed and reported as null, just like no reply at all.
                    if (response != null // ignore NOOP response.
                        && IsNoopCommandResponse(response)
                       ) response = null;

                    if (response != null) {
                        // Groups 2, 4 and 5 are final replies in FTP, so the channel goes back to
                        // Ready; group 1 and 3 replies leave the state as it is.
                        switch (response.Group) {
                            case 2:
                            case 4:
                            case 5:
                                c_ONF(RemoteFileSystemState.Ready, operation);
                                break;
                        }
                    }

                    return response;

                default:
                    throw new InvalidOperationException("No response from the server is expected.");
            }
        }

        /// <summary>
        /// Decodes a reply whose text after the three-digit code and separator is encrypted. It
        /// acts only when c_Y0E is set, the line has at least five characters and index 3 is '-' or
        /// ' '. The rest of the line is padded with '=', Base64-decoded, transformed in place with
        /// c_Y0E and turned back into text with c_MQB(); the rebuilt line replaces the ref argument
        /// and true is returned.
        /// </summary>
        internal bool ProcessEpsvAll(ref string response) {
            if (c_Y0E == null) return false;
            if (response.Length < 5) return false;
            if (response[3] != '-' && response[3] != ' ') return false;
            // A reply where " Entering Passive Mode" starts right after the code is left as it is.
            if (response.IndexOf(" Entering Passive Mode", StringComparison.Ordinal) == 3) return false;

            string password = response.Substring(4);
            // Example: a 10-character payload is padded to (10 + 3) / 4 * 4 = 12 characters with
            // two '=', while a 12-character payload stays unchanged.
            password = password.PadRight((password.Length + 3) / 4 * 4, '=');
            byte[] ciphertext = Convert.FromBase64String(password);
            c_Y0E.TransformBlock(ciphertext, 0, ciphertext.Length, ciphertext, 0);
            password = c_MQB().GetString(ciphertext, 0, ciphertext.Length);
            // Trailing NUL characters that fill out the last cipher block are trimmed before the
            // code prefix is put back.
            response = response.Substring(0, 4) + password.TrimEnd('\0');
            return true;
        }

        // //
        // Transfer Utilities
        internal FtpResponse ReadControlResponse(int responseType, bool noopness, AsyncOperation operation) {
            // check whether the control channel is running or not.
            if (c_VQB != RemoteFileSystemState.Reading) {
                // Only Reading, which SendControlCommand sets, allows a blocking read; Disposed
                // gets ObjectDisposedException and every other state gets
                // InvalidOperationException.
                if (c_VQB == RemoteFileSystemState.Disposed) {
                    throw new ObjectDisposedException(c_LZ);
                }

                throw new InvalidOperationException("No response from the server is expected.");
            }

            try {
                // Blocks until a reply arrives. The window restarts, c_FYB is polled, and each
                // null result runs CheckControlCommandTimeout, which throws once c_O2B ms (or
                // c_EOF ms while aborting) pass with no reply.
                NotifyControlCommandSent();
                while (true) {
                    FtpResponse response = c_C1H.c_FYB(operation);
                    // When noopness is set, keep-alive replies are skipped and the window
                    // restarts, so they take no time away from the real reply.
                    if (response != null) {
                        // ignore NOOP command response
                        if (noopness && IsNoopCommandResponse(response)) {
                            NotifyControlCommandSent();
                            continue;
                        }

                        // Group 1 keeps Reading so a later call can collect the final reply; group
                        // 3 moves to Processing, which both read overloads reject until another
                        // command is sent; every other group ends in Ready.
                        switch (response.Group) {
                            case 1:
                                break;

                            case 3:
                                c_ONF(RemoteFileSystemState.Processing, operation);
                                break;

                            default:
                                c_ONF(RemoteFileSystemState.Ready, operation);
                                break;
                        }

                        c_N2K();

                        // A responseType of 0 accepts any group; otherwise a reply from another
                        // group becomes an FtpException that carries it. Example:
                        // ReadControlResponse(2, ...) on "550 File not found" sets Ready, runs
                        // c_N2K and then throws.
                        if (response.Group == responseType || responseType == 0) {
                            return response;
                        }

                        throw new FtpException(response);
                    }

                    CheckControlCommandTimeout();
                }
            } catch (FtpException e) {
                // connection was closed by server or network error occurred.
                if (e.Status == FtpExceptionStatus.ConnectionClosed) {
                    c_GWB(c_A3.B, operation);
                }

                // On any FtpException, the replies an interrupted upload still owes are drained
                // before the rethrow.
                FlushUpload(operation);

                throw;
            } catch (SocketException e) {
                c_GWB(c_A3.C, operation);
                throw new FtpException(e, FtpExceptionStatus.SocketError);
            }
        }

        /// <summary>
        /// Drains the replies an interrupted transfer still owes, so the control channel can be
        /// used again. It runs only when c_R5K is false, c_J7K and c_K1E are set and the state is
        /// Reading or Sending. c_R5K stays set while it works, so the reads inside it, whose own
        /// failures call FlushUpload, do not recurse.
        /// </summary>
        private void FlushUpload(AsyncOperation operation) {
            if (!c_R5K && c_J7K) {
                if (c_VQB == RemoteFileSystemState.Reading || c_VQB == RemoteFileSystemState.Sending) {
                    if (c_K1E) {
                        c_R5K = true;
                        int oldTimeout = c_O2B;
                        try {
                            c_Q4B(TraceEventType.Verbose, c_OJ.A, "An error occurrred. Trying to flush the remaning data...");

                            c_ONF(RemoteFileSystemState.Reading, operation);

                            // The flush reads use c_EOF as their timeout; the finally block
                            // restores c_O2B even when a read fails.
                            c_O2B = c_EOF;
                            FtpResponse r = ReadControlResponse(0, operation);
                            // After a group 1 or 3 reply, one more reply is read.
                            if (r.Group == 1 || r.Group == 3) {
                                r = ReadControlResponse(0, operation);
                            }
                            c_ONF(RemoteFileSystemState.Ready, operation);
                            c_Q4B(TraceEventType.Transfer, c_OJ.A, "Flush successfully. State changed to Ready.");
                        } catch (Exception e) {
                            // Any failure is logged and swallowed and the state is forced back to
                            // Ready, so the caller's rethrow still reports the original error.
                            c_ONF(RemoteFileSystemState.Ready, operation);
                            c_Q4B(TraceEventType.Verbose, c_OJ.A, "Flush failed with error: {0}. But we still keep going. The State is reset to Ready.", new object[] { e.ToString() });
                        } finally {
                            c_O2B = oldTimeout;
                        }
                        c_R5K = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same blocking read without skipping NOOP replies.
        /// </summary>
        internal FtpResponse ReadControlResponse(int responseType, AsyncOperation operation) {
            return ReadControlResponse(responseType, false, operation);
        }

        private void SetTransferType(FileTransferType transferType, AsyncOperation operation) {
            char type;
            FileTransferType fileType = transferType;
            switch (fileType) {
                case FileTransferType.Ascii:
                    type = 'A';
                    break;

                case FileTransferType.Binary:
                    type = 'I';
                    break;

                default:
                    throw new ArgumentOutOfRangeException("transferType", transferType, "Argument is out of range of valid values.");
            }

            SendControlCommand("TYPE " + type, operation);
            ReadControlResponse(2, operation);
            c_E6K = (int)transferType;
        }

        /// <summary>
        /// Falls back to Stream before the comparison when the requested mode is not usable.
        /// ZlibCompressed needs bit 0x100 set in both c_U5K.c_V5K and c_U5K.c_W5K, and Block needs
        /// an MsFtp7 server. Example: Block on a FileZilla server becomes Stream, and if c_F6K is
        /// already Stream nothing is sent.
        /// </summary>
        private void SetTransferMode(FtpTransferMode transferMode, AsyncOperation operation) {
            switch (transferMode) {
                case FtpTransferMode.ZlibCompressed:
                    if (((long)c_U5K.c_V5K & (long)c_U5K.c_W5K & 0x100L) == 0L) {
                        transferMode = FtpTransferMode.Stream;
                    }
                    break;

                case FtpTransferMode.Block:
                    if (c_L6K != FtpServerType.MsFtp7) {
                        transferMode = FtpTransferMode.Stream;
                    }
                    break;
            }

            if (c_F6K == transferMode) return;

            char type;
            FtpTransferMode mode = transferMode;
            switch (mode) {
                case FtpTransferMode.Stream:
                    type = 'S';
                    break;

                case FtpTransferMode.ZlibCompressed:
                    type = 'Z';
                    break;

                case FtpTransferMode.Block:
                    type = 'B';
                    break;

                default:
                    throw new ArgumentOutOfRangeException("transferMode", transferMode, "Argument is out of range of valid values.");
            }

            SendControlCommand("MODE " + type, operation);
            FtpResponse response = ReadControlResponse(0, operation);
            // A reply outside group 2 does not throw; c_F6K keeps the old mode, so the transfer
            // goes on in that mode.
            if (response.Group == 2) {
                c_F6K = transferMode;
            }
        }

        /// <summary>
        /// Sends PRET with the full transfer command while c_Q6K allows it. A 2xx reply returns. A
        /// 5xx reply also turns PRET off until InitializeProperties runs, and then it is thrown as
        /// FtpException, like a reply from any other group.
        /// </summary>
        private void TrySendPret(string verb, AsyncOperation operation) {
            if (c_Q6K) {
                SendControlCommand("PRET " + verb, operation);
                FtpResponse r = ReadControlResponse(0, operation);
                if (r.Group == 2) return;
                if (r.Group == 5) {
                    c_Q6K = false;
                }
                throw new FtpException(r);
            }
        }

        /// <summary>
        /// Announces the local data listener for active mode. The endpoint must be an IPEndPoint.
        /// When c_R7K is not IPAddress.None, its address replaces the listener's and the port is
        /// kept; c_H3.c_T7K builds the command text, which must get a 2xx reply.
        /// </summary>
        private void SendRemoteSocketInfo(EndPoint endPoint, AsyncOperation operation) {
            IPEndPoint ipEndPoint = endPoint as IPEndPoint;
            if (ipEndPoint == null) {
                throw new FtpException("Cannot transfer data with the FTP control channel running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
            }

            if (c_R7K != IPAddress.None) {
                ipEndPoint = new IPEndPoint(c_R7K, ipEndPoint.Port);
            }

            string command = c_H3.c_T7K(ipEndPoint);
            SendControlCommand(command, operation);
            ReadControlResponse(2, operation);
        }

        private static bool IsPrivateNetwork(IPAddress address) {
            if (address.AddressFamily != AddressFamily.InterNetwork) return false;

            byte[] ipBytes = address.GetAddressBytes();

            // IPv4 support only.
            if (ipBytes.Length != 4) return false;
            if (BitConverter.IsLittleEndian) Array.Reverse(ipBytes, 0, ipBytes.Length);
            uint ip = BitConverter.ToUInt32(ipBytes, 0);

            // 10.0.0.0    /8
            if ((ip & 0xff000000) == 0x0a000000) return true;

            // 172.16.0.0  /12
            if ((ip & 0xfff00000) == 0xac100000) return true;

            // 192.168.0.0 /16
            if ((ip & 0xffff0000) == 0xc0a80000) return true;

            // 127.0.0.0   /8
            if ((ip & 0xff000000) == 0x7f000000) return true;

            return false;
        }

        private static bool IsLoopback(IPAddress address) {
            if (address.AddressFamily != AddressFamily.InterNetwork) return false;

            byte[] ipBytes = address.GetAddressBytes();

            // IPv4 support only.
            if (ipBytes.Length != 4) return false;
            if (BitConverter.IsLittleEndian) Array.Reverse(ipBytes, 0, ipBytes.Length);
            uint ip = BitConverter.ToUInt32(ipBytes, 0);

            // 127.0.0.0   /8
            if ((ip & 0xff000000) == 0x7f000000) return true;

            return false;
        }

        /// <summary>
        /// Asks the server for a passive data endpoint. PASV is sent when the control endpoint is
        /// IPv4 or not an IPEndPoint, and EPSV for any other address family, such as IPv6.
        /// c_H3.c_Z7K turns the raw 2xx reply into the endpoint.
        /// </summary>
        private IPEndPoint ReceiveRemoteSocketInfo(AsyncOperation operation) {
            string cmd = "PASV";
            IPEndPoint controlEp = c_C1H.c_PWB as IPEndPoint;
            if (controlEp != null) {
                IPAddress controlIp = controlEp.Address;
                if (controlIp.AddressFamily != AddressFamily.InterNetwork) cmd = "EPSV";
            }
            SendControlCommand(cmd, operation);

            FtpResponse response = ReadControlResponse(2, operation);

            // For EdiPubnet servers, a second 2xx reply is read and dropped when c_E7K reports one
            // within its wait. The state is set to Reading directly because the first reply
            // already moved it to Ready, and the blocking read would otherwise refuse.
            if (c_L6K == FtpServerType.EdiPubnet) {
                if (c_C1H.c_E7K(500000)) {
                    c_VQB = RemoteFileSystemState.Reading;
                    ReadControlResponse(2, operation);
                }
            }

            IPEndPoint dc = c_H3.c_Z7K(controlEp, cmd, response.RawResponse);

            if (controlEp != null && controlEp.AddressFamily == AddressFamily.InterNetwork && c_Y5K.ProxyType == FtpProxyType.None) {
                bool isIpCorrected = c_A8K;
                if (!isIpCorrected) {
                    isIpCorrected = !IsPrivateNetwork(controlEp.Address) && IsPrivateNetwork(dc.Address);
                }
                if (isIpCorrected) {
                    return new IPEndPoint(controlEp.Address, dc.Port);
                }
            }

            return dc;
        }

        /// <summary>
        /// Sends PBSZ 0 and then PROT P or PROT C only when the wanted level differs from c_T6K. A
        /// PBSZ failure is tolerated when c_U6K is set or in Implicit mode, and a PROT failure only
        /// in Implicit mode; c_T6K takes the new level even after a tolerated failure.
        /// </summary>
        private void SetProtectionLevel(bool @private, AsyncOperation operation) {
            c_LJ level = @private ? c_LJ.B : c_LJ.A;
            if (level != c_T6K) {
                SendControlCommand("PBSZ 0", operation);
                FtpResponse r = ReadControlResponse(0, operation);
                if (!c_U6K && c_Z6H != FtpSecurityMode.Implicit && r.Group != 2) {
                    throw new FtpException(r);
                }
                if (@private) {
                    SendControlCommand("PROT P", operation);
                } else {
                    SendControlCommand("PROT C", operation);
                }
                r = ReadControlResponse(0, operation);
                if (c_Z6H != FtpSecurityMode.Implicit && r.Group != 2) {
                    throw new FtpException(r);
                }
                c_T6K = level;
            }
        }

        /// <summary>
        /// APPE never gets REST, and a negative offset counts as 0. REST 0 is skipped when c_S5K,
        /// the last offset sent, is already 0, and the server must answer with group 3. Example:
        /// offset 4096 sends REST 4096 and stores it; a later transfer at 0 then sends REST 0 to
        /// clear it.
        /// </summary>
        private void SendRestartCommand(string command, long restart, AsyncOperation operation) {
            if (command.StartsWith("APPE", StringComparison.Ordinal)) return;
            if (restart < 0) restart = 0;

            if (restart == 0 && c_S5K == 0) return;

            SendControlCommand("REST " + restart, operation);
            ReadControlResponse(3, operation);
            c_S5K = restart;
        }

        /// <summary>
        /// useSignal is true only when c_H8K is set, a proxy is in use and the server is not
        /// FileZilla; c_C1H.c_J8K gets that flag, and c_VPF then receives "ABOR".
        /// </summary>
        private void AbortDownload(AsyncOperation operation) {
            bool useSignal = c_H8K;
            if (useSignal) useSignal = c_Y5K.ProxyType != FtpProxyType.None;
            if (useSignal) useSignal = c_L6K != FtpServerType.FileZilla;
            c_C1H.c_J8K(useSignal);
            c_VPF("ABOR", operation);
        }

        /// <summary>
        /// Decides whether AbortTransfer sends ABOR and reads its reply. Enable always does, Auto
        /// does when c_S2K.c_L8K holds, and any other value does not.
        /// </summary>
        private bool IsXtHandlingHandlerAvailable() {
            return c_M8K == OptionValue.Enable || (c_M8K == OptionValue.Auto && c_S2K.c_L8K);
        }

        /// <summary>
        /// Stops a running transfer and brings the control channel back in step. With ABOR
        /// handling, a 4xx reply (or a 550 from MsFtp7) goes straight to a final read that expects
        /// 2xx. Any other reply notifies the handler with c_GWB(c_A3.F), reads one more reply and
        /// returns, and a timeout notifies the handler, reads a reply and then does the final read
        /// as well. Without ABOR handling, the handler is notified, one reply is read and the
        /// method returns. Errors other than timeouts are rethrown with Transferred set.
        /// </summary>
        internal void AbortTransfer(c_P3 handler, long transferred, bool @final, AsyncOperation operation) {
            if (c_VQB == RemoteFileSystemState.Disposed) return;
            c_Q4B(TraceEventType.Information, c_OJ.A, "Aborting download.");

            try {
                Cancel(null);

                FtpResponse response = null;
                FtpException exception = null;
                ComponentPro.IO.FileSystemException fex = null;
                bool handlingAbort = false;
                bool shouldReadResponse = false;
                if (IsXtHandlingHandlerAvailable()) {
                    // ABOR command
                    AbortDownload(operation);

                    try {
                        // c_VNF is set directly so the window restarts even while
                        // base.c_NWK(c_BMB) holds, when NotifyControlCommandSent would keep the
                        // old start.
                        c_VNF = Environment.TickCount;

                        response = ReadControlResponse(0, operation);

                        // Example: a "426 transfer aborted" reply (group 4) is followed by the
                        // final read below, which expects "226"; a "226" that arrives first means
                        // only one more reply is read.
                        if (response.Group != 4
                            && !(response.Code == 550 && c_L6K == FtpServerType.MsFtp7)
                           ) {
                            shouldReadResponse = true;
                            c_ONF(RemoteFileSystemState.Reading, operation);
                        }
                    } catch (ComponentPro.IO.FileSystemException e) {
                        response = null;
                        fex = e;
                    } catch (FtpException e) {
                        response = null;
                        exception = e;
                    }

                    // Only a timeout leads on to the handler path; every other exception leaves
                    // right away.
                    if (fex != null) {
                        if (fex.Status != ComponentPro.IO.FileSystemExceptionStatus.Timeout) {
                            throw fex; // connection closed by server.
                        }
                        handlingAbort = true;
                    } else if (exception != null) {
                        if (exception.Status != FtpExceptionStatus.Timeout) {
                            exception.Transferred = transferred;
                            throw exception; // connection closed by server
                        }
                        handlingAbort = true; // not supported.
                    }
                } else {
                    shouldReadResponse = true;
                }

                if (handlingAbort || shouldReadResponse) {
                    handler.c_GWB(c_A3.F);
                    try {
                        c_VNF = Environment.TickCount;
                        response = ReadControlResponse(0, operation);
                    } catch (FtpException e) {
                        if (e.Status != FtpExceptionStatus.Timeout) {
                            e.Transferred = transferred;
                            throw e; // connection closed by server
                        }
                        response = null;
                    }

                    // A reply that was not 4xx ends the exchange here; a timed-out ABOR goes on to
                    // the final 2xx read.
                    if (shouldReadResponse) return;
                }

                exception = null;
                // The state is forced to Reading because the previous reply may have set Ready,
                // and the blocking read accepts only Reading.
                c_ONF(RemoteFileSystemState.Reading, operation);
                try {
                    c_VNF = Environment.TickCount;
                    ReadControlResponse(2, operation);
                } catch (ComponentPro.IO.FileSystemException e) {
                    fex = e;
                } catch (FtpException e) {
                    exception = e;
                }

                // processing exceptions
                if (exception != null) {
                    // A protocol error from the final read is ignored for a 500 whose text
                    // contains "BOR", for a 550 about the network name being gone, and for a 426
                    // when the earlier reply was 2xx. Every other protocol error is rethrown
                    // wrapped, with the transferred count.
                    if (exception.Status == FtpExceptionStatus.ProtocolError) {
                        switch (exception.Response.Code) {
                            case 500:
                                if (exception.Response.Description.IndexOf("BOR", StringComparison.Ordinal) >= 0) return; // suppress errors
                                break;

                            case 550:
                                if (exception.Response.Description.IndexOf("network name is no longer available", StringComparison.Ordinal) >= 0) return; // suppress errors
                                break;

                            case 426:
                                if (response != null && response.Group == 2) return;
                                break;
                        }

                        throw new FtpException(exception.Message, exception, exception.Status, transferred);
                    } else if (exception.Status != FtpExceptionStatus.Timeout) {
                        exception.Transferred = transferred;
                        throw exception; // connection closed by server.
                    } else if (c_C1H == null) {
                        exception.Transferred = transferred;
                        throw exception; // connection closed by server.
                    } else {
                        // On a timeout with the channel still present, c_C1H.c_U8K supplies a
                        // reply. Group 0 or 2 is accepted, data already received is thrown away
                        // and the state returns to Ready, so the abort ends without an error.
                        response = c_C1H.c_U8K();
                        if (response.Group != 0 &&
                            response.Group != 2) {
                            throw new FtpException(exception.Message, exception, exception.Status, transferred);
                        }

                        // discard all data received so far.
                        c_C1H.c_KXB();
                        c_ONF(RemoteFileSystemState.Ready, operation);
                    }
                } else if (fex != null) {
                    if (fex.Status != ComponentPro.IO.FileSystemExceptionStatus.Timeout) {
                        throw fex; // connection closed by server.
                    } else if (c_C1H == null) {
                        throw fex; // connection closed by server.
                    } else {
                        response = c_C1H.c_U8K();
                        if (response.Group != 0 &&
                            response.Group != 2) {
                            throw new FtpException(fex.Message, fex, FtpExceptionStatus.Timeout, transferred);
                        }

                        // discard all data received so far.
                        c_C1H.c_KXB();
                        c_ONF(RemoteFileSystemState.Ready, operation);
                    }
                }
            } finally {
                try {
                    // Cleanup runs on every exit, early returns included: c_T6C is kept only in
                    // Block mode, c_V8K is cleared, c_B6K runs, and c_FNF runs when @final is set
                    // even if the earlier cleanup throws.
                    if (c_F6K != FtpTransferMode.Block) c_T6C = null;
                    c_V8K = null;

                    c_B6K();
                } finally {
                    if (@final) c_FNF();
                }
            }
        }

        /// <summary>
        /// Prepares the data connection and issues one transfer command. The order is: protection
        /// level (when c_DOF is set), c_A9K, the data channel's c_OQF (at level c_LJ.B), TYPE and
        /// MODE (only when they differ from the cached values), then the connection setup. Any
        /// failure is logged, then c_B6K and dataConnection.c_GWB(c_A3.G) run before the rethrow.
        /// </summary>
        private void SetupDataTransferChannel(AsyncOperation operation, bool asciiTransfer, string command, c_N3 dataConnection, long restartPoint, TransferState startState) {
            if (c_DOF) {
                SetProtectionLevel(c_Z8K, operation);
            }

            c_A9K(false, operation);
            if (c_T6K == c_LJ.B) {
                dataConnection.c_OQF(c_PQF, c_QQF);
            }

            FileTransferType transferType;
            if (asciiTransfer) {
                transferType = FileTransferType.Ascii;
            } else {
                transferType = c_B9K;
            }

            // Example: if c_E6K holds Binary's value, an ASCII request sends TYPE A and updates
            // c_E6K, and a second ASCII transfer sends no TYPE.
            if ((int)transferType != c_E6K) {
                SetTransferType(transferType, operation);
            }

            if (c_C9K != c_F6K) {
                SetTransferMode(c_C9K, operation);
            }

            // When c_E9K returns true, no PASV/EPSV or PORT exchange happens: only REST and the
            // command are sent, and a 1xx or 2xx reply is required.
            bool encryptionLocked = dataConnection.c_E9K(c_F6K, c_Y1E, c_T6K);

            try {
                FtpResponse response;
                if (encryptionLocked) {
                    SendRestartCommand(command, restartPoint, operation);
                    c_KNF(startState);

                    SendControlCommand(command, operation);
                    response = ReadControlResponse(0, operation);
                    if (response.Group != 1 && response.Group != 2) {
                        throw new FtpException(response);
                    }
                } else {
                    #region fitting in the port/delay port/PASV...

                    #region flags
                    // For Xfb servers explicitControlChannelSetup is off even when c_H9K is set,
                    // so c_PVB runs before the command; at level c_LJ.B, c_SQF also runs before
                    // the command instead of after the reply.
                    bool possiblyBrokenPassiveMode = c_L6K == FtpServerType.Xfb;
                    bool explicitControlChannelSetup = c_H9K && !possiblyBrokenPassiveMode;
                    #endregion

                    // Passive mode (c_J9K or c_Y5K.c_K9K): PRET when bit 0x8 is set in both
                    // feature masks, then PASV/EPSV, then REST, then the transfer command.
                    if (c_J9K || c_Y5K.c_K9K) { // passive open
                        if (((long)c_U5K.c_V5K & (long)c_U5K.c_W5K & 0x8L) != 0L) {
                            TrySendPret(command, operation);
                        }

                        IPEndPoint endPointLater = ReceiveRemoteSocketInfo(operation);

                        SendRestartCommand(command, restartPoint, operation);

                        // Without explicit setup, c_PVB connects to the endpoint before the
                        // command; with it, c_PVB runs right after the command is sent and before
                        // its reply is read.
                        if (!explicitControlChannelSetup) {
                            dataConnection.c_PVB(endPointLater);
                        }

                        c_KNF(startState);

                        if (c_T6K == c_LJ.B) {
                            if (possiblyBrokenPassiveMode) {
                                dataConnection.c_SQF(c_HCD, c_UTE, startState, c_M9K);
                            }
                        }

                        SendControlCommand(command, operation);

                        if (explicitControlChannelSetup) {
                            dataConnection.c_PVB(endPointLater);
                        }

                        response = ReadControlResponse(0, operation);
                        if (response.Group != 1 && response.Group != 2) {
                            throw new FtpException(response);
                        }
                    } else { // active open
                        // Active mode: c_WVB yields the local endpoint built from c_C1H.c_L9K,
                        // which SendRemoteSocketInfo announces.
                        EndPoint endPoint = dataConnection.c_WVB(c_C1H.c_L9K);
                        SendRemoteSocketInfo(endPoint, operation);
                        // FTP clients must issue REST command AFTER a PORT command.
                        SendRestartCommand(command, restartPoint, operation);

                        SendControlCommand(command, operation);

                        try {
                            response = ReadControlResponse(0, operation);
                        } catch (FtpException e) {
                            if (e.Status == FtpExceptionStatus.Timeout) {
                                throw new FtpException("The server was probably unable to establish the active mode data connection in the desired time.", e, e.Status);
                            }
                            throw new FtpException(e);
                        }

                        if (response.Group != 1 && response.Group != 2) {
                            throw new FtpException(response);
                        }

                        // Waits for the server's connection on a freshly started window, checking
                        // the timeout and sleeping 1 ms on each pass. If the reply was 1xx and
                        // another one is ready, it must be 2xx; otherwise the accept is dropped
                        // through c_CWB(ar, true) and that reply is thrown.
                        NotifyControlCommandSent();
                        IAsyncResult ar = dataConnection.c_BWB();
                        while (!ar.IsCompleted) {
                            if (response.Group == 1 && c_C1H.c_E7K(1)) {
                                response = ReadControlResponse(0, operation);
                                if (response.Group != 2) {
                                    // sender closed prematurely. abort accepting.
                                    dataConnection.c_CWB(ar, true);
                                    throw new FtpException(response);
                                }
                            }
                            CheckControlCommandTimeout();
                            Thread.Sleep(1);
                        }
                        dataConnection.c_CWB(ar, false);

                        c_KNF(startState);
                    }

                    // At level c_LJ.B, TLS on the data connection starts now, except for passive
                    // Xfb, where it already ran. If c_SQF fails with c_OP, a 4xx or 5xx reply
                    // ready within the c_E7K(1000) wait is thrown in its place; otherwise
                    // ConnectionClosed is reported.
                    if (c_T6K == c_LJ.B) {
                        if (!possiblyBrokenPassiveMode || !(c_J9K || c_Y5K.c_K9K)) {
                            try {
                                dataConnection.c_SQF(c_HCD, c_UTE, startState, c_M9K);
                            } catch (c_OP e) {
                                if (c_C1H.c_E7K(1000)) {
                                    response = ReadControlResponse(0, operation);
                                    if (response.Group == 4 || response.Group == 5) {
                                        throw new FtpException(response);
                                    }
                                }

                                throw new FtpException("The server has closed the connection.", e, FtpExceptionStatus.ConnectionClosed);
                            }
                        }
                    }
                    #endregion
                }

                // reset noop counter.
                c_M6K = 0;
                // Starting a transfer clears the owed NOOP count and restarts the keep-alive
                // interval, so the peek read sends no NOOP until c_A7K ms after this point.
                c_K6K = Environment.TickCount;

                // The 1xx or 2xx reply that opened the transfer is handed to the data connection.
                dataConnection.c_O9K(response);
            } catch (Exception e) {
                c_Q4B(TraceEventType.Verbose, c_OJ.A, "Error occurred while starting data transfer: {0}", new object[] { e });

                c_B6K();

                dataConnection.c_GWB(c_A3.G);

                throw;
            }
        }

    }
}
