/*
 * Opens, secures and closes the client's control connection, and finishes data transfers by
 * reading and checking the server's final reply. ConnectCore checks the proxy rules and does an
 * optional implicit TLS handshake. It then reads the welcome reply, runs any proxy login, and sets
 * c_L6K and c_S2K from the banner. Last it does an optional explicit upgrade through
 * UpgradeToSecure. LoadFeatures fills c_QDC from the FEAT reply, and GetFeatureParameters,
 * DetectServerType and EnableUtf8 then read that text. Most public paths call c_CNF on entry and
 * c_FNF on exit, and failures go through c_XVE.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Security;
using System.ComponentModel.Design;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents a client side implementation of FTP protocol.
	/// </summary>
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		/// <summary>
		/// Finishes a data transfer from the reply already read for it. A preliminary (1xx) reply
		/// makes it wait for the final reply first. A non-2xx final reply throws unless one of two
		/// tolerated cases applies. The finally block always runs the two-argument overload, even
		/// after an early return or a throw.
		/// </summary>
		internal void EndTransfer(global::c_N3 channel, FtpResponse response, string command, long expectedLength, string remotePath, bool uploadEndedByServer, bool aborted, bool endOperation, AsyncOperation asyncOp)
		{
			try
			{
				// A 1xx reply means the final transfer reply is still pending. If the state has
				// already left Reading, that reply was consumed elsewhere, so the method returns
				// without reading again.
				if (response.Group == 1)
				{
					if (c_VQB != RemoteFileSystemState.Reading)
					{
						c_Q4B(TraceEventType.Verbose, default(global::c_OJ), "Final transfer response already arrived.");
						return;
					}
					c_Q4B(TraceEventType.Verbose, default(global::c_OJ), "Waiting for data transfer ending message.");
					response = c_XWF(0, true, asyncOp);
					c_Q4B(TraceEventType.Verbose, default(global::c_OJ), "Data transfer ended.");
				}

				bool workedAround = false;
				if (response.Group != 2)
				{
					c_Q4B(TraceEventType.Verbose, default(global::c_OJ), "Transfer ended with error code {0}.", new object[] { response.Code });
					// The size check runs only for a 426 on a plain upload: there must be a remote
					// path, c_A7K must be zero, and the command must not be APPE. An append would
					// make the remote size differ from the bytes sent by this transfer.
					if (response.Code == 426 && c_LNF == TransferState.Uploading && remotePath != null && c_A7K == 0 && !command.StartsWith("APPE ", StringComparison.Ordinal))
					{
						bool applyWorkaround;
						// The size-check workaround is limited to one detected server type, and
						// only while c_T6K is c_LJ.B.
						if (c_L6K == FtpServerType.FileZilla && c_T6K == global::c_LJ.B)
						{
							applyWorkaround = true;
							c_Q4B(TraceEventType.Verbose, default(global::c_OJ), "FileZilla upload bug detected, applying workaround.");
						}
						else
						{
							applyWorkaround = false;
						}

						if (applyWorkaround)
						{
							c_APF("SIZE " + remotePath, asyncOp);
							FtpResponse sizeResponse = c_XWF(0, asyncOp);
							if (sizeResponse.Group == 2)
							{
								long size = global::c_H3.c_U9K(sizeResponse.RawResponse);
								// When the remote SIZE equals expectedLength, the 426 is ignored
								// and the upload counts as complete. For example, 1048576 bytes
								// sent and SIZE reporting 1048576 means no exception is thrown.
								if (size == expectedLength)
								{
									workedAround = true;
								}
							}
						}
					}

					if (!workedAround)
					{
						// A 426 is tolerated only when this side aborted the transfer, the
						// description contains "cancelled", and the server type is WsFtp. Every
						// other non-2xx reply throws FtpException.
						if (!aborted || response.Code != 426 || response.Description.IndexOf("cancelled") == -1 || c_L6K != FtpServerType.WsFtp)
						{
							throw new FtpException(response);
						}
					}
				}

				// This check runs after the reply checks, so a server-ended upload still fails
				// even when the reply was 2xx. 10054 is the Winsock connection-reset code.
				if (uploadEndedByServer)
				{
					c_Q4B(TraceEventType.Verbose, default(global::c_OJ), "Server has forcibly ended the upload.");
					throw new SocketException(10054);
				}

				c_Q4B(TraceEventType.Verbose, default(global::c_OJ), "Transfer ended successfully.");

				// When c_A7K and c_M6K are both non-zero, pending replies are drained from c_C1H
				// one by one while c_E7K(500000) returns true. The c_M6K counter is then reset so
				// the next command reads its own reply.
				if (c_A7K > 0 && c_M6K > 0)
				{
					c_Q4B(TraceEventType.Verbose, default(global::c_OJ), "Checking for any outstanding NOOP responses.");
					while (c_C1H.c_E7K(500000))
					{
						c_C1H.c_FYB(asyncOp);
					}
					c_M6K = 0;
				}

				if (c_T6K == global::c_LJ.B)
				{
					c_UTE = channel.c_GSE;
				}
			}
			finally
			{
				EndTransfer(endOperation, asyncOp);
			}
		}

		/// <summary>
		/// Clears the per-transfer state. c_T6C is kept only in Block transfer mode, while c_V8K is
		/// always cleared before c_B6K runs. c_FNF runs only when endOperation is true, and it runs
		/// even if the cleanup throws.
		/// </summary>
		internal void EndTransfer(bool endOperation, AsyncOperation asyncOp)
		{
			try
			{
				if (c_F6K != FtpTransferMode.Block)
				{
					c_T6C = null;
				}
				c_V8K = null;
				c_B6K();
			}
			finally
			{
				if (endOperation)
				{
					c_FNF();
				}
			}
		}

		private void ValidateServerAddress(ref string serverName, ref int serverPort, FtpSecurityMode securityMode)
		{
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName");
			}

			serverName = serverName.Trim();
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "serverName");
			}

			if (serverPort == 0)
			{
				// A port of 0 means the caller gave none, so implicit security gets
				// DefaultImplicitSslPort and every other mode gets DefaultPort.
				if (securityMode != FtpSecurityMode.Implicit)
				{
					serverPort = DefaultPort;
				}
				else
				{
					serverPort = DefaultImplicitSslPort;
				}
			}

			if (serverName.StartsWith("ftp://", StringComparison.Ordinal))
			{
				Uri uri;
				try
				{
					// A string that fails to parse as a URI is left unchanged and goes on to the
					// hostname check below.
					uri = new Uri(serverName);
				}
				catch
				{
					uri = null;
				}

				if (uri != null)
				{
					if (uri.Port != DefaultPort && uri.Port != serverPort)
					{
						if (serverPort != DefaultPort)
						{
							throw new InvalidOperationException("Cannot accept a different port in the address.");
						}
						serverPort = uri.Port;
					}
					serverName = uri.Host;
				}
			}

			if (!c_YA.c_G8B(serverName))
			{
				throw new ArgumentException("Hostname is invalid.", "serverName");
			}

			if (serverPort < 1 || serverPort > 65535)
			{
				throw new ArgumentOutOfRangeException("serverPort", "Argument is out of range of valid values.");
			}
		}

		/// <summary>
		/// Connects and returns the banner text. It stores its arguments in c_X9K and chooses the
		/// effective proxy in c_Y5K. The optional implicit handshake comes before the welcome reply
		/// and the optional explicit upgrade comes after it. Failures call c_GWB with a c_A3 value
		/// that depends on the exception type, then go through c_XVE.
		/// </summary>
		internal string ConnectCore(string serverName, int serverPort, SslConfig sslConfig, FtpSecurityMode securityMode, AsyncOperation asyncOp)
		{
			c_X9K = new object[] { serverName, serverPort, securityMode };
			c_CNF();
			try
			{
				try
				{
					// A bypassed host or a set c_Y1E means no FTP-level proxy is used, so an empty
					// FtpProxy takes the place of c_G7B.
					if (c_G7B.IsBypassed(serverName, serverPort) || c_Y1E != null)
					{
						c_Y5K = new FtpProxy();
					}
					else
					{
						c_Y5K = c_G7B;
					}

					// The Site, User and Open proxy types work by rewriting FTP commands, so TLS
					// cannot be combined with them and the method throws before any socket is
					// opened.
					if (securityMode != FtpSecurityMode.None)
					{
						switch (c_Y5K.ProxyType)
						{
							case FtpProxyType.Site:
							case FtpProxyType.User:
							case FtpProxyType.Open:
								throw new InvalidOperationException("It's not possible to establish a connection over TLS/SSL through an FTP proxy server.");
						}
					}

					c_ONF(RemoteFileSystemState.Connecting, asyncOp);
					c_Q4B(TraceEventType.Information, default(global::c_OJ), "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].", new object[] { serverName, serverPort, "UltimateFtp", GetType().Assembly.GetName().Version, c_Y1E != null ? c_Y1E.ToString() : c_G7B.ToString() });

					c_C1H = new global::c_D3(this, c_Y1E, serverName, serverPort);
					c_R9B = serverName;
					c_X0E = serverPort;

					// Implicit mode does the TLS handshake before any FTP reply is read, so the
					// welcome message arrives already encrypted.
					if (securityMode == FtpSecurityMode.Implicit)
					{
						c_C1H.c_OQF(c_PQF, c_QQF);
						sslConfig = PrepareSslConfig(sslConfig, asyncOp);
						try
						{
							c_C1H.c_SQF(sslConfig);
							if (c_Z9K)
							{
								c_UTE = c_C1H.c_O4F.c_GSE;
							}
						}
						catch (global::c_OP tlsException)
						{
							// When the handshake fails, the raw data received is checked to give a
							// clearer error. Text starting with "SSH-" means an SSH server. Three
							// digits followed by a space or dash, such as "220 ready", means a
							// plain FTP reply, so explicit mode is suggested.
							string tlsData = tlsException.Data["TlsData"] as string;
							if (tlsData != null)
							{
								if (tlsData.StartsWith("SSH-", StringComparison.Ordinal))
								{
									throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/", tlsException, FtpExceptionStatus.InvalidResponse);
								}

								if (tlsData.Length >= 4 && char.IsNumber(tlsData[0]) && char.IsNumber(tlsData[1]) && char.IsNumber(tlsData[2]))
								{
									if (tlsData[3] == ' ' || tlsData[3] == '-')
									{
										throw new FtpException("You are trying to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Please try again with the explicit security mode instead.", tlsException, FtpExceptionStatus.InvalidResponse);
									}
								}
							}
							throw new global::c_OP(tlsException.Message, tlsException);
						}

						c_U6K = true;
						c_HCD = sslConfig;
						c_Z6H = securityMode;
						c_DOF = true;
					}

					c_ONF(RemoteFileSystemState.Reading, asyncOp);

					FtpResponse response;
					try
					{
						response = c_XWF(2, asyncOp);
					}
					catch (FtpException welcomeException)
					{
						// A timeout while waiting for the welcome reply is given its own message
						// because the usual cause is a host that is not an FTP server.
						if (welcomeException.Status == FtpExceptionStatus.Timeout)
						{
							throw new FtpException("The server does not response with the welcome message in the desired time. Please make sure the host is an ordinary FTP or explicitly secured FTP/SSL server.", welcomeException, FtpExceptionStatus.Timeout);
						}
						throw new FtpException(welcomeException);
					}

					// c_H6K and c_J6K are reset on every connect, so values from the User proxy
					// case never carry over to the next connection.
					c_H6K = "";
					c_J6K = "";
					FtpProxyType proxyType = c_Y5K.ProxyType;

					// When the port is not the default, it is appended to the host name. For
					// example, "host" on 2121 becomes "host:2121" in the SITE, OPEN and USER texts
					// below.
					if (serverPort != DefaultPort)
					{
						serverName = serverName + ":" + serverPort;
					}

					string banner = response.RawResponse;

					switch (proxyType)
					{
						case FtpProxyType.Site:
						case FtpProxyType.Open:
							if (!string.IsNullOrEmpty(c_Y5K.UserName))
							{
								c_APF("USER " + c_Y5K.UserName, asyncOp);
								response = c_XWF(0, asyncOp);
								if (response.Group == 3)
								{
									// The logged form of the command replaces the password with
									// asterisks of the same length. For example, "PASS abc" is
									// logged as "PASS ***".
									string passCommand = "PASS " + c_Y5K.Password;
									string maskedPassCommand = "PASS ".PadRight(passCommand.Length, '*');
									c_APF(passCommand, maskedPassCommand, asyncOp);
									response = c_XWF(0, asyncOp);
								}
								if (response.Group != 2)
								{
									throw new FtpException(response);
								}
							}

							if (proxyType == FtpProxyType.Site)
							{
								c_APF("SITE " + serverName, asyncOp);
							}
							else
							{
								c_APF("OPEN " + serverName, asyncOp);
							}
							response = c_XWF(2, asyncOp);
							// After the proxy step succeeds, the proxy settings are replaced by an
							// empty FtpProxy that keeps only the type, so later code does not
							// reuse the proxy credentials.
							c_Y5K = new FtpProxy();
							c_Y5K.ProxyType = proxyType;
							break;

						case FtpProxyType.User:
							// The User proxy type keeps the target host in c_H6K. How the proxy
							// user and password are added to it depends on the banner: one banner
							// adds the proxy user after the host, another logs in to the proxy
							// directly, and otherwise the user is put before the host with the
							// password kept in c_J6K.
							c_H6K = "@" + serverName;
							if (!string.IsNullOrEmpty(c_Y5K.UserName))
							{
								if (banner.IndexOf("Blue Coat") != -1)
								{
									c_L6K = FtpServerType.BlueCoat;
								}

								if (c_L6K == FtpServerType.BlueCoat)
								{
									c_H6K = "@" + serverName + " " + c_Y5K.UserName;
								}
								else if (banner.IndexOf("WinGate") != -1)
								{
									c_H6K = "@" + serverName;
									string userCommand = "USER " + c_Y5K.UserName;
									c_APF(userCommand, asyncOp);
									response = c_XWF(0, asyncOp);
									if (response.Group == 3)
									{
										string passCommand = "PASS " + c_Y5K.Password;
										string maskedPassCommand = "PASS ".PadRight(passCommand.Length, '*');
										c_APF(passCommand, maskedPassCommand, asyncOp);
										response = c_XWF(0, asyncOp);
									}
									if (response.Group != 2)
									{
										throw new FtpException(response);
									}
								}
								else
								{
									c_H6K = "@" + c_Y5K.UserName + c_H6K;
									if (!string.IsNullOrEmpty(c_Y5K.Password))
									{
										c_J6K = "@" + c_Y5K.Password;
									}
								}
							}
							c_Y5K = new FtpProxy();
							c_Y5K.ProxyType = proxyType;
							break;

						case FtpProxyType.DoubleLogin:
						{
							// Double login sends the proxy user together with the target host in a
							// single USER command, for example "USER proxyuser@host:2121", and
							// then the proxy password.
							string userCommand = "USER " + c_Y5K.UserName + "@" + serverName;
							c_APF(userCommand, asyncOp);
							response = c_XWF(0, asyncOp);
							if (response.Group == 3)
							{
								string passCommand = "PASS " + c_Y5K.Password;
								string maskedPassCommand = "PASS ".PadRight(passCommand.Length, '*');
								c_APF(passCommand, maskedPassCommand, asyncOp);
								response = c_XWF(0, asyncOp);
							}
							if (response.Group != 2)
							{
								throw new FtpException(response);
							}
							c_Y5K = new FtpProxy();
							c_Y5K.ProxyType = proxyType;
							break;
						}

						default:
							c_Y5K = c_Y5K.c_ABC();
							break;
					}

					// The banner is read again from the last reply, so after a proxy login the
					// server match below uses the target's reply. The order of the checks matters:
					// the versioned Microsoft string is tested before the generic one.
					banner = response.RawResponse;
					if (banner != null)
					{
						if (banner.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.MsFtp5;
							c_S2K = new global::c_B4(this, 500);
						}
						else if (banner.IndexOf("Microsoft FTP Service", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.MsFtpGeneric;
							c_S2K = new global::c_B4(this, 0);
						}
						else if (banner.IndexOf("GlobalSCAPE", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.GlobalScape;
						}
						else if (global::c_C4.c_GAM(banner))
						{
							c_L6K = FtpServerType.WsFtp;
							c_S2K = new global::c_C4(this, banner);
						}
						else if (banner.IndexOf("XFB Gateway", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.Xfb;
						}
						else if (banner.IndexOf("zFTPServer", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.Zftp;
						}
						else if (banner.IndexOf("Serv-U", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.Servu;
						}
						else if (banner.IndexOf("SecureTransport", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.Tumbleweed;
						}
						else if (banner.IndexOf("VShell", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.VShell;
						}
						else if (global::c_F4.c_GAM(banner))
						{
							c_L6K = FtpServerType.ProFtpd;
							c_S2K = new global::c_F4(this, banner);
						}
						else if (global::c_A4.c_GAM(banner))
						{
							c_L6K = FtpServerType.Gene6;
							c_S2K = new global::c_A4(this, banner);
						}
						else if (global::c_Z3.c_GAM(banner))
						{
							c_L6K = FtpServerType.CoreFTP;
							c_S2K = new global::c_Z3(this, banner);
						}
						else if (global::c_G4.c_GAM(banner))
						{
							c_L6K = FtpServerType.VsFtpd;
							c_S2K = new global::c_G4(this, banner);
						}
						else if (global::c_X3.c_GAM(banner))
						{
							c_L6K = FtpServerType.Cerberus;
							c_S2K = new global::c_X3(this, banner);
						}
						else if (banner.IndexOf("IBM FTP CS", StringComparison.Ordinal) >= 0)
						{
							c_L6K = FtpServerType.IbmFtp;
						}
					}

					c_RNF = true;

					// The explicit and tunnel upgrades happen only after the banner has been read
					// and c_RNF has been set. A tunnel connection always uses the tunnel upgrade
					// type, while explicit mode uses c_JAM.
					if (securityMode == FtpSecurityMode.Explicit || securityMode == FtpSecurityMode.TumbleweedTunnel)
					{
						FtpSecureUpgradeType upgradeType;
						if (securityMode == FtpSecurityMode.TumbleweedTunnel)
						{
							upgradeType = FtpSecureUpgradeType.TumbleweedTunnel;
						}
						else
						{
							upgradeType = c_JAM;
						}
						UpgradeToSecure(sslConfig, upgradeType, asyncOp);
						c_Z6H = securityMode;
					}

					AuthenticateTumbleweedSite(asyncOp);
					// c_Y7H is sized to the larger of c_MAM and c_LAM, so that one buffer covers
					// both sizes.
					c_Y7H = new byte[Math.Max(c_MAM, c_LAM)];
					c_FNF();
					return banner;
				}
				catch (SocketException socketException)
				{
					c_GWB(global::c_A3.C, asyncOp);
					throw new FtpException(socketException, FtpExceptionStatus.SocketError);
				}
				catch (ProxySocketException proxyException)
				{
					c_GWB(global::c_A3.C, asyncOp);
					FtpExceptionStatus status;
					// Proxy socket failures are mapped to matching FtpExceptionStatus values, and
					// any status not listed becomes SocketError.
					switch (proxyException.Status)
					{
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
					throw new FtpException(proxyException.Message, proxyException, status);
				}
				catch (global::c_OP tlsException)
				{
					c_GWB(global::c_A3.D, asyncOp);
					throw new global::c_OP(tlsException.Message, tlsException);
				}
				catch
				{
					c_GWB(global::c_A3.D, asyncOp);
					throw;
				}
			}
			catch (Exception ex)
			{
				c_XVE(ex);
				throw;
			}
		}

		/// <summary>
		/// Returns the QUIT reply text, or "" when already disconnected or when QUIT was not sent.
		/// c_GWB(c_A3.E) runs in the finally block whether or not QUIT succeeded.
		/// </summary>
		private string DisconnectCore(AsyncOperation asyncOp)
		{
			c_CNF();
			try
			{
				if (c_VQB == RemoteFileSystemState.Disconnected)
				{
					c_FNF();
					return "";
				}

				try
				{
					try
					{
						// QUIT is sent only in the Ready or Processing states.
						// InvalidOperationException, FtpException and c_OP raised here are
						// swallowed, so the disconnect still completes.
						if (c_VQB == RemoteFileSystemState.Ready || c_VQB == RemoteFileSystemState.Processing)
						{
							c_APF("QUIT", asyncOp);
							FtpResponse response = c_XWF(2, asyncOp);
							return response.RawResponse;
						}
					}
					catch (InvalidOperationException)
					{
					}
					catch (FtpException)
					{
					}
					catch (global::c_OP)
					{
					}
				}
				finally
				{
					c_GWB(global::c_A3.E, asyncOp);
				}
				return "";
			}
			catch (Exception ex)
			{
				c_XVE(ex);
				throw;
			}
		}

		/// <summary>
		/// Returns the parameter text of a feature line in c_QDC. The result is null when c_QDC is
		/// null or the feature is not listed, and "" when the feature is listed without parameters.
		/// For example, the line "MLST type*;size*" gives "type*;size*" and the line "UTF8" gives
		/// "". The feature string is inserted into the regular expression without escaping, and the
		/// line must start with it.
		/// </summary>
		private string GetFeatureParameters(string feature)
		{
			if (c_QDC == null)
			{
				return null;
			}

			string pattern = string.Format(CultureInfo.InvariantCulture, "^{0}(?:\\x20(.*))?$", feature);
			Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			Match match = regex.Match(c_QDC);
			if (!match.Success)
			{
				return null;
			}
			return match.Result("$1");
		}

		/// <summary>
		/// Fills c_QDC and the feature flags in c_U5K.c_V5K. It does nothing unless c_OAM is set.
		/// When c_S2K supplies preset feature text in c_PAM, that text is used and FEAT is not
		/// sent.
		/// </summary>
		private void LoadFeatures(AsyncOperation asyncOp)
		{
			if (!c_OAM)
			{
				return;
			}

			if (c_S2K.c_PAM != null)
			{
				c_QDC = c_S2K.c_PAM;
				return;
			}

			c_APF("FEAT", asyncOp);
			FtpResponse response = c_XWF(0, asyncOp);
			if (response.Group == 2)
			{
				string text = global::c_H3.c_A6H(response);
				c_QDC = "";
				if (text != null)
				{
					// The first line of the FEAT reply is skipped and only the lines after it are
					// kept. A reply with no line break, or a failed FEAT, leaves c_QDC as "".
					int lineEnd = text.IndexOf('\n');
					if (lineEnd > 0)
					{
						c_QDC = text.Substring(lineEnd + 1);
					}
				}
			}
			else
			{
				c_QDC = "";
			}

			// Flags start from c_U3.A and one flag is added for each listed feature. Because
			// c_U3.A is assigned even when FEAT fails, the stored mask is always replaced.
			FtpFeatures.c_U3 features = FtpFeatures.c_U3.A;
			string parameters = GetFeatureParameters("MLST");
			if (parameters != null)
			{
				// The MLST facts are lowercased and split on ';'. For example, "Type*;Size*;"
				// gives "type*", "size*" and a trailing empty entry.
				c_D6K = parameters.ToLower().Split(new char[] { ';' });
				features |= FtpFeatures.c_U3.B;
			}

			parameters = GetFeatureParameters("MFMT");
			if (parameters != null)
			{
				features |= FtpFeatures.c_U3.C;
			}

			parameters = GetFeatureParameters("SSCN");
			if (parameters != null)
			{
				features |= FtpFeatures.c_U3.E;
			}

			parameters = GetFeatureParameters("PRET");
			if (parameters != null)
			{
				features |= FtpFeatures.c_U3.D;
			}

			parameters = GetFeatureParameters("XCRC");
			if (parameters != null)
			{
				features |= FtpFeatures.c_U3.F;
			}

			parameters = GetFeatureParameters("XMD5");
			if (parameters != null)
			{
				features |= FtpFeatures.c_U3.G;
			}

			parameters = GetFeatureParameters("XSHA1");
			if (parameters != null)
			{
				features |= FtpFeatures.c_U3.H;
			}

			parameters = GetFeatureParameters("HOST");
			if (parameters != null)
			{
				features |= FtpFeatures.c_U3.K;
			}

			parameters = GetFeatureParameters("MODE");
			if (parameters != null)
			{
				// MODE counts only when its parameters are exactly "Z" or begin with "Z ".
				if (parameters == "Z" || parameters.StartsWith("Z ", StringComparison.Ordinal))
				{
					features |= FtpFeatures.c_U3.J;
				}
			}

			if (GetFeatureParameters("UTF8") != null)
			{
				features |= FtpFeatures.c_U3.M;
			}

			c_U5K.c_V5K = features;
		}

		/// <summary>
		/// Refines c_L6K, and sometimes c_S2K, from FEAT details, SITE ABOUT, SYST and SITE FEAT
		/// replies. The first match returns at once.
		/// </summary>
		private void DetectServerType(AsyncOperation asyncOp)
		{
			if (!c_OAM)
			{
				return;
			}

			// A missing or empty SITE entry gives ";;". For example, "ABOUT;CHMOD" becomes
			// ";ABOUT;CHMOD;", which lets each subcommand be matched exactly between semicolons.
			string siteCommands = (";" + GetFeatureParameters("SITE") + ";").ToUpper();
			FtpResponse response;
			if (siteCommands.IndexOf(";ABOUT;", StringComparison.Ordinal) >= 0)
			{
				c_APF("SITE ABOUT", asyncOp);
				response = c_XWF(0, asyncOp);
				if (response.Group == 2 && response.RawResponse.IndexOf("Nofeel FTP", StringComparison.Ordinal) >= 0)
				{
					c_L6K = FtpServerType.Nofeel;
					return;
				}
			}

			string clientParameters = GetFeatureParameters("CLNT");
			// SYST is sent only when CLNT is listed without parameters and the type is not already
			// Gene6. A null CLNT does not match "".
			if (clientParameters == "" && c_L6K != FtpServerType.Gene6)
			{
				c_APF("SYST", asyncOp);
				response = c_XWF(0, asyncOp);
				if (response.Group == 2 && response.RawResponse.IndexOf("FileZilla", StringComparison.Ordinal) >= 0)
				{
					c_L6K = FtpServerType.FileZilla;
					c_S2K = new global::c_E4(this);
					return;
				}
			}

			string authParameters = GetFeatureParameters("AUTH");
			if (authParameters != null)
			{
				// The AUTH parameter text is compared exactly. An empty AUTH list combined with no
				// SITE parameters and empty SYST and QUIT entries leads to a SITE FEAT probe.
				switch (authParameters)
				{
					case "TLS;TLS-C;SSL;TLS-P;":
						c_L6K = FtpServerType.MsFtp7;
						c_S2K = new global::c_B4(this, 700);
						return;
					case "":
						if (siteCommands == ";;" && GetFeatureParameters("SYST") == "" && GetFeatureParameters("QUIT") == "")
						{
							c_APF("SITE FEAT", asyncOp);
							response = c_XWF(0, asyncOp);
							if (response.Group == 2 && response.RawResponse.IndexOf("FEATURES", StringComparison.Ordinal) >= 0)
							{
								c_L6K = FtpServerType.Tumbleweed;
								return;
							}
						}
						break;
				}
			}

			// The last checks apply only while the type is still Unknown, and they need exact
			// parameter strings.
			if (c_L6K == FtpServerType.Unknown)
			{
				if (GetFeatureParameters("COMB") == "target;source_list" && GetFeatureParameters("REST") == "STREAM" && GetFeatureParameters("XCRC") == "filename;start;end")
				{
					c_L6K = FtpServerType.GlobalScape;
					return;
				}

				if (clientParameters == "client_type")
				{
					c_L6K = FtpServerType.Raiden;
					c_S2K = new global::c_Y3(this, null);
				}
			}
		}

		private void EnableUtf8(AsyncOperation asyncOp)
		{
			// UTF8 is used only when bit 1024 is set both in the server feature mask c_V5K and in
			// the mask c_W5K. Otherwise c_C6K is cleared and no command is sent.
			if (((long)c_U5K.c_V5K & (long)c_U5K.c_W5K & 1024L) == 0L)
			{
				c_C6K = false;
				return;
			}

			// c_S2K can decide and set c_C6K itself. When c_WAM returns true, OPTS UTF8 ON is not
			// sent.
			if (c_S2K.c_WAM(ref c_C6K, asyncOp))
			{
				return;
			}

			c_APF("OPTS UTF8 ON", asyncOp);
			FtpResponse response = c_XWF(0, asyncOp);
			if (response.Group == 2)
			{
				c_C6K = true;
				return;
			}
			c_C6K = false;
		}

		/// <summary>
		/// Upgrades an open connection to TLS: c_QNF runs first, the proxy types that rewrite
		/// commands are refused, and then the site-auth step follows the upgrade. c_FNF always runs
		/// on exit.
		/// </summary>
		private void SecureCore(SslConfig sslConfig, FtpSecureUpgradeType upgradeType, AsyncOperation asyncOp)
		{
			c_CNF();
			try
			{
				try
				{
					c_QNF();
					switch (c_Y5K.ProxyType)
					{
						case FtpProxyType.Site:
						case FtpProxyType.User:
						case FtpProxyType.Open:
							throw new InvalidOperationException("It's not possible to establish a connection over TLS/SSL through an FTP proxy server.");
					}
					UpgradeToSecure(sslConfig, upgradeType, asyncOp);
					AuthenticateTumbleweedSite(asyncOp);
				}
				catch (Exception ex)
				{
					c_XVE(ex);
					throw;
				}
			}
			finally
			{
				c_FNF();
			}
		}

		/// <summary>
		/// Gets an SslConfig from the given config or from c_HRF. When CommonName is empty it is
		/// set to ServerName. Certificate request and receive callbacks are attached, and these
		/// callbacks are tied to asyncOp.
		/// </summary>
		private SslConfig PrepareSslConfig(SslConfig sslConfig, AsyncOperation asyncOp)
		{
			if (sslConfig == null)
			{
				sslConfig = c_HRF.GetSslConfig();
			}
			else
			{
				sslConfig = sslConfig.GetSslConfig();
			}

			if (string.IsNullOrEmpty(sslConfig.CommonName))
			{
				sslConfig.CommonName = ServerName;
			}

			sslConfig.c_HO = new ComponentPro.Security.c_HP(asyncOp, this, new EventHandler<CertificateRequiredEventArgs>(OnCertificateRequired));
			sslConfig.c_EO = new ComponentPro.Security.c_GP(asyncOp, this, new EventHandler<CertificateReceivedEventArgs>(OnCertificateReceived));
			return sslConfig;
		}

		/// <summary>
		/// Negotiates TLS on the control connection with AUTH TLS or AUTH SSL, then does the
		/// handshake. The tunnel upgrade type goes to OpenTumbleweedTunnel instead.
		/// </summary>
		private void UpgradeToSecure(SslConfig sslConfig, FtpSecureUpgradeType upgradeType, AsyncOperation asyncOp)
		{
			sslConfig = PrepareSslConfig(sslConfig, asyncOp);
			if (upgradeType == FtpSecureUpgradeType.TumbleweedTunnel)
			{
				OpenTumbleweedTunnel(sslConfig, asyncOp);
				return;
			}

			c_C1H.c_OQF(c_PQF, c_QQF);
			// Only the bits of Any are kept. With Any, AUTH TLS is tried first. A reply that is
			// neither 2xx nor 3xx switches to AUTH SSL and retries once. For example, a 500 to
			// AUTH TLS followed by a 234 to AUTH SSL ends with c_U6K true. A specific type throws
			// on the first failure.
			upgradeType &= FtpSecureUpgradeType.Any;
			while (true)
			{
				if (upgradeType == FtpSecureUpgradeType.SSL)
				{
					c_APF("AUTH SSL", asyncOp);
				}
				else
				{
					c_APF("AUTH TLS", asyncOp);
				}

				FtpResponse response = c_XWF(0, asyncOp);
				if (response.Group == 2)
				{
					break;
				}

				if (response.Group == 3)
				{
					c_ONF(RemoteFileSystemState.Ready, asyncOp);
					break;
				}

				if (upgradeType != FtpSecureUpgradeType.Any)
				{
					throw new FtpException(response);
				}
				upgradeType = FtpSecureUpgradeType.SSL;
			}

			// c_U6K records whether the connection was negotiated with AUTH SSL rather than AUTH
			// TLS.
			if (upgradeType == FtpSecureUpgradeType.SSL)
			{
				c_U6K = true;
			}
			else
			{
				c_U6K = false;
			}

			c_C1H.c_SQF(sslConfig);
			if (c_Z9K)
			{
				c_UTE = c_C1H.c_O4F.c_GSE;
			}
			c_HCD = sslConfig;
			c_T6K = global::c_LJ.C;
			c_DOF = true;
		}

		/// <summary>
		/// Sets up the tunnel. SITE VERS must return 200 and a login with the fixed user and
		/// password must return 230 with "Tunnel required". A TLS session is then run over a data
		/// connection opened for "STOR *SSL*". Its read and write cipher transforms are kept in
		/// c_Y0E and c_Z0E.
		/// </summary>
		private void OpenTumbleweedTunnel(SslConfig sslConfig, AsyncOperation asyncOp)
		{
			c_APF("SITE VERS", asyncOp);
			FtpResponse response = c_XWF(0, asyncOp);
			if (response.Code != 200)
			{
				throw new FtpException("No Tumbleweed server detected.", FtpExceptionStatus.OperationFailed, response);
			}

			// When the version description starts with "4.7", the allowed cipher suites are
			// narrowed with a fixed mask.
			if (response.Description.StartsWith("4.7", StringComparison.Ordinal))
			{
				sslConfig.AllowedTlsSslCipherSuites &= unchecked((TlsSslCipherSuite)(-12633601L));
			}

			c_APF("USER sslftp", asyncOp);
			c_XWF(3, asyncOp);
			c_APF("PASS sslftp", asyncOp);
			response = c_XWF(0, asyncOp);
			if (response.Code != 230 || !response.Description.StartsWith("Tunnel required", StringComparison.Ordinal))
			{
				throw new FtpException("No Tumbleweed server detected.", FtpExceptionStatus.OperationFailed, response);
			}

			global::c_Y socket;
			if (c_Y1E != null)
			{
				socket = c_Y1E.c_MVB();
			}
			else
			{
				socket = c_Y5K.c_MVB(null);
			}

			global::c_RP tunnel = new global::c_RP(socket);
			sslConfig.c_LGB |= c_AQ.K;
			tunnel.c_SHC = sslConfig;

			// The data endpoint is obtained before STOR is sent, and the connection to it is
			// opened right after STOR.
			IPEndPoint endPoint = c_X7K(asyncOp);
			c_APF("STOR *SSL*", asyncOp);
			tunnel.c_PVB(endPoint);
			c_XWF(1, asyncOp);
			tunnel.c_KZE();

			byte[] buffer = new byte[1];
			tunnel.c_FWB(buffer);
			// The cipher transforms are taken by name from the finished TLS session, before the
			// tunnel is shut down with c_AGF and c_JWB.
			c_Y0E = tunnel.c_ELF("ReadStateCipher") as ICryptoTransform;
			c_Z0E = tunnel.c_ELF("WriteStateCipher") as ICryptoTransform;
			tunnel.c_AGF();
			tunnel.c_JWB();

			response = c_XWF(2, asyncOp);
			// A final reply whose description is exactly "Transfer complet" stops the connection
			// with an error.
			if (response.Description == "Transfer complet")
			{
				throw new FtpException("Tumbleweed bug detected, cannot continue.", FtpExceptionStatus.OperationFailed, response);
			}

			c_HCD = sslConfig;
			c_T6K = global::c_LJ.B;
		}

		/// <summary>
		/// Sends SITE AUTH only for that server type, after the secure layer is up (c_DOF), and
		/// only when the secure socket has a non-null c_UHF. A 2xx reply sets c_K1E.
		/// </summary>
		private void AuthenticateTumbleweedSite(AsyncOperation asyncOp)
		{
			if (c_L6K != FtpServerType.Tumbleweed)
			{
				return;
			}

			if (!c_DOF)
			{
				return;
			}

			global::c_RP secureSocket = c_C1H.c_O4F;
			if (secureSocket == null)
			{
				return;
			}

			if (secureSocket.c_UHF == null)
			{
				return;
			}

			c_APF("SITE AUTH", asyncOp);
			FtpResponse response = c_XWF(0, asyncOp);
			if (response.Group == 2)
			{
				c_K1E = true;
			}
		}

		/// <summary>
		/// Quotes the path only when c_S2K reports c_J4.A and the path contains a space or a quote.
		/// Inner quotes are doubled, so `my "a" b` becomes `"my ""a"" b"`.
		/// </summary>
		private string QuotePath(string path)
		{
			if (path != null && c_S2K.c_OPF(global::c_J4.A))
			{
				if (path.IndexOf(' ') >= 0 || path.IndexOf('"') >= 0)
				{
					return "\"" + path.Replace("\"", "\"\"") + "\"";
				}
			}
			return path;
		}

		private bool IsPrimaryFeatureAvailable
		{
			get
			{
				// True only when bit 1 is set in both c_V5K and c_W5K and c_S2K.c_T5K is true.
				return ((long)c_U5K.c_V5K & (long)c_U5K.c_W5K & 1L) != 0L && c_S2K.c_T5K;
			}
		}

		/// <summary>
		/// Rooted paths are returned as they are. Other paths are joined to c_X2K when it is set,
		/// or else to the result of c_SFK. If c_SFK fails, the relative path is returned unchanged.
		/// </summary>
		private string GetAbsolutePath(string path, AsyncOperation asyncOp)
		{
			if (FileSystemPath.IsPathRooted(path, DirectorySeparators))
			{
				return path;
			}

			if (c_X2K != null)
			{
				return CombinePath(c_X2K, path);
			}

			try
			{
				return CombinePath(c_SFK(asyncOp), path);
			}
			catch
			{
			}
			return path;
		}
	}
}
