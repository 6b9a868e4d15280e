/*
 * Handles the FTP control-channel side of data transfers and of connecting and disconnecting.
 * StartDataTransfer first aligns the session settings: data protection, transfer type and transfer
 * mode. It then opens the data channel and sends the transfer command. EndDataTransfer or
 * AbortDownload settles the final reply, and both end with the cleanup that ReleaseDataTransfer
 * performs. ConnectCore builds the control connection, handles any proxy stage and classifies the
 * server from its reply text; DisconnectCore sends QUIT when the state allows. Shared fields such
 * as c_VTE (protection level), c_DSE (last REST offset) and c_PTE (server type) let later calls
 * skip commands whose effect is already in place.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net {

	public partial class Ftp {

		/// <summary>
		/// Switches data protection with PBSZ 0 followed by PROT P or PROT C, and sends nothing
		/// when c_VTE already holds the requested level. Under implicit security, a reply outside
		/// the 2xx group is tolerated for both commands; the PBSZ reply is also tolerated when
		/// c_WTE is set.
		/// </summary>
		private void SetDataChannelProtection(bool secure, AsyncOperation asyncOp) {
			c_RF protection = secure ? c_RF.Private : c_RF.Clear;
			if (protection == c_VTE)
				return;

			c_GUE("PBSZ 0", asyncOp);
			FtpResponse response = c_UUE(0, asyncOp);
			if (!c_WTE && c_XTE != FtpSecurityMode.Implicit && response.Group != 2)
				throw new FtpException(response);

			if (secure)
				c_GUE("PROT P", asyncOp);
			else
				c_GUE("PROT C", asyncOp);

			response = c_UUE(0, asyncOp);
			if (c_XTE != FtpSecurityMode.Implicit && response.Group != 2)
				throw new FtpException(response);

			// Recorded only after both replies passed, so a throw leaves the old level in place
			// and the next call sends both commands again.
			c_VTE = protection;
		}

		/// <summary>
		/// REST is never sent before an APPE command, and negative offsets are clamped to 0.
		/// Example: with c_DSE 0 and offset 0 nothing is sent; with c_DSE 100 and offset 0, REST 0
		/// goes out to clear the earlier offset. Any nonzero offset is sent even when it equals
		/// c_DSE.
		/// </summary>
		private void SendRestartOffset(string command, long offset, AsyncOperation asyncOp) {
			if (command.StartsWith("APPE", StringComparison.Ordinal))
				return;

			if (offset < 0)
				offset = 0;

			if (c_DSE == offset && offset == 0)
				return;

			c_GUE("REST " + offset, asyncOp);
			c_UUE(3, asyncOp);
			c_DSE = offset;
		}

		/// <summary>
		/// The urgent flag handed to c_CTE.c_ZVE is true only when c_YVE is set, a proxy type other
		/// than None is configured, and the detected server type is not the one excluded by the
		/// third test.
		/// </summary>
		private void SendAbortCommand(AsyncOperation asyncOp) {
			bool urgent = true;
			if (!c_YVE)
				urgent = false;
			else if (c_MSE.ProxyType == FtpProxyType.None)
				urgent = false;
			else if (c_PTE == FtpServerType.FileZilla)
				urgent = false;

			c_CTE.c_ZVE(urgent);
			c_LSE("ABOR", asyncOp);
		}

		/// <summary>
		/// ABOR is used when c_BWE is Yes, or when it is Auto and the server-specific object in
		/// c_JSE reports c_CWE; with any other value the download is stopped without ABOR.
		/// </summary>
		private bool IsAbortCommandEnabled() {
			return c_BWE == OptionValue.Yes || (c_BWE == OptionValue.Auto && c_JSE.c_CWE);
		}

		/// <summary>
		/// Stops a running download and tries to bring the control connection back to a usable
		/// state. Every error it raises carries the transferred byte count, and the finally block
		/// repeats the steps of ReleaseDataTransfer. When ABOR is used, the first reply decides the
		/// path. A reply outside 4xx counts as finished, unless it is a 550 from one specific
		/// server type. A finished transfer, or a timed-out wait, leads to closing the data side
		/// and reading one more reply. Other replies go straight to the recovery steps below.
		/// </summary>
		internal void AbortDownload(c_TQ transfer, long transferred, bool unlock, AsyncOperation asyncOp) {
			// A disposed client has nothing left to abort.
			if (c_KWA == RemoteFileSystemState.Disposed)
				return;

			c_TUB(TraceEventType.Information, c_TF.None, "Aborting download.");
			try {
				Cancel(null);

				FtpResponse response = null;
				FtpException ftpError = null;
				FileSystemException fileSystemError = null;
				bool timedOut = false;
				bool finished = false;

				if (IsAbortCommandEnabled()) {
					SendAbortCommand(asyncOp);
					try {
						c_ETE = Environment.TickCount;
						response = c_UUE(0, asyncOp);
						// Example: a 226 or 225 sets finished. A 426, or a 550 from the server
						// type tested here, keeps it false, and the method falls through to the
						// recovery steps below.
						if (response.Group != 4 && !(response.Code == 550 && c_PTE == FtpServerType.MsFtp7)) {
							finished = true;
							c_T8A(RemoteFileSystemState.Reading, asyncOp);
						}
					} catch (FileSystemException ex) {
						response = null;
						fileSystemError = ex;
					} catch (FtpException ex) {
						response = null;
						ftpError = ex;
					}

					// Only timeouts are absorbed here. Any other failure while reading the ABOR
					// reply is rethrown, and the FTP one gets the byte count attached first.
					if (fileSystemError != null) {
						if (fileSystemError.Status != FileSystemExceptionStatus.Timeout)
							throw fileSystemError;
						timedOut = true;
					} else if (ftpError != null) {
						if (ftpError.Status != FtpExceptionStatus.Timeout) {
							ftpError.Transferred = transferred;
							throw ftpError;
						}
						timedOut = true;
					}
				} else {
					finished = true;
				}

				// The data side is closed before the extra reply is read, and a timeout on that
				// read is ignored. When the ABOR reply already showed completion, the method ends
				// here.
				if (timedOut || finished) {
					transfer.c_XDB(c_DQ.F);
					try {
						c_ETE = Environment.TickCount;
						response = c_UUE(0, asyncOp);
					} catch (FtpException ex) {
						if (ex.Status != FtpExceptionStatus.Timeout) {
							ex.Transferred = transferred;
							throw ex;
						}
						response = null;
					}

					if (finished)
						return;
				}

				// Reached after an ABOR timeout, or when the ABOR reply was 4xx or the special
				// 550; the state returns to Reading before the next wait.
				ftpError = null;
				c_T8A(RemoteFileSystemState.Reading, asyncOp);
				try {
					c_ETE = Environment.TickCount;
					c_UUE(2, asyncOp);
				} catch (FileSystemException ex) {
					fileSystemError = ex;
				} catch (FtpException ex) {
					ftpError = ex;
				}

				if (ftpError != null) {
					// Three protocol errors still count as a completed abort: a 500 whose text
					// contains BOR, a 550 with the quoted network text, or a 426 when the earlier
					// reply was 2xx. Every other protocol error is rewrapped with the byte count.
					if (ftpError.Status == FtpExceptionStatus.ProtocolError) {
						switch (ftpError.Response.Code) {
							case 500:
								if (ftpError.Response.Description.IndexOf("BOR", StringComparison.Ordinal) >= 0)
									return;
								break;
							case 550:
								if (ftpError.Response.Description.IndexOf("network name is no longer available", StringComparison.Ordinal) >= 0)
									return;
								break;
							case 426:
								if (response != null && response.Group == 2)
									return;
								break;
						}
						throw new FtpException(ftpError.Message, ftpError, ftpError.Status, transferred);
					}

					if (ftpError.Status != FtpExceptionStatus.Timeout) {
						ftpError.Transferred = transferred;
						throw ftpError;
					}

					// Recovery from a timeout needs a live c_CTE. It succeeds only when
					// c_CTE.c_MWE yields group 0 or 2, after which c_AZA runs and the state
					// becomes Ready.
					if (c_CTE == null) {
						ftpError.Transferred = transferred;
						throw ftpError;
					}

					response = c_CTE.c_MWE();
					if (response.Group != 0 && response.Group != 2)
						throw new FtpException(ftpError.Message, ftpError, ftpError.Status, transferred);

					c_CTE.c_AZA();
					c_T8A(RemoteFileSystemState.Ready, asyncOp);
				} else if (fileSystemError != null) {
					if (fileSystemError.Status != FileSystemExceptionStatus.Timeout)
						throw fileSystemError;

					if (c_CTE == null)
						throw fileSystemError;

					response = c_CTE.c_MWE();
					if (response.Group != 0 && response.Group != 2)
						throw new FtpException(fileSystemError.Message, fileSystemError, FtpExceptionStatus.Timeout, transferred);

					c_CTE.c_AZA();
					c_T8A(RemoteFileSystemState.Ready, asyncOp);
				}
			} finally {
				try {
					// In Block mode c_NEB is kept; in every other mode it is cleared.
					if (c_JTE != FtpTransferMode.Block)
						c_NEB = null;
					c_LWE = null;
					c_VSE();
				} finally {
					// Unlocking sits in an inner finally, so it still happens when the cleanup
					// above throws.
					if (unlock)
						c_TSE();
				}
			}
		}

		/// <summary>
		/// Prepares and opens one data transfer. Only settings that differ from the cached values
		/// are sent: protection when c_UTE is set, the type (ASCII when forceAscii is set,
		/// otherwise c_UWE), and the mode c_VWE. When transfer.c_XWE reports a reused channel, only
		/// REST and the command follow. Otherwise the client either connects to the endpoint from
		/// c_NVE or announces its own endpoint and waits for the server to connect in. TLS runs on
		/// the channel when c_VTE is Private, and the accepted 1xx or 2xx reply is passed to
		/// transfer.c_HXE.
		/// </summary>
		private void StartDataTransfer(AsyncOperation asyncOp, bool forceAscii, string command, c_RQ transfer, long restartOffset, TransferState state) {
			if (c_UTE)
				SetDataChannelProtection(c_RWE, asyncOp);

			c_SWE(false, asyncOp);

			FileTransferType type;
			if (forceAscii)
				type = FileTransferType.Ascii;
			else
				type = c_UWE;

			// The enum is compared with c_HTE as an int, so a type command goes out only when that
			// cached number differs.
			if ((int)type != c_HTE)
				c_ZUE(type, asyncOp);

			if (c_VWE != c_JTE)
				c_BVE(c_VWE, asyncOp);

			bool reused = transfer.c_XWE(c_JTE, c_M1B, c_VTE);
			try {
				FtpResponse response;
				if (reused) {
					SendRestartOffset(command, restartOffset, asyncOp);
					c_XSE(state);
					c_GUE(command, asyncOp);
					response = c_UUE(0, asyncOp);
					if (response.Group != 1 && response.Group != 2)
						throw new FtpException(response);
				} else {
					bool isXfb = c_PTE == FtpServerType.Xfb;
					// With c_AXE set, the client connects only after sending the command. The
					// server type held in isXfb always connects before the command.
					bool connectAfterCommand = c_AXE && !isXfb;

					if (c_BXE || c_MSE.c_CXE) {
						// c_DVE runs with the command only when the tested bit is set in both
						// c_FSE.c_GSE and c_FSE.c_HSE.
						if (((long)c_FSE.c_GSE & (long)c_FSE.c_HSE & 8L) != 0L)
							c_DVE(command, asyncOp);

						IPEndPoint endPoint = c_NVE(asyncOp);
						// REST must come after the endpoint is obtained and before the command,
						// because REST affects the command that follows it.
						SendRestartOffset(command, restartOffset, asyncOp);

						if (!connectAfterCommand)
							transfer.c_QDB(endPoint);

						c_XSE(state);

						// For the isXfb server type, the data-channel TLS handshake happens here,
						// before the command. All other cases run it after the command, further
						// below.
						if (c_VTE == c_RF.Private) {
							if (isXfb)
								transfer.c_DXE(c_MTB, c_OSB, state, c_EXE);
						}

						c_GUE(command, asyncOp);

						if (connectAfterCommand)
							transfer.c_QDB(endPoint);

						response = c_UUE(0, asyncOp);
						if (response.Group != 1 && response.Group != 2)
							throw new FtpException(response);
					} else {
						// In this branch the server connects in. The local endpoint is built by
						// transfer.c_AKC from c_CTE.c_FXE and announced through c_EVE before REST
						// and the command.
						EndPoint endPoint = transfer.c_AKC(c_CTE.c_FXE);
						c_EVE(endPoint, asyncOp);
						SendRestartOffset(command, restartOffset, asyncOp);
						c_GUE(command, asyncOp);

						try {
							response = c_UUE(0, asyncOp);
						} catch (FtpException ex) {
							// A timeout here is reported with a message about the data connection;
							// other failures are rewrapped.
							if (ex.Status == FtpExceptionStatus.Timeout)
								throw new FtpException("The server was probably unable to establish the active mode data connection in the desired time.", ex, ex.Status);
							throw new FtpException(ex);
						}

						if (response.Group != 1 && response.Group != 2)
							throw new FtpException(response);

						// The accept is polled. c_UBC runs once before the loop and c_VBC on every
						// pass, and the 1 ms sleep keeps the loop from spinning. While the reply
						// so far is 1xx and c_CTE.c_QUE(1) is true, the next reply is read.
						// Anything other than 2xx cancels the accept through c_Z8C(accept, true)
						// and throws.
						c_UBC();
						IAsyncResult accept = transfer.c_W8C();
						while (!accept.IsCompleted) {
							if (response.Group == 1 && c_CTE.c_QUE(1)) {
								response = c_UUE(0, asyncOp);
								if (response.Group != 2) {
									transfer.c_Z8C(accept, true);
									throw new FtpException(response);
								}
							}
							c_VBC();
							Thread.Sleep(1);
						}
						transfer.c_Z8C(accept, false);
						c_XSE(state);
					}

					// Handshake after the command in every case except isXfb in the
					// endpoint-from-c_NVE branch, which already did it above.
					if (c_VTE == c_RF.Private) {
						if (!isXfb || !(c_BXE || c_MSE.c_CXE)) {
							try {
								transfer.c_DXE(c_MTB, c_OSB, state, c_EXE);
							} catch (c_WC ex) {
								if (c_CTE.c_QUE(1000)) {
									response = c_UUE(0, asyncOp);
									if (response.Group == 4 || response.Group == 5)
										throw new FtpException(response);
								}
								throw new FtpException("The server has closed the connection.", ex, FtpExceptionStatus.ConnectionClosed);
							}
						}
					}
				}

				// c_OTE is zeroed only once the reply has been accepted. EndDataTransfer treats a
				// positive value as a reason to drain pending replies.
				c_OTE = 0;
				c_NTE = Environment.TickCount;
				transfer.c_HXE(response);
			} catch (Exception ex) {
				c_TUB(TraceEventType.Verbose, c_TF.None, "Error occurred while starting data transfer: {0}", new object[] { ex });
				c_VSE();
				transfer.c_XDB(c_DQ.G);
				throw;
			}
		}

		/// <summary>
		/// Settles the final reply of a transfer and always ends with ReleaseDataTransfer. A 1xx
		/// response means the final reply is still due, so it is read now, unless the state is no
		/// longer Reading. A final reply outside 2xx throws, except in the two tolerated cases
		/// below. Under private protection, transfer.c_YSB is stored in c_OSB, which
		/// StartDataTransfer passes to c_DXE.
		/// </summary>
		internal void EndDataTransfer(c_RQ transfer, FtpResponse response, string command, long expectedLength, string remotePath, bool serverEndedUpload, bool allowCancelled, bool unlock, AsyncOperation asyncOp) {
			try {
				if (response.Group == 1) {
					if (c_KWA != RemoteFileSystemState.Reading) {
						c_TUB(TraceEventType.Verbose, c_TF.None, "Final transfer response already arrived.");
						return;
					}
					c_TUB(TraceEventType.Verbose, c_TF.None, "Waiting for data transfer ending message.");
					response = c_UUE(0, true, asyncOp);
					c_TUB(TraceEventType.Verbose, c_TF.None, "Data transfer ended.");
				}

				bool completed = false;
				if (response.Group != 2) {
					c_TUB(TraceEventType.Verbose, c_TF.None, "Transfer ended with error code {0}.", new object[] { response.Code });

					// Extra check for a 426 on an upload. It applies only when remotePath is
					// known, c_MUE is 0 and the command is not APPE, and only for the server type
					// tested below under private protection. In that case SIZE decides the
					// outcome. Example: expectedLength 1048576 and a SIZE value of 1048576 set
					// completed; a value of 1048000 leaves the 426 to be thrown.
					if (response.Code == 426 && c_WSE == TransferState.Uploading && remotePath != null && c_MUE == 0 && !command.StartsWith("APPE ", StringComparison.Ordinal)) {
						bool applyWorkaround;
						if (c_PTE == FtpServerType.FileZilla && c_VTE == c_RF.Private) {
							applyWorkaround = true;
							c_TUB(TraceEventType.Verbose, c_TF.None, "FileZilla upload bug detected, applying workaround.");
						} else {
							applyWorkaround = false;
						}

						if (applyWorkaround) {
							c_GUE("SIZE " + remotePath, asyncOp);
							FtpResponse sizeResponse = c_UUE(0, asyncOp);
							if (sizeResponse.Group == 2) {
								long size = c_LQ.c_OXE(sizeResponse.RawResponse);
								if (size == expectedLength)
									completed = true;
							}
						}
					}

					if (!completed) {
						// A 426 whose text contains "cancelled" from the server type tested here
						// is accepted, but only when allowCancelled is true.
						if (!allowCancelled || response.Code != 426 || response.Description.IndexOf("cancelled") == -1 || c_PTE != FtpServerType.WsFtp)
							throw new FtpException(response);
					}
				}

				// Checked only after the reply has passed, so an upload the server ended early
				// still fails even with a 2xx reply.
				if (serverEndedUpload) {
					c_TUB(TraceEventType.Verbose, c_TF.None, "Server has forcibly ended the upload.");
					throw new SocketException(10054);
				}

				c_TUB(TraceEventType.Verbose, c_TF.None, "Transfer ended successfully.");

				// c_OTE was zeroed when the transfer started, so a positive value means it changed
				// during the transfer. The loop keeps calling c_WJC while c_QUE(500000) is true.
				if (c_MUE > 0 && c_OTE > 0) {
					c_TUB(TraceEventType.Verbose, c_TF.None, "Checking for any outstanding NOOP responses.");
					while (c_CTE.c_QUE(500000))
						c_CTE.c_WJC(asyncOp);
					c_OTE = 0;
				}

				if (c_VTE == c_RF.Private)
					c_OSB = transfer.c_YSB;
			} finally {
				ReleaseDataTransfer(unlock, asyncOp);
			}
		}

		/// <summary>
		/// Same steps as the finally block of AbortDownload. c_LWE is always cleared and c_NEB is
		/// cleared outside Block mode; unlocking still happens if c_VSE throws.
		/// </summary>
		internal void ReleaseDataTransfer(bool unlock, AsyncOperation asyncOp) {
			try {
				if (c_JTE != FtpTransferMode.Block)
					c_NEB = null;
				c_LWE = null;
				c_VSE();
			} finally {
				if (unlock)
					c_TSE();
			}
		}

		private void ValidateServerAddress(ref string serverName, ref int serverPort, FtpSecurityMode securityMode) {
			if (serverName == null)
				throw new ArgumentNullException("serverName");

			serverName = serverName.Trim();
			if (serverName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "serverName");

			if (serverPort == 0) {
				if (securityMode != FtpSecurityMode.Implicit)
					serverPort = DefaultPort;
				else
					serverPort = DefaultImplicitSslPort;
			}

			if (serverName.StartsWith("ftp://", StringComparison.Ordinal)) {
				Uri uri;
				try {
					uri = new Uri(serverName);
				} catch {
					uri = null;
				}

				if (uri != null) {
					// A URI port other than DefaultPort wins only when the caller's port is
					// DefaultPort, including a 0 turned into it. A different non-default caller
					// port throws, so implicit mode with a port in the URI fails.
					if (uri.Port != DefaultPort && uri.Port != serverPort) {
						if (serverPort != DefaultPort)
							throw new InvalidOperationException("Cannot accept a different port in the address.");
						serverPort = uri.Port;
					}
					serverName = uri.Host;
				}
			}

			if (!c_MH.c_W3C(serverName))
				throw new ArgumentException("Hostname is invalid.", "serverName");

			// Checked last, so a negative caller port or a port taken from the URI is also tested.
			if (serverPort < 1 || serverPort > 65535)
				throw new ArgumentOutOfRangeException("serverPort", "Argument is out of range of valid values.");
		}

		/// <summary>
		/// Opens the control connection. The proxy in c_CBD is used unless it bypasses this host or
		/// c_M1B is set, and the Site, User and Open proxy types are refused together with TLS.
		/// Implicit mode starts TLS before the first reply; explicit and tunnel modes call c_JYE
		/// after proxy handling. Socket, proxy and c_WC failures are closed through c_XDB and
		/// rethrown as typed exceptions, and every exception also reaches c_JHA.
		/// </summary>
		internal string ConnectCore(string serverName, int serverPort, SslConfig sslConfig, FtpSecurityMode securityMode, AsyncOperation asyncOp) {
			c_TXE = new object[] { serverName, serverPort, securityMode };
			c_SSE();
			try {
				try {
					if (c_CBD.IsBypassed(serverName, serverPort) || c_M1B != null)
						c_MSE = new FtpProxy();
					else
						c_MSE = c_CBD;

					if (securityMode != FtpSecurityMode.None) {
						switch (c_MSE.ProxyType) {
							case FtpProxyType.Site:
							case FtpProxyType.User:
							case FtpProxyType.Open:
								throw new InvalidOperationException("It's not possible to establish a connection over TLS/SSL through an FTP proxy server.");
						}
					}

					c_T8A(RemoteFileSystemState.Connecting, asyncOp);
					c_TUB(TraceEventType.Information, c_TF.None, "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].", new object[] { serverName, serverPort, "UltimateFtp", GetType().Assembly.GetName().Version, c_M1B != null ? c_M1B.ToString() : c_CBD.ToString() });

					c_CTE = new c_JQ(this, c_M1B, serverName, serverPort);
					c_H9B = serverName;
					c_J9B = serverPort;

					// Security fields are set only after the handshake succeeds. c_OSB is captured
					// from the new channel when c_WXE is set.
					if (securityMode == FtpSecurityMode.Implicit) {
						sslConfig = c_VXE(sslConfig, asyncOp);
						try {
							c_CTE.c_DXE(sslConfig);
							if (c_WXE)
								c_OSB = c_CTE.c_XXE.c_YSB;
						} catch (c_WC ex) {
							// The text the peer sent is inspected for a clearer error. A leading
							// "SSH-" points to an SSH server. Three digits followed by a space or
							// hyphen match an FTP reply line, so explicit mode is suggested; "220
							// Ready" is one example.
							string tlsData = ex.Data["TlsData"] as string;
							if (tlsData != null) {
								if (tlsData.StartsWith("SSH-", StringComparison.Ordinal))
									throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/", ex, FtpExceptionStatus.InvalidResponse);

								if (tlsData.Length >= 4 && char.IsNumber(tlsData[0]) && char.IsNumber(tlsData[1]) && char.IsNumber(tlsData[2])) {
									if (tlsData[3] == ' ' || tlsData[3] == '-')
										throw new FtpException("You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Please try again with the explicit security mode instead.", ex, FtpExceptionStatus.InvalidResponse);
								}
							}
							throw new c_WC(ex.Message, ex);
						}

						c_WTE = true;
						c_MTB = sslConfig;
						c_XTE = securityMode;
						c_UTE = true;
					}

					c_T8A(RemoteFileSystemState.Reading, asyncOp);

					FtpResponse response;
					try {
						// A timeout on the first reply gets a message hinting at the kind of
						// server expected.
						response = c_UUE(2, asyncOp);
					} catch (FtpException ex) {
						if (ex.Status == FtpExceptionStatus.Timeout)
							throw new FtpException("The server does not response with the welcome message in the desired time. Please make sure the host is an ordinary FTP or explicitly secured FTP/SSL server.", ex, FtpExceptionStatus.Timeout);
						throw new FtpException(ex);
					}

					c_MTE = "";
					c_LTE = "";
					FtpProxyType proxyType = c_MSE.ProxyType;

					// From here serverName may carry ":port", the form used in SITE, OPEN, USER
					// and c_MTE. Example: host on port 2121 becomes "host:2121" unless 2121 is
					// DefaultPort.
					if (serverPort != DefaultPort)
						serverName = serverName + ":" + serverPort;

					string welcome = response.RawResponse;
					switch (proxyType) {
						// Site and Open proxies: if a proxy user name is set, the client logs in
						// to the proxy first and sends PASS only when USER gets a 3xx reply. SITE
						// or OPEN then names the target.
						case FtpProxyType.Site:
						case FtpProxyType.Open:
							if (!string.IsNullOrEmpty(c_MSE.UserName)) {
								c_GUE("USER " + c_MSE.UserName, asyncOp);
								response = c_UUE(0, asyncOp);
								if (response.Group == 3) {
									string password = "PASS " + c_MSE.Password;
									// A masked copy of the same length is passed alongside.
									// Example: password abc gives "PASS abc" and "PASS ***".
									string maskedPassword = "PASS ".PadRight(password.Length, '*');
									c_GUE(password, maskedPassword, asyncOp);
									response = c_UUE(0, asyncOp);
								}
								if (response.Group != 2)
									throw new FtpException(response);
							}

							if (proxyType == FtpProxyType.Site)
								c_GUE("SITE " + serverName, asyncOp);
							else
								c_GUE("OPEN " + serverName, asyncOp);

							response = c_UUE(2, asyncOp);
							c_MSE = new FtpProxy();
							c_MSE.ProxyType = proxyType;
							break;

						// User proxy: the target is stored in c_MTE and c_LTE as @-prefixed text.
						// Example: user pu, password pw, server host give "@pu@host" and "@pw".
						// Two proxies recognised by their welcome text differ: one appends the
						// user after a space, the other logs in to the proxy.
						case FtpProxyType.User:
							c_MTE = "@" + serverName;
							if (!string.IsNullOrEmpty(c_MSE.UserName)) {
								if (welcome.IndexOf("Blue Coat") != -1)
									c_PTE = FtpServerType.BlueCoat;

								if (c_PTE == FtpServerType.BlueCoat) {
									c_MTE = "@" + serverName + " " + c_MSE.UserName;
								} else if (welcome.IndexOf("WinGate") != -1) {
									c_MTE = "@" + serverName;
									c_GUE("USER " + c_MSE.UserName, asyncOp);
									response = c_UUE(0, asyncOp);
									if (response.Group == 3) {
										string password = "PASS " + c_MSE.Password;
										string maskedPassword = "PASS ".PadRight(password.Length, '*');
										c_GUE(password, maskedPassword, asyncOp);
										response = c_UUE(0, asyncOp);
									}
									if (response.Group != 2)
										throw new FtpException(response);
								} else {
									c_MTE = "@" + c_MSE.UserName + c_MTE;
									if (!string.IsNullOrEmpty(c_MSE.Password))
										c_LTE = "@" + c_MSE.Password;
								}
							}
							c_MSE = new FtpProxy();
							c_MSE.ProxyType = proxyType;
							break;

						// DoubleLogin sends a single USER proxyuser@host, followed by PASS when a
						// 3xx asks for it.
						case FtpProxyType.DoubleLogin:
							c_GUE("USER " + c_MSE.UserName + "@" + serverName, asyncOp);
							response = c_UUE(0, asyncOp);
							if (response.Group == 3) {
								string password = "PASS " + c_MSE.Password;
								string maskedPassword = "PASS ".PadRight(password.Length, '*');
								c_GUE(password, maskedPassword, asyncOp);
								response = c_UUE(0, asyncOp);
							}
							if (response.Group != 2)
								throw new FtpException(response);
							c_MSE = new FtpProxy();
							c_MSE.ProxyType = proxyType;
							break;

						default:
							c_MSE = c_MSE.c_YGA();
							break;
					}

					// The server type comes from the latest reply. Tests run in order and the
					// first match wins, so the text naming a version must be tested before the
					// general text. Some matches also replace c_JSE.
					welcome = response.RawResponse;
					if (welcome != null) {
						if (welcome.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.MsFtp5;
							c_JSE = new c_AR(this, 500);
						} else if (welcome.IndexOf("Microsoft FTP Service", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.MsFtpGeneric;
							c_JSE = new c_AR(this, 0);
						} else if (welcome.IndexOf("GlobalSCAPE", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.GlobalScape;
						} else if (c_GR.c_FYE(welcome)) {
							c_PTE = FtpServerType.WsFtp;
							c_JSE = new c_GR(this, welcome);
						} else if (welcome.IndexOf("XFB Gateway", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.Xfb;
						} else if (welcome.IndexOf("zFTPServer", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.Zftp;
						} else if (welcome.IndexOf("Serv-U", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.Servu;
						} else if (welcome.IndexOf("SecureTransport", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.Tumbleweed;
						} else if (welcome.IndexOf("VShell", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.VShell;
						} else if (c_BR.c_FYE(welcome)) {
							c_PTE = FtpServerType.ProFtpd;
							c_JSE = new c_BR(this, welcome);
						} else if (c_XQ.c_FYE(welcome)) {
							c_PTE = FtpServerType.Gene6;
							c_JSE = new c_XQ(this, welcome);
						} else if (c_WQ.c_FYE(welcome)) {
							c_PTE = FtpServerType.CoreFTP;
							c_JSE = new c_WQ(this, welcome);
						} else if (c_CR.c_FYE(welcome)) {
							c_PTE = FtpServerType.VsFtpd;
							c_JSE = new c_CR(this, welcome);
						} else if (c_VQ.c_FYE(welcome)) {
							c_PTE = FtpServerType.Cerberus;
							c_JSE = new c_VQ(this, welcome);
						} else if (welcome.IndexOf("IBM FTP CS", StringComparison.Ordinal) >= 0) {
							c_PTE = FtpServerType.IbmFtp;
						}
					}

					c_ATE = true;

					if (securityMode == FtpSecurityMode.Explicit || securityMode == FtpSecurityMode.TumbleweedTunnel) {
						FtpSecureUpgradeType upgradeType;
						if (securityMode == FtpSecurityMode.TumbleweedTunnel)
							upgradeType = FtpSecureUpgradeType.TumbleweedTunnel;
						else
							upgradeType = c_HYE;

						c_JYE(sslConfig, upgradeType, asyncOp);
						c_XTE = securityMode;
					}

					c_KYE(asyncOp);
					c_DTE = new byte[Math.Max(c_MYE, c_LYE)];
					// c_TSE, paired with c_SSE at the start, is called here only on success.
					c_TSE();
					return welcome;
				} catch (SocketException ex) {
					c_XDB(c_DQ.C, asyncOp);
					throw new FtpException(ex, FtpExceptionStatus.SocketError);
				} catch (ProxySocketException ex) {
					c_XDB(c_DQ.C, asyncOp);
					FtpExceptionStatus status;
					// Proxy statuses map to matching FTP statuses; any unlisted status becomes
					// SocketError.
					switch (ex.Status) {
						case ProxySocketExceptionStatus.ConnectFailure:
							status = FtpExceptionStatus.ConnectionFailed;
							break;
						case ProxySocketExceptionStatus.NameResolutionFailure:
							status = FtpExceptionStatus.UnknownHost;
							break;
						case ProxySocketExceptionStatus.ProxyNameResolutionFailure:
							status = FtpExceptionStatus.UnknownProxyHost;
							break;
						case ProxySocketExceptionStatus.ConnectionClosed:
							status = FtpExceptionStatus.ConnectionClosed;
							break;
						default:
							status = FtpExceptionStatus.SocketError;
							break;
					}
					throw new FtpException(ex.Message, ex, status);
				} catch (c_WC ex) {
					// TLS and all other failures close with c_DQ.D, while socket and proxy
					// failures use c_DQ.C.
					c_XDB(c_DQ.D, asyncOp);
					throw new c_WC(ex.Message, ex);
				} catch {
					c_XDB(c_DQ.D, asyncOp);
					throw;
				}
			} catch (Exception ex) {
				c_JHA(ex);
				throw;
			}
		}

		/// <summary>
		/// QUIT is sent only in the Ready or Processing state, and its raw reply is returned. In
		/// any other state, or when QUIT fails with one of the three caught types, the result is an
		/// empty string. c_XDB(c_DQ.E) runs in a finally, even after the reply is returned. A
		/// Disconnected client only calls c_TSE.
		/// </summary>
		private string DisconnectCore(AsyncOperation asyncOp) {
			c_SSE();
			try {
				if (c_KWA == RemoteFileSystemState.Disconnected) {
					c_TSE();
					return "";
				}

				try {
					try {
						if (c_KWA == RemoteFileSystemState.Ready || c_KWA == RemoteFileSystemState.Processing) {
							c_GUE("QUIT", asyncOp);
							FtpResponse response = c_UUE(2, asyncOp);
							return response.RawResponse;
						}
					} catch (InvalidOperationException) {
					} catch (FtpException) {
					} catch (c_WC) {
					}
				} finally {
					c_XDB(c_DQ.E, asyncOp);
				}

				return "";
			} catch (Exception ex) {
				c_JHA(ex);
				throw;
			}
		}

		/// <summary>
		/// Matches one line of c_CHD, case-insensitively: the feature name alone, or the name
		/// followed by a space and parameters. It returns the parameters, an empty string for a
		/// bare name, or null when there is no match or c_CHD was never set. Example: "MLST
		/// type*;size*;" yields "type*;size*;".
		/// </summary>
		private string GetFeatureParameters(string feature) {
			if (c_CHD == null)
				return null;

			string pattern = string.Format(CultureInfo.InvariantCulture, "^{0}(?:\\x20(.*))?$", feature);
			Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			Match match = regex.Match(c_CHD);
			if (!match.Success)
				return null;

			return match.Result("$1");
		}

		/// <summary>
		/// Does nothing unless c_QYE is set. When c_JSE.c_RYE supplies text, no FEAT is sent and
		/// the flags are left unchanged. On a 2xx FEAT reply, the first line of the text from
		/// c_LQ.c_SYE is dropped and the rest is kept. Any other reply, or text with no line break,
		/// leaves an empty list, so only base flag A is set.
		/// </summary>
		private void LoadFeatures(AsyncOperation asyncOp) {
			if (!c_QYE)
				return;

			if (c_JSE.c_RYE != null) {
				c_CHD = c_JSE.c_RYE;
				return;
			}

			c_GUE("FEAT", asyncOp);
			FtpResponse response = c_UUE(0, asyncOp);
			if (response.Group == 2) {
				string text = c_LQ.c_SYE(response);
				c_CHD = "";
				if (text != null) {
					int lineEnd = text.IndexOf('\n');
					if (lineEnd > 0)
						c_CHD = text.Substring(lineEnd + 1);
				}
			} else {
				c_CHD = "";
			}

			FtpFeatures.c_HR features = FtpFeatures.c_HR.A;

			string parameters = GetFeatureParameters("MLST");
			if (parameters != null) {
				// Lower-cased and split on semicolons, so a trailing semicolon leaves an empty
				// last entry. Example: "Type*;Size*;" gives "type*", "size*" and "".
				c_GTE = parameters.ToLower().Split(new char[] { ';' });
				features |= FtpFeatures.c_HR.B;
			}

			if (GetFeatureParameters("MFMT") != null)
				features |= FtpFeatures.c_HR.C;

			if (GetFeatureParameters("SSCN") != null)
				features |= FtpFeatures.c_HR.E;

			if (GetFeatureParameters("PRET") != null)
				features |= FtpFeatures.c_HR.D;

			if (GetFeatureParameters("XCRC") != null)
				features |= FtpFeatures.c_HR.F;

			if (GetFeatureParameters("XMD5") != null)
				features |= FtpFeatures.c_HR.G;

			if (GetFeatureParameters("XSHA1") != null)
				features |= FtpFeatures.c_HR.H;

			if (GetFeatureParameters("HOST") != null)
				features |= FtpFeatures.c_HR.K;

			parameters = GetFeatureParameters("MODE");
			if (parameters != null) {
				// Counts only when Z is the first parameter: "Z" or "Z B" qualify, "B Z" does not.
				if (parameters == "Z" || parameters.StartsWith("Z ", StringComparison.Ordinal))
					features |= FtpFeatures.c_HR.J;
			}

			if (GetFeatureParameters("UTF8") != null)
				features |= FtpFeatures.c_HR.M;

			c_FSE.c_GSE = features;
		}
	}
}
