/*
 * Connects an FTP client over plain FTP, implicit TLS or explicit TLS, and runs the file and
 * directory commands that sit on top of that connection. ConnectCore opens the control stream and
 * secures it at once in implicit mode. It then reads the welcome reply, talks to an FTP proxy
 * according to its type, and guesses the server type and version from the greeting text. In
 * explicit mode it secures the channel only after that, and it hands over to CompleteConnect last.
 * Public wrappers call BeginOperation and CheckConnected before the core work and EndOperation
 * afterwards, and they pass any exception to ProcessException before rethrowing it. Transfer
 * completion, the keep-alive checks and the existence probes share per-connection fields such as
 * the server type, the detected command support and the counters for sent NOOPs.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Network;
using ComponentPro.Security;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides an FTP client implementation.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Supports classic FTP, explicit FTP/SSL and implicit FTP/SSL.
	/// </para>
	/// </remarks>
	public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable
	{
		/// <summary>
		/// Returns the RawResponse of the last reply read before the explicit TLS step. With Site,
		/// Open or DoubleLogin proxies that is the reply to the last proxy command, not the
		/// welcome. Any failure closes the connection before the exception leaves the method.
		/// Socket and proxy errors become FtpException, and TLS errors are wrapped again.
		/// </summary>
		string ConnectCore(string host, int port, SslConfigBase config, SslSecurityMode securityMode, FtpSslExplicitAuthType sslExplicitAuthType, AsyncOperation asyncOp)
		{
			// The license check runs before cr or any connection state is touched, so a failed
			// check leaves the object unchanged.
			ComponentPro.Licensing.Common.LicenseManager.CheckLicense("ComponentPro.Ftp.Uwp"); //$NON-NLS-1$
			cr = new object[]{ host, port, securityMode };

			BeginOperation();

			try
			{
				try
				{
					// eq is used only when ek is null. In every other case dl starts as a new
					// FtpProxy, so the check on ProxyType below sees that object.
					if (eq != null && ek == null)
					{
						dl = eq;
					}
					else
					{
						dl = new FtpProxy();
					}

					//https://tools.ietf.org/html/rfc4217#section-14.2
					if (securityMode != 0)
					{
						// USER [TLS] on FTP proxy site is not possible to issue AUTH TLS command because TLS layer must be
						// established on the client-proxy connection rather than the client-server connection:
						// client <--AUTH TLS--> FTP proxy <--?-->  server
						switch (dl.ProxyType)
						{
							case FtpProxyType.Site:
							case FtpProxyType.User:
							case FtpProxyType.Open:
								throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible."); //$NON-NLS-1$
						}
					}

					SetState(RemoteFileSystemState.Connecting, asyncOp);
					TraceMessage(TraceEventType.Information, TraceEventId.Default, "Connecting to {0}:{1} - {2}.", host, port, NetworkIOSystem.GetCurrent());

					if (ek != null)
					{
						TraceMessage(TraceEventType.Information, TraceEventId.Default, "Proxy: {0}.", ek);
					}
					else if (eq != null)
					{
						TraceMessage(TraceEventType.Information, TraceEventId.Default, "Proxy: {0}.", eq);
					}

					// The control stream is created with ek and connected before any TLS work,
					// because both modes run TLS over this stream.
					dy = new FtpControlStream(this, ek);

					dy.Connect(host, port);

					// c and af keep the host and port as given. The local host variable may get
					// ":port" appended further down, and c does not.
					c = host;
					af = port;

					//
					// Initiate connection on control channel.
					//

					if (securityMode == SslSecurityMode.Implicit)
					{
						// Implicit

						config = PrepareSslConfig(config, asyncOp);
						
						try
						{
							dy.Secure(config);

							// The TLS session is stored in ew only when
							// ey.ReuseSecureConnectionSession is set.
							if (ey.ReuseSecureConnectionSession)
							{
								ew = dy.SecureSocket.Session;
							}
						}
						catch (TlsException ex)
						{
							// The handshake failed, so the bytes the server sent instead are
							// examined to give a clearer error. A reply starting with "SSH-" comes
							// from an SSH server. Three digits followed by a space or hyphen, as
							// in "220 Ready", is a plain FTP reply, which means the server expects
							// plain or explicit mode.
							string tlsData = ex.Data["TlsData"] as string; //$NON-NLS-1$

							if (tlsData != null) 
							{
								if (tlsData.StartsWith("SSH-", StringComparison.Ordinal)) //$NON-NLS-1$
								{
									// SSH
									throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateTerminal instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/terminal/", ex, FtpExceptionStatus.InvalidResponse); //$NON-NLS-1$
								}
								else if (Char.IsNumber(tlsData[0]) && Char.IsNumber(tlsData[1]) && Char.IsNumber(tlsData[2]))
								{
									// 3-digit-code
									if (tlsData[3] == ' ' || tlsData[3] == '-') 
									{
										throw new FtpException("Unable to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Try using explicit security mode instead.", ex, FtpExceptionStatus.InvalidResponse); //$NON-NLS-1$
									}
								}
							}

							// TLS
							throw new TlsException(ex.Message, ex); //$NON-NLS-1$
						}

						// dt, eo, dz and es are set only after the implicit handshake has
						// succeeded, so a failed handshake leaves them as they were.
						dt = true;
						eo = config;
						dz = securityMode;
						es = true;
					}

					SetState(RemoteFileSystemState.Receiving, asyncOp);

					//
					// Receive login welcome message.
					// -----------------------------------
					// Typical responses:
					//
					//	220 Service ready for new user.
					//
					
					FtpResponse resp;

					try
					{
						resp = ReadResponse(2, asyncOp);
					}
					catch (FtpException ex) 
					{
						// A timeout while waiting for the welcome gets a message pointing at the
						// security mode. Any other FtpException is rewrapped through the
						// FtpException(ex) constructor.
						if (ex.Status == FtpExceptionStatus.Timeout)
						{
							throw new FtpException("Timeout exceeded while waiting for welcome message. Make sure you are connecting to an ordinary FTP or explicitly secured FTP/SSL server.", ex, FtpExceptionStatus.Timeout); //$NON-NLS-1$
						}
						else
						{
							throw new FtpException(ex); // revert generic FTP exception
						}
					}

					//
					// Open through proxy.
					//

					dp = "";
					dn = "";

					FtpProxyType proxyType = dl.ProxyType;

					// The port is appended only when it is not DefaultPort; for example, host h
					// with port 2121 becomes "h:2121" in the SITE, OPEN or USER commands below.
					if (port != DefaultPort) 
					{
						host = host + ":" + port; //$NON-NLS-1$
					}

					// The welcome text is kept here because the proxy branches overwrite resp with
					// later replies.
					string proxyGreeting = resp.RawResponse;

					switch (proxyType)
					{
						// Site and Open first log in to the proxy itself, but only when it has a
						// user name. PASS is sent only when USER gets a group 3 reply, and a final
						// reply outside group 2 throws. Then SITE or OPEN names the target host.
						case FtpProxyType.Site:
						case FtpProxyType.Open:
							if (!String.IsNullOrEmpty(dl.UserName)) 
							{
								SendCommand("USER " + dl.UserName, asyncOp); //$NON-NLS-1$ 
								resp = ReadResponse(0, asyncOp);

								if (resp.Group == 3)
								{
									string cmd = "PASS " + dl.Password; //$NON-NLS-1$ 
									string cmdLog = "PASS **********"; //$NON-NLS-1$ 
									SendCommand(cmd, cmdLog, asyncOp); 
									resp = ReadResponse(0, asyncOp);
								}

								if (resp.Group != 2)
								{
									throw new FtpException(resp);
								}
							}

							if (proxyType == FtpProxyType.Site)
							{
								SendCommand("SITE " + host, asyncOp); //$NON-NLS-1$ 
								resp = ReadResponse(2, asyncOp);
								// dl is replaced by a new FtpProxy that carries only the type, so
								// the proxy user name and password are not kept after the proxy
								// login.
								dl = new FtpProxy();
								dl.ProxyType = proxyType;
							}
							else
							{
								SendCommand("OPEN " + host, asyncOp); //$NON-NLS-1$ 
								resp = ReadResponse(2, asyncOp);
								dl = new FtpProxy();
								dl.ProxyType = proxyType;
							}
							break;

						// No command is sent for the User type; the proxy details are kept in dp
						// and dn instead. For example, proxy user "pu" with host "h:2121" gives dp
						// "@pu@h:2121", and a proxy password "pw" gives dn "@pw".
						case FtpProxyType.User:
							dp = "@" + host; //$NON-NLS-1$
							if (dl.UserName != null && dl.UserName.Length > 0) 
							{
								dp = "@" + dl.UserName + dp; //$NON-NLS-1$
								if (dl.Password != null && dl.Password.Length > 0) 
								{
									dn = "@" + dl.Password; //$NON-NLS-1$
								}
							}

							dl = new FtpProxy();
							dl.ProxyType = proxyType;
							break;

						// The target user and host go into one USER command as "user@host",
						// followed by PASS when USER gets a group 3 reply. Any final reply outside
						// group 2 throws.
						case FtpProxyType.DoubleLogin:
							{
								string cmd = "USER " + dl.UserName + "@" + host; //$NON-NLS-1$ 
								SendCommand(cmd, asyncOp); //$NON-NLS-1$ 
								resp = ReadResponse(0, asyncOp);

								if (resp.Group == 3)
								{
									string cmd2 = "PASS " + dl.Password; //$NON-NLS-1$ 
									string cmdLog2 = "PASS **********"; //$NON-NLS-1$ 
									SendCommand(cmd2, cmdLog2, asyncOp);
									resp = ReadResponse(0, asyncOp);
								}

								if (resp.Group != 2)
								{
									throw new FtpException(resp);
								}

								dl = new FtpProxy();
								dl.ProxyType = proxyType;
								break;
							}

						// With no relaying proxy type, resp is still the welcome reply, so this
						// check and the one on greeting below look at the same text.
						default:
							if (proxyGreeting != null && proxyGreeting.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
							{
								// Messages like this are occurring in the welcome message from MsFtp5:
								// 220-Microsoft FTP Service (Version 5.0).
								ev = FtpServerType.MsFtp5;
							}
							dl = (FtpProxy)dl.Clone();
							break;
					}

					//
					// Process server greeting.
					//

					string greeting = resp.RawResponse;
					
					// The checks run in order and the first match sets ev; later branches are not
					// tried. Some branches also put a version number in p, such as 70 or 60 from "
					// 7." or " 6.", which must occur after index 0.
					if (greeting != null)
					{
						if (greeting.IndexOf("Microsoft FTP Service (Version 5.0)", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							// Messages like this are occurring in the welcome message from MsFtp5:
							// 220-Microsoft FTP Service (Version 5.0).
							ev = FtpServerType.MsFtp5;
						}
						else if (greeting.IndexOf("EFT Server", StringComparison.Ordinal) >= 0) 
						{
							// Messages like this are occurring in the welcome message from GlobalScape EFT Server Enterprise:
							// 220 EFT Server Enterprise v6.0.146 Service Ready.
							// 220 EFT Server Enterprise v7.2.2 Service Ready.
							ev = FtpServerType.GlobalScape;
							if (greeting.IndexOf(" 7.", StringComparison.Ordinal) > 0) //$NON-NLS-1$
							{
								p = 70;
							}
							else if (greeting.IndexOf(" 6.", StringComparison.Ordinal) > 0) //$NON-NLS-1$
							{
								p = 60;
							}
						}
						else if (greeting.IndexOf("GlobalSCAPE", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							// GlobalSCAPE EFT Email Gateway
							ev = FtpServerType.GlobalScape;
						}
						else if (greeting.IndexOf("WS_FTP", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.WsFtp;
						}
						else if (greeting.IndexOf("XFB Gateway", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.Xfb;
						}
						else if (greeting.IndexOf("zFTPServer", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.Zftp;
						}
						else if (greeting.IndexOf("Serv-U", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							// 220 Serv-U FTP Server v7.4 ready...
							ev = FtpServerType.Servu;
						}
						else if (greeting.IndexOf("SecureTransport", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.Tumbleweed;
							// 220-Tumbleweed SecureTransport FTP Server (2.4.0/7.7.0)
						}
						else if (greeting.IndexOf("Cerberus", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.Cerberus;
							// 220 Cerberus FTP Server - Cerberus FTP Server v3.3 (Build 296)
						}
						else if (greeting.IndexOf("VShell", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.VShell;
						}
						else if (greeting.IndexOf("BulletProof FTP Server", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.BulletProof;
						}
						else if (greeting.IndexOf("Titan FTP Server", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.Titan;
						}
						else if (greeting.IndexOf("ProFTPD", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.ProFtpd;

							// ProFTPD 1.3.2:
							// 220 ProFTPD 1.3.2 Server (ProFTPD) hostname xx.xx.xx.xx
							// 220 ProFTPD 1.3.2rc1 Server (ProFTPD) hostname xx.xx.xx.xx

							p = 133;

							int versionIndex = greeting.IndexOf("ProFTPD 1.3.2", StringComparison.Ordinal); //$NON-NLS-1$
							if (versionIndex >= 0)
							{
								int versionEnd = versionIndex + 13;
								if (greeting.Length == versionEnd || !Char.IsDigit(greeting, versionEnd))
								{
									p = 132;
								}
							}
						}
						else if (greeting.IndexOf("Gene6", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							ev = FtpServerType.Gene6;
							// 220-Gene6 FTP Server v3.10.0 Service (ready in 180 minutes)
							Match match = Regex.Match(greeting, @".*v(\d+)\.(\d+)\..*"); //$NON-NLS-1$
							if (match != null && match.Groups.Count == 3)
							{
								// p is the major version times 100 plus the minor version; for
								// example, "v3.10.0" gives 3 * 100 + 10 = 310.
								p = Int32.Parse(match.Groups[1].Value) * 100 + Int32.Parse(match.Groups[2].Value);
							}
						}
						else if (greeting.IndexOf("vsFTPd", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
						{
							// Messages like this are occurring in the welcome message from vsFTPd v1.2.1:
							// #220 (vsFTPd 1.2.1)
							ev = FtpServerType.VsFtpd;
							
							// vsFTPd 1.2.0
							if (greeting.IndexOf("vsFTPd 1.", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
							{
								// p is 10 for any 1.x version, 20 for 2.0, and 21 for anything
								// else found in this branch.
								p = 10;
							}
							// vsFTPd 2.0.0
							else if (greeting.IndexOf("vsFTPd 2.0", StringComparison.Ordinal) >= 0) //$NON-NLS-1$
							{
								p = 20;
							}
							else
							{
								p = 21;
							}
						}
					}

					// dx is set once the greeting has been handled, before the explicit TLS step,
					// which can still fail.
					dx = true;

					//
					// Initiate TLS-authenticated TCP connection on control channel (explicit mode).
					//

					if (securityMode == SslSecurityMode.Explicit)
					{
						//
						// Secure control stream on explicit request
						//

						SecureControlChannel(config, sslExplicitAuthType, asyncOp);

						dz = securityMode;
					}

					CompleteConnect(asyncOp);

					EndOperation();
					
					return greeting;
				}
				catch (SocketException ex)
				{
					CloseConnection(DisconnectReason.ConnectFailed, asyncOp);
					throw new FtpException(ex, FtpExceptionStatus.SocketError);
				}
				catch (ProxySocketException ex)
				{
					CloseConnection(DisconnectReason.ConnectFailed, asyncOp);

					FtpExceptionStatus exStatus;

					// Each proxy status maps to the FtpExceptionStatus of the same name; any
					// status not listed becomes SocketError.
					switch (ex.Status)
					{
						case ProxySocketExceptionStatus.ConnectionFailed:
							exStatus = FtpExceptionStatus.ConnectionFailed;
							break;

						case ProxySocketExceptionStatus.ConnectionClosed:
							exStatus = FtpExceptionStatus.ConnectionClosed;
							break;

						case ProxySocketExceptionStatus.UnknownHost:
							exStatus = FtpExceptionStatus.UnknownHost;
							break;

						case ProxySocketExceptionStatus.UnknownProxyHost:
							exStatus = FtpExceptionStatus.UnknownProxyHost;
							break;

						case ProxySocketExceptionStatus.Timeout:
							exStatus = FtpExceptionStatus.Timeout;
							break;

						default:
							exStatus = FtpExceptionStatus.SocketError;
							break;
					}

					throw new FtpException(ex.Message, ex, exStatus);
				}
				catch (TlsException ex)
				{
					CloseConnection(DisconnectReason.Error, asyncOp);
					throw new TlsException(ex.Message, ex);
				}
				catch
				{
					CloseConnection(DisconnectReason.Error, asyncOp);
					throw;
				}
			}
			catch (Exception ex)
			{
				// Every exception from the inner block reaches ProcessException here, the wrapped
				// ones included, and is then rethrown.
				ProcessException(ex);
				throw;
			}
		}

        #region Handshake

        SslConfigBase PrepareSslConfig(SslConfigBase config, AsyncOperation asyncOp)
		{
			// Without a config the shared one in ey is cloned, and a given config is cloned too, so
			// the common name and handlers set below change neither.
			if (config == null)
			{
				config = this.ey;
				config = config.Clone();
			}
			else
			{
				config = config.Clone();
			}
			// The enum properties of the clone are checked before use; this call is typed with
			// FtpException and FtpExceptionStatus.OperationFailed.
			ConfigCheckUtil.CheckEnumProperty<FtpException>(config, FtpExceptionStatus.OperationFailed);

			// An empty or null CommonName falls back to ServerName, so the certificate name check
			// always has a name to compare against.
			if (config.CommonName == null || config.CommonName.Length == 0)
			{
				config.CommonName = this.ServerName;
			}
			// Both handlers are wrapped with asyncOp, so certificate requests and certificate
			// checks during the handshake reach OnCertificateRequired and OnCertificateReceived on
			// this client.
			config.CertificateRequestHandler = new CerticateRequestHandlerProxy(asyncOp, this, OnCertificateRequired);
			config.CertificateVerifier = new CerticateVerifierProxy(asyncOp, this, OnCertificateReceived);

			return config;
		}

		#endregion Handshake

		/// <summary>
		/// Both clients are inside an operation while the copy runs. The target's EndOperation is
		/// in the inner finally, so it runs even when the transfer throws. Exceptions are passed to
		/// ProcessException of the source client only.
		/// </summary>
		void CopyToServer(Ftp targetFs, string srcPath, string dstPath, AsyncOperation asyncOp)
		{
			BeginOperation();
			try
			{
				CheckConnected();
				targetFs.BeginOperation();
				try
				{
					targetFs.CheckConnected();
					TransferServerToServer(srcPath, dstPath, this, targetFs, asyncOp);
				}
				finally
				{
					targetFs.EndOperation();
				}
			}
			catch (Exception ex)
			{
				this.ProcessException(ex);
				throw;
			}
			finally
			{
				EndOperation();
			}
		}

		/// <summary>
		/// Sends MKD with no operation bracketing of its own, and returns the path parsed from the
		/// reply text by GetPathOfResponse.
		/// </summary>
		internal string CreateDirectoryCore(string path, AsyncOperation asyncOp)
		{
			SendCommand("MKD " + path, asyncOp); //$NON-NLS-1$ 
			var resp = this.ReadResponse(2, asyncOp);
			return FtpProtocol.GetPathOfResponse(resp.RawResponse);
		}

		internal string CreateDirectory(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			this.BeginOperation();
			try
			{
				this.CheckConnected();

				return CreateDirectoryCore(path, asyncOp);
			}
			catch (Exception ex)
			{
				this.ProcessException(ex);
				throw;
			}
			finally
			{
				this.EndOperation();
			}
		}

		/// <summary>
		/// The BeginOperation, connection check and EndOperation steps all come from
		/// ExecuteCommand.
		/// </summary>
		internal void DeleteFile(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			ExecuteCommand("DELE " + path, asyncOp); //$NON-NLS-1$ 
		}

		/// <summary>
		/// Probes a command by sending it with "." as its argument and reading the reply code. A
		/// group 2 reply means Supported, and a 500 means Unrecognized. A 550 or 451 saying no such
		/// file or directory triggers a second try with the absolute path from PWD, for example
		/// "/home": group 2 then means Supported, and anything else Unrecognized. Replies the code
		/// cannot classify give Unknown, and all others NotSupported.
		/// </summary>
		CommandSupport DetectCommandSupport(string command, AsyncOperation asyncOp)
		{
			SendCommand(command + " .", asyncOp); //$NON-NLS-1$
			FtpResponse resp = ReadResponse(0, asyncOp);
			if (resp.Group == 2)
			{
				return CommandSupport.Supported;
			}
			else if (resp.Description.Equals("Mailbox Not Found.", StringComparison.Ordinal))
			{
				// EFT Server Enterprise
				return CommandSupport.Supported;
			}
			else if (resp.Code == 550 || resp.Code == 451)
			{
				if (resp.Description.IndexOf("no such file or directory", StringComparison.OrdinalIgnoreCase) >= 0) //$NON-NLS-1$
				{
					SendCommand("PWD", asyncOp); //$NON-NLS-1$ 
					resp = ReadResponse(0, asyncOp);

					// A 230 reply to PWD carries no directory, so it is excluded just as
					// GetCurrentDirectory excludes it.
					if (resp.Group == 2 &&
						resp.Code != 230) 
					{
						string directory = FtpProtocol.GetPathOfResponse(resp.RawResponse);
						if (directory != null && directory.Length > 0 &&
							directory[0] == '/') 
						{
							SendCommand(command + " " + directory, asyncOp); //$NON-NLS-1$ 
							resp = ReadResponse(0, asyncOp);

							if (resp.Group == 2)
							{
								return CommandSupport.Supported;
							}
							else
							{
								return CommandSupport.Unrecognized;
							}
						}
					}
				}
				return CommandSupport.Unknown;
			}
			else if (resp.Code == 553 && resp.Description.IndexOf("cannot read", StringComparison.OrdinalIgnoreCase) >= 0) //$NON-NLS-1$
			{
				// IIS 7.5 FTP 7.5.7600.16385
				return CommandSupport.Unknown;
			}
			else if (resp.Code == 500) 
			{
				return CommandSupport.Unrecognized;
			}

			return CommandSupport.NotSupported;
		}

		/// <summary>
		/// When ey.DetectFeatures is off, the method returns before touching ej or fa, so their
		/// earlier values stay.
		/// </summary>
		void DetectFeatures(AsyncOperation asyncOp)
		{
			if (!ey.DetectFeatures)
			{
				return;
			}

			if (ev == FtpServerType.MsFtp5)
			{
				// No feature detection for Microsoft FTP Server 5.0 as versions up to SBS 2003 Service Pack 2
				// reacts strangely on FEAT command.
				ej = "";
				return;
			}

			SendCommand("FEAT", asyncOp); //$NON-NLS-1$ 
			FtpResponse resp = ReadResponse(0, asyncOp);

			if (resp.Group == 2)
			{
				// Features supported
				string str = FtpProtocol.GetMessageOfFeatResponse(resp);
				ej = "";
				if (str != null)
				{
					// Everything up to and including the first newline is dropped. If the message
					// is "Features:\n MDTM\n SIZE", ej becomes " MDTM\n SIZE". With no newline, or
					// a newline at index 0, ej stays empty.
					int p = str.IndexOf('\n');
					if (p > 0)
					{
						ej = str.Substring(p + 1);
					}
				}
			}
			else
			{
				// No features.
				ej = "";
			}

			// Each feature flag is set when GetFeatureArgument finds that name in ej, which gives
			// a non-null result. fa is replaced only at the end, so a server with no features
			// leaves fa at 0.
			FtpFeatures fs = 0;
			if (GetFeatureArgument("MFMT") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.ModifyFileModificationTime;
			}
			if (GetFeatureArgument("SSCN") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.SetSecuredClientNegotiation;
			}
			if (GetFeatureArgument("PRET") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.PreTransferCommand;
			}
			if (GetFeatureArgument("XCRC") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.CrcChecksum;
			}
			if (GetFeatureArgument("XMD5") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.MD5Hash;
			}
			if (GetFeatureArgument("XSHA1") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.SHA1Hash;
			}
			if (GetFeatureArgument("HOST") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.Host;
			}
			if (GetFeatureArgument("UTF8") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.UTF8;
			}
			if (GetFeatureArgument("MLST") != null) //$NON-NLS-1$
			{
				fs |= FtpFeatures.MachineProcessingList;
			}
			string modeArg = GetFeatureArgument("MODE"); //$NON-NLS-1$
			if (modeArg != null)
			{
				// The zlib mode counts only when the MODE argument is exactly "Z" or starts with
				// "Z ", so an argument such as "ZX" does not match.
				if (modeArg == "Z" || modeArg.StartsWith("Z ", StringComparison.Ordinal)) 
				{
					fs |= FtpFeatures.ModeZlib;
				}
			}

			fa = fs;
		}

		/// <summary>
		/// Returns false unless both n and dc are positive. A matching reply is one of codes 211 to
		/// 213, a 200 with one of the listed texts, or the 451 pending-command text. Each match
		/// takes one from n, so at most n replies are treated this way.
		/// </summary>
		bool IsNoopResponse(FtpResponse resp)
		{
			//
			// Check whether client NOOP command was acknowledged.
			//

			if (n <= 0 || dc <= 0)
			{
				return false;
			}
			if ((resp.Code >= 211 && resp.Code <= 213) || 
				 (resp.Code == 200
				  && (resp.Description.StartsWith("OK", StringComparison.Ordinal)
					  || resp.Description.StartsWith("NOOP", StringComparison.Ordinal) // Serv-U
					  || resp.Description.StartsWith("Command NOOP succeed", StringComparison.Ordinal) //WuFtpd
					  || resp.Description.StartsWith("No-operation ", StringComparison.Ordinal) // AS/400 5770
					  || resp.Description.StartsWith("No operation ", StringComparison.Ordinal) // Deskbox & Fin iTernity
					  || resp.Description.StartsWith("Ok. Parameter was ", StringComparison.Ordinal) // BadBlue alternate response format.
					  || resp.Description.StartsWith("Command okay", StringComparison.Ordinal) // ProFtpD v1.3+
					  || resp.Description.StartsWith("I successfully done nothin", StringComparison.Ordinal) // Skyrix v4.2
					  || resp.Description.EndsWith("(NOOP)", StringComparison.Ordinal) // AlphaServer
					 )
				  ) || 
				 (resp.Code == 451 && resp.Description.StartsWith("Another command is currently pending", StringComparison.Ordinal)) // EFT Server Enterprise
				)
			{
				TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "NOOP response detected."); //$NON-NLS-1$
				n--;
				return true;
			}

			return false;
		}

		void EnableUtf8(AsyncOperation asyncOp)
		{
			// UTF8 is enabled only when the flag is in both fa and eh; otherwise fe is cleared and
			// no command is sent.
			if ((fa & eh & FtpFeatures.UTF8) == 0)
			{
				fe = false;
				return;
			}

			switch (ev)
			{
				case FtpServerType.WsFtp:
					// UTF8 mode is not switched on for WS_FTP servers.
					fe = false;
					return;

				// For these server types a CLNT command goes before OPTS, and its reply is read
				// only to keep replies in step; it is not checked.
				case FtpServerType.Gene6:
				case FtpServerType.Raiden:
					SendCommand("CLNT ComponentProFTP", asyncOp); //$NON-NLS-1$ 
					ReadResponse(0, asyncOp);
					break;
			}

			SendCommand("OPTS UTF8 ON", asyncOp); //$NON-NLS-1$ 
			FtpResponse resp = ReadResponse(0, asyncOp);

			// fe follows the OPTS reply, so any reply outside group 2 leaves UTF8 off.
			if (resp.Group == 2)
			{
				fe = true;
			}
			else
			{
				fe = false;
			}
		}

		bool DirectoryExistsCore(string path, AsyncOperation asyncOp)
		{
            // When ey.CwdDirectoryExists is set, every check goes straight to GetAttributes.
            // Otherwise the cached result is used first, and then an MDTM and SIZE probe follows.
            if (!ey.CwdDirectoryExists)
            {
				bool? flag = GetCachedExistence(path, FtpFileType.Directory, asyncOp);
				if (flag != null)
				{
					return flag.Value;
				}

                if (k != 1)
                {
					// The transfer type is set to Binary first unless k is already 1.
					SetTransferType(FileTransferType.Binary, asyncOp);
                }

                DetectSizeSupport(asyncOp);
                DetectMdtmSupport(asyncOp);

                // The probe runs only when du is Supported and dw is Unknown. An MDTM reply that
                // is neither group 2 nor 500 means no directory. With a group 2 MDTM reply, SIZE
                // decides: group 2 means no directory, and any other code except 500 means a
                // directory. Both cases with 500 fall through to GetAttributes.
                if (du == CommandSupport.Supported && dw == CommandSupport.Unknown)
                {
                    SendCommand("MDTM " + path, asyncOp); //$NON-NLS-1$
                    FtpResponse resp = ReadResponse(0, asyncOp);

                    if (resp.Code != 500)
                    {
                        if (resp.Group != 2)
                        {
                            return false;
                        }
                        else
                        {
                            SendCommand("SIZE " + path, asyncOp); //$NON-NLS-1$
                            resp = ReadResponse(0, asyncOp);
                            if (resp.Group == 2)
                            {
                                return false;
                            }
                            else if (resp.Code != 500)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            string dir;
			return GetAttributes(path, out dir, asyncOp) == PathKind.Directory;
        }

        internal bool DirectoryExists(string path, AsyncOperation asyncOp)
		{
            this.BeginOperation();
			try
			{
				this.CheckConnected();

				bool exists;
				// "." and "/" count as existing with no server command.
				if (path != "." && path != "/") //$NON-NLS-1$
				{
					exists = DirectoryExistsCore(path, asyncOp);
					// A failed path with a trailing separator is tried again without it; for
					// example, "docs/" that fails is checked again as "docs".
					if (!exists && path.Length > 1 && Array.IndexOf(DirectorySeparators, path[path.Length - 1]) >= 0)
					{
						exists = DirectoryExistsCore(path.TrimEnd(FileSystemPath.DefaultDirectorySeparators), asyncOp);
					}
				}
				else
				{
					exists = true;
				}

				return exists;
            }
            catch (Exception ex)
			{
				this.ProcessException(ex);
				throw;
			}
			finally
			{
				this.EndOperation();
            }
		}

		string Quit(AsyncOperation asyncOp)
		{
			// While the state is Connecting, Quit neither begins nor ends an operation.
			bool monitor = ad != RemoteFileSystemState.Connecting;
			if (monitor)
			{
				BeginOperation();
			}
			try
			{
				if (ad == RemoteFileSystemState.Disconnected)
				{
					if (monitor)
					{
						EndOperation();
					}
					return "";
				}

				try
				{
					// QUIT is sent only in the Connected or LoggedIn state. The finally block
					// closes the connection even after the return with the QUIT reply.
					if (ad == RemoteFileSystemState.Connected ||
						ad == RemoteFileSystemState.LoggedIn)
					{
						SendCommand("QUIT", asyncOp); //$NON-NLS-1$
						return ReadResponse(2, asyncOp).RawResponse;
					}
				}
				catch (InvalidOperationException)
				{
					// Stream closed / send after close.
				}
				catch (FtpException)
				{
				}
				catch (TlsException)
				{
				}
				finally
				{
					CloseConnection(DisconnectReason.Quit, asyncOp);
				}

				return "";
			}
			catch (Exception ex)
			{
				this.ProcessException(ex);
				throw;
			}
		}

		/// <summary>
		/// Only the text after the first space is encrypted; a command with no space or an empty
		/// argument comes back unchanged. The argument bytes are padded with zeros to a whole
		/// number of output blocks and encrypted in place. They are then Base64 encoded with the
		/// trailing '=' removed. For example, "USER abc" with 8-byte blocks gives 3 bytes padded to
		/// 8. These encode to 12 characters ending in one '=', so 11 characters follow "USER ".
		/// </summary>
		string EncryptCommandArgument(string cmd, Encoding encoding, ICryptoTransform encryptor)
		{
			int p = cmd.IndexOf(' ');
			if (p < 0)
			{
				return cmd;
			}
			
			string arg = cmd.Substring(p + 1);
			if (arg.Length == 0)
			{
				return cmd;
			}

			int blockSize = encryptor.OutputBlockSize;
			byte[] argBytes = encoding.GetBytes(arg);
			if (argBytes.Length % blockSize != 0)
			{
				byte[] padArgBytes = new byte[blockSize * (argBytes.Length / blockSize + 1)];
				argBytes.CopyTo(padArgBytes, 0);

				argBytes = padArgBytes;
			}

			encryptor.TransformBlock(argBytes, 0, argBytes.Length, argBytes, 0);

			return cmd.Substring(0, p + 1) + Convert.ToBase64String(argBytes).TrimEnd('=');
		}

		/// <summary>
		/// ea is kept in Block transfer mode, and ed is always cleared. EndOperation is in the
		/// finally block, so it runs even if SetTransferState throws.
		/// </summary>
		internal void EndTransfer(bool closing)
		{
			try
			{
				if (dm != FtpTransferMode.Block)
				{
					ea = null;
				}

				ed = null;

				SetTransferState(TransferState.None);
            }
			finally
			{
				EndOperation();
			}
		}

		internal void EndTransfer(FtpDataStream stream, FtpResponse resp, 
			string commandText, long commandFileSize, string commandTargetPath, 
			bool serverEndedTransfer, bool closing, AsyncOperation asyncOp) 
		{
			try
			{
				// A group 1 reply is only preliminary. If the state is no longer Receiving, the
				// final reply has already been read and the method returns; the finally block
				// still calls EndTransfer. Otherwise it waits for the final reply.
				if (resp.Group == 1)
				{
					// Data transfer already ended.
					if (ad != RemoteFileSystemState.Receiving)
					{
						TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Already received the transfer response."); //$NON-NLS-1$
						return;
					}

					TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Waiting for data transfer ending message."); //$NON-NLS-1$

					// Preliminary message received.
					// Wait for end.
					resp = ReadResponse(0, true, asyncOp);

					TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Data transfer ended."); //$NON-NLS-1$
				}

				bool fileExists = false; // it might exist or not
				if (resp.Group != 2)
				{
					TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Transfer ended with error code {0}.", resp.Code); //$NON-NLS-1$
					// A 426 reply can still count as success only when all of these hold: the
					// transfer was an upload, the target path is known and dc is 0. The command
					// must not be APPE, the server type must be FileZilla and et must be Private.
					// The upload then counts as done if SIZE reports exactly commandFileSize
					// bytes; otherwise the reply is thrown.
					if (resp.Code == 426 && 
						fd == TransferState.Uploading && 
						commandTargetPath != null && 
						dc == 0 &&
						!commandText.StartsWith("APPE ", StringComparison.Ordinal)) //$NON-NLS-1$
					{
						bool mustFixRestartSupport;
						if (ev == FtpServerType.FileZilla && et == FtpSslDataProtectionMode.Private) 
						{
							mustFixRestartSupport = true;
							TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Fixing FileZilla upload bug."); //$NON-NLS-1$
						}
						else
						{
							mustFixRestartSupport = false;
						}

						if (mustFixRestartSupport) 
						{
							SendCommand("SIZE " + commandTargetPath, asyncOp); //$NON-NLS-1$
							FtpResponse sizeResponse = ReadResponse(0, asyncOp);
							if (sizeResponse.Group == 2 &&
								FtpProtocol.GetFileSizeFromSizeResponse(sizeResponse.RawResponse) == commandFileSize) 
							{
								// Data transfer ended on FileZilla server bug.
								fileExists = true;
							}
						}
					}

					if (!fileExists)
					{
						throw new FtpException(resp);
					}
				}

				// When the caller says the server ended the transfer early, a SocketException with
				// code 10054 (connection reset) is thrown even after a group 2 reply.
				if (serverEndedTransfer)
				{
					// The server terminated a data transfer before all data was received.

					TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "The server ended the upload."); //$NON-NLS-1$
					throw new SocketException(10054);
				}

				TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Transfer ended successfully."); //$NON-NLS-1$

				//
				// Check if any send NOOP response. 
				// 
				// This is typical when NOOP has been sent after the ACK assuming the client 
				// was sending while the server actually already had received the ACK.
				//

				if (dc > 0 && n > 0)
				{
					// We have sent NOOP command - check for the response.
					TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Check if any outstanding NOOP responses"); //$NON-NLS-1$

					// Buffered replies to earlier NOOPs are read and dropped while Poll returns
					// true; after that n is reset to 0.
					while (dy.Poll(500000))
					{
						dy.ReadResponse(asyncOp);
					}

					n = 0;
				}

				// For Private data protection the data stream's TLS session is stored in ew.
				if (et == FtpSslDataProtectionMode.Private)
				{
					ew = stream.Session;
				}
            }
			finally
			{
				EndTransfer(closing);
			}
		}

		/// <summary>
		/// Sends one command inside its own operation and returns the reply read with
		/// ReadResponse(2, asyncOp).
		/// </summary>
		FtpResponse ExecuteCommand(string cmd, AsyncOperation asyncOp)
		{
			BeginOperation();
			try
			{
				this.CheckConnected();

				SendCommand(cmd, asyncOp); //$NON-NLS-1$
				return ReadResponse(2, asyncOp);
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

		bool FileExistsCore(string path, AsyncOperation asyncOp)
		{
			// A cached result is returned first. After that the transfer type is set to Binary
			// unless k is 1. When av is Unknown, a directory listing decides instead of SIZE.
			bool? flag = GetCachedExistence(path, FtpFileType.File, asyncOp);
			if (flag != null)
			{
				return flag.Value;
			}

			if (k != 1)
			{
				SetTransferType(FileTransferType.Binary, asyncOp);
			}

			if (av == CommandSupport.Unknown)
			{
				return FileExistsByListing(path, asyncOp);
			}

			// Currently existence of files cannot be checked using MDTM because WS_FTP Server 4.0.4 
			// can receive MDTM response in different lines depending on used proxy when used in a tunnel. (server bug?)
			// We will have to use SIZE to check for existence until MDTM is used for checking file modification times.

			this.DetectMdtmSupport(asyncOp);
			SendCommand("SIZE " + path, asyncOp); //$NON-NLS-1$
			FtpResponse resp = ReadResponse(0, asyncOp);

			// A group 2 SIZE reply means true when dw is Unknown. When dw is Supported,
			// GetAttributes must also report a file. For any other dw value the method falls
			// through to false.
			if (resp.Group == 2)
			{
				if (dw == CommandSupport.Unknown)
				{
					return true;
				}
				else if (dw == CommandSupport.Supported)
				{
					string dir;
					return GetAttributes(path, out dir, asyncOp) == PathKind.File;
				}
			}

			// A 500 reply to SIZE throws OperationFailed instead of returning false; every other
			// reply means no file.
			if (resp.Code == 500)
			{
				throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, resp);
			}

			return false;
		}

		internal bool FileExists(string path, AsyncOperation asyncOp)
		{
			// "." and "/" are never files, and this check runs before any operation begins or the
			// connection is checked.
			if (path.Length == 1) 
			{
				if (path[0] == '.' || path[0] == '/')
				{
					return false;
				}
			}

			BeginOperation();
			try
			{
				this.CheckConnected();

				return FileExistsCore(path, asyncOp);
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

		~Ftp()
		{
			// The finalizer calls Dispose with false.
			this.Dispose(false);
		}

		/// <summary>
		/// Returns null when the connection is usable and a SocketException when it had to be
		/// closed; these cases are returned, not thrown. Only other exceptions go through
		/// ProcessException and are thrown.
		/// </summary>
		SocketException CheckConnection(AsyncOperation asyncOp)
		{
			BeginOperation();
			try
			{
				this.CheckConnected();

				if (!dy.IsConnected())
				{
					TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Server closed control connection."); //$NON-NLS-1$
					CloseConnection(DisconnectReason.ServerClosed, asyncOp);
					return new SocketException(10054);
				}

				// When ds is set, this works as a keep-alive. With no NOOP pending (el is null), a
				// NOOP is written if dd is positive, nothing is buffered and more than dd ms have
				// passed since the last response. With el set, any reply clears el, and if none
				// arrives within q ms the connection is closed. For example, with dd 30000 and
				// 31000 ms of silence a NOOP goes out; with q 10000, 10001 ms without a reply
				// closes the connection.
				if (ds)
				{
					if (!el.HasValue)
					{
						int interval = dd;
						if (interval > 0 && dy.Available == 0 && Environment.TickCount - dy.LastResponse > interval)
						{
							string noop = "NOOP"; //$NON-NLS-1$
							LogCommand(noop, asyncOp);
							WriteCommand(noop, asyncOp);
							// The NOOP also sets eg, which puts off the empty TLS fragment below
							// by 10000 ms.
							el = eg = Environment.TickCount;
						}
					}
					else
					{
						FtpResponse resp = null;
						if (dy.Available > 0)
						{
							resp = dy.ReadResponse(asyncOp);
						}

						if (resp != null)
						{
							el = null;
						}
						else if (Environment.TickCount - el.Value > q && q > 0)
						{
							TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Closing control connection because the server has been unresponsiveness for a while."); //$NON-NLS-1$
							CloseConnection(DisconnectReason.Error, asyncOp);
							return new SocketException(10054);
						}
					}
				}

				TlsSocket secureSocket = dy.SecureSocket;

				if (secureSocket != null && ey.InsertEmptyFragment) 
				{
					// A zero-length record is sent when more than 10000 ms have passed since eg.
					// When eg has no value, Int32.MaxValue forces the first send.
					if ((eg.HasValue ? Environment.TickCount - eg.Value : Int32.MaxValue) > 10000)
					{
						secureSocket.InternalSend(new byte[0]);
						eg = Environment.TickCount;
					}
				}

				return null; // Close not required.
			}
			catch (TlsException ex)
			{
				// A TLS layer that closed normally is recorded as ServerClosed and any other TLS
				// failure as Error; both return code 10054.
				if (ex.Status == NetworkExceptionStatus.Closed) 
				{
					TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "TLS/SSL connection closed: ", ex); //$NON-NLS-1$
					CloseConnection(DisconnectReason.ServerClosed, asyncOp);
				}
				else
				{
					TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Error on TLS/SSL layer:", ex); //$NON-NLS-1$
					CloseConnection(DisconnectReason.Error, asyncOp);
				}
				return new SocketException(10054);
			}
			catch (SocketException ex)
			{
				TraceMessage(TraceEventType.Verbose, TraceEventId.Default, "Socket error:", ex); //$NON-NLS-1$
				CloseConnection(DisconnectReason.Error, asyncOp);
				return ex;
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

		internal string GetCurrentDirectory(AsyncOperation asyncOp, bool userLevel)
		{
			SendCommand("PWD", asyncOp); //$NON-NLS-1$ 
			FtpResponse resp = ReadResponse(0, asyncOp);
			// Any PWD reply outside group 2 throws. A 230 reply returns null, because it carries
			// no directory.
			if (resp.Group != 2)
			{
				throw new FtpException(resp);
			}
			else if (resp.Code == 230)
			{
				return null; // Requires password to activate.
			}

			string postfix;
			string path = FtpProtocol.GetPathOfResponse(resp.RawResponse, out postfix);
			if (path == null)
			{
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse); //$NON-NLS-1$
			}
			
			// When the reply ends with " is current library." and ey.DisableAs400NameFormatCommand
			// is not set, the path comes from GetAs400Directory instead of the quoted text.
			if (postfix.Equals(" is current library.", StringComparison.Ordinal) && !ey.DisableAs400NameFormatCommand) //$NON-NLS-1$
			{
				// AS/400 gives a false current working directory when the library directory is 
				// selected.
				// Example:
				//	 257 "MYDIROBJ" is current library.
				path = GetAs400Directory(asyncOp);
			}

			return path;
		}

		internal string GetHomeDirectory(AsyncOperation asyncOp)
		{
			// Obtain current host directory
			if (this.dj != null)
			{
				return this.dj;
			}

			FtpResponse resp = ExecuteCommand("PWD", asyncOp); //$NON-NLS-1$ 
			// A 230 reply returns an empty string and leaves dj unset, so the next call sends PWD
			// again; GetCurrentDirectory returns null in this case instead.
			if (resp.Code == 230)
			{
				return ""; // Requires password to activate.
			}

			string path = FtpProtocol.GetPathOfResponse(resp.RawResponse);
			if (path == null)
			{
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse); //$NON-NLS-1$
			}

			this.dj = path;
			return path;
		}
	}
}
