/*
 * Implements the FTP client's file-level commands over one shared control connection: creating
 * directories, deleting files, existence tests, directory listings, checksums, read and write
 * streams, and the feature negotiation done after logon. Public-facing wrappers first take the
 * control socket with EnterControlSocket, call EnsureReady, and release the socket in a finally
 * block, so at most one command exchange runs at a time; the Core methods assume the caller
 * already holds it. Feature and capability results (serverFeatures, featuresText, utf8Enabled,
 * sizeOnDirectories, mdtmOnDirectories) are cached per connection and cleared by ResetState.
 * Stream opening is the exception to the pairing rule: OpenReadStreamInternal and
 * OpenWriteStreamInternal keep the socket on success, and EndTransferInternal releases it.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using ComponentPro.Common;
using System.Globalization;
using System.Security;
using ComponentPro.IO;
using ComponentPro.Diagnostics;
using Comparison = System.StringComparison;
using ComponentPro.Net;
using ComponentPro.Compression;
using System.Collections;
using System.Threading;

namespace ComponentPro.Net
{
    public partial class Ftp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ITraceSource
    {
        #region Constructor, destructor, Dispose

        /// <summary>
        /// Cleans up resources associated with this instance.
        /// </summary>
        ~Ftp()
        {
            // Finalizer path: passes false, the disposing flag of the usual dispose pattern,
            // because other managed objects may already have been finalized when this runs.
            Dispose(false);
        }

        #endregion

        #region logon

        private void NegotiateMlstFacts(AsyncOperation t)
        {
            // Negotiation runs unless the option is explicitly set to false; an unset value counts
            // as true.
            if (!config.EnableFactsNegotiation.GetValueOrDefault(true))
                return;
            // MLST must be both advertised by the server (from FEAT, see DetectServerFeatures) and
            // allowed in enabledFeatures; otherwise no OPTS command is sent.
            if ((serverFeatures & enabledFeatures & FtpFeatures.MachineProcessingList) == 0)
                return;
            // The returned text is the fact list after the "MLST " keyword, such as
            // "type*;size*;modify;", where a trailing '*' marks a fact the server currently sends.
            string mlst = GetFeature("MLST");
            if (mlst == null)
                return;
            if (serverType == FtpServerType.GlobalScape && serverVersion >= 60 && serverVersion <= 70)    // GlobalScape 6.0-7.0
                mlst = mlst.ToLower(CultureInfo.InvariantCulture);
            StringBuilder sb = new StringBuilder();
            // Becomes true only when the wanted set differs from the server's current set: a
            // wanted fact without '*' (not yet on) or an unwanted fact with '*' (on but not
            // needed). If nothing differs, no command is sent.
            bool asterisk = false;
            foreach (string shortFact in mlst.Split(';'))
            {
                // Parse fact
                string fact = shortFact.Trim();
                bool factAsterisk = false;
                // The Length > 1 test keeps a lone "*" from being trimmed to an empty string.
                if (fact.Length > 1 && fact[fact.Length - 1] == '*')
                {
                    factAsterisk = true;
                    fact = fact.Substring(0, fact.Length - 1);    // Facts are not case-sensitive
                }

                switch (fact.ToLower(CultureInfo.InvariantCulture))
                {
                case "size":
                case "type":
                case "modify":
                case "create":
                case "perm":
                case "unix.owner":
                case "unix.group":
                case "unix.mode":
                case "win32.ea":
                    // Wanted facts are collected in the server's own order. Example:
                    // "type*;size;modify*;UNIX.mode*;" gives asterisk true (size is off) and sends
                    // "OPTS MLST type;size;modify;UNIX.mode;", the original spelling kept.
                    sb.Append(fact);
                    sb.Append(';');
                    if (!factAsterisk)
                        asterisk = true;
                    break;
                default:
                    if (factAsterisk)
                        asterisk = true;
                    break;
                }
            }
            // The reply is read but its code is not checked, so a refused OPTS leaves the server's
            // default fact set in place.
            if (asterisk && sb.Length > 0)
            {
                WriteCommand("OPTS MLST " + sb.ToString(), t);
                ReadResponse(0, t);
            }
        }

        #endregion

        #region MkDir

        /// <summary>
        /// Caller must already hold the control socket. The reply is expected to carry the created
        /// path in quotes, which is extracted and returned; the result may be null if no quoted
        /// path can be parsed.
        /// </summary>
        internal string CreateDirectoryCore(string directory, AsyncOperation t)
        {
            WriteCommand("MKD " + directory, t);
            string response = ReadResponse(2, t).RawResponse;
            return ResponseParser.ParseQuotedPath(response);
        }

        internal string CreateDirectoryInternal(string directory, ProgressFileItem cancel, AsyncOperation t)
        {
            // Holds the control socket for the whole MKD exchange; ProcessException runs before
            // the rethrow so failures are handled in one place.
            EnterControlSocket();
            try
            {
                EnsureReady();
                return CreateDirectoryCore(directory, t);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                LeaveControlSocket();
            }
        }

        #endregion

        #region DeleteFile

        internal void DeleteFileInternal(string path, ProgressFileItem cancel, AsyncOperation t)
        {
            // ExecuteCommand takes and releases the control socket itself, so no locking is needed
            // here.
            ExecuteCommand("DELE " + path, t);
        }

        #endregion

        #region FileExists

        /// <summary>
        /// Probes whether the server accepts this command on a directory by trying it on "." and
        /// classifying the reply. Callers cache the result, and Unknown is returned for replies
        /// that fit no rule, which lets the probe run again on the next call.
        /// </summary>
        private CommandSupport TestCommandOnDirectory(string command, AsyncOperation t)
        {
            WriteCommand(command + " .", t);
            FtpResponse response = ReadResponse(0, t);
            // A success reply on "." means the command works for directories.
            if (response.Group == 2)    // 2xx
                return CommandSupport.Yes;
            // A server reply with this exact text is taken to mean the command is accepted on
            // directories.
            if (response.Description.Equals("Mailbox Not Found.", Comparison.Ordinal))
                return CommandSupport.Yes;
            if (response.Code == 550 || response.Code == 451)
            {
                // Some servers reject "." itself; in that case the absolute working directory from
                // PWD is tried instead, so a server that merely dislikes "." is not marked No.
                if (response.Description.IndexOf("no such file or directory", Comparison.OrdinalIgnoreCase) >= 0)
                {
                    WriteCommand("PWD", t);
                    response = ReadResponse(0, t);
                    // Code 230 is excluded because an AS/400 server answers PWD with 230 when
                    // logged on into a library, and that reply holds no path.
                    if (response.Group == 2 && response.Code != 230)
                    {
                        string d = ResponseParser.ParseQuotedPath(response.RawResponse);
                        // Only an absolute path that starts with '/' is retried. A non-2xx reply
                        // to the retry is recorded as Unrecognized, not No.
                        if (d != null && d.Length > 0 && d[0] == '/')
                        {
                            WriteCommand(command + " " + d, t);
                            response = ReadResponse(0, t);
                            if (response.Group == 2)    // 2xx
                                return CommandSupport.Yes;
                            else
                                return CommandSupport.Unrecognized;
                        }
                    }
                }
                // Any 550 or 451 that did not lead to a successful retry is treated as the command
                // not working on directories.
                return CommandSupport.No;
            }
            else if (response.Code == 553 && response.Description.IndexOf("cannot read", Comparison.OrdinalIgnoreCase) >= 0)
                return CommandSupport.No;
            else if (response.Code == 500)
                return CommandSupport.Unrecognized;

            return CommandSupport.Unknown;
        }

        /// <summary>
        /// Sends FEAT once per connection and turns the advertised lines into the serverFeatures
        /// flag set that other methods test together with enabledFeatures.
        /// </summary>
        private void DetectServerFeatures(AsyncOperation t)
        {
            if (!config.DetectFeatures)
                return;
            // An empty, non-null featuresText makes every later GetFeature call return null, so no
            // extension is used on this server.
            if (serverType == FtpServerType.MsFtp5)    // Extensions are not fully compatible on MS FTP 5.0.
            {
                featuresText = "";
                return;
            }
            WriteCommand("FEAT", t);
            FtpResponse response = ReadResponse(0, t);
            if (response.Group == 2)    // 2xx
            {
                string responseText = ResponseParser.GetResponseText(response);
                featuresText = "";
                if (responseText != null)
                {
                    // The first line of the reply text is skipped (the FEAT header), and the
                    // remaining lines are kept for GetFeature. If there is no newline or it is at
                    // index 0, featuresText stays empty.
                    int index = responseText.IndexOf('\n');
                    if (index > 0)
                        featuresText = responseText.Substring(index + 1);
                }
            }
            else
                featuresText = "";

            // Built from scratch and assigned at the end, so features missing from this FEAT reply
            // are cleared rather than kept from earlier.
            FtpFeatures newFeatures = 0;
            if (GetFeature("MFMT") != null)
                newFeatures |= FtpFeatures.ModifyFileModificationTime;
            if (GetFeature("SSCN") != null)
                newFeatures |= FtpFeatures.SetSecuredClientNegotiation;
            if (GetFeature("PRET") != null)
                newFeatures |= FtpFeatures.PreTransferCommand;
            if (GetFeature("XCRC") != null)
                newFeatures |= FtpFeatures.CrcChecksum;
            if (GetFeature("XMD5") != null)
                newFeatures |= FtpFeatures.MD5Hash;
            if (GetFeature("XSHA1") != null)
                newFeatures |= FtpFeatures.SHA1Hash;
            if (GetFeature("HOST") != null)
                newFeatures |= FtpFeatures.Host;
            if (GetFeature("UTF8") != null)
                newFeatures |= FtpFeatures.UTF8;
            if (GetFeature("MLST") != null)
                newFeatures |= FtpFeatures.MachineProcessingList;
            string feat = GetFeature("MODE");
            // Zlib mode is recognised only when the MODE line is exactly "Z" or starts with "Z ";
            // for example "MODE Z" or "MODE Z;B" without the space gives no flag.
            if (feat != null && (feat == "Z" || feat.StartsWith("Z ", Comparison.Ordinal)))
                newFeatures |= FtpFeatures.ModeZlib;
            serverFeatures = newFeatures;
        }

        /// <summary>
        /// Sets utf8Enabled, which makes GetCommandEncoding switch command text to UTF-8. It stays
        /// false unless the server advertises UTF8, the feature is enabled, the server is not
        /// WS_FTP, and OPTS UTF8 ON gets a 2xx reply.
        /// </summary>
        private void NegotiateUtf8(AsyncOperation t)
        {
            if ((serverFeatures & enabledFeatures & FtpFeatures.UTF8) == 0)
            {
                utf8Enabled = false;
                return;
            }
            if (serverType == FtpServerType.WsFtp)
            {
                utf8Enabled = false;
                return;
            }
            FtpResponse response;
            if (serverType == FtpServerType.Gene6 || serverType == FtpServerType.Raiden)
            {
                // Gene6 and Raiden receive a CLNT identification first; its reply is read only to
                // keep the request and reply stream in step and is then discarded by the next
                // assignment.
                WriteCommand("CLNT ComponentProFTP", t);
                response = ReadResponse(0, t);
            }
            WriteCommand("OPTS UTF8 ON", t);
            response = ReadResponse(0, t);
            if (response.Group == 2) // 2xx
            {
                utf8Enabled = true;
                return;
            }
            utf8Enabled = false;
        }

        /// <summary>
        /// Caller must hold the control socket. Unless CwdDirectoryExists is set, the cheaper
        /// checks run first (MLST, then an MDTM and SIZE heuristic), and GetPathType is the
        /// fallback used when they give no answer.
        /// </summary>
        private bool DirectoryExistsCore(string path, AsyncOperation t)
        {
            FtpResponse response;
            if (!config.CwdDirectoryExists)
            {
                bool? nullableFileExists = ExistsByMlst(path, FtpFileType.Directory, t);
                if (nullableFileExists.HasValue)
                    return nullableFileExists.Value;

                // SIZE replies depend on the transfer type, so binary is selected first unless
                // transferTypeCode is already 1.
                if (transferTypeCode != 1)
                    SetTransferType(FileTransferType.Binary, t);

                DetectMdtmOnDirectories(t);
                DetectSizeOnDirectories(t);
                // The heuristic is only sound when MDTM works on directories but SIZE does not. A
                // path that answers MDTM but fails SIZE with a code other than 500 is then a
                // directory, and one that answers SIZE is a file.
                if (mdtmOnDirectories == CommandSupport.Yes && sizeOnDirectories == CommandSupport.No)
                {
                    WriteCommand("MDTM " + path, t);
                    response = ReadResponse(0, t);
                    // A 500 reply means the command is unrecognised here, so the code drops to the
                    // GetPathType fallback instead of deciding.
                    if (response.Code != 500)
                    {
                        if (response.Group != 2)
                            return false;
                        WriteCommand("SIZE " + path, t);
                        response = ReadResponse(0, t);
                        if (response.Group == 2)
                            return false;
                        // Reaching the end of this block with SIZE answering 500 also falls
                        // through to GetPathType.
                        if (response.Code != 500)
                            return true;
                    }
                }
            }
            string end;
            return GetPathType(path, out end, t) == PathType.Directory;
        }

        internal bool DirectoryExistsInternal(string path, AsyncOperation t)
        {
            EnterControlSocket();
            try
            {
                EnsureReady();
                bool r;
                // "." and "/" are answered without any server traffic.
                if (path == "." || path == "/")    // Root directory always exists.
                    r = true;
                else
                {
                    r = DirectoryExistsCore(path, t);
                    // A path ending in a separator that was reported missing is tried once more
                    // without trailing separators, so "/pub/" is retried as "/pub".
                    if (!r && path.Length > 1 && Array.IndexOf(DirectorySeparators, path[path.Length - 1]) >= 0)
                        r = DirectoryExistsCore(path.TrimEnd(FileSystemPath.DefaultDirectorySeparators), t);
                }
                return r;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                LeaveControlSocket();
            }
        }
        #endregion

        #region Disconnect

        /// <summary>
        /// Sends QUIT when the connection is in a state that allows it, then always marks the
        /// control connection Closed. Returns the server's raw QUIT reply, or "" if none was read.
        /// </summary>
        private string QuitInternal(AsyncOperation t)
        {
            // In the Closing state the control socket is not entered here; in every other state it
            // is taken before the state checks.
            bool async = rfsState != RemoteFileSystemState.Closing;
            if (async)
                EnterControlSocket();
            try
            {
                // An Idle connection has nothing to close, so the socket is released and ""
                // returned without sending anything.
                if (rfsState == RemoteFileSystemState.Idle)
                {
                    if (async)
                        LeaveControlSocket();
                    return "";
                }
                try
                {
                    // QUIT is not sent in the Transferring or AbortingTransfer states; in those
                    // states the connection is closed without it.
                    if (rfsState != RemoteFileSystemState.Transferring && rfsState != RemoteFileSystemState.AbortingTransfer)
                    {
                        WriteCommand("QUIT", t);
                        FtpResponse response = ReadResponse(2, t);
                        return response.RawResponse;
                    }
                }
                catch (InvalidOperationException) { }
                catch (FtpException) { }
                catch (TlsException) { }
                finally
                {
                    // Runs whether QUIT succeeded, was skipped, or failed with one of the three
                    // caught exception types, so the connection ends Closed in each of these
                    // cases.
                    SetConnectionState(ControlConnectionState.Closed, t);
                }
                // Reached after a skipped QUIT or a swallowed exception.
                return "";
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        #endregion

        #region Command encryption

        /// <summary>
        /// Encrypts only the argument part of a command (text after the first space) and keeps the
        /// verb in plain text. The argument bytes are zero-padded to a whole number of output
        /// blocks, transformed in place, and Base64-encoded with '=' padding removed.
        /// </summary>
        private string EncryptCommandArgument(string command, Encoding encoding, ICryptoTransform transform)
        {
            int index = command.IndexOf(' ');
            // Commands without a space, or with nothing after it, are returned unchanged.
            if (index < 0)
                return command;
            string argument = command.Substring(index + 1);
            if (argument.Length == 0)
                return command;
            int blockSize = transform.OutputBlockSize;
            byte[] data = encoding.GetBytes(argument);
            // Example with an 8-byte block size: a 5-byte argument is copied into an 8-byte
            // zero-filled buffer, and a 13-byte one into 16 bytes; an argument of exactly 16 bytes
            // is not padded.
            if (data.Length % blockSize != 0)
            {
                byte[] padded = new byte[blockSize * (data.Length / blockSize + 1)];
                data.CopyTo(padded, 0);
                data = padded;
            }
            transform.TransformBlock(data, 0, data.Length, data, 0);
            // The result keeps the original verb and space, for example "CWD " followed by the
            // unpadded Base64 text.
            return command.Substring(0, index + 1) + Convert.ToBase64String(data).TrimEnd('=');
        }

        #endregion

        #region ProcessPostTransferReply

        /// <summary>
        /// Ends a stream transfer started by OpenReadStreamInternal or OpenWriteStreamInternal and
        /// releases the control socket those methods kept on success, so it must be called once per
        /// opened stream.
        /// </summary>
        internal void EndTransferInternal(bool throwException)
        {
            try
            {
                // In Block mode the data strategy is kept for reuse by the next transfer; in other
                // modes it is dropped.
                if (transferMode != FtpTransferMode.Block)
                    dataStrategy = null;
                dataStream = null;
                SetTransferState(TransferState.None);
            }
            finally
            {
                // In finally so the control socket is freed even if resetting the transfer state
                // throws.
                LeaveControlSocket();
            }
        }

        #endregion

        #region SendCommand

        /// <summary>
        /// Runs one command and reads its reply while holding the control socket, and is the
        /// locking wrapper used by DeleteFileInternal, GetCurrentDirectoryInternal and
        /// GetLastWriteTimeInternal. It passes 2 to ReadResponse, unlike the callers that pass 0
        /// and then check response.Group themselves.
        /// </summary>
        private FtpResponse ExecuteCommand(string command, AsyncOperation t)
        {
            EnterControlSocket();
            try
            {
                EnsureReady();
                WriteCommand(command, t);
                FtpResponse r = ReadResponse(2, t);
                return r;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                LeaveControlSocket();
            }
        }

        #endregion

        #region FileExistsInternal

        /// <summary>
        /// Caller must hold the control socket. Order of checks: MLST if usable, then a directory
        /// listing when SIZE is known not to work on files, then SIZE, checked against GetPathType
        /// when SIZE also succeeds on directories.
        /// </summary>
        private bool FileExistsCore(string path, AsyncOperation t)
        {
            bool? fileExists = ExistsByMlst(path, FtpFileType.File, t);
            if (fileExists.HasValue)
                return fileExists.Value;

            if (transferTypeCode != 1)
                SetTransferType(FileTransferType.Binary, t);

            // With sizeOnFiles set to No, SIZE cannot tell anything, so the answer comes from a
            // listing instead.
            if (sizeOnFiles == CommandSupport.No)
                return FileExistsByListing(path, t);

            // The SIZE probe on directories runs first so the reply below can be interpreted: a
            // SIZE success proves a file only if directories never answer SIZE.
            DetectSizeOnDirectories(t);
            WriteCommand("SIZE " + path, t);
            FtpResponse response = ReadResponse(0, t);
            if (response.Group == 2)    // 2xx
            {
                if (sizeOnDirectories == CommandSupport.No)
                    return true;
                // SIZE succeeds on directories too, so a success does not settle the type and
                // GetPathType decides.
                if (sizeOnDirectories == CommandSupport.Yes)
                {
                    string end;
                    return GetPathType(path, out end, t) == PathType.File;
                }
            }
            // A 500 reply means SIZE is not understood at all, so the existence test cannot be
            // answered and throws instead of reporting false.
            if (response.Code == 500)
                throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);
            return false;
        }

        internal bool FileExistsInternal(string path, AsyncOperation t)
        {
            // Single-character "." or "/" returns false without taking the control socket.
            if (path.Length == 1)
            {
                // Root directory and current directory never exist.
                char pathChar = path[0];
                if (pathChar == '.' || pathChar == '/')
                    return false;
            }
            EnterControlSocket();
            try
            {
                EnsureReady();
                return FileExistsCore(path, t);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                LeaveControlSocket();
            }
        }

        #endregion

        #region GetCurrentDirectory

        /// <summary>
        /// Caller must hold the control socket. Sends PWD on each call and does not cache the
        /// result, unlike GetCurrentDirectoryInternal. Returns null for a 230 reply.
        /// </summary>
        internal string GetCurrentDirectoryCore(AsyncOperation t, bool setCwdToLibrary)
        {

            // Send PWD command
            WriteCommand("PWD", t);
            FtpResponse response = ReadResponse(0, t);

            if (response.Group != 2)
                throw new FtpException(response);

            // Logged on in a specific library on an AS/400 FTP server
            if (response.Code == 230)
                return null;

            // Parse response
            string path;
            string end;
            path = ResponseParser.ParseQuotedPath(response.RawResponse, out end);
            if (path == null)
                throw new FtpException(String.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);

            // When the reply ends with this text and AS/400 name formatting is not disabled, the
            // quoted value names a library, and the path is looked up separately.
            if (end.Equals(" is current library.", Comparison.Ordinal) && config.DisableAs400NameFormatCommand == false)
            {
                path = GetAs400LibraryPath(t);
            }

            return path;
        }

        /// <summary>
        /// Returns the cached currentDirectory when set, without contacting the server. A
        /// successful parse fills the cache, but a 230 reply returns "" and leaves it empty, so the
        /// next call sends PWD again.
        /// </summary>
        internal string GetCurrentDirectoryInternal(AsyncOperation t)
        {
            if (currentDirectory != null)
                return currentDirectory;

            // Send PWD command
            FtpResponse response = ExecuteCommand("PWD", t);

            // Logged on in a specific library on an AS/400 FTP server
            if (response.Code == 230)
                return "";

            // Parse response
            string path = ResponseParser.ParseQuotedPath(response.RawResponse);
            if (path == null)
                throw new FtpException(String.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);

            // Success
            currentDirectory = path;
            return path;
        }

        #endregion

        #region GetReadStream/GetWriteStream

        /// <summary>
        /// Starts a RETR download and returns a stream over the data connection. On success the
        /// control socket stays held until EndTransferInternal, and on failure it is released
        /// before ProcessException.
        /// </summary>
        private Stream OpenReadStreamInternal(string path, SeekOrigin origin, long offset, AsyncOperation t)
        {
            EnterControlSocket();
            try
            {
                EnsureReady();

                // Get file size
                long fileSize = origin == SeekOrigin.End || (GetItemInfoPartsBeforeTransferring(null, false) & FileInfoPart.Size) != 0 ?
                        GetFileLengthCore(path, t) : -1;

                // Adjust position according to seek origin
                if (origin == SeekOrigin.End)
                    offset += fileSize;

                if (offset < 0)
                    throw new FtpException("Cannot seek before the beginning of the file.", FtpExceptionStatus.OperationFailed);

                // Retrieve file
                string command = "RETR " + path;
                // The new strategy receives the previous dataStrategy, which may be a kept
                // Block-mode strategy.
                dataStrategy = new DownloadStreamStrategy(true, this, dataStrategy, command, offset, fileSize, t);

                // Send start command and open data connection
                StartTransfer(command, false, dataStrategy, offset, TransferState.Downloading, t);
                dataStream = new TransferStreamWrapper(dataStrategy);
                // The configured read and write rate limits are copied onto the new wrapper, so
                // limit changes after this point do not affect an open stream.
                dataStream.MaximumReadKilobytesPerSecond = maximumReadKilobytesPerSecond;
                dataStream.MaximumWriteKilobytesPerSecond = maximumWriteKilobytesPerSecond;
                Stream rs = dataStream;

                // In Zlib mode the caller reads decompressed data through ZlibStream layered on
                // the throttled wrapper.
                if (transferMode == FtpTransferMode.Zlib)
                    rs = new ZlibStream(rs);

                return rs;
            }
            catch (Exception ex)
            {
                LeaveControlSocket();
                ProcessException(ex);
                throw;
            }
        }

        #endregion

        internal Encoding GetCommandEncoding()
        {
            // UTF-8 only after a successful OPTS UTF8 ON (see NegotiateUtf8); otherwise the
            // configured encoding.
            return utf8Enabled ? Encoding.UTF8 : encoding;
        }

        #region Server specific commands

        /// <summary>
        /// Looks up a feature line in the FEAT text, case-insensitively and line by line. Returns
        /// null when the line is absent, "" when it has no argument (the unmatched group gives an
        /// empty $1), and the text after the first space otherwise, such as "Z" for "MODE Z".
        /// </summary>
        private string GetFeature(string command)
        {
            if (featuresText == null)
                return null;
            // The command name is inserted into the pattern as it is, so it must contain no
            // regular-expression metacharacters.
            string pattern = String.Format("^{0}(?:\\x20(.*))?$", command);
            Regex re = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Match m = re.Match(featuresText);
            if (!m.Success)
                return null;
            return m.Result("$1");
        }

        internal DateTime GetLastWriteTimeInternal(string path, AsyncOperation t)
        {
            // MLST is used when the connection supports it and ForceMdtm is not set; the two
            // replies have different formats and are parsed by different routines.
            bool useMlst = UseMlst && config.ForceMdtm == false;
            FtpResponse response = ExecuteCommand((useMlst ? "MLST " : "MDTM ") + FormatPathArgument(path), t);
            try
            {
                if (useMlst)
                    return ParseMlstTime(response);
                return ResponseParser.ParseModificationTime(response.RawResponse);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Locking wrapper around GetFileLengthCore for callers that do not yet hold the control
        /// socket.
        /// </summary>
        internal long GetFileLengthInternal(string path, AsyncOperation t)
        {
            EnterControlSocket();
            try
            {
                EnsureReady();
                return GetFileLengthCore(path, t);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                LeaveControlSocket();
            }
        }

        #endregion

        #region GetFiles

        /// <summary>
        /// Builds the listing command (MLSD or LIST) and a context that records the full directory
        /// path given to parsed items, then runs the listing through ExecuteListing and returns the
        /// collected items. Preparation errors go through ProcessException; ExecuteListing handles
        /// its own errors.
        /// </summary>
        internal FileInfoCollection ListDirectoryInternal(string directory, string searchPattern, SearchCondition condition, ListDirFlags options, AsyncOperation t)
        {
            FtpFileInfoCollection items = new FtpFileInfoCollection();
            string command;
            DirectoryListingContext context;
            try
            {
                EnsureReady();

                // Kept unchanged because directory may be rewritten below, while the listing
                // context needs the path as the caller gave it.
                string originalDirectory = directory;
                if ((options & ListDirFlags.Directory) != 0 && directory != null)
                {
                    // In this mode the server is first moved into the directory, and LIST or MLSD
                    // is sent without a path argument.
                    if (listInCurrentDirectory)
                    {
                        ChangeDirectoryCore(directory, t);
                        directory = null;
                    }
                    else if (relativeDirectory != null && !IsPathRooted(directory))
                    {
                        // Example: relativeDirectory "docs" and directory "docs/a" gives "a"; a
                        // relative path outside "docs" is combined with baseDirectory.
                        if (IsSubPathOf(directory, relativeDirectory))
                            directory = directory.Substring(relativeDirectory.Length + 1);
                        else
                            directory = CombinePath(baseDirectory, directory);
                    }
                }

                // Create command
                FtpListingType listingType;
                // BulletProof servers always get LIST even when MLSD is advertised and enabled.
                bool useMlsd = serverType != FtpServerType.BulletProof && ((serverFeatures & enabledFeatures & FtpFeatures.MachineProcessingList) != 0);
                if (useMlsd)
                {
                    command = "MLSD";
                    // Only the MLSD path goes through FormatPathArgument; LIST receives the path
                    // as it is.
                    directory = FormatPathArgument(directory);
                    listingType = FtpListingType.MachineProcessingList;
                }
                else
                {
                    command = "LIST";
                    if (config.ListHiddenFiles)
                    {
                        command += " -la";
                    }
                    listingType = FtpListingType.List;
                }

                if (directory != null && directory.Length > 0)
                {
                    command += " " + directory;
                }

                // Create listing context
                string c;
                // Works out the absolute directory for the context. Example: currentDirectory
                // "/home" and originalDirectory "pub" gives "/home/pub"; a rooted
                // originalDirectory is used as it is; with neither cached directory nor a path, c
                // is null.
                if (baseDirectory == null)
                {
                    if (currentDirectory == null)
                        c = originalDirectory;
                    else if (string.IsNullOrEmpty(originalDirectory))
                        c = currentDirectory;
                    else if (!IsPathRooted(originalDirectory))
                        c = CombinePath(currentDirectory, originalDirectory);
                    else
                        c = originalDirectory;
                }
                else if (!IsPathRooted(originalDirectory))
                    c = FileSystemPath.Combine(FileSystemPath.Combine(baseDirectory, relativeDirectory), directory);
                else
                    c = originalDirectory;
                context = new DirectoryListingContext(t, items, this, condition, options, c, originalDirectory, searchPattern, listingType);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }

            // Send start command and open listing socket
            ExecuteListing(command, context, t);

            return items;
        }

        /// <summary>
        /// Reads the modification time from an MLST reply, trying the MLST fact parser first and
        /// the fallback listing parser second; throws if neither understands the line.
        /// </summary>
        private DateTime ParseMlstTime(FtpResponse response)
        {
            string line = ResponseParser.GetMlstLine(response.RawResponse);
            FtpFileInfo info = FtpFileInfo.Parse(this, line, FtpListingType.MachineProcessingList, true);
            if (info == null)
                info = ListingParser.ParseFallback(this, line, true);
            if (info == null)
                throw new FtpException("Invalid item format.", FtpExceptionStatus.UnknownError, response);
            return info.LastWriteTime;
        }

        #endregion

        #region GetFileNames

        /// <summary>
        /// Chooses between PASV and extended EPSV and reports the control connection's remote
        /// endpoint. EPSV is used when forced by configuration or when that endpoint is not IPv4
        /// (PASV replies can only carry an IPv4 address); the endpoint is null if the remote end
        /// point is not an IPEndPoint.
        /// </summary>
        private string GetPassiveCommand(out IPEndPoint fileTransferEndpoint, out bool isExtendedCommand)
        {
            fileTransferEndpoint = controlSocket.RemoteEndPoint as IPEndPoint;
            if (this.config.ForceExtendedDataChannelCommand)
            {
                isExtendedCommand = true;
                return "EPSV";
            }
            if (fileTransferEndpoint != null)
            {
                IPAddress address = fileTransferEndpoint.Address;
                if (address.AddressFamily != AddressFamily.InterNetwork)
                {
                    isExtendedCommand = true;
                    return "EPSV";
                }
            }
            isExtendedCommand = false;
            return "PASV";
        }

        /// <summary>
        /// Runs a listing of the chosen type and returns the collected names as a string array.
        /// Unlike ListDirectoryInternal, it does not rewrite the path, and only MLSD paths are
        /// formatted.
        /// </summary>
        private string[] GetNamesInternal(string path, FtpListingType listingType, SearchCondition condition, AsyncOperation t)
        {
            ArrayList items = new ArrayList();
            string command;
            NameListingContext context;
            try
            {
                EnsureReady();
                // Create command
                switch (listingType)
                {
                case FtpListingType.List:
                    command = "LIST";
                    if (config.ListHiddenFiles)
                        command += " -la";
                    break;
                case FtpListingType.MachineProcessingList:
                    path = FormatPathArgument(path);
                    command = "MLSD";
                    break;
                case FtpListingType.NameList:
                    command = "NLST";
                    break;
                default:
                    // Thrown before any command is sent, and passed through ProcessException by
                    // the catch below.
                    throw new ArgumentException("Unknown listing type.", "listingType");
                }

                // Add search pattern to the command
                if (path != null && path.Length > 0)
                {
                    command += " " + path;
                }

                // Create listing context
                context = new NameListingContext(t, this, condition, ListDirFlags.None, listingType, items, null);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }

            // Send start command and open listing socket
            ExecuteListing(command, context, t);

            return (string[])items.ToArray(typeof(string));
        }

        #endregion

        #region Checksum

        /// <summary>
        /// Asks the server for a checksum with the XMD5, XSHA1 or XCRC extension, optionally over a
        /// byte range, and parses the hex digest from the reply. The feature must be both
        /// advertised by the server and enabled.
        /// </summary>
        internal Checksum GetFileChecksumInternal(FileChecksumType algorithm, string path, long beginPosition, long length, AsyncOperation t)
        {
            FtpFeatures featureCode;
            string featureName;
            switch (algorithm)
            {
            case FileChecksumType.MD5:
                featureCode = FtpFeatures.MD5Hash;
                featureName = "XMD5";
                break;
            case FileChecksumType.SHA1:
                featureCode = FtpFeatures.SHA1Hash;
                featureName = "XSHA1";
                break;
            case FileChecksumType.Crc:
                featureCode = FtpFeatures.CrcChecksum;
                featureName = "XCRC";
                break;
            default:
                throw new ArgumentOutOfRangeException("algorithm", algorithm, "Argument is out of range of valid values.");
            }

            EnterControlSocket();
            try
            {
                EnsureReady();

                if ((serverFeatures & enabledFeatures & featureCode) == 0)
                    throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed);

                // Paths containing spaces are quoted so the server can tell the path apart from
                // the range numbers that may follow.
                if (path.IndexOf(' ') >= 0)
                    path = "\"" + path + "\"";

                if (length > -1)
                {
                    // The range is sent as start and end position. Example: begin 100 and length
                    // 500 sends "XCRC file 100 600"; for Gene6 the end becomes 500.
                    long afterEndPosition = length + beginPosition;
                    if (serverType == FtpServerType.Gene6)
                    {
                        // Bug in Gene6
                        afterEndPosition = length;
                    }
                    WriteCommand(String.Format("{0} {1} {2} {3}", featureName, path, beginPosition, afterEndPosition), t);
                }
                else
                {
                    WriteCommand(String.Format("{0} {1}", featureName, path), t);
                }
                FtpResponse response = ReadResponse(2, t);

                // The digest is taken from the reply's description text, read as hex bytes.
                byte[] result = ChecksumParser.ParseHex(response.Description);
                Checksum checksum = new Checksum(algorithm, result);

                return checksum;
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                LeaveControlSocket();
            }
        }

        /// <summary>
        /// Lists the checksum types the server advertises, in the order Crc, MD5, SHA1. It tests
        /// serverFeatures only, not enabledFeatures, so GetFileChecksumInternal can still refuse a
        /// listed type. Throws when not logged on.
        /// </summary>
        public FileChecksumType[] GetSupportedFileChecksumTypes()
        {
            FileChecksumType[] supported;
            lock (syncRoot)
            {
                if (!loggedOn)
                    throw new InvalidOperationException("Not logged on.");
                ArrayList list = new ArrayList();
                if ((serverFeatures & FtpFeatures.CrcChecksum) != 0)
                    list.Add(FileChecksumType.Crc);
                if ((serverFeatures & FtpFeatures.MD5Hash) != 0)
                    list.Add(FileChecksumType.MD5);
                if ((serverFeatures & FtpFeatures.SHA1Hash) != 0)
                    list.Add(FileChecksumType.SHA1);
                supported = (FileChecksumType[])list.ToArray(typeof(FileChecksumType));
            }

            return supported;
        }
        #endregion

        #region ServerFeatures

        private string GetSystemName(AsyncOperation t)
        {
            // Send SYST command
            string response = SendCommandChecked("SYST", t).RawResponse;

            // Parse response (System name and version)
            return ResponseParser.ParseSystemName(response);
        }

        #endregion ServerFeatures

        #region SendStore

        /// <summary>
        /// Starts an upload and returns a writable stream. As with the read stream, the control
        /// socket stays held on success until EndTransferInternal and is released on failure.
        /// </summary>
        private Stream OpenWriteStreamInternal(string path, SeekOrigin origin, long offset, AsyncOperation t)
        {
            EnterControlSocket();
            try
            {
                EnsureReady();
                // StorCommand can replace STOR with another store verb; the path is added after a
                // single space.
                string command = (config.StorCommand ?? "STOR") + ' ' + path;

                // Adjust position according to seek origin
                if (origin == SeekOrigin.End && offset == 0)
                    command = "APPE " + path;
                else if (origin == SeekOrigin.End)
                    offset += GetFileLengthCore(path, t);

                // Invalid start position
                if (offset < 0)
                    throw new FtpException("Cannot seek before the beginning of the file.", FtpExceptionStatus.OperationFailed);

                // Send store command
                dataStrategy = new UploadStreamStrategy(true, this, dataStrategy, command, offset, path, -1, t);

                // Send start command and open data connection
                StartTransfer(command, false, dataStrategy, offset, TransferState.Uploading, t);
                dataStream = new TransferStreamWrapper(dataStrategy);
                dataStream.MaximumReadKilobytesPerSecond = maximumReadKilobytesPerSecond;
                dataStream.MaximumWriteKilobytesPerSecond = maximumWriteKilobytesPerSecond;
                Stream rs = dataStream;

                if (transferMode == FtpTransferMode.Zlib)
                    rs = new ZlibStream(rs, config.CompressionLevel);

                return rs;
            }
            catch (Exception ex)
            {
                LeaveControlSocket();
                ProcessException(ex);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Probes only while the cached value is Unknown, so a server is asked at most once per
        /// connection unless the probe itself gives Unknown.
        /// </summary>
        private void DetectMdtmOnDirectories(AsyncOperation t)
        {
            if (mdtmOnDirectories == CommandSupport.Unknown)
                mdtmOnDirectories = TestCommandOnDirectory("MDTM", t);
        }

        private void DetectSizeOnDirectories(AsyncOperation t)
        {
            if (sizeOnDirectories == CommandSupport.Unknown)
                sizeOnDirectories = TestCommandOnDirectory("SIZE", t);
        }

        /// <summary>
        /// Returns every per-connection field to its starting value under syncRoot, including the
        /// capability caches, so a new connection probes and negotiates again.
        /// </summary>
        private void ResetState()
        {
            lock (syncRoot)
            {
                controlSocket = null;
                lastResponse = null;
                isInControlSocketCriticalSection = false;
                currentDirectory = null;
                loggedOn = false;
                siteAuthDone = false;
                featuresText = null;
                utf8Enabled = false;
                serverFeatures = 0;
                // -1 matches no transfer type, so the next transfer-type check always sends a
                // command.
                transferTypeCode = -1;
                transferMode = FtpTransferMode.Stream;
                reservedBlock = false;
                controlSocketTrace = null;
                dataSocketTrace = null;
                tracesStorage = null;
                tracesLimit = 0;
                archivedTraces = 0;
                serverType = FtpServerType.Unknown;
                serverVersion = 0;
                sizeOnDirectories = CommandSupport.Unknown;
                mdtmOnDirectories = CommandSupport.Unknown;
                sizeOnFiles = CommandSupport.Unknown;
                // Starts as true and can only be lowered by later code.
                supportsNlstA = true;
                readTimeout = null;
                writeTimeout = null;
                transferStatistics = null;
                reportProgressCountdown = 0;
                listingHandlerError = null;
                isSecured = false;
                dataChannelProtection = DataChannelProtection.NotSet;
                lastCommand = null;
                sendingHelpCommand = false;
                helpResponseText = null;
                securityMode = SslSecurityMode.None;
                tlsParameters = null;
                proxyClient = null;
            }
        }

        private static FtpException CreateOperationFailedException(string message, Exception innerException)
        {
            return new FtpException(message, innerException, FtpExceptionStatus.OperationFailed);
        }

        /// <summary>
        /// Tests whether an IPv4 address falls in the private ranges or in loopback. Addresses of
        /// any other family return false.
        /// </summary>
        private static bool IsPrivateAddress(IPAddress ip)
        {
            if (ip.AddressFamily != AddressFamily.InterNetwork)
                return false;
            byte[] bytes = ip.GetAddressBytes();
            if (bytes.Length != 4)
                return false;
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes, 0, bytes.Length);
            uint number = BitConverter.ToUInt32(bytes, 0);
            return (number & 0xff000000) == 0x0a000000 ||   // 10.0.0.0/8
                (number & 0xfff00000) == 0xac100000 ||      // 172.16.0.0/12
                (number & 0xffff0000) == 0xc0a80000 ||      // 192.168.0.0/16
                (number & 0xffff0000) == 0xc0a80000 ||      // 192.168.0.0/16
                (number & 0xff000000) == 0x7f000000;        // 127.0.0.0/8
        }

        /// <summary>
        /// Tests existence and type with a single MLST. Returns null whenever MLST is unused or the
        /// reply is not 250, so callers fall back to other checks, and returns true only when the
        /// reported type matches fileType.
        /// </summary>
        private bool? ExistsByMlst(string path, FtpFileType fileType, AsyncOperation t)
        {
            if (UseMlst == false)
                return null;

            WriteCommand("MLST " + FormatPathArgument(path), t);
            FtpResponse response = ReadResponse(0, t);
            if (response.Code != 250)   // 'Requested file action okay, completed.'.
            {
                switch (response.Code)
                {
                case 500: // Syntax error, command unrecognized
                    if (response.Description.IndexOf("command unrecognized", Comparison.Ordinal) >= 0)
                        return null;
                    break;
                case 550:
                    if (response.Description == "Can't check for file existence")
                        return null;
                    break;
                }
                return null;
            }

            string responseText = ResponseParser.GetMlstLine(response.RawResponse);
            string type = ListingParser.GetFactType(responseText);
            // A 250 reply without a type fact counts as not found rather than undetermined.
            if (type == null)
                return false;
            switch (type)
            {
            case "dir":
            case "cdir":
            case "pdir":
                return fileType == FtpFileType.Directory;
            case "file":
                return fileType == FtpFileType.File;
            }
            // Types with the "os." prefix are counted as files.
            if (type.StartsWith("os.", Comparison.Ordinal))
                return fileType == FtpFileType.File;
            return false;
        }

        /// <summary>
        /// Waits by polling every millisecond until CanEnterControlSocket allows entry, then marks
        /// the critical section as taken under syncRoot. Each successful call must be matched by
        /// LeaveControlSocket. The wait ends with ObjectDisposedException if the object is disposed
        /// meanwhile.
        /// </summary>
        private void EnterControlSocket()
        {
            while (true)
            {
                lock (syncRoot)
                {
                    if (rfsState == RemoteFileSystemState.Disposed)
                        throw new ObjectDisposedException("Ftp", "Ftp object was disposed.");
                    if (CanEnterControlSocket())
                    {
                        isInControlSocketCriticalSection = true;
                        break;
                    }
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Sends SITE AUTH only to Tumbleweed servers over a secured control connection that
        /// presented a client certificate. A non-2xx reply is ignored and leaves siteAuthDone
        /// false.
        /// </summary>
        private void SendSiteAuth(AsyncOperation t)
        {
            if (serverType != FtpServerType.Tumbleweed)
                return;
            if (!isSecured)
                return;
            TlsSocket secureSocket = controlSocket.SecureSocket;
            if (secureSocket == null)
                return;
            if (secureSocket.ClientCertificate == null)
                return;
            WriteCommand("SITE AUTH", t);
            FtpResponse response = ReadResponse(0, t);
            if (response.Group == 2)  // 2xx 
                siteAuthDone = true;
        }
    }
}
