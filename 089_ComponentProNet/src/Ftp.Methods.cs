using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using ComponentPro.Net;

namespace ComponentPro.Net {
    /// <summary>
    /// Implements an FTP (File Transfer Protocol) client
    /// </summary>
    public partial class Ftp : IO.FileSystem, IO.IRemoteFileSystem, IO.IFileSystem, IDisposable {

        #region IRemoteFileSystem Members

        void IO.IRemoteFileSystem.Connect(params Object[] parameters) {
            if (parameters == null) {
                throw new FtpException("Not connected to the server.");
            }
            // Two or three parameters are accepted: server, port, and an optional security mode. A
            // wrong type in any position becomes the same ArgumentException.
            if (parameters.Length < 2 || parameters.Length > 3) {
                throw new ArgumentException("First item must be server address, the second item must be port number and the third parameter can optionally be the security mode.", "parameters");
            }

            String serverName;
            Int32 serverPort;
            FtpSecurityMode security;
            try {
                serverName = (String)parameters[0];
                serverPort = (Int32)parameters[1];
                security = parameters.Length > 2 ? (FtpSecurityMode)parameters[2] : FtpSecurityMode.None;
            } catch {
                throw new ArgumentException("First item must be server address, the second item must be port number and the third parameter can optionally be the security mode.", "parameters");
            }
            Connect(serverName, serverPort, security);
        }

        #endregion

        /// <summary>
        /// Connects to the specified server.
        /// </summary>
        /// <param name="serverName">host name or IP address of the server</param>
        /// <param name="serverPort">port number of the server</param>
        public void Connect(String serverName, Int32 serverPort) {
            Connect(serverName, serverPort, FtpSecurityMode.None);
        }

        /// <summary>
        /// Connects to the specified server using default FTP port.
        /// </summary>
        /// <param name="serverName">host name or IP address of the server</param>
        public void Connect(String serverName) {
            Connect(serverName, DefaultPort, FtpSecurityMode.None);
        }

        /// <summary>
        /// Connects to the specified server using default FTP port.
        /// </summary>
        /// <param name="serverName">host name or IP address of the server</param>
        /// <param name="security">whether the connection will be negotiated in order to protect the data transfer</param>
        public void Connect(String serverName, FtpSecurityMode security) {
            // Port 0 is passed as a placeholder. c_PXE receives the port by reference and can
            // replace it before the connection is made.
            Connect(serverName, 0, security);
        }
        /// <summary>
        /// Connects to the specified server.
        /// </summary>
        /// <param name="serverName">host name or IP address of the server</param>
        /// <param name="serverPort">port number of the server</param>
        /// <param name="security">whether the connection will be negotiated in order to protect the data transfer</param>
        public void Connect(String serverName, Int32 serverPort, FtpSecurityMode security) {
            // c_PXE may rewrite the server name and port before c_SXE uses them.
            c_PXE(ref serverName, ref serverPort, security);
            c_SXE(serverName, serverPort, null, security, c_FAA);
        }

        /// <summary>
        /// Connects to the specified server using default FTP port.
        /// </summary>
        /// <param name="serverName">host name or IP address of the server</param>
        /// <param name="security">whether the connection will be negotiated in order to protect the data transfer</param>
        [Obsolete("Use Ftp.FtpSecurityMode as the type of the third parameter instead.", false)]
        public void Connect(String serverName, SecurityMode security) {
            Connect(serverName, 0, security);
        }

        /// <summary>
        /// Connects to the specified server.
        /// </summary>
        /// <param name="serverName">host name or IP address of the server</param>
        /// <param name="serverPort">port number of the server</param>
        /// <param name="security">whether the connection will be negotiated in order to protect the data transfer</param>
        [Obsolete("Use Ftp.FtpSecurityMode as the type of the third parameter instead.", false)]
        public void Connect(String serverName, Int32 serverPort, SecurityMode security) {
            Connect(serverName, serverPort, (FtpSecurityMode)security);
        }

        #region IRemoteFileSystem Members

        void IO.IRemoteFileSystem.Disconnect() {
            c_NYE(c_FAA);
        }

        #endregion

        /// <summary>
        /// Disconnects from the remote server. Call <see cref="Connect(String, Int32, FtpSecurityMode)"/> method to reconnect to the remote server.
        /// </summary>
        /// <returns>complete response string, including response code, returned from the server</returns>
        public String Disconnect() {
            return c_NYE(c_FAA);
        }

        #region Downloading Files

        /// <summary>
        /// Gets a stream which downloads data from remote file
        /// </summary>
        /// <param name="remotePath">path to the remote file to be downloaded</param>
        /// <returns>a <see cref="Stream"/> which downloads data from the specified remote file in binary format.</returns>
        public Stream GetDownloadStream(String remotePath) {
            return GetDownloadStream(
                remotePath, SeekOrigin.Begin, 0);
        }

        /// <summary>
        /// Gets a stream which downloads data from remote file
        /// </summary>
        /// <param name="remotePath">path to the remote file to be downloaded</param>
        /// <param name="origin">A value of type <see cref="System.IO.SeekOrigin"/> indicating the reference point used to obtain the new position within the file.</param>
        /// <param name="offset">A byte offset relative to the <paramref name="origin"/> parameter.</param>
        /// <returns>a <see cref="Stream"/> which downloads data from the specified remote file in binary format.</returns>
        public Stream GetDownloadStream(
            String remotePath, SeekOrigin origin, Int64 offset) {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            c_EJ.c_SFD(origin, offset);
            return c_S1E(remotePath, origin, offset, c_FAA);
        }

        private Stream c_S1E(String remotePath, SeekOrigin origin, Int64 offset, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                // The remote length is queried only when it is needed to resolve an End-relative
                // offset, or when c_NFA is set. Otherwise -1 is passed, meaning the length is
                // unknown.
                Int64 fileLength = (origin == SeekOrigin.End || c_NFA) ? c_L0E(remotePath, asyncOperation) : -1;
                if (origin == SeekOrigin.End) {
                    // An End-relative offset is made absolute. Example: a 1000-byte file with
                    // offset -200 starts at byte 800.
                    offset += fileLength;
                }
                // Anything still negative after resolving points before the start of the file, so
                // it is rejected before RETR is sent.
                if (offset < 0) {
                    throw new FtpException("Cannot seek before the beginning of the file.", FtpExceptionStatus.OperationFailed);
                }
                String request = "RETR " + remotePath;
                // The new transfer object receives the previous c_NEB, so the earlier instance is
                // handed in before the field is overwritten.
                c_NEB = new c_TQ(true, this, c_NEB, request, offset, fileLength, asyncOperation);
                c_NWE(asyncOperation, false, request, c_NEB, offset, IO.TransferState.Downloading);
                c_LWE = new c_BQ(c_NEB);
                c_LWE.c_SRE = c_X0E;
                c_LWE.c_URE = c_Y0E;
                Stream stream = c_LWE;
                // In zlib mode the caller reads decompressed data. The wrapping happens after the
                // raw stream has been set up.
                if (c_JTE == FtpTransferMode.ZlibCompressed) {
                    stream = new ComponentPro.Compression.ZlibStream(stream);
                }
                return stream;
            } catch (Exception exception) {
                c_TSE();
                c_JHA(exception);
                throw;
            }
        }

        #endregion

        #region Uploading Files

        /// <summary>
        /// Gets a stream which uploads data to remote file
        /// </summary>
        /// <param name="remotePath">path to the remote file to be uploaded</param>
        /// <returns>a <see cref="Stream"/> which uploads data to the specified remote file in binary format.</returns>
        public Stream GetUploadStream(String remotePath) {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            return GetUploadStream(remotePath, SeekOrigin.Begin, 0);
        }

        /// <summary>
        /// Gets a stream which uploads data to remote file
        /// </summary>
        /// <param name="remotePath">path to the remote file to be uploaded</param>
        /// <param name="origin">A value of type <see cref="System.IO.SeekOrigin"/> indicating the reference point used to obtain the new position within the file.</param>
        /// <param name="offset">A byte offset relative to the <paramref name="origin"/> parameter.</param>
        /// <returns>a <see cref="Stream"/> which uploads data to the specified remote file in binary format.</returns>
        public Stream GetUploadStream(
            String remotePath, SeekOrigin origin, Int64 offset) {
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            c_EJ.c_SFD(origin, offset);
            return c_R1E(remotePath, origin, offset, null);
        }

        private Stream c_R1E(String remotePath, SeekOrigin origin, Int64 offset, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                // The default upload verb comes from c_U0E and is replaced by APPE only in the
                // end-of-file case.
                String request = c_U0E() + ' ' + remotePath;
                // Appending at the end with offset 0 uses APPE, so the file length is never
                // queried. Any other End-relative offset requires the current length to be fetched
                // first.
                if (origin == SeekOrigin.End && offset == 0) {
                    request = "APPE " + remotePath;
                } else if (origin == SeekOrigin.End) {
                    offset += c_L0E(remotePath, asyncOperation);
                }
                if (offset < 0) {
                    throw new FtpException("Cannot seek before the beginning of the file.", FtpExceptionStatus.OperationFailed);
                }

                c_NEB = new c_SQ(true, this, c_NEB, request, offset, -1, remotePath, asyncOperation);
                c_NWE(asyncOperation, false, request, c_NEB, offset, IO.TransferState.Uploading);

                c_LWE = new c_BQ(c_NEB);
                c_LWE.c_SRE = c_X0E;
                c_LWE.c_URE = c_Y0E;
                Stream stream = c_LWE;
                if (c_JTE == FtpTransferMode.ZlibCompressed) {
                    // Uploads compress at level 6. Downloads only need the decoder.
                    stream = new ComponentPro.Compression.ZlibStream(stream, 6);
                }
                return stream;
            } catch (Exception exception) {
                c_TSE();
                c_JHA(exception);
                throw;
            }
        }

        #endregion

        #region Creating Directories

        /// <summary>
        /// Creates a directory on the remote file system at the specified path.
        /// </summary>
        /// <param name="path">A full or relative path to the directory to be created.</param>
        public override void CreateDirectory(String path) {
            FileSystemPath.ValidateRemotePath(path, "path");
            c_PAA(path, null, c_FAA);
        }

        internal void c_N3E(String path, IO.ProgressFileItem progressItem, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                c_GUE("MKD " + path, asyncOperation);
                // MKD must return 2xx. Any other reply makes c_UUE fail.
                c_UUE(2, asyncOperation);
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        #endregion

        #region File Copy

        /// <summary>
        /// Copies a file to another FTP server.
        /// </summary>
        /// <param name="destinationFtpServer">the destination FTP server of the file to be copied</param>
        /// <param name="sourceFilePath">the source file path</param>
        /// <param name="destinationFilePath">the destination file path</param>
        public void RemoteCopy(
            Ftp destinationFtpServer, String sourceFilePath, String destinationFilePath) {
            if (destinationFtpServer == null) {
                throw new ArgumentNullException("destinationFtpServer");
            }
            FileSystemPath.ValidateRemotePath(sourceFilePath, "sourceFilePath");
            FileSystemPath.ValidateRemotePath(destinationFilePath, "destinationFilePath");

            // The two sessions are entered in a fixed order (this one, then the destination) and
            // released in reverse, so the source stays held for the whole copy.
            c_SSE();
            try {
                c_ZSE();
                destinationFtpServer.c_SSE();
                try {
                    destinationFtpServer.c_ZSE();
                    c_V1E(sourceFilePath, destinationFilePath, this, destinationFtpServer, null);
                } finally {
                    destinationFtpServer.c_TSE();
                }
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        private static void c_V1E(
            String sourceFilePath, String destinationFilePath, Ftp source, Ftp destination, AsyncOperation asyncOperation) {
            Boolean passive = source.Passive;
            // Data protection is used only when the source has it requested (c_RWE) and both
            // control connections report c_UTE, because a direct server-to-server transfer needs
            // both ends to agree; otherwise both sessions are switched to the unprotected setting
            // below.
            Boolean protectData = source.c_RWE && source.c_UTE && destination.c_UTE;
            IO.FileTransferType transferType = source.c_UWE;

            //ensure that both sessions use the same transfer type before the download and upload can proceed.
            if (source.c_HTE != (Int32)transferType) {
                source.c_ZUE(transferType, asyncOperation);
            }
            if (destination.c_HTE != (Int32)transferType) {
                destination.c_ZUE(transferType, asyncOperation);
            }

            // The compression mode is aligned in the same way, so the destination decodes exactly
            // what the source encodes.
            FtpTransferMode transferMode = source.c_VWE;
            if (source.c_JTE != transferMode) {
                source.c_BVE(transferMode, asyncOperation);
            }
            if (destination.c_JTE != transferMode) {
                destination.c_BVE(transferMode, asyncOperation);
            }

            if (protectData) {
                source.c_SWE(passive, asyncOperation);
                // The destination gets the opposite of the source's passive flag, so exactly one
                // side accepts the data connection and the other connects to it.
                destination.c_SWE(!passive, asyncOperation);
                source.c_SVE(protectData, asyncOperation);
                destination.c_SVE(protectData, asyncOperation);
            } else {
                source.c_SWE(false, asyncOperation);
                destination.c_SWE(false, asyncOperation);
                if (source.c_UTE) {
                    source.c_SVE(false, asyncOperation);
                }
                if (destination.c_UTE) {
                    destination.c_SVE(false, asyncOperation);
                }
            }

            FtpResponse sourceResponse1, sourceResponse2;

            EndPoint destinationEndPoint;
            EndPoint sourceEndPoint;
            // In passive mode the source opens the data port: its PASV reply is parsed into an
            // endpoint, and that endpoint is then sent to the destination as its data address.
            if (passive) {
                source.c_GUE("PASV", asyncOperation);
                sourceResponse2 = source.c_UUE(2, asyncOperation);
                // The PASV reply is parsed relative to the source's RemoteEndPoint, the session
                // that sent it.
                destinationEndPoint = c_LQ.c_PVE(
                    source.RemoteEndPoint, "PASV", sourceResponse2.RawResponse);
                destination.c_GUE(c_LQ.c_JVE(destinationEndPoint), asyncOperation);
                destination.c_UUE(2, asyncOperation);
                destination.c_GUE("STOR " + destinationFilePath, asyncOperation);
                // STOR must reach a preliminary (1xx) reply before RETR is sent. This way the
                // receiving side is already waiting when the sending side starts to push data.
                sourceResponse1 = destination.c_UUE(1, asyncOperation);
                source.c_GUE("RETR " + sourceFilePath, asyncOperation);
                // Group 0 accepts any reply here. The check below allows both 1xx (transfer
                // started) and 2xx (already finished, as can happen with a small file). Any other
                // reply aborts the copy.
                sourceResponse2 = source.c_UUE(0, asyncOperation);
                if (sourceResponse2.Group != 1 && sourceResponse2.Group != 2) {
                    throw new FtpException(sourceResponse2);
                }
            } else {
                // In active mode the roles are swapped: the destination opens the data port, and
                // the source is told to connect to it.
                destination.c_GUE("PASV", asyncOperation);
                sourceResponse1 = destination.c_UUE(2, asyncOperation);
                sourceEndPoint = c_LQ.c_PVE(
                    destination.RemoteEndPoint, "PASV", sourceResponse1.RawResponse);
                source.c_GUE(c_LQ.c_JVE(sourceEndPoint), asyncOperation);
                source.c_UUE(2, asyncOperation);
                source.c_GUE("RETR " + sourceFilePath, asyncOperation);
                // RETR has to report 1xx before STOR is sent, mirroring the passive branch.
                sourceResponse2 = source.c_UUE(1, asyncOperation);
                destination.c_GUE("STOR " + destinationFilePath, asyncOperation);
                sourceResponse1 = destination.c_UUE(0, asyncOperation);
                if (sourceResponse1.Group != 1 && sourceResponse1.Group != 2) {
                    throw new FtpException(sourceResponse1);
                }
            }

            Boolean abortSent = false;
            Boolean sourceAborted = false;
            FtpResponse cancelResponse;
            Boolean uploadAborted = false;
            Int32 i = 0;
            // The loop polls both control connections until neither is still in a 1xx state,
            // sleeping 10 ms between rounds so it does not spin the CPU.
            while (true) {
                // Once an abort has been sent to the download session, its control connection can
                // return two replies. The first is the transfer-completion reply. The second is
                // the ABOR reply, which is recorded through uploadAborted rather than by replacing
                // sourceResponse2.
                if (sourceResponse2.Group == 1 || (sourceAborted && !uploadAborted)) {
                    //If sent ABOR command to the download session, read  possible common-transfer-completion message.
                    cancelResponse = source.c_CTE.c_WJC(asyncOperation);
                    if (cancelResponse != null) {
                        source.c_T8A(IO.RemoteFileSystemState.Running, asyncOperation);
                        if (sourceAborted && !uploadAborted) {
                            //Read the "ABOR command successful message in the curent loop."
                            uploadAborted = true;
                        } else {
                            sourceResponse2 = cancelResponse;
                        }
                    }
                }
                if (sourceResponse1.Group == 1) {
                    //If sent ABOR command to the upload session, and also about to check file length on remote server,
                    //read  possible common-transfer-completion and abortion-successful message.
                    cancelResponse = destination.c_CTE.c_WJC(asyncOperation);
                    if (cancelResponse != null) {
                        destination.c_T8A(IO.RemoteFileSystemState.Running, asyncOperation);
                        sourceResponse1 = cancelResponse;
                    }
                }
                // The loop exits only when both sessions have left the 1xx state.
                if (sourceResponse2.Group != 1 && sourceResponse1.Group != 1) {
                    break;
                }

                // Cancellation is checked under the source's c_ZAB lock, and ABOR goes out at most
                // once. From then on, the tick count is used to time out a server that never
                // confirms the abort.
                if (!abortSent) {
                    lock (source.c_ZAB) {
                        if (source.c_EHA(asyncOperation)) {
                            if (source.c_AWE()) {
                                source.c_WVE(asyncOperation);
                                sourceAborted = true;
                            }
                            abortSent = true;
                            i = Environment.TickCount;
                        }
                    }
                } else {
                    // Environment.TickCount wraps, but subtracting two Int32 values still gives
                    // the right elapsed milliseconds across a single wrap. Example: i =
                    // Int32.MaxValue - 5 and now = Int32.MinValue + 4 give j = 10.
                    int j = Environment.TickCount - i;
                    // c_AUE is the abort timeout in milliseconds. Exceeding it raises a
                    // cancellation exception rather than an FtpException.
                    if (j > source.c_AUE) {
                        throw new IO.FileSystemOperationCancelledException(
                            "Abort timeout exceeded.",
                            null);
                    }
                }

                //free CPU
                System.Threading.Thread.Sleep(10);
            }

            // Only a 2xx final reply counts as success on the upload side. On the download side a
            // non-2xx reply is tolerated when it follows an abort that was sent on purpose.
            if (sourceResponse1.Group != 2) {
                throw new FtpException(sourceResponse1);
            }
            if (sourceResponse2.Group != 2 && !uploadAborted) {
                throw new FtpException(sourceResponse2);
            }
        }

        #endregion

        /// <summary>clears the FTP command channel; Use this command if you intend to continue using the connection.</summary>
        /// <remarks>Note: Not supported by many sites (typically older ones which do not support any security protocols</remarks>
        public void ClearCommandChannel() {
            c_O1E(c_FAA);
        }

        private void c_O1E(AsyncOperation asyncOperation) {
            c_ZC tlsSslStream = null;
            c_JD origProtocollToUse = (c_JD)0;
            c_SSE();
            try {
                c_ZSE();
                tlsSslStream = c_CTE.c_XXE;
                if (tlsSslStream == null) {
                    throw new InvalidOperationException("TLS/SSL is not currently in use.");
                }
                // The original flags are saved so the finally block can restore them if CCC fails.
                // After a successful CCC, tlsSslStream is set to null, which skips the restore.
                origProtocollToUse = tlsSslStream.c_QJB.c_G7;
                // The data channel settings are applied before CCC, because once the control
                // channel is no longer protected, later commands travel in clear.
                c_SWE(false, asyncOperation);
                c_SVE(c_RWE, asyncOperation);
                tlsSslStream.c_QJB.c_G7 = tlsSslStream.c_QJB.c_G7 | (c_JD)2;
                // Whether an unencrypted shutdown is allowed depends on c_A4E. When it is not
                // allowed, an extra flag is OR-ed into the stream's c_G7.
                Boolean shouldAllowUnencryptedShutdown = c_A4E; //per the SSL Reuse Applicability Statement
                if (!shouldAllowUnencryptedShutdown) {
                    tlsSslStream.c_QJB.c_G7 = tlsSslStream.c_QJB.c_G7 | (c_JD)1024;
                }
                c_GUE("CCC", asyncOperation);
                c_UUE(2, asyncOperation);
                // The TLS layer is removed from the control connection only after the server
                // accepts CCC with a 2xx reply.
                c_CTE.c_B4E();
                tlsSslStream = null;
                c_UTE = false;
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                if (tlsSslStream != null) {
                    tlsSslStream.c_QJB.c_G7 = origProtocollToUse;
                }
                c_TSE();
            }
        }

        /// <summary>
        /// Upgrades the existing connection to use implicitly multiplexed TLS/SSL.
        /// </summary>
        public void UpgradeConnection() {
            c_AZE(null, c_HYE, c_FAA);
        }

        #region File/directory move/rename

        /// <summary>
        /// Renames or moves a file or directory to another remote path.
        /// </summary>
        /// <param name="path">The path and name to the remote file or directory to be renamed or moved, relative to the root of the remote FTP server.</param>
        /// <param name="newPath">The new path to the file or directory to be moved, relative to the root of the remote FTP server.</param>
        public override void Rename(String path, String newPath) {
            FileSystemPath.ValidateRemotePath(path, "path");
            FileSystemPath.ValidateRemotePath(newPath, "newPath");
            c_ZDA(path, newPath, null, c_FAA);
        }

        internal void c_C4E(String path, String newPath, IO.ProgressFileItem progressItem, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                c_GUE("RNFR " + path, asyncOperation);
                // RNFR must receive a 3xx reply, meaning the server is waiting for RNTO. A 2xx
                // reply here counts as an error.
                c_UUE(3, asyncOperation);
                c_GUE("RNTO " + newPath, asyncOperation);
                c_UUE(2, asyncOperation);
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        #endregion

        #region Listing items

        #region ListRawName

        /// <summary>
        /// Gets the raw lines of the LIST command for the current directory.
        /// </summary>
        public String[] ListRawName() {
            return c_G1E(null, FtpListingCommand.List, null, c_B3A);
        }

        /// <summary>
        /// Gets the raw lines of the LIST command.
        /// </summary>
        /// <param name="parameter">parameter for the LIST command</param>
        public String[] ListRawName(String parameter) {
            return c_G1E(parameter, FtpListingCommand.List, null, c_B3A);
        }

        /// <summary>
        /// Gets the raw lines of the LIST command that match the search condition.
        /// </summary>
        /// <param name="parameter">parameter for the LIST command</param>
        /// <param name="searchCondition">search condition of the items to list</param>
        public String[] ListRawName(String parameter, IO.SearchCondition searchCondition) {
            if (searchCondition != null) {
                IO.NameSearchCondition nameCondition = searchCondition as IO.NameSearchCondition;
                if (nameCondition == null) {
                    throw new ArgumentException("The function only accepts NameSearchCondition for the searchCondition parameter.", "searchCondition");
                }
            }
            return c_G1E(parameter, FtpListingCommand.List, searchCondition, c_B3A);
        }

        private String[] c_F4E(
            String parameter, FtpListingCommand listingType,
            IO.SearchCondition searchCondition, AsyncOperation asyncOperation) {
            String listingCommand;
            c_NQ protocolDataInterpreter;
            ArrayList listItems = new ArrayList();
            try {
                c_ZSE();
                switch (listingType) {
                    case FtpListingCommand.List:
                        listingCommand = "LIST";
                        // When c_Y2E is set, " -la" is appended so that LIST also returns hidden
                        // entries.
                        if (c_Y2E) {
                            listingCommand += " -la";
                        }
                        break;
                    case FtpListingCommand.MachineProcessingList:
                        parameter = c_HZE(parameter);
                        listingCommand = "MLSD";
                        break;
                    case FtpListingCommand.NameList:
                        listingCommand = "NLST";
                        break;
                    default:
                        throw new ArgumentException("Unknown listing type.", "listingType");
                }
                // An empty or null parameter sends the bare command, which lists the server's
                // current directory.
                if (!String.IsNullOrEmpty(parameter)) {
                    listingCommand = listingCommand + " " + parameter;
                }
                protocolDataInterpreter = new c_NQ(asyncOperation, this, searchCondition, false, null, c_X1E, listingType, listItems);
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            }
            c_W0E(asyncOperation, listingCommand, protocolDataInterpreter);
            // The interpreter fills listItems while c_W0E runs, so the array is complete only
            // after that call returns.
            return (String[])listItems.ToArray(typeof(String));
        }

        #endregion

        #region ListName

        /// <summary>
        /// Get a collection of file/subdirectory names under the specified directory.
        /// </summary>
        /// <returns>A collection of file/subdirectory names under the specified directory.</returns>
        public override String[] ListName() {
            return c_G1E(null, FtpListingCommand.NameList, null, c_B3A);
        }

        /// <summary>
        /// Get a collection of file/subdirectory names under the specified directory.
        /// </summary>
        /// <param name="parameter">FTP Command parameter</param>
        /// <returns>A collection of file/subdirectory names under the specified directory.</returns>
        public override String[] ListName(String parameter) {
            return c_G1E(parameter, FtpListingCommand.NameList, null, c_B3A);
        }

        /// <summary>
        /// Get a collection of file/subdirectory names under the specified directory.
        /// </summary>
        /// <param name="parameter">FTP Command parameter</param>
        /// <param name="searchCondition">specifies the files to be listed (all files, files that have certain naming pattern, or files that changed since a specific time).</param>
        /// <returns>A collection of file/subdirectory names under the specified directory.</returns>
        public override String[] ListName(String parameter, IO.SearchCondition searchCondition) {
            return c_G1E(parameter, FtpListingCommand.NameList, searchCondition, c_B3A);
        }

        internal override String[] c_PDA(
            string path, IO.SearchCondition searchCondition, AsyncOperation asyncOperation) {
            return c_G1E(path, FtpListingCommand.NameList, searchCondition, asyncOperation);
        }

        #endregion

        #region ListDirectory

        /// <summary>
        /// Gets a collection of file/subdirectories information in the current directory.
        /// </summary>
        /// <returns>Collection of file/subdirectories information</returns>
        public override IO.FileInfoCollection ListDirectory() {
            return c_LDA((String)null, null, false, c_FAA);
        }

        /// <summary>
        /// Gets a collection of file/subdirectories information in the current directory.
        /// </summary>
        /// <param name="searchCondition">specifies whether to retrieve all files, files that have certain naming pattern, or files that changed since a specific time</param>
        /// <returns>Collection of file/subdirectories information</returns>
        public override IO.FileInfoCollection ListDirectory(IO.SearchCondition searchCondition) {
            return c_LDA((String)null, searchCondition, false, c_FAA);
        }


        /// <summary>
        /// Gets a collection of file/subdirectories information in the current directory.
        /// </summary>
        /// <param name="parameter">FTP command parameter, usually the path of the directory</param>
        /// <returns>Collection of file/subdirectories information</returns>
        public override IO.FileInfoCollection ListDirectory(String parameter) {
            return c_LDA(parameter, null, false, c_FAA);
        }

        /// <summary>
        /// Gets a collection of file/subdirectories information in the current directory.
        /// </summary>
        /// <param name="parameter">FTP command parameter, usually the path of the directory</param>
        /// <param name="searchCondition">specifies whether to retrieve all files, files that have certain naming pattern, or files that changed since a specific time</param>
        /// <returns>Collection of file/subdirectories information</returns>
        public override IO.FileInfoCollection ListDirectory(String parameter, IO.SearchCondition searchCondition) {
            return c_LDA(parameter, searchCondition, false, c_FAA);
        }

        /// <summary>
        /// Gets a collection of file/subdirectories information in the current directory.
        /// </summary>
        /// <param name="parameter">FTP command parameter, usually the path of the directory</param>
        /// <param name="searchCondition">specifies whether to retrieve all files, files that have certain naming pattern, or files that changed since a specific time</param>
        /// <param name="alwaysIncludeDirectories">Indicates whether to always include directories regardless of <paramref name="searchCondition"/></param>
        /// <returns>Collection of file/subdirectories information</returns>
        public override IO.FileInfoCollection ListDirectory(
            String parameter, IO.SearchCondition searchCondition, Boolean alwaysIncludeDirectories) {
            return c_LDA(parameter, searchCondition, alwaysIncludeDirectories, c_FAA);
        }

        internal IO.FileInfoCollection c_J4E(
            string path, IO.SearchCondition searchCondition,
            bool alwaysIncludeDirectories, AsyncOperation asyncOperation) {
            String listingCommand;
            c_OQ protocolDataInterpreter;
            try {
                c_ZSE();
                if (
                    String.IsNullOrEmpty(path) ||
                    !IsPathRooted(path)) {
                    if (c_YTE == null) {
                        c_YTE = c_LQ.c_A0E(c_K4E("PWD", asyncOperation).RawResponse);
                    }
                }
                FtpListingCommand listingType;
                // MLSD is used only when bit 1 is set in both c_GSE and c_HSE. Otherwise LIST is
                // used as the fallback.
                if (((Int64)c_FSE.c_GSE & (Int64)c_FSE.c_HSE & 1L) != 0L) {
                    listingCommand = "MLSD";
                    path = c_HZE(path);
                    listingType = FtpListingCommand.MachineProcessingList;
                } else {
                    listingCommand = "LIST";
                    if (c_Y2E) {
                        listingCommand += " -la";
                    }
                    listingType = FtpListingCommand.List;
                }
                if (!String.IsNullOrEmpty(path)) {
                    listingCommand = listingCommand + " " + path;
                }

                // The parent directory given to the interpreter is always absolute. Example: with
                // "/home" cached and "docs" requested, it becomes the combination of the two.
                String parentDirectory;
                if (String.IsNullOrEmpty(path)) {
                    parentDirectory = c_YTE;
                } else if (!IsPathRooted(path)) {
                    parentDirectory = CombinePath(c_YTE, path);
                } else {
                    parentDirectory = path;
                }

                protocolDataInterpreter = new c_OQ(asyncOperation, this, searchCondition, alwaysIncludeDirectories, parentDirectory, c_X1E, listingType);
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            }
            c_W0E(asyncOperation, listingCommand, protocolDataInterpreter);
            return protocolDataInterpreter.c_L4E();
        }

        #endregion

        #endregion

        #region IRemoteFileSystem Members

        void IO.IRemoteFileSystem.Authenticate(params object[] parameters) {
            if (parameters == null) {
                throw new ArgumentNullException("parameters");
            }
            // Exactly three items are required. A null account is allowed, but the count must
            // still be three.
            if (parameters.Length != 3) {
                throw new ArgumentException("Parameter list must contain user name, password and account name", "parameters");
            }

            String userName, password, account;
            try {
                userName = (String)parameters[0];
                password = (String)parameters[1];
                account = (String)parameters[2];
            } catch {
                throw new ArgumentException("Parameter list must contain user name, password and account name", "parameters");
            }

            Authenticate(userName, password, account);
        }

        void IO.IRemoteFileSystem.Authenticate(String userName, String password) {
            Authenticate(userName, password, null);
        }

        #endregion

        /// <summary>
        /// Logs in to the FTP server.
        /// </summary>
        /// <param name="userName">the user name</param>
        /// <param name="password">the password</param>
        /// <returns>the response the server may send upon a successful login.</returns>
        public String Authenticate(String userName, String password) {
            return Authenticate(userName, password, null);
        }

        /// <summary>
        /// Logs in to the FTP server.
        /// </summary>
        /// <param name="userName">the user name</param>
        /// <param name="password">the password</param>
        /// <param name="account">the account name</param>
        /// <returns>the response the server may send upon a successful login.</returns>
        public String Authenticate(String userName, String password, String account) {
            return c_N1E(userName, password, account, c_FAA);
        }

        private String c_N1E(string userName, string password, string account, AsyncOperation asyncOperation) {
            // The raw credentials are stored before anything is validated, so c_Y1E holds them
            // even when the login fails.
            c_Y1E = new Object[] { userName, password, account }; //for diagnostics
            c_SSE();
            try {
                c_ZSE();
                // An empty user name falls back to anonymous login. The password is defaulted to
                // "guest" only in that case, and only if the password is also empty.
                if (String.IsNullOrEmpty(userName)) {
                    userName = "anonymous";
                    if (String.IsNullOrEmpty(password)) {
                        password = "guest";
                    }
                }
                FtpResponse response = null;
                Int32 i;
                // At most two USER attempts are made. The second happens only after a HOST command
                // has been accepted in response to a 530 "hostname is expected" reply.
                for (i = 0; i < 2; i++) {
                    c_GUE("USER " + userName + c_MTE, asyncOperation);
                    // When a suffix (c_MTE) is appended to USER, replies that cannot be parsed are
                    // skipped until a valid one arrives. Any other FtpException still propagates.
                    if (c_MTE != null && c_MTE.Length > 0) {
                        do {
                            try {
                                response = c_UUE(0, asyncOperation);
                                break;
                            } catch (FtpException exception) {
                                if (exception.Status != FtpExceptionStatus.InvalidResponse) {
                                    throw;
                                }
                                c_CTE.c_AZA();
                            }
                        } while (response == null);
                    } else {
                        response = c_UUE(0, asyncOperation);
                    }
                    // A 2xx reply to USER means no password is needed. The login is finished, and
                    // the post-password steps in c_R4E are skipped.
                    if (response.Group == 2) {
                        c_R4E(userName, false, asyncOperation);
                        return response.RawResponse;
                    } else if (response.Group == 3) {
                        break;
                    } else if (
                        i == 0 && response.Code == 530 &&
                        response.Description.IndexOf("hostname is expected", StringComparison.Ordinal) >= 0 &&
                        c_QG.c_S3C(ServerName, DefaultPort) == null) {
                        c_GUE("HOST " + ServerName, asyncOperation);
                        FtpResponse respUser = c_UUE(0, asyncOperation);
                        if (respUser.Group == 2) {
                            continue;
                        }
                    }
                    throw new FtpException(response);
                }
                // A server is marked as the EdiPubnet type when its USER reply contains that host
                // name.
                if (response.RawResponse.IndexOf("edi.pubnet.org", StringComparison.Ordinal) >= 0) {
                    c_PTE = FtpServerType.EdiPubnet;
                }

                Int32 count;
                c_FP algorithm;
                // If the USER reply carries a one-time-password challenge, the password is turned
                // into the response computed from that seed and count before PASS is sent.
                String seed = c_LQ.c_U4E(response, out algorithm, out count);
                if (seed != null) {
                    password = c_QQ.c_V4E(algorithm, count, password, seed);
                    String cmd = "PASS " + password + c_LTE;
                    c_GUE(cmd, asyncOperation);
                } else {
                    String normalCmd = "PASS " + password + c_LTE;
                    // The logged form of the command has the same length but shows asterisks after
                    // "PASS ", so the real password does not appear in logs. For example, "PASS
                    // abc" is logged as "PASS ***".
                    String hiddenCmd = "PASS ".PadRight(normalCmd.Length, '*');
                    c_GUE(normalCmd, hiddenCmd, asyncOperation);
                }
                response = c_UUE(0, asyncOperation);
                if (response.Group == 2) {
                    // The server type is recognised only when the PASS reply description starts
                    // with one of the two exact spellings.
                    if (response.Description.IndexOf("Connect:Enterprise UNIX", StringComparison.Ordinal) == 0) {
                        c_PTE = FtpServerType.ConnectEnterpriseUnix;
                    } else if (response.Description.IndexOf("CONNECT:Enterprise for UNIX", StringComparison.Ordinal) == 0) {
                        //in the older version of the Connect:Enterprise UNIX server, this response is used
                        c_PTE = FtpServerType.ConnectEnterpriseUnix;
                    }
                    c_R4E(userName, true, asyncOperation);
                    return response.RawResponse;
                } else {
                    // A 3xx reply to PASS means the server also wants ACCT. If no account was
                    // supplied, the literal "unknown" is sent.
                    if (response.Group != 3) {
                        throw new FtpException(response);
                    } else {
                        if (account == null) {
                            account = "unknown";
                        }
                        c_GUE("ACCT " + account, asyncOperation);
                        response = c_UUE(0, asyncOperation);
                        if (response.Group == 2) {
                            c_R4E(userName, true, asyncOperation);
                            return response.RawResponse;
                        } else {
                            throw new FtpException(response);
                        }
                    }
                }
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        private void c_R4E(string userName, bool passwordSent, AsyncOperation asyncOperation) {
            // The follow-up calls made after login run only when a password was actually sent.
            if (passwordSent) {
                c_PYE(asyncOperation);
                c_UYE(asyncOperation);
                c_YYE(asyncOperation);
            }
            // After any successful login, the USER and PASS suffixes are cleared, so a later login
            // sends bare commands.
            c_MTE = "";
            c_LTE = "";
            c_S9B = true;
            c_J6B = userName;
        }

        #region Retriving item info

        /// <summary>
        /// Retrieves info about a remote file or directory.
        /// </summary>
        /// <param name="path">The full or relative path to the item to retrieve.</param>
        /// <returns>An <see cref="IO.AbstractFileInfo" /> object that represents the file or directory on the remote file system.</returns>
        public override IO.AbstractFileInfo GetFileInfo(String path) {
            FileSystemPath.ValidateRemotePath(path, "path");
            return c_BBA(path, c_FAA);
        }

        /// <summary>
        /// Gets the length of a file in bytes.
        /// </summary>
        /// <param name="filePath">path to the remote file</param>
        /// <returns>the length of the specified remote file in bytes</returns>
        public override Int64 GetFileLength(String filePath) {
            FileSystemPath.ValidateRemotePath(filePath, "filePath");
            return c_FEA(filePath, c_FAA);
        }

        internal Int64 c_X4E(string filePath, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                return c_L0E(filePath, asyncOperation);
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        /// <summary>
        /// Gets a value indicating whether a file exists.
        /// </summary>
        /// <param name="filePath">path to the remote file</param>
        /// <returns>Whether the specified remote file exists</returns>
        public override Boolean FileExists(String filePath) {
            FileSystemPath.ValidateRemotePath(filePath, "filePath");
            return c_GAA(filePath, c_FAA);
        }

        internal Boolean c_Y4E(string filePath, AsyncOperation asyncOperation) {
            // "." and "/" are treated as directories, so they always report false as files without
            // contacting the server.
            if (filePath == "." || filePath == "/") {
                return false;
            }
            c_SSE();
            try {
                c_ZSE();
                return c_Q0E(filePath, asyncOperation);
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        /// <summary>
        /// Gets a value indicating whether a remote directory exists.
        /// </summary>
        /// <param name="directoryPath">path to the remote directory</param>
        /// <returns>Whether the specified remote directory exists</returns>
        public override Boolean DirectoryExists(String directoryPath) {
            FileSystemPath.ValidateRemotePath(directoryPath, "directoryPath");
            return c_EAA(directoryPath, c_FAA);
        }

        internal Boolean c_Z4E(string path, AsyncOperation asyncOperation) {
            // "." and "/" are always reported as existing directories without contacting the
            // server.
            if (path == "." || path == "/") {
                return true;
            }
            c_SSE();
            try {
                c_ZSE();
                Boolean result = c_R0E(path, asyncOperation);
                if (!result) {
                    // If the first check fails and the path ends in a separator, it is retried
                    // with the trailing separators removed. For example, "dir/" is retried as
                    // "dir". A single-character path is not retried.
                    if (
                        path.Length > 1 &&
                        Array.IndexOf(DirectorySeparators, path[path.Length - 1]) >= 0) {
                        result = c_R0E(path.TrimEnd(ComponentPro.IO.FileSystemPath.DefaultDirectorySeparators), asyncOperation);
                    }
                }
                return result;
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        internal String c_A5E(IO.FileChecksumType type, String path, Int64 offset, Int64 length, AsyncOperation asyncOperation) {
            String cmd;
            FtpFeatures.c_HR feature;
            switch (type) {
                case IO.FileChecksumType.Crc32:
                    cmd = "XCRC";
                    feature = FtpFeatures.c_HR.F;
                    break;
                case IO.FileChecksumType.Md5:
                    feature = FtpFeatures.c_HR.G;
                    cmd = "XMD5";
                    break;
                case IO.FileChecksumType.Sha1:
                    feature = FtpFeatures.c_HR.H;
                    cmd = "XSHA1";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, "Argument is out of range of valid values.");
            }
            c_SSE();
            try {
                c_ZSE();
                // The feature must be present in both c_GSE and c_HSE. A feature that shows up in
                // only one of the two sets is reported as unsupported here.
                if ((c_FSE.c_GSE & c_FSE.c_HSE & feature) != 0) {
                    // A path containing spaces is quoted so the server reads it as a single
                    // argument.
                    if (path.IndexOf(' ') >= 0) {
                        path = '"' + path + '"';
                    }
                    String summary;
                    // A length of -1 or less requests a checksum of the whole file. Otherwise a
                    // byte range is sent.
                    if (length > -1) {
                        // Most servers expect the end position. Example: offset 100 and length 50
                        // give "XMD5 path 100 150". The Gene6 type instead receives the length
                        // itself, giving "XMD5 path 100 50".
                        Int64 end = length + offset;
                        //Gene 6 uses [# # filename], the other servers use [# end filename]
                        if (c_PTE == FtpServerType.Gene6) {
                            end = length;
                        }
                        c_GUE(String.Format("{0} {1} {2} {3}", cmd, path, offset, end), asyncOperation);
                    } else {
                        c_GUE(String.Format("{0} {1}", cmd, path), asyncOperation);
                    }
                    FtpResponse response = c_UUE(2, asyncOperation);
                    // The reply text is lower-cased with the invariant culture, so hex digests
                    // compare equal whatever the server's casing.
                    summary = response.Description.ToLower(CultureInfo.InvariantCulture);
                    return summary;
                } else {
                    throw new FtpException(String.Format("The {0} checksum is not supported.", (Object)type), FtpExceptionStatus.OperationFailed);
                }
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        /// <summary>
        /// Gets the list of supported checksum types.
        /// </summary>
        /// <returns>an enumerable collection of types of file checksum.</returns>
        public IO.FileChecksumType[] GetSupportedChecksumTypes() {
            ArrayList listItems;
            lock (c_ZAB) {
                if (!c_ATE) {
                    throw new InvalidOperationException("Not logged on.");
                }
                listItems = new ArrayList();
                // Only c_GSE is checked here, unlike the checksum call, which also requires c_HSE.
                // A type listed here can therefore still be rejected when requested.
                if ((c_FSE.c_GSE & FtpFeatures.c_HR.F) != 0) {
                    listItems.Add(IO.FileChecksumType.Crc32);
                }
                if ((c_FSE.c_GSE & FtpFeatures.c_HR.G) != 0) {
                    listItems.Add(IO.FileChecksumType.Md5);
                }
                if ((c_FSE.c_GSE & FtpFeatures.c_HR.H) != 0) {
                    listItems.Add(IO.FileChecksumType.Sha1);
                }

                return (IO.FileChecksumType[])listItems.ToArray(typeof(IO.FileChecksumType));
            }
        }

        #endregion

        #region Others

        /// <summary>
        /// Sends FTP command to the FTP server.
        /// </summary>
        /// <param name="command">A string contains command and parameters.</param>
        /// <example>CWD /Testing</example>
        public void SendCommand(String command) {
            c_QU.c_W1E(command, "command");
            c_U1E(command, c_FAA);
        }

        private void c_D5E(string command, AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                c_GUE(command, asyncOperation);
                // Sending a directory change through a raw command clears the cached working
                // directory, so later relative listings fetch PWD again. The prefix match ignores
                // case.
                if (command.StartsWith("cwd ", StringComparison.InvariantCultureIgnoreCase) ||
                    command.StartsWith("cdup", StringComparison.InvariantCultureIgnoreCase) ||
                    command.StartsWith("xcup", StringComparison.InvariantCultureIgnoreCase)) {
                    c_YTE = null;
                }
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        /// <summary>
        /// Reads FTP server's response.
        /// </summary>
        /// <returns>an <see cref="FtpResponse"/> object that encapsulates the FTP server's response</returns>
        /// <remarks>This function can be used to read response from FTP server that is result of PASV, EPSV, and SITE command.</remarks>
        public FtpResponse ReadResponse() {
            return c_UUE(null);
        }

        private FtpResponse c_UUE(AsyncOperation asyncOperation) {
            c_SSE();
            try {
                c_ZSE();
                return c_UUE(0, asyncOperation);
            } catch (Exception exception) {
                c_JHA(exception);
                throw;
            } finally {
                c_TSE();
            }
        }

        #endregion

        #region File/diretory DateTime modification

        /// <summary>
        /// Sets the date and time a remote file or directory was last written to.
        /// </summary>
        /// <param name="path">The path to the remote file or directory to which to set the date and time information.</param>
        /// <param name="newDateTime">A System.DateTime containing the value to set the date and time the remote file or directory was last written to. This value is expressed in UTC.</param>
        /// <example>
        /// The following code sets a remote file's last write time.
        /// <code language="CS" title="setting the last write time of a remote file.">
        /// ftp.SetLastWriteTime("/Testing/YourFile.txt", new DateTime(1999, 8, 31));
        /// </code>
        /// </example>
        public override void SetLastWriteTime(String path, DateTime newDateTime) {
            FileSystemPath.ValidateRemotePath(path, "path");
            c_CEA(path, newDateTime, c_FAA);
        }

        #endregion
    }
}
