/*
 * Implements the FTP command and reply layer of the Ftp class: log-on, directory listings,
 * download and upload stream setup, checksum requests, explicit TLS negotiation, REIN, ABOR and
 * reading server replies. Many operations follow one pattern: BeginExecution waits under the fb
 * lock until the instance is ready, BeginTransaction opens a bracket, commands go out through
 * SendInternalFtpCommand and replies come back through GetResponse, exceptions pass through
 * ProcessException and are rethrown, and EndTransaction closes the bracket. GetResponse reads only
 * in the DeepBusy state and moves the state on according to the reply group, while PollResponse
 * reads without blocking and sends keep-alive NOOPs. The server type in ev and the feature bits in
 * fa and eh choose between command variants such as MLSD or LIST, and ResetMostMemberVariables
 * returns this shared state to its starting values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

using ComponentPro;
using ComponentPro.Compression;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides a wrapper around FTP commands and responses.
    /// </summary>
    /// <threadsafety static="true" instance="true" />
    public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem
    {
        #region Encoding

        /// <summary>
        /// Returns UTF-8 whenever fe is set, whatever ei holds; ResetMostMemberVariables clears fe,
        /// so after a reset the result is ei until fe is set again.
        /// </summary>
        internal Encoding GetEncoding()
        {
            if (fe)
            {
                return Encoding.UTF8;
            }

            return ei;
        }

        #endregion

        #region TVFS support

        // Returns item path relative of the current directory.
        private String GetActualName(String itemName)
        {
            // With no ej text there is nothing to search, so null is returned here just as for a
            // missing match, and callers cannot tell the two cases apart.
            if (ej == null)
            {
                return null;
            }

            // Regex.Escape makes characters such as '.' or '+' in itemName match literally, and
            // with Multiline the ^ and $ anchor each line of ej. A line therefore matches when it
            // is exactly the name or the name followed by a space and more text. Example: itemName
            // 'Data' and a line 'data /home/data' yield '/home/data', because of IgnoreCase.
            var re = new Regex(String.Format("^{0}(?:\\x20(.*))?$", Regex.Escape(itemName)),
                                RegexOptions.IgnoreCase | RegexOptions.Multiline);

            var match = re.Match(ej);

            if (!match.Success)
            {
                return null;
            }

            // When the matching line is the bare name, group 1 did not take part and Result("$1")
            // yields an empty string, not null.
            return match.Result("$1");
        }

        #endregion

        #region Directories

        internal DateTime GetModificationTime(string path, AsyncOperation ao)
        {
            // MDTM is used when MLST is off or ey.ForceMdtm is set; the two replies have different
            // formats, so the same flag also selects the parser below.
            var mlstEnabled = UseMlst && !ey.ForceMdtm;

            var response = ExecuteTransaction((mlstEnabled ? "MLST " : "MDTM ") + 
                ProcessOutputPath(path), ao);

            try
            {
                if (mlstEnabled)
                {
                    return GetTimestampFromMlstResponse(response);
                }
                else
                {
                    return FtpStatisticsReader.ParseMdtmResponse(response.RawResponse);
                }
            }
            catch (Exception e)
            {
                // Only parse failures reach this handler; ProcessException logs them and, if the
                // object was disposed meanwhile, throws its own FtpException instead of reaching
                // the rethrow.
                ProcessException(e);
                throw;
            }
        }

        /// <summary>
        /// Gets the length of an object on the server in bytes.
        /// </summary>
        /// <param name="path">The name of the object to get the length from, relative to the current remote directory or absolute.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        /// <returns>The length of the specified object in bytes.</returns>
        internal Int64 GetLength(String path, AsyncOperation ao)
        {
            // Waits until the instance is ready, then brackets the size query in a transaction;
            // EndTransaction runs in finally, so the bracket is closed on both the success and the
            // failure path.
            BeginExecution();

            try
            {
                BeginTransaction();
                return GetLengthCore(path, ao);
            }
            catch (Exception e)
            {
                ProcessException(e);
                throw;
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Builds an MLSD or LIST command for path and hands it, with a transfer state holding
        /// itemList, to SendInternalFtpCommand; the collection returned is itemList as it stands
        /// once that call returns. This method does not call BeginExecution or EndTransaction
        /// itself.
        /// </summary>
        internal ComponentPro.IO.FileInfoCollection ListGetList(String path, String pattern,
            SearchCondition condition, ListDirFlags listDirFlags, AsyncOperation ao)
        {
            var itemList = new FtpFileInfoCollection();
            String command;
            ItemListTransferState state;

            String resolvedPath;

            try
            {
                BeginTransaction();

                var pathString = path;
                var rel = pathString;

                // With RelativePath set, the argument sent to the server is rewritten: either the
                // client first changes to that directory and lists it with no argument, or a
                // relative path is expressed against cz or cy.
                if ((listDirFlags & ListDirFlags.RelativePath) != 0 && path != null)
                {
                    if (cv)
                    {
                        // Use CD command first.

                        ChangeToDirectory(path, ao);
                        // After ChangeToDirectory the listing targets the new current directory,
                        // so no argument is appended to the command.
                        rel = null;
                    }
                    else if (cz != null && !IsPathRooted(path))
                    {

                        // Example: cz 'pub' and path 'pub/img' give rel 'img', the +1 skipping the
                        // separator; path 'pub' alone gives an empty rel, so the command is sent
                        // without an argument.
                        if (StringStartsWith(path, cz))
                        {
                            rel = path.Length > cz.Length ? path.Substring(cz.Length + 1) : String.Empty;
                        }
                        else
                        {
                            // A relative path that does not start with cz is joined onto cy
                            // instead.
                            rel = CombinePath(cy, path);
                        }
                    }
                }

                FtpListingType listingType;

                var serverType = ev;

                // MLSD requires the feature bit in both fa and eh and is not used for one server
                // type; otherwise LIST is sent and its text output is parsed as
                // FtpListingType.List rather than as machine-readable facts.
                if (serverType != FtpServerType.BulletProof &&
                    (fa & eh & FtpFeatures.GetDirectoryContent) != 0)
                {
                    command = "MLSD";
                    // Only the MLSD argument goes through ProcessOutputPath; a LIST argument is
                    // sent as it is.
                    rel = ProcessOutputPath(rel);
                    listingType = FtpListingType.MachineProcessingList;
                }
                else
                {
                    command = "LIST";

                    if (ey.ListHiddenFiles)
                    {
                        command += " -la";
                    }

                    listingType = FtpListingType.List;
                }

                if (rel != null && rel.Length > 0)
                {
                    command = command + " " + rel;
                }

                // resolvedPath is the full path given to the transfer state. Without cy, a
                // relative path is joined to dj: dj '/home/u' with path 'logs' gives
                // CombinePath('/home/u', 'logs'), an empty path gives '/home/u', and a null dj
                // leaves the path as given.
                if (cy == null)
                {
                    if (dj == null)
                    {
                        resolvedPath = pathString;
                    }
                    else if (String.IsNullOrEmpty(pathString))
                    {
                        resolvedPath = dj;
                    }
                    else if (!IsPathRooted(pathString))
                    {
                        resolvedPath = CombinePath(dj, pathString);
                    }
                    else
                    {
                        resolvedPath = pathString;
                    }
                }
                else
                {
                    // With cy set, a relative request is resolved from cy and cz combined,
                    // followed by rel, so it reflects the rewriting done above; rooted paths pass
                    // through unchanged.
                    if (!IsPathRooted(pathString))
                    {
                        resolvedPath = FileSystemPath.Combine(
                                FileSystemPath.Combine(cy, cz), rel);
                    }
                    else
                    {
                        resolvedPath = pathString;
                    }
                }

                state = new ItemListTransferState(ao, itemList, this, condition, listDirFlags,
                        resolvedPath, pathString, pattern, listingType);
            }
            catch (Exception e)
            {
                // Setup failures are logged and rethrown before any command is sent.
                ProcessException(e);
                throw;
            }

            // The command is sent outside the try block, so exceptions raised while sending do not
            // pass through the ProcessException call above.
            SendInternalFtpCommand(command, state, ao);

            return itemList;
        }

        private DateTime GetTimestampFromMlstResponse(FtpResponse response)
        {
            // The MLST fact line is first parsed by the general listing parser and, if that
            // returns null, by FtpMlstParser; only when both fail is the reply rejected, with the
            // response attached to the exception.
            var line = FtpStatisticsReader.ExtractMlst(response.RawResponse);

            var info = FtpFileInfo.Parse(this, line, FtpListingType.MachineProcessingList, true);

            if (info == null)
            {
                info = FtpMlstParser.ParseEntry(this, line, true);
            }

            if (info == null)
            {
                throw new FtpException("Invalid item format.", FtpExceptionStatus.UnknownError, response);
            }

            return info.LastWriteTime;
        }

        private String GetPassiveModeCommand(out IPEndPoint remoteEndPoint, out bool extended)
        {
            // remoteEndPoint is handed back to the caller whichever command is chosen.
            remoteEndPoint = dy.RemoteEndPoint as IPEndPoint;

            if (ey.ForceExtendedDataChannelCommand)
            {
                extended = true;
                return "EPSV";
            }

            // EPSV is chosen when ey forces it or when the control connection is not IPv4, for
            // example IPv6, since a PASV reply can only carry an IPv4 address; extended reports
            // which of the two commands was returned.
            if (remoteEndPoint != null && remoteEndPoint.Address.AddressFamily != AddressFamily.InterNetwork)
            {
                extended = true;
                return "EPSV";
            }

            extended = false;
            return "PASV";
        }

        /// <summary>
        /// Gets a list of object types i.e. zero or more of the possible non-zero values of the <see cref="FileChecksumType"/> enumeration supported by this remote file system.
        /// </summary>
        /// <returns>An array of zero or more possible non-zero values of the <b>FileChecksumType</b> enumeration.</returns>
        public FileChecksumType[] GetSupportedFileChecksumTypes()
        {
            // Runs under fb, the same lock ResetMostMemberVariables takes, so a concurrent reset
            // cannot clear dx or fa between the log-on check and the flag tests.
            lock (fb)
            {
                if (dx == false)
                {
                    throw new InvalidOperationException("Not logged on.");
                }

                var list = new ArrayList();

                // Only fa is consulted here, while GetFileChecksum also requires the same bit in
                // eh. The order of the tests fixes the order of the result: CRC and SHA-1 support
                // give { Crc32, Sha1 }.
                if ((fa & FtpFeatures.CrcChecksum) != 0)
                {
                    list.Add(FileChecksumType.Crc32);
                }

                if ((fa & FtpFeatures.MD5Hash) != 0)
                {
                    list.Add(FileChecksumType.Md5);
                }

                if ((fa & FtpFeatures.SHA1Hash) != 0)
                {
                    list.Add(FileChecksumType.Sha1);
                }

                return (FileChecksumType[]) list.ToArray(typeof (FileChecksumType));
            }
        }

        private string GetSystemType(AsyncOperation ao)
        {
            return FtpStatisticsReader.ParseSystResponse(SendCommand("SYST", ao).RawResponse);
        }

        #endregion Directories

        #region Files

        /// <summary>
        /// Opens a download stream for path positioned at offset relative to origin. The layers are
        /// a RawDownloadStream kept in ea, an OutputNotificationStream kept in ed that carries the
        /// l and m rate limits, and, when dm is Zlib, a ZlibStream around ed; the outermost stream
        /// is returned.
        /// </summary>
        private Stream GetFile(String path, global::System.IO.SeekOrigin origin, long offset, 
            AsyncOperation ao)
        {
            BeginExecution();

            Stream real;

            try
            {
                BeginTransaction();

                long dataSize;

                String command = "RETR " + path;

                // The remote size is fetched only when needed: for a seek from the end, or when
                // GetItemInfoPartsBeforeTransferring includes the length. Otherwise dataSize stays
                // -1 and is passed on as such. Example: origin End, offset -100 and a 1000-byte
                // file give offset 900; offset -2000 would give -1000 and is rejected below.
                dataSize = (origin == SeekOrigin.End || 
                                (((int) GetItemInfoPartsBeforeTransferring(null, false) & 
                                    (int) ItemInfoParts.Length) != 0)) ? GetLengthCore(path, ao) : -1L;

                if (origin == SeekOrigin.End)
                {
                    offset += dataSize;
                }

                if (offset < 0)
                {
                    throw new FtpException("Cannot seek before the beginning of the file.",
                            FtpExceptionStatus.OperationFailed);
                }

                // Set up the RawTransferStream.

                ea = new RawDownloadStream(true, this, ea, command, offset, dataSize, ao);

                // Set up the transfer.

                SetUpRawTransfer(command, false, ea, offset,
                        TransferState.Downloading, ao);

                // ed wraps ea and takes the read limit from l and the write limit from m.
                ed = new OutputNotificationStream(ea);
                ed.MaximumReadKilobytesPerSecond = l;
                ed.MaximumWriteKilobytesPerSecond = m;

                Stream inputStream = ed;

                // Because ZlibStream wraps ed, ed sits between the raw data stream and the
                // decompression.
                if (dm == FtpTransferMode.Zlib)
                {
                    inputStream = new ZlibStream(inputStream);
                }

                real = inputStream;
            }
            catch (Exception e)
            {
                // EndTransaction is called here only on failure; on success the method returns
                // with the transaction begun and the returned stream built on ea.
                EndTransaction();
                ProcessException(e);
                throw;
            }

            return real;
        }

        #endregion Files

        #region Off-group

        internal Checksum GetFileChecksum(FileChecksumType algorithm,
            String path, long offset, long length, AsyncOperation ao)
        {
            FtpFeatures featureExtendedService;

            String requestCommand;

            // The algorithm is mapped to its command and feature bit before any network work, so
            // an unknown value fails with ArgumentOutOfRangeException without calling
            // BeginExecution.
            switch (algorithm)
            {
                case FileChecksumType.Crc32:
                    requestCommand = "XCRC";
                    featureExtendedService = FtpFeatures.CrcChecksum;
                    break;
                case FileChecksumType.Md5:
                    featureExtendedService = FtpFeatures.MD5Hash;
                    requestCommand = "XMD5";
                    break;
                case FileChecksumType.Sha1:
                    featureExtendedService = FtpFeatures.SHA1Hash;
                    requestCommand = "XSHA1";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("algorithm", algorithm,
                        "Argument is out of range of valid values.");
            }

            BeginExecution();

            try
            {
                BeginTransaction();

                // The feature bit must be present in both fa and eh.
                if ((fa & eh & featureExtendedService) == 0)
                {
                    throw new FtpException("The requested operation is not supported.",
                        FtpExceptionStatus.OperationFailed);
                }

                // A path containing a space is wrapped in double quotes so the server can separate
                // it from the offset and end arguments that may follow.
                var quoted = path.IndexOf(' ') < 0 ? path : "\"" + path + "\"";

                FtpResponse response;

                // A length of -1 or less requests the checksum of the whole file. Otherwise a
                // start and an end position are sent: offset 100 and length 50 send '100 150'.
                if (length > -1L)
                {
                    long end = length + offset;

                    // For one server type the second number is the length itself, so the same
                    // request sends '100 50'.
                    if (ev == FtpServerType.Gene6)
                    {
                        // Invalid implementation.

                        end = length;
                    }

                    SendInternalFtpCommand(String.Format("{0} {1} {2} {3}", requestCommand, quoted,
                            offset, end), ao);
                }
                else
                {
                    SendInternalFtpCommand(String.Format("{0} {1}", requestCommand, quoted), ao);
                }

                // The reply must be in group 2; its description text is turned into the raw
                // checksum bytes by FtpSpecialValueReader.
                response = GetResponse(2, ao);

                var checksumBytes = FtpSpecialValueReader.GetChecksumBytes(response.Description);

                return new Checksum(algorithm, checksumBytes);

            }
            catch(Exception e)
            {
                ProcessException(e);
                throw;
            }
            finally
            {
                EndTransaction();
            }
        }

        private Boolean? CheckFileSystemObjectTypeUsingMlst(String path,
            FtpFileType fileType, AsyncOperation ao)
        {
            // The result has three states: null when MLST cannot decide, true when the type fact
            // matches fileType, and false otherwise, including a reply whose type fact is missing.
            if (!UseMlst)
            {
                // The MLST command is not supported.

                return null;
            }

            SendInternalFtpCommand("MLST " + ProcessOutputPath(path), ao);

            var response = GetResponse(0, ao);

            // Any code other than 250 counts as undecided rather than as a mismatch.
            if (response.Code != 250)
            {
                // No command type has been found.

                return null;
            }
            var parts = FtpMlstParser.GetTypeFact(FtpStatisticsReader.ExtractMlst(response.RawResponse));

            if (parts == null)
            {
                // Invalid format.
                return false;
            }

            // dir, cdir and pdir all count as directories. Example: a type fact of cdir gives true
            // when asked about FtpFileType.Directory and false when asked about File.
            switch (parts)
            {
                case "dir":
                case "cdir":
                case "pdir":
                    return fileType == FtpFileType.Directory;

                case "file":
                    return fileType == FtpFileType.File;
            }

            // Types with the os. prefix are treated as files; any other unrecognised value gives
            // false.
            if (parts.StartsWith("os.", StringComparison.Ordinal))
            {
                return (fileType == FtpFileType.File);
            }

            return false;
        }

        private void BeginExecution()
        {
            // Spins until IsReadyForExecution reports true, checking for disposal first on each
            // pass. The fb lock is released before each 1 ms sleep so other threads can change the
            // state being waited on, and en is set while the lock is still held, in the same step
            // that saw the instance ready.
            while (true)
            {
                lock (fb)
                {
                    if (ad == RemoteFileSystemState.Disposed)
                    {
                        throw new ObjectDisposedException(a,
                            "Ftp object was disposed.");
                    }

                    if (IsReadyForExecution())
                    {
                        en = true;
                        break;
                    }
                }
                Thread.Sleep(1);
            }
        }

        private void EnableUtf8IfNeeded(AsyncOperation ao)
        {
            // Acts only for one server type, and only once es is set (AuthenticateCore sets it
            // after the secure session starts) and the secure socket has a client certificate. It
            // then sends SITE AUTH and sets ds on a 2xx reply; any other reply is ignored rather
            // than thrown.
            if (ev != FtpServerType.Tumbleweed)
            {
                return;
            }

            if (!es)
            {
                return;
            }

            var raw = dy.SecureSocket;

            if (raw == null)
            {
                return;
            }

            if (raw.ClientCertificate == null)
            {
                return;
            }

            SendInternalFtpCommand("SITE AUTH", ao);

            if (GetResponse(0, ao).Group == 2)
            {
                ds = true;
            }
        }

        /// <summary>
        /// Mirrors GetFile for uploads: the command is built, the start position resolved, and a
        /// RawUploadStream in ea is wrapped by an OutputNotificationStream in ed and, in Zlib mode,
        /// by a ZlibStream using ey.CompressionLevel.
        /// </summary>
        private Stream PutFile(String path, global::System.IO.SeekOrigin origin, long offset, AsyncOperation ao)
        {
            BeginExecution();

            Stream real;

            try
            {
                BeginTransaction();

                // ey.StorCommand, when set, replaces STOR as the upload command.
                String command = (ey.StorCommand ?? "STOR") + " " + path;

                // Writing at the end with no offset switches to APPE, for which SendRestartCommand
                // sends no REST. A nonzero offset from the end becomes an absolute position: a
                // 500-byte remote file and offset -10 give STOR starting at 490.
                if (origin == SeekOrigin.End && offset == 0)
                {
                    command = "APPE " + path;
                }
                else if (origin == SeekOrigin.End)
                {
                    offset += GetLengthCore(path, ao);
                }

                if (offset < 0)
                {
                    throw new FtpException("Cannot seek before the beginning of the file.",
                            FtpExceptionStatus.OperationFailed);
                }

                // Set up RawTransferStream.

                ea = new RawUploadStream(true, this, ea, command, offset, path, -1L, ao);

                // Set up the transfer.

                SetUpRawTransfer(command, false, ea, offset, TransferState.Uploading, ao);

                ed = new OutputNotificationStream(ea);
                ed.MaximumReadKilobytesPerSecond = l;
                ed.MaximumWriteKilobytesPerSecond = m;

                Stream inputStream = ed;

                if (dm == FtpTransferMode.Zlib)
                {
                    inputStream = new ZlibStream(inputStream, ey.CompressionLevel);
                }

                real = inputStream;
            }
            catch (Exception e)
            {
                // As in GetFile, EndTransaction runs here only when setup fails.
                EndTransaction();
                ProcessException(e);
                throw;
            }

            return real;
        }

        private void RetrieveMdtm(AsyncOperation ao)
        {
            // MDTM is probed at most once per connection: du stays TriBool.Invalid until tested,
            // and ResetMostMemberVariables puts it back to Invalid.
            if (du == TriBool.Invalid)
            {
                du = TestCommandAvailability("MDTM", ao);
            }
        }

        private void RetrieveDataSize(AsyncOperation ao)
        {
            // SIZE is probed the same way, with dw holding the result until the next reset.
            if (dw == TriBool.Invalid)
            {
                dw = TestCommandAvailability("SIZE", ao);
            }
        }

        /// <summary>
        /// Resets the connection-related member variables to their initial state.
        /// </summary>
        private void ResetMostMemberVariables()
        {
            // Runs under fb so it cannot interleave with BeginExecution or
            // GetSupportedFileChecksumTypes. Several resets matter to this file: du and dw go back
            // to Invalid so MDTM and SIZE are probed again, dv back to true so PRET is tried
            // again, dm back to Stream so new transfers skip ZlibStream, ev back to Unknown so no
            // server-specific branch applies, and dj is cleared so listing paths are no longer
            // joined to it.
            lock (fb)
            {
                dy = null;
                dr = null;
                en = false;
                dj = null;
                dx = false;
                ds = false;
                ej = null;
                fe = false;
                fa = 0;
                k = -1;
                dm = FtpTransferMode.Stream;
                ez = false;
                dl = null;
                dp = null;
                dn = null;
                o = 0;
                n = 0;
                ev = FtpServerType.Unknown;
                p = 0;
                dw = TriBool.Invalid;
                du = TriBool.Invalid;
                av = TriBool.Invalid;
                dv = true;
                el = null;
                eg = null;
                c = null;
                af = 0;
                b = null;
                es = false;
                et = ProtectionState.Unknown;
                eo = null;
                dt = false;
                ew = null;
                dz = SslSecurityMode.None;
                er = null;
                ff = null;
            }
        }

        private static FtpException Wrap(String messageString, Exception e)
        {
            // Keeps e as the inner exception and marks the result as OperationFailed.
            return new FtpException(messageString, e, FtpExceptionStatus.OperationFailed);
        }

        #endregion Off-group

        #region Internal utility members

        #region Network utility methods

        private static bool IsNetworkPrivateAddress(IPAddress address)
        {
            // Non-IPv4 addresses are never reported as matching.
            if (address.AddressFamily != AddressFamily.InterNetwork)
            {
                // Non IPv4 addresses currently not supported.
                return false;
            }

            var bytes = address.GetAddressBytes();

            if (bytes.Length != 4)
            {
                return false;
            }

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes, 0, bytes.Length);
            }

            var n = BitConverter.ToUInt32(bytes, 0);

            // Each mask keeps the leading 8, 12 or 16 bits and compares them with a fixed prefix;
            // the address matches when any pair agrees. For 0x0A010203, masking with 0xff000000
            // leaves 0x0A000000, which equals the first prefix.
            return
            (n & 0xff000000) == 0x0a000000 ||
            (n & 0xfff00000) == 0xac100000 ||
            (n & 0xffff0000) == 0xc0a80000 ||
            (n & 0xffff0000) == 0xc0a80000 ||
            (n & 0xff000000) == 0x7f000000;
        }

        #endregion Network utility methods

        #region State machine controlling methods

        #region Log on

        /// <summary>
        /// Logs into the server with the requested user name and password.
        /// </summary>
        /// <param name="user">The user name for login.</param>
        /// <param name="pass">The password for login.</param>
        /// <param name="accountName">The user account name string to request.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        /// <returns>The server welcome message.</returns>
        String LogIn(String user, String pass, String accountName, AsyncOperation ao)
        {
            // The credentials are stored in cs before any other step, so they are kept even when
            // the log-on below fails.
            cs = new Object[] { user, pass, accountName };

            BeginExecution();

            try
            {
                BeginTransaction();

                // A null user means anonymous log-on; the default password is filled in only in
                // that case and only when none was given.
                if (user == null)
                {
                    user = "anonymous";

                    if (pass == null)
                    {
                        pass = "guest";
                    }
                }

                string welcomeMessage;

                FtpResponse response = null;
                var count = 0;

                // USER is sent at most twice: the second pass happens only after a HOST command
                // that followed the first reply succeeded.
                while (count < 2)
                {
                    // dp, when not null, is appended directly after the user name.
                    SendInternalFtpCommand("USER " + user + dp, ao);

                    // With a dp suffix, an InvalidResponse failure resets the reader and reading
                    // continues until a valid reply arrives; other FtpException statuses
                    // propagate. On the second pass response still holds the first reply, so an
                    // unparsable reply ends the loop and that earlier reply is used.
                    if (dp != null && dp.Length != 0)
                    {
                        while (true)
                        {
                            try
                            {
                                response = GetResponse(0, ao);
                                break;
                            }
                            catch (FtpException e)
                            {
                                if (e.Status != FtpExceptionStatus.InvalidResponse)
                                {
                                    throw;
                                }
                                dy.ResetReader();

                                if (response != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        response = GetResponse(0, ao);
                    }

                    // A 2xx reply to USER means no password is needed; HandleSuccessfulLogIn gets
                    // false for this case and the raw reply becomes the welcome message. A 3xx
                    // reply leaves the loop to send PASS.
                    if (response.Group == 2)
                    {
                        HandleSuccessfulLogIn(user, false, ao);
                        welcomeMessage = response.RawResponse;
                        return welcomeMessage;
                    }

                    if (response.Group == 3)
                    {
                        break;
                    }

                    // A 530 reply saying a hostname is expected, on the first pass, when
                    // ServerName does not parse as an address endpoint, triggers one HOST command;
                    // only a 2xx reply to it retries USER. Every other reply ends the log-on with
                    // an FtpException.
                    if (count == 0 && response.Code == 530 &&
                        response.Description.IndexOf("hostname is expected",
                                                     StringComparison.Ordinal) >= 0 &&
                        AddressParser.ParseEndPoint(ServerName, DefaultPort) == null)
                    {
                        SendInternalFtpCommand("HOST " + ServerName, ao);

                        if (GetResponse(0, ao).Group == 2)
                        {
                            ++count;
                            continue;
                        }
                    }

                    throw new FtpException(response);
                }

                // The USER reply text is searched for a fixed host marker that sets the server
                // type before PASS is sent.
                if (response.RawResponse.IndexOf("edi.pubnet.org",
                                                 StringComparison.Ordinal) >= 0)
                {
                    ev = FtpServerType.EdiPubnet;
                }
                AuthenticationChallenge challenge;
                int retryCount;
                // When the reply carries an authentication realm, the password is replaced by the
                // value AuthenticationRealmHelper returns for the challenge and retry count.
                var realm = FtpStatisticsReader.ExtractAuthenticationRealm(response,
                        out challenge, out retryCount);

                if (realm != null)
                {
                    pass = AuthenticationRealmHelper.GetUserPasswordForAuthenticationRealm(challenge, retryCount, pass, realm);
                }

                // dn is appended to the password; the second argument is a masked copy of the
                // command with the password shown as asterisks.
                SendInternalFtpCommand("PASS " + pass + dn,
                        "PASS **********", ao);

                response = GetResponse(0, ao);

                if (response.Group == 2)
                {
                    // IndexOf returning 0 means the description starts with the text; both
                    // prefixes set the same server type.
                    if (response.Description.IndexOf("Connect:Enterprise UNIX",
                            StringComparison.Ordinal) == 0)
                        {
                            ev =  FtpServerType.ConnectEnterpriseUnix;
                        } else if (response.Description.IndexOf("CONNECT:Enterprise for UNIX",
                            StringComparison.Ordinal) == 0)  {

                            ev =  FtpServerType.ConnectEnterpriseUnix;
                    }
                    HandleSuccessfulLogIn(user, true, ao);

                    welcomeMessage = response.RawResponse;
                    return welcomeMessage;
                }

                // A 3xx reply asks for an account; any other non-2xx reply fails the log-on.
                if (response.Group != 3)
                {
                    throw new FtpException(response);
                }

                // A missing account name is sent as 'unknown', and ACCT must then be answered in
                // group 2.
                if (accountName == null)
                {
                    accountName = "unknown";
                }

                SendInternalFtpCommand("ACCT " + accountName, ao);

                response = GetResponse(0, ao);

                if (response.Group == 2)
                {
                    HandleSuccessfulLogIn(user, true, ao);
                    welcomeMessage = response.RawResponse;
                    return welcomeMessage;
                }

                throw new FtpException(response);
            }
            catch (Exception e)
            {
                ProcessException(e);
                throw;
            }
            finally
            {
                // EndTransaction runs on every exit, including the early returns of the welcome
                // message.
                EndTransaction();
            }
        }

        #endregion Log on

        #region Uploading

        /// <summary>
        /// Notifies the remote FTP server of the data channel endpoint.
        /// </summary>
        /// <param name="ep">The endpoint to notify the remote FTP server of.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        private void UploadDataChannelParameters(EndPoint ep, AsyncOperation ao)
        {
            var ep2 = ep as IPEndPoint;

            // Only IP endpoints can be announced; a non-IP control endpoint fails before anything
            // is sent.
            if (ep2 == null)
            {
                throw new FtpException(
                    "Unable to transfer data because the FTP control channel is running over a non-TCP socket.",
                    FtpExceptionStatus.OperationFailed);
            }

            // When eb holds an address other than IPAddress.None, it replaces the endpoint address
            // while the port of ep is kept, so a local port 40000 is announced as port 40000 on
            // eb.
            if (eb != IPAddress.None)
            {
                ep2 = new IPEndPoint(eb, ep2.Port);
            }

            // BuildPortCommand is told whether the extended form is forced, and the server must
            // answer in group 2.
            var cmd = FtpStatisticsReader.BuildPortCommand(ep2,
                    ey.ForceExtendedDataChannelCommand);

            SendInternalFtpCommand(cmd, ao);

            GetResponse(2, ao);
        }

        private void SendPretIfSupported(String command, AsyncOperation ao)
        {
            // dv gates PRET: once a 5xx reply is seen, dv is cleared and later calls return at
            // once. Example: a 500 reply clears dv and still throws for this call; the next
            // transfer skips PRET entirely.
            if (!dv)
            {
                return;
            }

            SendInternalFtpCommand("PRET " + command, ao);

            var response = GetResponse(0, ao);

            if (response.Group == 2)
            {
                return;
            }

            if (response.Group == 5)
            {
                dv = false;
            }

            // Every non-2xx reply throws, including the 5xx that cleared dv above.
            throw new FtpException(response);
        }

        #endregion Uploading

        #endregion State machine controlling methods

        #region Utility methods

        protected internal override Exception ProcessException(Exception e)
        {
            // Logs each exception at Error level. When the object is disposed, anything other than
            // ObjectDisposedException is thrown again as an FtpException with e inside, so the
            // caller's following throw is not reached; otherwise e is returned unchanged and the
            // callers in this file rethrow the original with throw, keeping its stack trace.
            TraceEvent(TraceEventType.Error, TraceCategory.General, e.ToString());

            if (ad == RemoteFileSystemState.Disposed && !(e is ObjectDisposedException))
            {
                throw new FtpException("Ftp object was disposed while an operation was in progress.", e,
                    FtpExceptionStatus.OperationFailed);
            }

            return e;
        }

        private String ProcessOutputPath(String path)
        {
            // null is returned as is, before any server-specific handling.
            if (path == null)
            {
                return path;
            }

            // Quoting applies for two server-type conditions, one of which also requires p to
            // equal 132; for all others the path is returned unchanged.
            if (ev == FtpServerType.WsFtp || (ev == FtpServerType.ProFtpd && p == 132))
            {
                if (path.IndexOf(' ') < 0 && path.IndexOf('"') < 0)
                {
                    return path;
                }

                // Embedded quotes are doubled inside the surrounding quotes: my "a" file becomes
                // "my ""a"" file". A path with neither spaces nor quotes is left bare.
                return "\"" + path.Replace("\"", "\"\"") + "\"";
            }

            return path;
        }

        #endregion Utility methods

        #endregion Internal utility members

        #region Commands

        /// <summary>
        /// Gets a directory listing from the specified path.
        /// </summary>
        /// <param name="path">The path to the directory or file to be listed,
        ///      relative to the current remote directory or absolute.</param>
        /// <param name="listingType">Specifies what type of listing to use.</param>
        /// <param name="condition">Specifies conditions for reporting item information and
        /// for recursion.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        /// <returns>Contents of the directory listing.</returns>
        String [] GetFileList(String path, FtpListingType listingType, SearchCondition condition,
            AsyncOperation ao)
        {
            // list is handed to the NameListTransferState and converted to a String array after
            // SendInternalFtpCommand returns, so the result holds whatever entries list contains
            // at that point.
            var list = new ArrayList();
            String command;
            NameListTransferState state;

            try
            {
                BeginTransaction();

                switch (listingType)
                {
                    case FtpListingType.List:
                        command = "LIST";

                        if (ey.ListHiddenFiles)
                        {
                            command += " -la";
                        }
                        break;

                    case FtpListingType.MachineProcessingList:
                        // Only the MLSD path goes through ProcessOutputPath; LIST and NLST send
                        // the path as given.
                        path = ProcessOutputPath(path);

                        command = "MLSD";

                        break;

                    case FtpListingType.NameList:
                        command = "NLST";
                        break;

                    default:
                        // An unknown listing type is rejected inside the try, so it is logged by
                        // ProcessException before being rethrown.
                        throw new ArgumentException("Unknown listing type.", "listingType");
                }

                if (path != null && path.Length > 0)
                {
                    command = command + " " + path;
                }

                state = new NameListTransferState(ao, this, condition, 0, listingType, list, null);
            }
            catch (Exception e)
            {
                ProcessException(e);
                throw;
            }

            // As in ListGetList, failures while sending are not routed through ProcessException
            // here.
            SendInternalFtpCommand(command, state, ao);

            return (String []) list.ToArray(typeof(String));
        }

        #endregion Commands

        #region Utility methods

        /// <summary>
        /// Gets a response from the remote server.
        /// </summary>
        /// <param name="expectedGroup">The expected response group, or 0 to accept any.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        /// <returns>A response from the remote server.</returns>
        internal FtpResponse GetResponse(int expectedGroup, AsyncOperation ao)
        {
            // Reads without flow-control handling.
            return GetResponse(expectedGroup, false, ao);
        }

        /// <summary>
        /// Gets a response from the remote server.
        /// </summary>
        /// <param name="expectedGroup">The expected response group, or 0 to accept any.</param>
        /// <param name="includeFlowControl">If set to <b>true</b>, check for flow control responses;
        ///     otherwise do not.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        /// <returns>A response from the remote server.</returns>
        internal FtpResponse GetResponse(int expectedGroup, Boolean includeFlowControl,
            AsyncOperation ao)
        {
            // Replies are read only in the DeepBusy state; Disposed raises ObjectDisposedException
            // and any other state InvalidOperationException.
            if (ad == RemoteFileSystemState.DeepBusy)
            {
                FtpResponse result;

                try
                {
                    ResetIdleTimer();

                    FtpResponse response;

                    while (true)
                    {
                        // ReceiveResponse may return null; each null calls
                        // KeepRemoteFileSystemActive and reads again. When flow control is
                        // requested and HandleFlowControlResponse consumes a reply, the idle timer
                        // is reset and the next reply is read.
                        response = dy.ReceiveResponse(ao);

                        if (response != null)
                        {
                            if (!includeFlowControl || !HandleFlowControlResponse(response))
                            {
                                break;
                            }

                            // Flow control - restart timer.
                            ResetIdleTimer();
                        }
                        else
                        {
                            KeepRemoteFileSystemActive();
                        }
                    }

                    // A 1xx preliminary reply leaves the state DeepBusy so the final reply can
                    // still be read; a 3xx reply moves to ShallowBusy, and 2xx, 4xx or 5xx replies
                    // move to Busy.
                    if (response.Group != 1)
                    {
                        if (response.Group == 3)
                        {
                            ChangeState(RemoteFileSystemState.ShallowBusy, ao);
                        }
                        else
                        {
                            ChangeState(RemoteFileSystemState.Busy, ao);
                        }
                    }

                    OnStateChanged();

                    // expectedGroup 0 accepts any group. Example: expecting 2 and receiving 550
                    // throws, after the state has already become Busy.
                    if (response.Group != expectedGroup && expectedGroup != 0)
                    {
                        throw new FtpException(response);
                    }

                    result = response;
                }
                catch (FtpException e)
                {
                    // The group mismatch above is thrown inside this try, so it lands here too:
                    // FinalizeLogout runs for each FtpException, and a closed connection first
                    // deinitialises the command channel.
                    if (e.Status == FtpExceptionStatus.ConnectionClosed)
                    {
                        // The command channel has already been closed.

                        DeinitializeCommandChannel(CommandChannelState.Closing, ao);
                    }

                    FinalizeLogout(ao);

                    throw;
                }
                catch (SocketException e)
                {
                    // Socket errors mark the transport as failed and surface as an FtpException
                    // with SocketError status; FinalizeLogout is not called on this path.
                    DeinitializeCommandChannel(CommandChannelState.FailedTransport, ao);
                    throw new FtpException(e, FtpExceptionStatus.SocketError);
                }

                return result;
            }

            if (ad == RemoteFileSystemState.Disposed)
            {
                throw new ObjectDisposedException("Ftp");
            }

            throw new InvalidOperationException("No response from the server is expected.");
        }

        private FtpResponse ReadNontransactionalResponse(AsyncOperation ao)
        {
            // Wraps a single read of a reply of any group in its own execution and transaction
            // bracket.
            BeginExecution();

            try
            {
                BeginTransaction();
                return GetResponse(0, ao);
            }
            catch (Exception e)
            {
                ProcessException(e);
                throw;
            }
            finally
            {
                EndTransaction();
            }
        }

        private void SendNontransactionalCommand(string cmd, AsyncOperation ao)
        {
            BeginExecution();

            try
            {
                BeginTransaction();
                SendInternalFtpCommand(cmd, ao);

                // After CWD, CDUP or XCUP (case-insensitive prefix match) dj is cleared;
                // ListGetList would otherwise join relative paths onto the directory that was
                // current before.
                if (cmd.StartsWith("cwd ", StringComparison.OrdinalIgnoreCase) ||
                    cmd.StartsWith("cdup", StringComparison.OrdinalIgnoreCase) ||
                    cmd.StartsWith("xcup", StringComparison.OrdinalIgnoreCase))
                {
                    dj = null;
                }
            }
            catch (Exception e)
            {
                ProcessException(e);
                throw;
            }
            finally
            {
                EndTransaction();
            }
        }

        private void SendRestartCommand(String command, long offset, AsyncOperation ao)
        {
            // em remembers the last REST offset. APPE never gets a REST, and negative offsets are
            // treated as 0.
            if (command.StartsWith("APPE", StringComparison.Ordinal))
            {
                return;
            }

            if (offset < 0)
            {
                offset = 0;
            }

            // REST is skipped only when both the wanted and the remembered offset are 0. Example:
            // after REST 500, a transfer from 0 sends REST 0 to clear it, and a later transfer
            // from 0 sends nothing.
            if (em == offset && offset == 0)
            {
                return;
            }

            SendInternalFtpCommand("REST " + offset, ao);
            // REST must be answered in group 3; em is updated only afterwards, so a rejected REST
            // leaves the previous value.
            GetResponse(3, ao);
            em = offset;
        }

        #endregion Utility methods

        #region Off-group

        #region Commands

        #region Directories

        /// <summary>
        /// Removes a directory on a remote file system.
        /// </summary>
        /// <param name="path">The name of the directory to remove.</param>
        /// <param name="progressItem">The progress item of the operation.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        internal void RemoveDirectory(String path, ProgressFileItem progressItem, AsyncOperation ao)
        {
            ExecuteTransaction("RMD " + path, ao);
        }

        #endregion Directories

        #region Files

        /// <summary>
        /// Moves a file on the server from the first location to the second.
        /// </summary>
        /// <param name="oldPath">The old name of the object.</param>
        /// <param name="newPath">The new name of the file.</param>
        /// <param name="progressItem">The progress item of the operation.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        internal void Move(String oldPath, String newPath, ProgressFileItem progressItem, AsyncOperation ao)
        {
            BeginExecution();

            try
            {
                BeginTransaction();

                // Renaming is a two-step exchange: RNFR must get a 3xx reply before RNTO is sent,
                // and RNTO must get a 2xx reply; any other group throws from GetResponse, so RNTO
                // is never sent after a failed RNFR.
                SendInternalFtpCommand("RNFR " + oldPath, ao);

                GetResponse(3, ao);

                SendInternalFtpCommand("RNTO " + newPath, ao);

                GetResponse(2, ao);
            }
            catch (Exception e)
            {
                ProcessException(e);
                throw;
            }
            finally
            {
                EndTransaction();
            }
        }


        #endregion Files

        #endregion Commands

        #region State management

        internal Int32 ResetIdleTimer()
        {
            // r is refreshed from Environment.TickCount only while the activity timer is not
            // suspended; the current r is returned either way, so callers get the older tick while
            // suspended.
            if (!base.IsActivityTimerSuspended(null))
            {
                r = Environment.TickCount;
            }
            return r;
        }

        #endregion State management

        #region Security

        private void AuthenticateCore(SslConfigBase config, FtpSslExplicitAuthType authType,
            AsyncOperation ao)
        {
            config = PrepareSslConfig(config, ao);

            // The tunnel auth type bypasses the AUTH negotiation entirely.
            if (authType == FtpSslExplicitAuthType.TumbleweedTunnel)
            {
                AuthenticateTumbleweedTunnel(config, ao);
                return;
            }

            // Masking with FtpSslExplicitAuthType.Any drops any other flag bits before the loop
            // compares authType.
            authType &= FtpSslExplicitAuthType.Any;

            FtpResponse response;

            while (true)
            {
                // AUTH SSL is sent only for SSL; any other value, including Any, sends AUTH TLS.
                // If that fails with Any, the loop retries with AUTH SSL, and because authType is
                // then SSL a second failure throws. Example: Any, 504 to AUTH TLS and 234 to AUTH
                // SSL end with dt true.
                if (authType == FtpSslExplicitAuthType.SSL)
                {
                    SendInternalFtpCommand("AUTH SSL", ao);
                }
                else
                {
                    SendInternalFtpCommand("AUTH TLS", ao);
                }

                response = GetResponse(0, ao);

                if (response.Group == 2)
                {
                    break;
                }

                // A 3xx reply is accepted as well, with the state set to Busy before the secure
                // session starts.
                if (response.Group == 3)
                {
                    ChangeState(RemoteFileSystemState.Busy, ao);
                    break;
                }

                if (authType != FtpSslExplicitAuthType.Any)
                {
                    throw new FtpException(response);
                }

                authType = FtpSslExplicitAuthType.SSL;
            }

            dt = authType == FtpSslExplicitAuthType.SSL;

            // The secure session starts only after an AUTH reply was accepted.
            dy.StartSecureSession(config);

            // With session reuse enabled, the session object is kept in ew.
            if (ey.ReuseSecureConnectionSession)
            {
                ew = dy.SecureSocket.Session;
            }

            // es is set last, once the session is up; EnableUtf8IfNeeded checks it, which is why
            // Authenticate calls that method only after this one.
            eo = config;
            et = ProtectionState.Unknown;
            es = true;
        }

        private void Authenticate(SslConfigBase config, FtpSslExplicitAuthType authType,
            AsyncOperation ao)
        {
            BeginExecution();

            try
            {
                BeginTransaction();

                // Site, User and Open proxy types are rejected before any AUTH command is sent;
                // other proxy types go through AuthenticateCore followed by EnableUtf8IfNeeded.
                switch (dl.ProxyType)
                {
                    case FtpProxyType.Site:
                    case FtpProxyType.User:
                    case FtpProxyType.Open:
                        throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible.");

                    default:
                        AuthenticateCore(config, authType, ao);
                        EnableUtf8IfNeeded(ao);
                        return;
                }
            }
            catch (Exception e)
            {
                ProcessException(e);
                throw;
            }
            finally
            {
                EndTransaction();
            }
        }

        #endregion Security

        #region Downloading

        private void ConfigureReauthentication(AsyncOperation ao)
        {
            SecureSocket raw = null;
            SecureSocketOptions options = 0;

            BeginExecution();

            try
            {
                BeginTransaction();

                // A session in the Initiating mode is refused; only Enabled mode provides a secure
                // socket whose options are adjusted below.
                switch (dz)
                {
                    case SslSecurityMode.Initiating:
                        throw new FtpException("Reinitialize is not supported by this server at this time.",
                            FtpExceptionStatus.OperationFailed);

                    case SslSecurityMode.Enabled:
                        raw = dy.SecureSocket;
                        break;
                }

                if (raw != null)
                {
                    // Three server types are refused before REIN is sent.
                    switch (ev)
                    {
                        case FtpServerType.GlobalScape:
                        case FtpServerType.ConnectEnterpriseUnix:
                        case FtpServerType.WsFtp:
                            throw new FtpException("Reinitialize is not supported by this server at this time.",
                                FtpExceptionStatus.OperationFailed);
                    }

                    // The socket options are saved, then KeepTransportOnShutdown is added, plus
                    // SilentShutdown when ey.ForceSilentCcc is set, so both are in effect when
                    // ReleaseDecryption runs after REIN.
                    options = raw.Parameters.Options;
                    raw.Parameters.Options |= SecureSocketOptions.KeepTransportOnShutdown;

                    if (ey.ForceSilentCcc)
                    {
                        raw.Parameters.Options |= SecureSocketOptions.SilentShutdown;
                    }
                }

                SendInternalFtpCommand("REIN", ao);

                var response = GetResponse(0, ao);

                // REIN may first be answered in group 1; the reply after that must then be in
                // group 2.
                if (response.Group == 1)
                {
                    response = GetResponse(0, ao);
                }

                if (response.Group != 2)
                {
                    throw new FtpException(response);
                }

                // After a successful REIN the decryption is released and raw set to null, so the
                // finally block restores the saved options only when the method fails after
                // changing them.
                if (raw != null)
                {
                    dy.ReleaseDecryption();

                    raw = null;
                    es = false;
                }

                // dz returns to None only after REIN succeeded.
                dz = SslSecurityMode.None;
            }
            catch (Exception e)
            {
                ProcessException(e);
                throw;
            }
            finally
            {
                if (raw != null)
                {
                    raw.Parameters.Options = options;
                }

                EndTransaction();
            }
        }

        private void Abort(AsyncOperation ao)
        {
            bool sendInterruptSignal = true;

            // The interrupt signal is sent only when ey.SendTelnetInterruptSignal is set,
            // dl.ProxyType is nonzero and the server is not of one excluded type; PrepareAbort
            // gets that decision before ABOR goes out without a reply being read here.
            if (!ey.SendTelnetInterruptSignal)
            {
                sendInterruptSignal = false;
            }
            else if (dl.ProxyType == 0)
            {
                sendInterruptSignal = false;
            }
            else if (ev == FtpServerType.FileZilla)
            {
                sendInterruptSignal = false;
            }

            dy.PrepareAbort(sendInterruptSignal);
            SendNoResponseCommand("ABOR", ao);
        }

        #endregion Downloading

        #endregion Off-group

        #region Events

        /// <summary>
        /// Receives a response from the remote server if data is available.
        /// Sends a keep-alive command when the keep-alive interval has elapsed.
        /// </summary>
        /// <param name="noWait">If set to <b>true</b>, do not wait for data.</param>
        /// <param name="ao">AsyncOperation object used for events and synchronization.</param>
        /// <returns>The received response, or <b>null</b> if none is available.</returns>
        internal FtpResponse PollResponse(bool noWait, AsyncOperation ao)
        {
            // Only the Busy and DeepBusy states may poll; Disposed throws ObjectDisposedException
            // and other states InvalidOperationException.
            switch (ad)
            {
                case RemoteFileSystemState.Busy:
                case RemoteFileSystemState.DeepBusy:
                    int timeout;
                    FtpResponse response;

                    // Check to see if we need to NOOP the remote server, creating empty traffic.

                    if (dc > 0)
                    {
                        // When dc is positive and more than dc ticks have passed since o, a NOOP
                        // is sent without reading its reply, the transport flushed, o reset and n
                        // counted. Example: o 1000, dc 30000 and a tick of 31001 give 30001, which
                        // sends NOOP. In the default unchecked context the int subtraction still
                        // gives the elapsed ticks when TickCount wraps to negative.
                        int currentTick = Environment.TickCount;

                        if (currentTick - o > dc)
                        {
                            SendNoResponseCommand("NOOP", ao);

                            dy.FlushTransport();

                            o = currentTick;

                            n++;
                        }
                    }

                    // noWait passes 0 to PollControlSocket, otherwise 1.
                    if (noWait)
                    {
                        timeout = 0;
                    }
                    else
                    {
                        timeout = 1;
                    }

                    // When the socket is not readable, null is returned without attempting a read.
                    if (!dy.PollControlSocket(timeout))
                    {
                        // socket does not indicate readability.

                        return null;
                    }

                    try
                    {
                        // Errors here deinitialise the channel as in GetResponse, but
                        // FinalizeLogout is not called.
                        response = dy.ReceiveResponse(ao);
                    }
                    catch (FtpException e)
                    {
                        if (e.Status == FtpExceptionStatus.ConnectionClosed)
                        {
                            DeinitializeCommandChannel(CommandChannelState.Closing, ao);
                        }

                        throw;
                    }
                    catch (SocketException e)
                    {
                        DeinitializeCommandChannel(CommandChannelState.FailedTransport, ao);
                        throw new FtpException(e, FtpExceptionStatus.SocketError);
                    }

                    // A reply consumed by HandleFlowControlResponse is reported as null, the same
                    // as no data.
                    if (response != null && HandleFlowControlResponse(response))
                    {
                        response = null;
                    }

                    // A 2xx, 4xx or 5xx reply completes the exchange and moves the state to Busy;
                    // 1xx and 3xx replies leave the state unchanged.
                    if (response != null &&
                        (response.Group == 2 || response.Group == 4 || response.Group == 5))
                    {
                        ChangeState(RemoteFileSystemState.Busy, ao);
                    }

                    return response;

                case RemoteFileSystemState.Disposed:
                    throw new ObjectDisposedException("Ftp");

                default:
                    throw new InvalidOperationException("No response from the server is expected.");
            }
        }

        #endregion Events

    }
}
