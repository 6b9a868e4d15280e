/*
 * Runs the FTP control-channel side of the Ftp class: directory listings, checksum queries, logon,
 * uploads, data-channel setup, TLS negotiation, reinitialization, aborts and server-to-server
 * transfers. Most entry points follow one pattern: BeginOperation waits until the object is idle
 * and claims it, ThrowIfNotGood checks the connection, Execute sends a command, ReadResponse reads
 * the reply and moves the state machine, and EndOperation releases the claim in a finally block.
 * Exceptions go through ProcessException before being rethrown. Per-connection facts such as
 * serverType, the Trilateral probe results, currentRestartPoint and the TLS settings are shared by
 * these methods and cleared together by Reset. Several branches change commands or skip steps for
 * particular server types.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.IO;
using ComponentPro.Compression;

namespace ComponentPro.Net
{
    public partial class Ftp : FileSystem, IRemoteFileSystem
    {
        #region Listing
        /// <summary>
        /// Builds a listing command from the listing type and path, runs it through ExecuteListing,
        /// and returns the lines that the ListingData collector added to the entries list.
        /// </summary>
        private string[] ParseResponse(string path, FtpListingType listingType,
                                      SearchCondition condition,
                                      AsyncOperation aop)
        {
            // The same list is handed to ListingData, which fills it while ExecuteListing runs; it
            // is then copied out as the result.
            ArrayList entries = new ArrayList();

            string command;
            ListingData data;
            try
            {
                // Setup errors are routed through ProcessException here, but ExecuteListing below
                // runs outside this try block, so its own failures are not passed through this
                // handler.
                ThrowIfNotGood();

                switch (listingType)
                {
                    case FtpListingType.List:
                        command = "LIST";
                        // With hidden files requested, the command becomes "LIST -la", so a path
                        // of "/pub" gives "LIST -la /pub".
                        if (ParserOptions.ListHiddenFiles)
                        {
                            command += " -la";
                        }
                        break;
                    case FtpListingType.MachineProcessingList:
                        // Only MLSD paths are adjusted by CorrectOnscreenPath. LIST and NLST send
                        // the path as given.
                        path = CorrectOnscreenPath(path);
                        command = "MLSD";
                        break;
                    case FtpListingType.NameList:
                        command = "NLST";
                        break;
                    default:
                        throw new System.ArgumentException("Unknown listing type.", "listingType");
                }
                // A null or empty path sends the bare command, which lists the server's current
                // directory.
                if (path != null && path.Length > 0)
                    command = command + " " + path;

                data = new ListingData(aop, this, condition, ListDirFlags.None, listingType, entries, null);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            ExecuteListing(command, data, aop);

            return entries.ToArray(typeof(string)) as string[];
        }
        #endregion

        #region Checksums
        /// <summary>
        /// Maps the checksum type to its X-command and feature flag, checks that the feature is
        /// both reported by the server and enabled locally, sends the query with an optional byte
        /// range, and parses the 2xx reply text into checksum bytes.
        /// </summary>
        internal Checksum InternalGetChecksum(FileChecksumType algorithm,
                                        string path, long startPoint, long length,
                                        AsyncOperation aop)
        {
            FtpFeatures feature;
            string querySite;
            switch (algorithm)
            {
                case FileChecksumType.CRC:
                    querySite = "XCRC";
                    feature = FtpFeatures.CrcChecksum;
                    break;
                case FileChecksumType.MD5:
                    feature = FtpFeatures.MD5Hash;
                    querySite = "XMD5";
                    break;
                case FileChecksumType.SHA1:
                    feature = FtpFeatures.SHA1Hash;
                    querySite = "XSHA1";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("algorithm",
                                                          "Argument is out of range of valid values.");
            }

            BeginOperation();
            try
            {
                try
                {
                    ThrowIfNotGood();

                    // Both ServerFeatures and enabledFeatures must contain the flag.
                    // GetSupportedFileChecksumTypes checks ServerFeatures alone, so a type it
                    // lists can still fail here.
                    if ((ServerFeatures & enabledFeatures & feature) == 0)
                    {
                        throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed);
                    }
                    // Paths that contain a space are wrapped in double quotes so the server reads
                    // them as one argument. Embedded quotes are not doubled here.
                    if (path.IndexOf(' ') >= 0)
                    {
                        path = "\"" + path + "\"";
                    }

                    // A length of -1 or less asks for the whole file. Otherwise the range is sent
                    // as start and end offsets.
                    if (length > -1)
                    {
                        // End offset = start + length. For example, startPoint 100 and length 50
                        // send "XCRC path 100 150".
                        long trueLength = length + startPoint;

                        #region Gene6 FTP server defect
                        if (serverType == FtpServerType.Gene6)
                        {
                            // For Gene6 the second number is the length itself, so the same
                            // request is sent as "XCRC path 100 50".
                            trueLength = length;
                        }
                        #endregion Gene6 FTP server defect
                        Execute(string.Format("{0} {1} {2} {3}", querySite, path, startPoint, trueLength), aop);
                    }
                    else
                    {
                        Execute(string.Format("{0} {1}", querySite, path), aop);
                    }
                    // ReadResponse(2) throws unless the reply is in the 2xx group, so only a
                    // success reply reaches ChecksumHelper.
                    FtpResponse response = ReadResponse(2, aop);
                    byte[] checksumBytes = ChecksumHelper.GetBytes(response.Description);

                    return new Checksum(algorithm, checksumBytes);
                }
                catch (Exception ex)
                {
                    ProcessException(ex);
                    throw;
                }
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Returns the checksum algorithms supported by the server.
        /// </summary>
        public FileChecksumType[] GetSupportedFileChecksumTypes()
        {
            // startStopLock makes this read consistent with Reset and BeginOperation, which change
            // the same state under that lock.
            lock (startStopLock)
            {
                if (!loggedOn)
                {
                    throw new InvalidOperationException("Not logged on.");
                }

                ArrayList values = new ArrayList();
                // The result follows the fixed order CRC, MD5, SHA1. It is empty when the server
                // reports none of these features.
                if ((ServerFeatures & FtpFeatures.CrcChecksum) != 0)
                {
                    values.Add(FileChecksumType.CRC);
                }
                if ((ServerFeatures & FtpFeatures.MD5Hash) != 0)
                {
                    values.Add(FileChecksumType.MD5);
                }
                if ((ServerFeatures & FtpFeatures.SHA1Hash) != 0)
                {
                    values.Add(FileChecksumType.SHA1);
                }
                return (FileChecksumType[])values.ToArray(typeof(FileChecksumType));
            }
        }
        #endregion

        /// <summary>
        /// Retrieves the name and version number of the server's operating system.
        /// </summary>
        /// <param name="aop"></param>
        /// <returns>The name and version number of the server's operating system.</returns>
        string GetSystStatus(AsyncOperation aop)
        {
            // The full raw reply to SYST is passed to the helper, which extracts the system name
            // from it.
            string response = ExecuteAndReadResponse("SYST", aop).RawResponse;
            return (Helpers.ObtainSystemFromResponse(response));
        }

        /// <summary>
        /// Opens an upload stream. It chooses STOR (or the configured replacement) or APPE,
        /// resolves the start offset, starts the data channel, and wraps it in a rate-limited and
        /// optionally zlib-compressed stream.
        /// </summary>
        Stream InternalPut(string path, SeekOrigin so, long start, AsyncOperation aop)
        {
            // On success the operation claimed here stays claimed and EndOperation is not called.
            // It is released here only when setup fails.
            BeginOperation();

            Stream stream;
            try
            {
                ThrowIfNotGood();

                string command = ((ParserOptions.StorCommand) ?? ("STOR")) + ' ' + path;
                // Seeking to the exact end turns the upload into APPE, which appends without a
                // restart offset.
                if (so == SeekOrigin.End && start == 0)
                {
                    command = "APPE " + path;
                }
                else if (so == SeekOrigin.End)
                {
                    // A non-zero offset from the end becomes an absolute offset using the remote
                    // size. For example, size 1000 and start -10 give 990, and the STOR command
                    // resumes from 990.
                    start += GetSize(path, aop);
                }
                // A negative absolute offset is rejected. For example, size 1000 and start -2000
                // give -1000, which throws.
                if (start < 0)
                {
                    throw new FtpException("Cannot seek before the beginning of the file.", FtpExceptionStatus.OperationFailed);
                }
                // The previous currentTransfer is passed to the new transfer object before it is
                // replaced.
                currentTransfer = new FtpTransfer(/*isUpload*/ true, this, currentTransfer, command, start, path, -1, aop);
                StartDataChannel(command, /*listCommand*/ false, currentTransfer, start, TransferState.Uploading, aop);
                // settingsStream is kept in a field as well as returned, holding the read and
                // write limits taken from maximumReadRate and maximumWriteRate.
                settingsStream = new ConfigurableStream(currentTransfer);
                settingsStream.MaximumReadKilobytesPerSecond = maximumReadRate;
                settingsStream.MaximumWriteKilobytesPerSecond = maximumWriteRate;
                Stream transportStream = settingsStream;
                // Zlib mode adds a compressing layer above the rate-limited stream, so the limits
                // apply to the compressed bytes.
                if (this.transferMode == FtpTransferMode.Zlib)
                {
                    transportStream = new ZlibStream(transportStream, ParserOptions.CompressionLevel);
                }
                stream = transportStream;
            }
            catch (Exception ex)
            {
                EndOperation();
                ProcessException(ex);
                throw;
            }

            return stream;
        }
        /// <summary>
        /// Probes MDTM support once per connection. Later calls reuse the cached result until Reset
        /// sets it back to Unknown.
        /// </summary>
        private void EnsureNonModifiedTimesSupport(AsyncOperation aop)
        {
            if (modifiedTimeSup == Trilateral.Unknown)
            {
                modifiedTimeSup = ProbeCommand("MDTM", aop);
            }
        }
        /// <summary>
        /// Probes SIZE support once per connection and caches the result the same way.
        /// </summary>
        private void EnsureSizeCommandSupport(AsyncOperation aop)
        {
            if (sizeCommandSup == Trilateral.Unknown)
            {
                sizeCommandSup = ProbeCommand("SIZE", aop);
            }
        }

        /// <summary>
        /// Returns every per-connection field to its disconnected default under startStopLock. The
        /// next connection therefore re-detects the server type and features and re-probes optional
        /// commands.
        /// </summary>
        void Reset()
        {
            lock (startStopLock)
            {
                control = null;
                encoding = null;
                operationInProgress = false;
                currentDirectory = null;
                loggedOn = false;
                consultWithDataAuthMechanism = false;
                siteInfo = null;
                sharpDIsSupported = false;
                // Clearing ServerFeatures makes checksum queries report unsupported until features
                // are read again.
                ServerFeatures = 0;

                currentTransferType = -1;
                transferMode = FtpTransferMode.Stream;
                resumable = false;
                proxyParameters = null;
                userPass = null;
                xAuth = null;

                lastHandlerInvocation = 0;
                noopsSent = 0;
                serverType = FtpServerType.Unknown;
                targetPlatform = 0;
                sizeCommandSup = Trilateral.Unknown;
                modifiedTimeSup = Trilateral.Unknown;
                optionalCommandSup = Trilateral.Unknown;
                // PRET sending is turned back on, so a server that refused it on the last
                // connection is asked again.
                userSendsPret = true;

                timeoutExemptions = null;
                imminentTimeout = null;

                absoluteWDSupported = null;
                pendingCommandCount = 0;
                defaultWD = null;
                encryptedCommandSent = false;
                dataProtection = DataProtectionState.Unknown;
                secureConfig = null;
                packageProtectionIsOptional = false;
                tlsSessionCache = null;
                sslEncryptionMode = SslSecurityMode.None;

                authMechanismList = null;
                newStateNotification = null;
            }
        }

        /// <summary>
        /// Wraps an inner exception in an FtpException with status OperationFailed.
        /// </summary>
        private static FtpException WrapException(string message, Exception innerException)
        {
            return new FtpException(message, innerException, FtpExceptionStatus.OperationFailed);
        }

        /// <summary>
        /// Checks whether an IPv4 address lies in 10/8, 172.16/12, 192.168/16 or 127/8. Any
        /// non-IPv4 address returns false.
        /// </summary>
        static bool isPrivateIP(IPAddress argsAddress)
        {
            if (argsAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                //Not an IPv4 address:
                return false;
            }
            byte[] rawAddress = argsAddress.GetAddressBytes();
            if (rawAddress.Length != 4)
            {
                //Not an IPv4 address: Probably IPv6 address:
                return false;
            }
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(rawAddress, 0, rawAddress.Length);
            }
            uint intAddress = BitConverter.ToUInt32(rawAddress, 0);
            return (
                (intAddress & 0xff000000) == 0x0a000000 || // This address is in the 10.0.0.0-10.255.255.255 subnet;
                (intAddress & 0xfff00000) == 0xac100000 || // This address is in the 172.16.0.0-172.31.255.255 subnet;
                (intAddress & 0xffff0000) == 0xc0a80000 || // This address is in the 192.168.0.0-192.168.255.255 subnet;
                (intAddress & 0xffff0000) == 0xc0a80000 || // This address is in the 192.168.0.0-192.168.255.255 subnet;
                (intAddress & 0xff000000) == 0x7f000000	   //This address is in the 127.0.0.0-127.255.255.255 subnet;
                );
        }
        /// <summary>
        /// Uses MLST to check whether the specified path exists on the server and is of the specified type.
        /// </summary>
        /// <param name="path">Specifies the path to the item.</param>
        /// <param name="fileType"></param>
        /// <param name="aop"></param>
        private bool? GetSupportStatus(string path, FtpFileType fileType, AsyncOperation aop)
        {
            // Returns a three-way answer. null means the question could not be answered through
            // MLST, true means the item exists with the requested type, and false means it exists
            // with another or unknown type.
            if (!UseMlst)
            {
                // MLST not enabled:
                return null;
            }

            // Only a 250 reply is treated as "exists". Every other code returns null, including
            // the specific 500 and 550 texts checked below.
            Execute("MLST " + CorrectOnscreenPath(path), aop);
            FtpResponse response = ReadResponse(0, aop);
            if (response.Code != 250)
            {
                if (response.Code == 500 &&
                    response.Description.IndexOf("command unrecognized",
                                                 StringComparison.Ordinal) >= 0)
                {
                    return null;
                }
                if (response.Code == 550 &&
                    response.Description == "Can't check for file existence")
                {
                    //Legato FTP server;
                    return null;
                }

                return null;
            }

            // Item exists...Check its type:
            string line = Helpers.SkipFirstLine(response.RawResponse);
            // The facts line is taken from the second line of the reply, because the first line is
            // the status line.
            string type = FactParser.GetTypeFact(line);
            if (type == null)
            {
                // Unknown item type:
                return false;
            }
            // "dir", "cdir" and "pdir" count as directories and "file" counts as a file. For
            // example, a "cdir" fact with FtpFileType.File returns false.
            switch (type)
            {
                // Check if it's a folder:
                case "dir":
                case "cdir":
                case "pdir":
                    return fileType == FtpFileType.Directory;
                // Check if it's a normal file:
                case "file":
                    return fileType == FtpFileType.File;
            }
            // Type facts beginning with "os." are treated as files.
            if (type.StartsWith("os.", StringComparison.Ordinal))
            {
                // system-specific item type, we treat it as a file:
                return fileType == FtpFileType.File;
            }
            // Something else:
            return false;
        }

        /// <summary>
        /// Waits in a loop, sleeping 1 ms between checks, until IsIdle is true, then sets
        /// operationInProgress under startStopLock. It throws if the object closes while waiting,
        /// and it has no timeout.
        /// </summary>
        private void BeginOperation()
        {
            while (true)
            {
                lock (startStopLock)
                {
                    if (state == RemoteFileSystemState.Closed)
                    {
                        throw new ObjectDisposedException("Ftp", "Ftp object was disposed.");
                    }
                    if (IsIdle())
                    {
                        operationInProgress = true;
                        break;
                    }
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Sends SITE AUTH only when all four conditions hold: the server is Tumbleweed, a command
        /// has been encrypted, the control socket is secure, and it has a client certificate. A 2xx
        /// reply sets consultWithDataAuthMechanism. Other replies are ignored.
        /// </summary>
        private void EnsureIfTargetIsEdiPubnet(AsyncOperation aop)
        {
            if (serverType != FtpServerType.Tumbleweed)
            {
                return;
            }
            if (encryptedCommandSent == false)
            {
                return;
            }
            SecurableSocket secureSocket = control.SecureSocket;
            if (secureSocket == null)
            {
                return;
            }
            if (secureSocket.ClientCertificate == null)
            {
                return;
            }

            Execute("SITE AUTH", aop);
            FtpResponse response = ReadResponse(0, aop);
            if (response.Group == 2)
            {
                consultWithDataAuthMechanism = true;
            }
        }

        /// <summary>
        /// Logs on with USER, then PASS (OTP-transformed when the server sends a challenge), then
        /// ACCT if the server still wants more. It returns the raw text of the reply that completed
        /// the logon.
        /// </summary>
        private string TryLogon(string username, string password,
                               string accountInfo, AsyncOperation aop)
        {
            // The original arguments are stored before defaults are applied, so they hold what the
            // caller passed, including nulls.
            this.firstLogonArgs = new object[] { username, password, accountInfo };
            BeginOperation();

            try
            {
                ThrowIfNotGood();

                // A null user becomes "anonymous". Its password defaults to "guest" only when the
                // password is also null.
                if (username == null)
                {
                    username = "anonymous";
                    if (password == null) password = "guest";
                }

                FtpResponse response = null;

                int attempt = 0;
                // At most two USER attempts are made. The second happens only after a successful
                // HOST command.
                while (attempt < 2)
                {
                    // userPass and xAuth are appended directly to USER and PASS. When they are
                    // null, string concatenation adds nothing.
                    Execute("USER " + username + userPass, aop);
                    // With a userPass suffix, a reply that fails to parse (InvalidResponse) resets
                    // the reader and reading is tried again. Any other FtpException is rethrown.
                    if (userPass != null && userPass.Length != 0)
                    {
                        while (true)
                        {
                            try
                            {
                                response = ReadResponse(0, aop);
                                break;
                            }
                            catch (FtpException exc)
                            {
                                if (exc.Status != FtpExceptionStatus.InvalidResponse)
                                    throw;
                                control.ResetReader();
                            }
                            if (response != null)
                                break;
                        }
                    }
                    else
                    {
                        response = ReadResponse(0, aop);
                    }
                    // A 2xx to USER means no password is needed, and logon completes at once.
                    if (response.Group == 2)
                    {
                        ConnectionSucceeded(username, false, aop);
                        return (response.RawResponse);
                    }
                    // A 3xx means the server wants a password, so the loop exits to send PASS.
                    if (response.Group == 3)
                        break;

                    // Server expects a HOST command first:
                    if (attempt == 0 && response.Code == 530 &&
                        response.Description.IndexOf("hostname is expected", StringComparison.Ordinal) >= 0 &&
                        AddressHelper.TryParseEndPoint(ServerName, DefaultPort) == null)
                    {
                        Execute("HOST " + ServerName, aop);
                        FtpResponse hostResponse = ReadResponse(0, aop);
                        if (hostResponse.Group == 2)
                        {
                            attempt++;
                            continue;
                        }
                    }

                    // Any other USER reply, or a HOST that failed, aborts the logon with the
                    // server's reply.
                    throw new FtpException(response);
                }

                // Valid response;
                if (response.RawResponse.IndexOf("edi.pubnet.org", StringComparison.Ordinal) >= 0)
                {
                    serverType = FtpServerType.EdiPubnet;
                }

                OtpResponse otpResponse;
                int seed;
                // When the USER reply carries a one-time-password challenge, the helper returns
                // the hash name and seed, and the password is transformed before PASS is sent.
                string hash = Helpers.TryGetHash(response, out otpResponse, out seed);
                if (hash != null)
                {
                    // Apply OTP algorithm to the password:
                    password = OtpHelpers.ApplyOtpAlgorithm(otpResponse, seed, password, hash);
                    // The second text passed to Execute masks the password.
                    Execute("PASS " + password + xAuth, "PASS **********", aop);
                }
                else
                    Execute("PASS " + password + xAuth, "PASS **********", aop);
                response = ReadResponse(0, aop);

                // A 2xx to PASS ends the logon. The reply text is also checked for
                // Connect:Enterprise to set serverType.
                if (response.Group == 2)
                {
                    // User is logged on...
                    // Identify Connect:Enterprise;
                    if (response.Description.StartsWith("Connect:Enterprise UNIX", StringComparison.Ordinal))
                    {
                        serverType = FtpServerType.ConnectEnterpriseUnix;
                    }
                    else if (response.Description.StartsWith("CONNECT:Enterprise for UNIX", StringComparison.Ordinal))
                    {
                        serverType = FtpServerType.ConnectEnterpriseUnix;
                    }

                    ConnectionSucceeded(username, true, aop);
                    return (response.RawResponse);
                }

                if (response.Group != 3)
                {
                    throw new FtpException(response);
                }

                // User is only partially connected.;
                if (accountInfo == null)
                    accountInfo = "unknown";
                Execute("ACCT " + accountInfo, aop);
                response = ReadResponse(0, aop);
                if (response.Group == 2)
                {
                    ConnectionSucceeded(username, true, aop);
                    return (response.RawResponse);
                }
                throw new FtpException(response);
            }

            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }
        #region Data Channel Setup;
        /// <summary>
        /// Sends PORT or EPRT for the given local endpoint and requires a 2xx reply. Non-TCP
        /// endpoints are rejected before anything is sent.
        /// </summary>
        private void InternalEstablishActiveConnection(EndPoint endPoint,
                                                AsyncOperation aop)
        {
            IPEndPoint endPointIP = endPoint as IPEndPoint;
            if (endPointIP == null)
            {
                throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.",
                                 FtpExceptionStatus.OperationFailed);
            }
            // A configured dataIPAddress replaces the address in the command while the local port
            // is kept.
            if (dataIPAddress != IPAddress.None)
            {
                // Use explicit IP address specified by the user;
                endPointIP = new IPEndPoint(dataIPAddress, endPointIP.Port);
            }
            // When ForceExtendedDataChannelCommand is set, the helper is asked for the extended
            // form.
            string portCmd = Helpers.FormatPort(endPointIP,
              ParserOptions.ForceExtendedDataChannelCommand);
            Execute(portCmd, aop);
            ReadResponse(2, aop);
        }
        /// <summary>
        /// Sends the PRET command announcing the next data channel command, unless the server is known not to support it.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="aop"></param>
        private void SendPretCommand(string command, AsyncOperation aop)
        {
            // PRET is skipped once userSendsPret is false, either set by the caller or set after
            // an earlier 5xx.
            if (userSendsPret == false)
            {
                // Don't send PRET
                return;
            }

            Execute("PRET " + command, aop);
            FtpResponse response = ReadResponse(0, aop);
            // Only a 2xx returns normally. A 5xx turns off PRET for later transfers, but this call
            // still throws with the server's reply, as any other group does.
            if (response.Group == 2)
            {
                // PRET command supported.
                return;
            }
            else if (response.Group == 5)
            {
                // PRET command not supported
                userSendsPret = false;
            }
            throw new FtpException(response);
        }
        #endregion DataChannelSetup
        /// <summary>
        /// Quotes a path only for server types whose commands need it: ProFtpd when targetPlatform
        /// equals 132, and WsFtp always. Null, and paths with no space or quote, pass through
        /// unchanged.
        /// </summary>
        private string CorrectOnscreenPath(string path)
        {
            if (path == null)
            {
                return path;
            }
            bool needsQuoting;
            switch (serverType)
            {
                case FtpServerType.ProFtpd:
                    needsQuoting = targetPlatform == 132;
                    break;
                case FtpServerType.WsFtp:
                    needsQuoting = true;
                    break;
                default:
                    needsQuoting = false;
                    break;
            }
            if (!needsQuoting)
            {
                return path;
            }
            if (path.IndexOf(' ') < 0 && path.IndexOf('"') < 0)
            {
                //No need for corrections;
                return path;
            }
            // Wrap string in quotation marks and double up any naturally-occurring quotation marks.
            return "\"" + path.Replace("\"", "\"\"") + "\"";
        }
        /// <summary>
        /// Reads a response from the server.
        /// </summary>
        /// <param name="groupExpected">Specifies the response group that is expected from the server.
        /// Specify 0 to accept any.</param>
        /// <param name="aop">A non-null AsyncOperation object.</param>
        internal FtpResponse ReadResponse(int groupExpected, AsyncOperation aop)
        {
            return (ReadResponse(groupExpected, false, aop));
        }

        /// <summary>
        /// Reads a response from the server.
        /// </summary>
        /// <param name="groupExpected">Specifies the response group that is expected from the server.
        /// Specify 0 to accept any.</param>
        /// <param name="skipAsyncMessages">Specifies if responses that represent
        /// asynchronous event messages should be skipped.</param>
        /// <param name="aop">A non-null AsyncOperation object.</param>
        internal FtpResponse ReadResponse(int groupExpected, bool skipAsyncMessages, AsyncOperation aop)
        {
            // Responses are only read in the Reading state. Closed raises ObjectDisposedException,
            // and any other state means no reply is pending.
            if (state == RemoteFileSystemState.Reading)
            {
                try
                {
                    // The activity timestamp is refreshed before the blocking read and again after
                    // each skipped asynchronous message.
                    UpdateTimer();
                    FtpResponse response;
                    while (true)
                    {
                        // A null result means no complete reply yet. EnsureConnected is called and
                        // the loop keeps waiting.
                        response = control.ReceiveResponse(aop);
                        if (response != null)
                        {
                            // When skipAsyncMessages is true, replies that XmessageHandler accepts
                            // are dropped and reading continues. Otherwise the first reply is
                            // returned.
                            if (!skipAsyncMessages || !XmessageHandler(response))
                            {
                                break;
                            }
                            UpdateTimer();
                        }
                        else
                        {
                            EnsureConnected();
                        }
                    }

                    // A 1xx preliminary reply leaves the state at Reading so that the final reply
                    // can still be read. 3xx moves to NeedsMoreData, and 2xx, 4xx and 5xx move to
                    // Ready.
                    if (response.Group != 1)
                    {
                        if (response.Group == 3)
                        {
                            SetState(RemoteFileSystemState.NeedsMoreData, aop);
                        }
                        else
                        {
                            SetState(RemoteFileSystemState.Ready, aop);
                        }
                    }
                    EnsureReady();
                    // groupExpected 0 accepts any group. For example, expecting 2 and getting 550
                    // throws, after the state has already moved to Ready.
                    if (response.Group != groupExpected && groupExpected != 0)
                    {
                        throw new FtpException(response);
                    }

                    return response;
                }
                catch (FtpException ex)
                {
                    if (ex.Status == FtpExceptionStatus.ConnectionClosed)
                    {
                        SetFailure(FailureReason.ConnectionClosed, aop);
                    }
                    // Any FtpException during a read closes the connection before rethrowing. A
                    // closed connection is also recorded as the failure reason.
                    InternalClose(aop);
                    throw;
                }
                catch (SocketException ex)
                {
                    // Socket errors are recorded and rethrown as FtpException with SocketError
                    // status, but unlike FtpException they do not call InternalClose here.
                    SetFailure(FailureReason.SocketError, aop);
                    throw new FtpException(ex, FtpExceptionStatus.SocketError);
                }
            }
            else if (state == RemoteFileSystemState.Closed)
            {
                throw new ObjectDisposedException("Ftp");
            }
            else
            {
                throw new InvalidOperationException("No response from the server is expected.");
            }
        }
        /// <summary>
        /// Reads one pending reply of any group under the operation claim, without sending a
        /// command first.
        /// </summary>
        private FtpResponse InternalSendReceive(AsyncOperation aop)
        {
            BeginOperation();
            try
            {
                ThrowIfNotGood();
                return ReadResponse(0, aop);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Sends REIN to return the session to its pre-logon state. On an explicit TLS connection
        /// it also drops the secure layer once the server confirms, and sslEncryptionMode ends as
        /// None.
        /// </summary>
        void ProcessReinitializeCommandOnSecureConnection(AsyncOperation aop)
        {
            SecurableSocket secure = null;
            ConnectionOptions incomingSecureOptions = ConnectionOptions.None;
            BeginOperation();
            try
            {
                ThrowIfNotGood();
                switch (this.sslEncryptionMode)
                {
                    // REIN is refused on implicit TLS. Only explicit TLS takes the secure-socket
                    // path, and any other mode leaves secure null.
                    case SslSecurityMode.Implicit:
                        throw new FtpException("Reinitialize is not supported by this server at this time.",
                          FtpExceptionStatus.OperationFailed);
                    case SslSecurityMode.Explicit:
                        secure = control.SecureSocket;
                        break;
                }

                if (secure != null)
                {
                    // These server types are refused before anything is sent when the connection
                    // is secure.
                    switch (serverType)
                    {
                        case FtpServerType.GlobalScape:
                        case FtpServerType.ConnectEnterpriseUnix:
                        case FtpServerType.WsFtp:
                            throw new FtpException("Reinitialize is not supported by this server at this time.",
                              FtpExceptionStatus.OperationFailed);
                    }
                    // Ignore I/O on secure connection during secure closure;
                    incomingSecureOptions = secure.Parameters.Options;
                    // The original options are saved first and SilentIO is added, so I/O errors
                    // while the TLS layer shuts down are not reported. SilentCcc is added only
                    // when ForceSilentCcc is set.
                    secure.Parameters.Options |= ConnectionOptions.SilentIO;
                    if (ParserOptions.ForceSilentCcc)
                    {
                        secure.Parameters.Options |= ConnectionOptions.SilentCcc;
                    }
                }

                Execute("REIN", aop);
                FtpResponse response = ReadResponse(0, aop);
                // REIN can answer 1xx first; the final reply is then read into response for the
                // 2xx check.
                if (response.Group == 1)
                {
                    // Read the final reply after the preliminary one;
                    response = ReadResponse(0, aop);
                }

                if (response.Group != 2)
                {
                    throw new FtpException(response);
                }
                // After ResetSecureConnection, secure is set to null, which stops the finally
                // block from writing the saved options back to the discarded socket.
                if (secure != null)
                {
                    control.ResetSecureConnection();
                    secure = null;
                    encryptedCommandSent = false;
                }
                sslEncryptionMode = SslSecurityMode.None;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                // The options are restored only when the method exits with secure still set, which
                // happens when REIN failed or threw.
                if (secure != null)
                {
                    secure.Parameters.Options = incomingSecureOptions;
                }

                EndOperation();
            }
        }

        internal void _RemoveDirectory(string path, ProgressFileItem info, AsyncOperation aop)
        {
            // Sends RMD and treats anything but success as an error. The progress item is not used
            // here.
            ExecuteExpectingSuccess("RMD " + path, aop);
        }

        /// <summary>
        /// Renames in two steps. RNFR must get a 3xx reply before RNTO is sent, and RNTO must get a
        /// 2xx reply. A failure at either step throws and RNTO is not attempted after a failed
        /// RNFR.
        /// </summary>
        internal void _Rename(string oldpath, string newpath, ProgressFileItem info, AsyncOperation aop)
        {
            BeginOperation();

            try
            {
                ThrowIfNotGood();
                Execute("RNFR " + oldpath, aop);
                ReadResponse(3, aop);
                Execute("RNTO " + newpath, aop);
                ReadResponse(2, aop);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Stores the current tick count as lastActivity unless cancellation has been requested.
        /// While cancelling, the old value is returned, so the time since last activity keeps
        /// growing.
        /// </summary>
        internal int UpdateTimer()
        {
            if (!base.IsCancellationRequested(null))
            {
                // Start the timer:
                lastActivity = Environment.TickCount;
            }

            return lastActivity;
        }
        private void SetRestartPoint(string command, long restartPoint, AsyncOperation aop)
        {
            // APPE appends at the server's end of file, so no REST is sent.
            if (command.StartsWith("APPE", StringComparison.Ordinal))
            {
                return;
            }

            // Ensure positive number:
            if (restartPoint < 0)
                restartPoint = 0;

            // Optimization:
            if (currentRestartPoint == restartPoint && restartPoint == 0)
                return;

            Execute("REST " + restartPoint, aop);
            // REST must get a 3xx reply, normally 350. The stored point is updated only after that
            // reply, so a failed REST leaves the old value.
            ReadResponse(3, aop);

            // Update the currently set restart point:
            currentRestartPoint = restartPoint;
        }

        /// <summary>
        /// Checks the control connection for a pending response without blocking, sending NOOP commands when needed.
        /// </summary>
        internal FtpResponse PollControlSocket(bool dataFlow, AsyncOperation aop)
        {
            // Only Ready and Reading can poll. Other states throw, the same way ReadResponse does.
            switch (state)
            {
                case RemoteFileSystemState.Ready:
                case RemoteFileSystemState.Reading:
                    // A NOOP is sent once more than noopInterval ms have passed since the last
                    // one. Subtracting int tick counts keeps the difference correct when TickCount
                    // wraps. For example, last = int.MaxValue - 5 and now = int.MinValue + 10 give
                    // 16.
                    if (noopInterval > 0)
                    {
                        int now = Environment.TickCount;
                        int diff = now - lastHandlerInvocation;
                        if (diff > noopInterval)
                        {
                            // The NOOP is sent without reading its reply. The flush pushes it out
                            // at once, and its reply arrives later through this poll.
                            ExecuteNoResponseCommand("NOOP", aop);
                            control.FlushNetworkStream();
                            lastHandlerInvocation = now;
                            noopsSent += 1;
                        }
                    }
                    int waitMode;
                    if (dataFlow)
                    {
                        waitMode = 0;
                    }
                    else
                    {
                        waitMode = 1;
                    }
                    // The wait mode is 0 while data is flowing and 1 otherwise. When no data is
                    // available, null is returned without reading.
                    if (!control.AvailableData(waitMode))
                    {
                        return null;
                    }
                    FtpResponse response;
                    try
                    {
                        response = control.ReceiveResponse(aop);
                    }
                    catch (FtpException ex)
                    {
                        if (ex.Status == FtpExceptionStatus.ConnectionClosed)
                        {
                            SetFailure(FailureReason.ConnectionClosed, aop);
                        }
                        throw;
                    }
                    catch (SocketException ex)
                    {
                        SetFailure(FailureReason.SocketError, aop);
                        throw new FtpException(ex, FtpExceptionStatus.SocketError);
                    }
                    // Replies consumed by XmessageHandler are reported to the caller as null, the
                    // same as no reply.
                    if (response != null && XmessageHandler(response))
                    {
                        response = null;
                    }

                    if (response != null)
                    {
                        // 2xx, 4xx and 5xx finish the exchange and set Ready. 1xx and 3xx leave
                        // the state unchanged.
                        switch (response.Group)
                        {
                            case 2:
                            case 4:
                            case 5:
                                SetState(RemoteFileSystemState.Ready, aop);
                                break;
                        }
                    }

                    return response;
                case RemoteFileSystemState.Closed:
                    throw new ObjectDisposedException("Ftp");
                default:
                    throw new InvalidOperationException("No response from the server is expected.");
            }
        }
        /// <summary>
        /// Negotiates AUTH TLS or AUTH SSL on the control connection, upgrades the socket, and
        /// records the TLS configuration. The Tumbleweed tunnel method takes a separate path and
        /// returns early.
        /// </summary>
        private void ProtectDataChannel(SslConfigBase source,
                                        FtpSslExplicitAuthType method,
                                        AsyncOperation aop)
        {
            source = EnsureDefaultTlsSslSettings(source, aop);
            if (method == FtpSslExplicitAuthType.TumbleweedTunnel)
            {
                SendTumbleTunnelEncryptedCommand(source, aop);
                return;
            }
            // The method is masked with FtpSslExplicitAuthType.Any, which drops any bits outside
            // it.
            method &= FtpSslExplicitAuthType.Any;
            // Send encryption command;
            FtpResponse response;
            while (true)
            {
                if (method == FtpSslExplicitAuthType.SSL)
                {
                    Execute("AUTH SSL", aop);
                }
                else
                {
                    Execute("AUTH TLS", aop);
                }
                response = ReadResponse(0, aop);
                // 2xx and 3xx both accept the upgrade. After 3xx the state is forced back to Ready
                // because the exchange counts as complete.
                if (response.Group == 2)
                {
                    // Secure channel is negotiated, so switch to secure connection.;
                    break;
                }
                else if (response.Group == 3)
                {
                    SetState(RemoteFileSystemState.Ready, aop);
                    break;
                }
                else if (method == FtpSslExplicitAuthType.Any)
                {
                    method = FtpSslExplicitAuthType.SSL;
                    continue;
                }
                else
                {
                    throw new FtpException(response);
                }
            }

            // Negotiating through AUTH SSL marks data-channel protection as optional. TLS marks it
            // as required.
            if (method == FtpSslExplicitAuthType.SSL)
            {
                packageProtectionIsOptional = true;
            }
            else
            {
                packageProtectionIsOptional = false;
            }

            control.MakeConnectionSecure(source);
            if (ParserOptions.ReuseSecureConnectionSession)
            {
                // The TLS session is cached for reuse only when ReuseSecureConnectionSession is
                // set. Otherwise the cache keeps the null value that Reset left.
                tlsSessionCache = control.SecureSocket.Session;
            }
            secureConfig = source;
            // dataProtection is set back to Unknown, so the next data connection decides its
            // PBSZ/PROT settings again.
            dataProtection = DataProtectionState.Unknown;
            encryptedCommandSent = true;

        }

        private void InternalEstablishDataEncryption(SslConfigBase parameterSource,
                                                     FtpSslExplicitAuthType communicationTactic,
                                                     AsyncOperation aop)
        {
            BeginOperation();
            try
            {
                ThrowIfNotGood();
                // Site, User and Open proxies relay commands through the proxy, so TLS is refused
                // for them. Every other proxy type negotiates TLS and then runs the Tumbleweed
                // SITE AUTH check.
                switch (this.proxyParameters.ProxyType)
                {
                    case FtpProxyType.Site:
                    case FtpProxyType.User:
                    case FtpProxyType.Open:
                        throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible.");
                    default:
                        ProtectDataChannel(parameterSource, communicationTactic, aop);
                        EnsureIfTargetIsEdiPubnet(aop);
                        return;
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Interrupts a running transfer on the control connection and then sends ABOR without
        /// waiting for its reply. Callers must read the abort reply themselves, as InternalTransfer
        /// does.
        /// </summary>
        private void InternalAbort(AsyncOperation aop)
        {
            // Some servers may complain about unusual transfers attempts in two circumstances:
            // 1) TelNet IP not supported;
            // 2) if server is behind a firewall and command is in clear text
            //    (no data channel protection). 
            // Therefore clear text commands are avoided if:
            // a) telnet IP is genuinely not supported;
            // b) if explicitly not permitted by the user.
            bool supportsTelnetIP = true;
            // The Telnet interrupt is sent only when the option allows it, a proxy type is
            // configured, and the server is not FileZilla.
            if (ParserOptions.SendTelnetInterruptSignal == false)
            {
                // Do not send TelNet IP if user explicitly says no.;
                supportsTelnetIP = false;
            }
            else if (proxyParameters.ProxyType == FtpProxyType.None)
            {
                supportsTelnetIP = false;
            }
            else
            {
                switch (serverType)
                {
                    case FtpServerType.FileZilla: supportsTelnetIP = false; break;
                }
            }

            control.ChaosAbort(supportsTelnetIP);
            ExecuteNoResponseCommand("ABOR", aop);
        }

        #region Core Execution;
        /// <summary>
        /// Sends an arbitrary command without reading its reply. CWD, CDUP and XCUP, matched
        /// case-insensitively at the start, clear the cached current directory so it is fetched
        /// again.
        /// </summary>
        private void InternalExec(string command, AsyncOperation aop)
        {
            BeginOperation();

            try
            {
                ThrowIfNotGood();
                Execute(command, aop);
                if (command.StartsWith("cwd ", StringComparison.OrdinalIgnoreCase) ||
                    command.StartsWith("cdup", StringComparison.OrdinalIgnoreCase) ||
                    command.StartsWith("xcup", StringComparison.OrdinalIgnoreCase))
                {
                    //Change dir or up a level, force refresh:
                    currentDirectory = null;
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                EndOperation();
            }
        }

        /// <summary>
        /// Copies a file directly between two servers (FXP). Both sides get matching type and mode,
        /// one side is made passive and the other is given its address with PORT, STOR and RETR are
        /// issued in an order that starts the listener first, and both control channels are polled
        /// until both send final replies.
        /// </summary>
        private static void InternalTransfer(string source, string target,
                                         Ftp sourceFtp, Ftp targetFtp,
                                         AsyncOperation aop)
        {
            bool oldPassiveMode = sourceFtp.Passive;
            // Secure transfers need secureSiteToSite on the source and encrypted commands on both
            // connections.
            bool secureXfers = sourceFtp.secureSiteToSite &&
                               sourceFtp.encryptedCommandSent &&
                               targetFtp.encryptedCommandSent;

            // Ensure matching data transfer types:
            FileTransferType targetTT = sourceFtp.transferType;
            // The source's configured type and mode are applied to both servers, and each side is
            // changed only when it differs.
            if (sourceFtp.currentTransferType != (int)targetTT)
            {
                sourceFtp.DataTransferTypeInternal(targetTT, aop);
            }
            if (targetFtp.currentTransferType != (int)targetTT)
            {
                targetFtp.DataTransferTypeInternal(targetTT, aop);
            }
            // Ensure matching data transfer modes;
            FtpTransferMode targetXferMode = sourceFtp.configuredTransferMode;
            if (sourceFtp.transferMode != targetXferMode)
            {
                sourceFtp.InternalSetTransferMode(targetXferMode, aop);
            }
            if (targetFtp.transferMode != targetXferMode)
            {
                targetFtp.InternalSetTransferMode(targetXferMode, aop);
            }

            // Setup secure data connections:
            if (secureXfers)
            {
                // In secure mode the source keeps its passive setting and the target takes the
                // opposite. Both then establish protected data channels with the flag set to true.
                sourceFtp.SetPassiveInternal(oldPassiveMode, aop);
                targetFtp.SetPassiveInternal(!oldPassiveMode, aop);
                sourceFtp.EstablishSecureDataChannelInternal(true, aop);
                targetFtp.EstablishSecureDataChannelInternal(true, aop);
            }
            else
            {
                // Without secure transfers both sides are set to non-passive, and each server that
                // has encrypted commands still gets PBSZ/PROT with the flag set to false.
                sourceFtp.SetPassiveInternal(false, aop);
                targetFtp.SetPassiveInternal(false, aop);
                // PBSZ/PROT are only sent to sites where encrypted commands have been sent;
                if (sourceFtp.encryptedCommandSent)
                {
                    sourceFtp.EstablishSecureDataChannelInternal(false, aop);
                }

                if (targetFtp.encryptedCommandSent)
                {
                    targetFtp.EstablishSecureDataChannelInternal(false, aop);
                }
            }

            FtpResponse sourceResponse;
            FtpResponse targetResponse;
            IPEndPoint ep;
            bool supportsExtDataChannel;
            // The source's original passive setting decides which server listens. Its PASV or EPSV
            // reply is adjusted for the other server's address and sent to that server as PORT or
            // EPRT.
            if (oldPassiveMode)
            {
                // Source is passive:
                string cmd = sourceFtp.InternalEstablishPassiveDataConnection(out ep, out supportsExtDataChannel);
                sourceFtp.Execute(cmd, aop);
                sourceResponse = sourceFtp.ReadResponse(2, aop);
                EndPoint targetLocalIP2 = Helpers.CorrectPasvResponse(targetFtp.RemoteEndPoint, cmd, sourceResponse.RawResponse);
                targetFtp.Execute(Helpers.FormatPort(targetLocalIP2, supportsExtDataChannel), aop);
                targetFtp.ReadResponse(2, aop);

                // The target's STOR is issued first and must return 1xx, so the target is waiting
                // before RETR makes the source send data.
                targetFtp.Execute("STOR " + target, aop);
                targetResponse = targetFtp.ReadResponse(1, aop);
                sourceFtp.Execute("RETR " + source, aop);
                // Execute: Get 1xx, 2xx, 4xx or 5xx
                sourceResponse = sourceFtp.ReadResponse(0, aop);
                // Fail on failure code;
                if (sourceResponse.Group != 1 && sourceResponse.Group != 2)
                {
                    // The source may already report 2xx for a small file. Only 4xx and 5xx fail
                    // here.
                    throw new FtpException(sourceResponse);
                }
            }
            else
            {
                string cmd2 = targetFtp.InternalEstablishPassiveDataConnection(out ep, out supportsExtDataChannel);
                targetFtp.Execute(cmd2, aop);
                targetResponse = targetFtp.ReadResponse(2, aop);
                EndPoint sourceLocalIP2 = Helpers.CorrectPasvResponse(sourceFtp.RemoteEndPoint, cmd2, targetResponse.RawResponse);
                sourceFtp.Execute(Helpers.FormatPort(sourceLocalIP2, supportsExtDataChannel), aop);
                sourceFtp.ReadResponse(2, aop);

                // Start transfer:
                sourceFtp.Execute("RETR " + source, aop);
                // When the target listens, RETR goes to the source first and must return 1xx, and
                // then STOR is sent.
                sourceResponse = sourceFtp.ReadResponse(1, aop);
                targetFtp.Execute("STOR " + target, aop);
                // Execute: Get 1xx, 2xx, 4xx or 5xx
                targetResponse = targetFtp.ReadResponse(0, aop);
                if (targetResponse.Group != 1 && targetResponse.Group != 2)
                {
                    throw new FtpException(targetResponse);
                }
            }

            // Wait until both servers have sent their final replies:
            bool alreadyWaitingUserAbortDelay = false;
            bool sourceAbortSent = false;
            bool abortReplyReceived = false;
            int wutad_start = 0;
            while (true)
            {
                // The source is read while its last reply is still 1xx, or while an abort reply is
                // owed. The first reply after ABOR is counted as the abort reply, so
                // sourceResponse keeps the transfer's own reply.
                if (sourceResponse.Group == 1 || (sourceAbortSent && !abortReplyReceived))
                {
                    FtpResponse sourceResponse2 = sourceFtp.control.ReceiveResponse(aop);
                    if (sourceResponse2 != null)
                    {
                        sourceFtp.SetState(RemoteFileSystemState.Ready, aop);

                        if (sourceAbortSent && !abortReplyReceived)
                        {
                            abortReplyReceived = true;
                        }
                        else
                        {
                            sourceResponse = sourceResponse2;
                        }
                    }
                }

                if (targetResponse.Group == 1)
                {
                    FtpResponse targetResponse2 = targetFtp.control.ReceiveResponse(aop);
                    if (targetResponse2 != null)
                    {
                        // ReceiveResponse returning null means nothing has arrived yet. Any reply,
                        // including another 1xx, replaces the stored one.
                        targetFtp.SetState(RemoteFileSystemState.Ready, aop);
                        targetResponse = targetResponse2;
                    }
                }

                // The loop ends once neither side's latest reply is 1xx.
                if (sourceResponse.Group != 1 && targetResponse.Group != 1)
                {
                    break;
                }

                if (!alreadyWaitingUserAbortDelay)
                {
                    // Cancellation is checked under the source's startStopLock. Once it is seen,
                    // ABOR is sent if the source allows it, and a deadline of userAbortDelay ms
                    // starts.
                    lock (sourceFtp.startStopLock)
                    {
                        if (sourceFtp.IsCancellationRequested(aop))
                        {
                            if (sourceFtp.ShouldSendAbort())
                            {
                                sourceFtp.InternalAbort(aop);
                                sourceAbortSent = true;
                            }
                            alreadyWaitingUserAbortDelay = true;
                            wutad_start = Environment.TickCount;
                        }
                    }
                }
                else
                {
                    // For example, with userAbortDelay 5000, if both servers have not given final
                    // replies 5000 ms after cancellation, the transfer throws OperationAborted.
                    int wutad_diff = Environment.TickCount - wutad_start;
                    if (wutad_diff > sourceFtp.userAbortDelay)
                    {
                        throw new FtpException("Abort timeout exceeded.",
                                         FtpExceptionStatus.OperationAborted);
                    }
                }

                // Both control channels are polled every 10 ms.
                Thread.Sleep(10);
            }

            // The target must finish with 2xx. The source may end without 2xx only when the abort
            // reply was received.
            if (targetResponse.Group != 2)
            {
                throw new FtpException(targetResponse);
            }

            // Unless aborted, the source must have succeeded as well;
            if (sourceResponse.Group != 2 && !abortReplyReceived)
            {
                throw new FtpException(sourceResponse);
            }
        }

        #endregion Core Execution;
    }
}
