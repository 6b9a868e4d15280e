/*
 * Runs the FTP control channel: it writes commands, reads and classifies replies, and tracks a
 * state machine that allows one outstanding command at a time. SendCommand moves the state through
 * Operating to Busy, and ReadResponse or PollResponse moves it back to Ready, or to Intermediate
 * on 3xx replies; SetState refuses transitions that break this order. Most command helpers pair
 * one SendCommand with a ReadResponse that checks the expected reply group. The public-facing
 * operations wrap their work in BeginOperation, EnsureReady, ProcessException and EndOperation. A
 * closed connection or socket error during send or read closes both channels and resets session
 * state before the exception propagates.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using ComponentPro.IO;
using ComponentPro.Security;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides a high-level interface for performing file transfers and other file system operations over
	/// the File Transfer Protocol (FTP) defined in RFC 959 and its extensions.
	/// </summary>
	/// <include file='Help.xml' path='class_external[@name="Ftp2"]' />
	/// <include file='Help.xml' path='class[@name="Ftp"]' />
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		#region Private Methods

		/// <summary>
		/// Requires the control channel's local end point to be an IP end point, because the
		/// advertised data address is built from it; a configured activeModeAddress replaces the IP
		/// but keeps the local port. A non-2xx reply makes ReadResponse throw.
		/// </summary>
		private void SendPortCommand(EndPoint localEndPoint, AsyncOperation asyncOperation)
		{
			IPEndPoint local = localEndPoint as IPEndPoint;
			if (local == null)
			{
				throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
			}
			if (activeModeAddress != IPAddress.None)
			{
				local = new IPEndPoint(activeModeAddress, local.Port);
			}

			string text = global::FtpHelper.FormatPortCommand(local, settings.ForceExtendedDataChannelCommand);
			SendCommand(text, asyncOperation);
			ReadResponse(2, asyncOperation);
		}

		private void SendPretCommand(string command, AsyncOperation asyncOperation)
		{
			// PRET is sent only while pretSupported holds.
			if (!pretSupported)
			{
				return;
			}

			SendCommand("PRET " + command, asyncOperation);
			FtpResponse response = ReadResponse(0, asyncOperation);
			if (response.Group != 2)
			{
				// A 5xx reply turns PRET off for later calls, but this call still throws; any
				// other non-2xx reply throws without changing the flag.
				if (response.Group == 5)
					pretSupported = false;

				throw new FtpException(response);
			}
		}

		/// <summary>
		/// Quotes only for WsFtp, and for ProFtpd when serverVersion is 132, and only if the path
		/// holds a space or a double quote; inner quotes are doubled, so my "x" dir becomes "my
		/// ""x"" dir". Null is returned unchanged.
		/// </summary>
		private String QuotePath(string path)
		{
			if (path == null)
			{
				return path;
			}
			switch (serverType)
			{
				case FtpServerType.ProFtpd:
				case FtpServerType.WsFtp:
					if (serverType == FtpServerType.ProFtpd && serverVersion != 132)
					{
						return path;
					}
					if (path.IndexOf(' ') >= 0 || path.IndexOf('"') >= 0)
					{
						return "\"" + path.Replace("\"", "\"\"") + "\"";
					}
					return path;
				default:
					return path;
			}
		}

		#endregion

		#region Internal Methods

		internal FtpResponse ReadResponse(int expectedGroup, AsyncOperation asyncOperation)
		{
			return ReadResponse(expectedGroup, false, asyncOperation);
		}

		/// <summary>
		/// Precondition is the Busy state set by SendCommand. A null read means no full reply yet,
		/// so CheckResponseTimeout runs and the loop retries. A 1xx reply leaves the state Busy so
		/// the final reply can be read by a later call. A 3xx reply sets Intermediate, from which
		/// SetState still allows the next command; any other group sets Ready. An expectedGroup of
		/// 0 accepts any group. Otherwise, for example, expectedGroup 2 with a 550 reply throws,
		/// after the state has already returned to Ready.
		/// </summary>
		internal FtpResponse ReadResponse(int expectedGroup, bool skipKeepAliveResponses, AsyncOperation asyncOperation)
		{
			if (state != RemoteFileSystemState.Busy)
			{
				if (state == RemoteFileSystemState.Disposed)
				{
					throw new ObjectDisposedException("Ftp");
				}
				throw new InvalidOperationException("No response from the server is expected.");
			}

			try
			{
				UpdateLastActivity();
				while (true)
				{
					FtpResponse response = controlConnection.ReadResponse(asyncOperation);

					if (response != null)
					{
						// Keep-alive replies are consumed only when the caller asks for it, and
						// each one refreshes the activity time so it does not count toward the
						// timeout.
						if (skipKeepAliveResponses && IsKeepAliveResponse(response))
						{
							UpdateLastActivity();
							continue;
						}
					}
					else
					{
						CheckResponseTimeout();
						continue;
					}

					if (response.Group != 1)
					{
						if (response.Group == 3)
						{
							SetState(RemoteFileSystemState.Intermediate, asyncOperation);
						}
						else
						{
							SetState(RemoteFileSystemState.Ready, asyncOperation);
						}
					}
					OnResponseCompleted();
					if (response.Group != expectedGroup && expectedGroup != 0)
					{
						throw new FtpException(response);
					}

					return response;
				}
			}
			catch (FtpException e)
			{
				// A closed connection is torn down before HandleCommandFailure runs, and the
				// original exception is rethrown.
				if (e.Status == FtpExceptionStatus.ConnectionClosed)
				{
					CloseConnection(global::DisconnectReason.ConnectionClosed, asyncOperation);
				}
				HandleCommandFailure(asyncOperation);
				throw;
			}
			catch (System.Net.Sockets.SocketException e2)
			{
				// A socket error closes everything and surfaces as an FtpException with
				// SocketError status.
				CloseConnection(global::DisconnectReason.SocketError, asyncOperation);
				throw new FtpException(e2, FtpExceptionStatus.SocketError);
			}
		}

		/// <summary>
		/// Reads one reply of any group inside its own operation bracket, for use after
		/// SendRawCommand has left the state Busy.
		/// </summary>
		private FtpResponse ReadSingleResponse(AsyncOperation asyncOperation)
		{
			BeginOperation();
			try
			{
				EnsureReady();
				return ReadResponse(0, asyncOperation);
			}
			catch (Exception e)
			{
				ProcessException(e);
				throw;
			}
			finally
			{
				EndOperation();
			}
		}

		/// <summary>
		/// REIN resets the server session, so control-channel TLS is dropped afterwards. Implicit
		/// mode is refused because the whole connection runs over TLS. In explicit mode, the listed
		/// server types are refused.
		/// </summary>
		private void ReinitializeCore(AsyncOperation asyncOperation)
		{
			ComponentPro.Net.Security.ConnectionSecurityContext context = null;
			ComponentPro.Net.Security.SslClientOptions savedOptions = ComponentPro.Net.Security.SslClientOptions.None;
			BeginOperation();
			try
			{
				EnsureReady();

				if (securityMode == SslSecurityMode.Implicit)
					throw new FtpException("Reinitialize is not supported by this server at this time.", FtpExceptionStatus.OperationFailed);
				else if (securityMode == SslSecurityMode.Explicit)
					context = controlConnection.SecureSocket;

				if (context != null)
				{
					switch (serverType)
					{
						case FtpServerType.GlobalScape:
						case FtpServerType.ConnectEnterpriseUnix:
						case FtpServerType.WsFtp:
							throw new FtpException("Reinitialize is not supported by this server at this time.", FtpExceptionStatus.OperationFailed);
					}

					// The options are saved before DisableReuse (and Silent, when ForceSilentCcc
					// is set) are added. The finally block restores them only while context is
					// still non-null, which means only when the command fails.
					savedOptions = context.Parameters.Options;

					context.Parameters.Options |= ComponentPro.Net.Security.SslClientOptions.DisableReuse;
					if (settings.ForceSilentCcc)
					{
						context.Parameters.Options |= ComponentPro.Net.Security.SslClientOptions.Silent;
					}
				}
				SendCommand("REIN", asyncOperation);
				FtpResponse response = ReadResponse(0, asyncOperation);

				// A 1xx reply is followed by the final reply, and success is judged on the final
				// reply.
				if (response.Group == 1)
				{
					response = ReadResponse(0, asyncOperation);
				}
				if (response.Group != 2)
				{
					throw new FtpException(response);
				}

				// After success, TLS is removed from the control connection, and context is set to
				// null so that finally does not touch the discarded options.
				if (context != null)
				{
					controlConnection.RemoveSecurity();
					context = null;
					controlChannelSecured = false;
				}
				securityMode = SslSecurityMode.None;
			}
			catch (Exception ex)
			{
				ProcessException(ex);
				throw;
			}
			finally
			{
				if (context != null)
				{
					context.Parameters.Options = savedOptions;
				}
				EndOperation();
			}
		}

		/// <summary>
		/// The path goes out exactly as given, without QuotePath.
		/// </summary>
		internal void RemoveDirectoryCore(string path, ProgressFileItem item, AsyncOperation asyncOperation)
		{
			ExecuteCommand("RMD " + path, asyncOperation);
		}

		/// <summary>
		/// RNFR must get a 3xx reply, which leaves the state Intermediate so RNTO may be sent; RNTO
		/// must get 2xx. If RNFR fails, RNTO is never sent.
		/// </summary>
		internal void RenameCore(string oldPath, string newPath, ProgressFileItem item, AsyncOperation asyncOperation)
		{
			BeginOperation();
			try
			{
				EnsureReady();
				SendCommand("RNFR " + oldPath, asyncOperation);
				ReadResponse(3, asyncOperation);
				SendCommand("RNTO " + newPath, asyncOperation);
				ReadResponse(2, asyncOperation);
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
		/// The stored tick count stops advancing once cancellation is requested. The returned value
		/// is the stored one, whether or not it was updated.
		/// </summary>
		internal int UpdateLastActivity()
		{
			if (!IsCancellationRequested(null))
			{
				lastActivityTime = Environment.TickCount;
			}
			return lastActivityTime;
		}

		private void SetRestartOffset(string command, long offset, AsyncOperation asyncOperation)
		{
			// APPE never gets a REST.
			if (command.StartsWith("APPE", StringComparison.Ordinal))
			{
				return;
			}
			if (offset < 0L)
			{
				offset = 0L;
			}
			// REST is skipped only when both the stored and the requested offset are zero. A
			// stored 500 with a requested 0 still sends REST 0 to clear it; a stored 500 with a
			// requested 500 sends it again.
			if (restartOffset == offset && offset == 0L)
			{
				return;
			}

			SendCommand("REST " + offset, asyncOperation);
			ReadResponse(3, asyncOperation);
			// The stored offset changes only after the server replies 3xx.
			restartOffset = offset;
		}

		/// <summary>
		/// Non-blocking reply check, allowed only in Ready or Busy. It may first send a keep-alive
		/// NOOP straight on the connection, which bypasses SendCommand and so leaves the state
		/// unchanged.
		/// </summary>
		internal FtpResponse PollResponse(bool immediate, AsyncOperation asyncOperation)
		{
			switch (state)
			{
				case RemoteFileSystemState.Ready:
				case RemoteFileSystemState.Busy:
					{
						int now;
						if (keepAliveInterval > 0)
						{
							now = Environment.TickCount;

							// The unchecked int subtraction keeps the elapsed time right across a
							// TickCount wraparound, because both values come from
							// Environment.TickCount.
							int elapsed = now - lastKeepAliveTime;
							if (elapsed > keepAliveInterval)
							{
								TraceCommand("NOOP", asyncOperation);
								controlConnection.SendNoop();
								lastKeepAliveTime = now;
								// keepAliveCount counts the NOOPs sent, one per interval crossing.
								keepAliveCount++;
							}
						}

						int timeout = (immediate ? 0 : 1);
						// If the poll finds nothing, null is returned without reading; immediate
						// passes 0 as the timeout, and otherwise 1 is passed.
						if (!controlConnection.Poll(timeout))
						{
							return null;
						}

						FtpResponse response;
						try
						{
							response = controlConnection.ReadResponse(asyncOperation);
						}
						catch (FtpException e)
						{
							if (e.Status == FtpExceptionStatus.ConnectionClosed)
							{
								CloseConnection(global::DisconnectReason.ConnectionClosed, asyncOperation);
							}
							throw;
						}
						catch (System.Net.Sockets.SocketException e2)
						{
							CloseConnection(global::DisconnectReason.SocketError, asyncOperation);
							throw new FtpException(e2, FtpExceptionStatus.SocketError);
						}

						if (response != null)
						{
							// Keep-alive replies are hidden from callers as null, as if nothing
							// had arrived.
							if (IsKeepAliveResponse(response))
							{
								response = null;
							}
						}
						// Only final 2xx, 4xx or 5xx replies restore Ready here; 1xx and 3xx leave
						// the state as it was.
						if (response != null && (response.Group == 2 || response.Group == 4 || response.Group == 5))
						{
							SetState(RemoteFileSystemState.Ready, asyncOperation);
						}
						return response;
					}
				case RemoteFileSystemState.Disposed:
					throw new ObjectDisposedException("Ftp");
				default:
					throw new InvalidOperationException("No response from the server is expected.");
			}
		}

		/// <summary>
		/// With the Any bits set, AUTH TLS is tried first and AUTH SSL is the fallback. Because
		/// authType becomes SSL after the first failure, a second failure throws. With a specific
		/// type, the first failure throws.
		/// </summary>
		private void NegotiateExplicitSecurity(SslConfigBase config, FtpSslExplicitAuthType authType, AsyncOperation asyncOperation)
		{
			config = PrepareSslConfig(config, asyncOperation);
			if (authType == FtpSslExplicitAuthType.TumbleweedTunnel)
			{
				// The Tumbleweed tunnel negotiation replaces the AUTH exchange entirely.
				NegotiateTumbleweedTunnel(config, asyncOperation);
				return;
			}
			authType &= FtpSslExplicitAuthType.Any;
			while (true)
			{
				if (authType == FtpSslExplicitAuthType.SSL)
				{
					SendCommand("AUTH SSL", asyncOperation);
				}
				else
				{
					SendCommand("AUTH TLS", asyncOperation);
				}
				FtpResponse response = ReadResponse(0, asyncOperation);

				if (response.Group == 2)
				{
					break;
				}
				else if (response.Group == 3)
				{
					// A 3xx acceptance left the state Intermediate, so it is forced back to Ready
					// before the handshake.
					SetState(RemoteFileSystemState.Ready, asyncOperation);
					break;
				}

				if (authType != FtpSslExplicitAuthType.Any)
				{
					throw new FtpException(response);
				}
				authType = FtpSslExplicitAuthType.SSL;
			}

			// Set when AUTH SSL was the accepted command; SetDataChannelProtection then tolerates
			// a failed PBSZ.
			authSslUsed = (authType == FtpSslExplicitAuthType.SSL);

			// The TLS handshake runs on the existing control socket. The session is kept for
			// data-channel reuse only when the setting asks for it.
			controlConnection.Secure(config);
			if (settings.ReuseSecureConnectionSession)
			{
				secureSession = controlConnection.SecureSocket.Session;
			}

			sslConfig = config;
			// Unknown never equals Clear or Private, so the next SetDataChannelProtection call
			// always sends PBSZ and PROT.
			dataProtection = global::DataProtectionLevel.Unknown;
			controlChannelSecured = true;
		}

		private void SecureControlChannel(SslConfigBase config, FtpSslExplicitAuthType authType, AsyncOperation asyncOperation)
		{
			BeginOperation();
			try
			{
				EnsureReady();
				// Site, User and Open proxy types refuse TLS before any AUTH command is sent.
				switch (proxy.ProxyType)
				{
					case FtpProxyType.Site:
					case FtpProxyType.User:
					case FtpProxyType.Open:
						throw new InvalidOperationException("TLS/SSL through FTP proxy is not possible.");
				}
				NegotiateExplicitSecurity(config, authType, asyncOperation);
				OnControlChannelSecured(asyncOperation);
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

		private void SendAbort(AsyncOperation asyncOperation)
		{
			// The telnet interrupt goes with ABOR only when the setting is on, a proxy type other
			// than None is set, and the server type is not FileZilla.
			bool sendInterrupt = true;
			if (!settings.SendTelnetInterruptSignal)
			{
				sendInterrupt = false;
			}
			else if (proxy.ProxyType == FtpProxyType.None)
			{
				sendInterrupt = false;
			}
			else
			{
				FtpServerType type = serverType;
				if (type == FtpServerType.FileZilla)
				{
					sendInterrupt = false;
				}
			}
			controlConnection.SendAbort(sendInterrupt);
			TraceCommand("ABOR", asyncOperation);
		}

		/// <summary>
		/// Sends without reading a reply, so the state stays Busy until the caller reads it, for
		/// example through ReadSingleResponse.
		/// </summary>
		private void SendRawCommand(string command, AsyncOperation asyncOperation)
		{
			BeginOperation();
			try
			{
				EnsureReady();
				SendCommand(command, asyncOperation);
				// Directory-changing commands, matched case-insensitively, invalidate the cached
				// currentDirectory. The trailing space in "cwd " keeps longer command names from
				// matching.
				if (command.StartsWith("cwd ", StringComparison.OrdinalIgnoreCase) ||
					command.StartsWith("cdup", StringComparison.OrdinalIgnoreCase) ||
					command.StartsWith("xcup", StringComparison.OrdinalIgnoreCase))
				{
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
		/// Moves a file directly between two servers while this process drives only their two
		/// control channels. TYPE and MODE of both connections are aligned to the source's
		/// requested values. Data protection is used only when the source enables secure
		/// server-to-server transfer and both control channels are secured.
		/// </summary>
		private static void TransferBetweenServers(string sourcePath, string destinationPath, Ftp source, Ftp destination, AsyncOperation asyncOperation)
		{
			bool passive = source.Passive;

			bool secure = source.secureServerToServer && source.controlChannelSecured && destination.controlChannelSecured;

			FileTransferType transferType = source.requestedTransferType;
			if (source.currentTransferType != (int)transferType)
			{
				source.SetTransferType(transferType, asyncOperation);
			}
			if (destination.currentTransferType != (int)transferType)
			{
				destination.SetTransferType(transferType, asyncOperation);
			}

			FtpTransferMode transferMode = source.requestedTransferMode;
			if (source.currentTransferMode != transferMode)
			{
				source.SetTransferMode(transferMode, asyncOperation);
			}
			if (destination.currentTransferMode != transferMode)
			{
				destination.SetTransferMode(transferMode, asyncOperation);
			}

			// Without security, SSCN is turned off on both sides, and each secured side is
			// switched to PROT C.
			if (!secure)
			{
				source.SetSscn(false, asyncOperation);
				destination.SetSscn(false, asyncOperation);
				if (source.controlChannelSecured)
				{
					source.SetDataChannelProtection(false, asyncOperation);
				}
				if (destination.controlChannelSecured)
				{
					destination.SetDataChannelProtection(false, asyncOperation);
				}
			}
			else
			{
				// With security, SSCN is enabled on whichever server gets the passive command: the
				// source when passive, otherwise the destination. Both sides get PROT P.
				source.SetSscn(passive, asyncOperation);
				destination.SetSscn(!passive, asyncOperation);
				source.SetDataChannelProtection(secure, asyncOperation);
				destination.SetDataChannelProtection(secure, asyncOperation);
			}

			object lockObject = null;

			FtpResponse sourceResponse, destinationResponse;

			// In passive mode the source listens and the destination connects. The destination's
			// STOR must answer 1xx before the source's RETR is sent. The RETR reply may be 1xx or
			// already 2xx if the transfer finished quickly.
			if (passive)
			{
				bool extended;
				IPEndPoint passiveEndPoint;
				string passiveCommand = source.GetPassiveCommand(out passiveEndPoint, out extended);
				source.SendCommand(passiveCommand, asyncOperation);
				sourceResponse = source.ReadResponse(2, asyncOperation);
				// The address in the source's passive reply is parsed with the source's
				// remote end point as the reference and then sent to the destination as a PORT
				// target.
				EndPoint dataEndPoint = global::FtpHelper.ParsePassiveEndPoint(source.RemoteEndPoint, passiveCommand, sourceResponse.RawResponse);

				destination.SendCommand(global::FtpHelper.FormatPortCommand(dataEndPoint, extended), asyncOperation);
				destination.ReadResponse(2, asyncOperation);

				destination.SendCommand("STOR " + destinationPath, asyncOperation);
				destinationResponse = destination.ReadResponse(1, asyncOperation);

				source.SendCommand("RETR " + sourcePath, asyncOperation);
				sourceResponse = source.ReadResponse(0, asyncOperation);
				if (sourceResponse.Group != 1 && sourceResponse.Group != 2)
				{
					throw new FtpException(sourceResponse);
				}
			}
			else
			{
				// Mirror case: the destination listens, and the source's RETR must answer 1xx
				// before STOR is sent.
				bool extended;
				IPEndPoint passiveEndPoint;
				string passiveCommand = destination.GetPassiveCommand(out passiveEndPoint, out extended);
				destination.SendCommand(passiveCommand, asyncOperation);
				destinationResponse = destination.ReadResponse(2, asyncOperation);
				EndPoint dataEndPoint = global::FtpHelper.ParsePassiveEndPoint(destination.RemoteEndPoint, passiveCommand, destinationResponse.RawResponse);

				source.SendCommand(global::FtpHelper.FormatPortCommand(dataEndPoint, extended), asyncOperation);
				source.ReadResponse(2, asyncOperation);

				source.SendCommand("RETR " + sourcePath, asyncOperation);
				sourceResponse = source.ReadResponse(1, asyncOperation);

				destination.SendCommand("STOR " + destinationPath, asyncOperation);
				destinationResponse = destination.ReadResponse(0, asyncOperation);
				if (destinationResponse.Group != 1 && destinationResponse.Group != 2)
				{
					throw new FtpException(destinationResponse);
				}
			}

			// Polls both control channels every 10 ms until neither side still has a preliminary
			// reply.
			bool cancelHandled = false;
			bool abortSent = false;
			bool abortReplyReceived = false;
			int abortStartTime = 0;

			while (true)
			{
				if (sourceResponse.Group == 1 || (abortSent && !abortReplyReceived))
				{
					FtpResponse response = source.controlConnection.ReadResponse(asyncOperation);
					if (response != null)
					{
						source.SetState(RemoteFileSystemState.Ready, asyncOperation);
						// After ABOR, the first source reply is taken as the abort reply and does
						// not replace sourceResponse, so the loop keeps reading the source for its
						// final reply.
						if (abortSent && !abortReplyReceived)
						{
							abortReplyReceived = true;
						}
						else
						{
							sourceResponse = response;
						}
					}
				}

				if (destinationResponse.Group == 1)
				{
					FtpResponse response = destination.controlConnection.ReadResponse(asyncOperation);
					if (response != null)
					{
						destination.SetState(RemoteFileSystemState.Ready, asyncOperation);
						destinationResponse = response;
					}
				}
				// On completion the destination must report 2xx. The source must report 2xx unless
				// an abort reply was received, in which case its failure code is accepted.
				if (sourceResponse.Group != 1 && destinationResponse.Group != 1)
				{
					if (destinationResponse.Group != 2)
					{
						throw new FtpException(destinationResponse);
					}
					if (sourceResponse.Group != 2 && !abortReplyReceived)
					{
						throw new FtpException(sourceResponse);
					}
					break;
				}

				// Cancellation is checked under the source's syncRoot, the lock SetTransferState
				// also uses. ABOR is sent only if CanAbortTransfer allows it. Either way the abort
				// timer starts, and after abortTimeout milliseconds the loop throws
				// OperationAborted.
				if (!cancelHandled)
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(lockObject = source.syncRoot, ref lockTaken);
						if (source.IsCancellationRequested(asyncOperation))
						{
							if (source.CanAbortTransfer())
							{
								source.SendAbort(asyncOperation);
								abortSent = true;
							}
							cancelHandled = true;
							abortStartTime = Environment.TickCount;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
				else
				{
					int elapsed = Environment.TickCount - abortStartTime;
					if (elapsed > source.abortTimeout)
					{
						throw new FtpException("Abort timeout exceeded.", FtpExceptionStatus.OperationAborted);
					}
				}

				Thread.Sleep(10);
			}
		}

		internal void SetFileModificationTime(string path, DateTime modified, AsyncOperation asyncOperation)
		{
			BeginOperation();
			try
			{
				EnsureReady();
				// Truncates to whole seconds while keeping the DateTimeKind.
				modified = new DateTime(modified.Year, modified.Month, modified.Day, modified.Hour, modified.Minute, modified.Second, modified.Kind);
				String format = "yyyyMMddHHmmss";

				// MFMT takes the time in UTC and needs the feature both supported and enabled.
				if ((supportedFeatures & enabledFeatures & FtpFeature.Mfmt) != 0)
				{
					SendCommand("MFMT " + modified.ToUniversalTime().ToString(format) + " " + path, asyncOperation);
					ReadResponse(2, asyncOperation);
				}
				else
				{
					// Without MFMT, a plain MDTM query must succeed first, and then the
					// two-argument MDTM sends the time unconverted to UTC. A non-2xx reply means
					// the server cannot set times this way.
					SendCommand("MDTM " + path, asyncOperation);
					FtpResponse e = ReadResponse(2, asyncOperation);
					global::FtpHelper.ParseMdtmResponse(e.RawResponse);

					SendCommand("MDTM " + modified.ToString(format) + " " + path, asyncOperation);
					e = ReadResponse(0, asyncOperation);
					if (e.Group != 2)
					{
						throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, e);
					}

					// When MLST is usable and MDTM is not forced, the stored time is read back. A
					// gap of more than one minute is treated as a time-zone shift and
					// pre-compensated: sending 12:00 and reading back 10:00 gives a difference of
					// 2 hours, so 14:00 is sent.
					if (UseMlst && !settings.ForceMdtm)
					{
						SendCommand("MLST " + QuotePath(path), asyncOperation);
						e = ReadResponse(2, asyncOperation);
						DateTime serverTime = ParseModificationTime(e);
						TimeSpan difference = modified - serverTime;
						if (Math.Abs(difference.TotalMinutes) > 1.0)
						{
							modified += difference;
							SendCommand("MDTM " + modified.ToString(format) + " " + path, asyncOperation);
							e = ReadResponse(0, asyncOperation);
							if (e.Group != 2)
							{
								throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, e);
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
				EndOperation();
			}
		}

		/// <summary>
		/// Same-state requests return without raising an event. From Disconnected, only Connected
		/// or Disposed are allowed. From any other state, Disposed throws, Connected is refused,
		/// and Operating is allowed only from Ready or Intermediate. This is what blocks a second
		/// command while a reply is still owed in Busy. The event fires after the field is updated.
		/// </summary>
		private void SetState(RemoteFileSystemState newState, AsyncOperation asyncOperation)
		{
			if (state == newState)
			{
				return;
			}

			RemoteFileSystemState oldState = state;
			if (oldState != RemoteFileSystemState.Disconnected)
			{
				if (oldState == RemoteFileSystemState.Disposed)
				{
					throw new ObjectDisposedException("Ftp");
				}

				switch (newState)
				{
					case RemoteFileSystemState.Connected:
						throw new InvalidOperationException("Already connected to the server.");
					case RemoteFileSystemState.Operating:
						if (oldState != RemoteFileSystemState.Ready && oldState != RemoteFileSystemState.Intermediate)
						{
							throw new InvalidOperationException("Cannot send command to the server because the response for previous one was not received.");
						}
						break;
				}

				state = newState;
				OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOperation));
			}
			else
			{
				switch (newState)
				{
					case RemoteFileSystemState.Connected:
					case RemoteFileSystemState.Disposed:
						state = newState;
						OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOperation));
						break;
					default:
						throw new InvalidOperationException("Not connected to the server.");
				}
			}
		}

		private void SetTransferMode(FtpTransferMode transferMode, AsyncOperation asyncOperation)
		{
			char c;
			FtpResponse response;
			switch (transferMode)
			{
				// Zlib falls back to Stream unless MODE Z is both supported and enabled; Block
				// falls back to Stream on every server type except MsFtp7.
				case FtpTransferMode.Zlib:
					if ((supportedFeatures & enabledFeatures & FtpFeature.Mode_Z) == FtpFeature.None)
					{
						transferMode = FtpTransferMode.Stream;
					}
					break;
				case FtpTransferMode.Block:
					if (serverType != FtpServerType.MsFtp7)
					{
						transferMode = FtpTransferMode.Stream;
					}
					break;
			}

			if (currentTransferMode == transferMode)
			{
				return;
			}

			switch (transferMode)
			{
				case FtpTransferMode.Stream:
					c = 'S';
					break;
				case FtpTransferMode.Block:
					c = 'B';
					break;
				case FtpTransferMode.Zlib:
					c = 'Z';
					break;
				default:
					throw new ArgumentOutOfRangeException("transferMode", transferMode, "Argument is out of range of valid values.");
			}

			SendCommand("MODE " + c, asyncOperation);
			response = ReadResponse(0, asyncOperation);
			// A non-2xx reply is not an error here; currentTransferMode simply keeps its old
			// value, so a later call will try again.
			if (response.Group == 2)
			{
				currentTransferMode = transferMode;
			}
		}

		private void SetTransferState(TransferState newState)
		{
			// The unlocked comparison is only a cheap early exit; the write itself happens under
			// syncRoot.
			if (transferState == newState)
			{
				return;
			}

			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				transferState = newState;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		private void SetTransferType(FileTransferType transferType, AsyncOperation asyncOperation)
		{
			char c;
			switch (transferType)
			{
				case FileTransferType.BinaryOrImage:
					c = 'I';
					break;
				case FileTransferType.Ascii:
					c = 'A';
					break;
				default:
					throw new ArgumentOutOfRangeException("transferType", transferType, "Argument is out of range of valid values.");
			}

			SendCommand("TYPE " + c, asyncOperation);
			// A non-2xx reply throws before currentTransferType is updated, so the cached type
			// always matches the server's last accepted TYPE.
			ReadResponse(2, asyncOperation);
			currentTransferType = (int)transferType;
		}

		private void CloseConnection(global::DisconnectReason reason, AsyncOperation asyncOperation)
		{
			// Each channel is read once into a local before its null check and close; the control
			// channel closes first, then the data channel with the reason.
			global::ControlConnection connection = controlConnection;
			if (connection != null)
			{
				connection.Close();
			}
			global::DataConnection data = dataConnection;
			if (data != null)
			{
				data.Close(reason);
			}
			SetTransferState(TransferState.Stopped);
			// After disposal the state is left alone, because SetState would throw on a Disposed
			// object.
			if (state != RemoteFileSystemState.Disposed)
			{
				SetState(RemoteFileSystemState.Disconnected, asyncOperation);
				ResetSessionState();
			}
		}

		private String ExecuteSiteCommand(String command, AsyncOperation asyncOperation)
		{
			// Returns the raw reply text of the SITE command.
			return ExecuteCommand("SITE " + command, asyncOperation).RawResponse;
		}

		private void SetDataChannelProtection(bool secure, AsyncOperation asyncOperation)
		{
			global::DataProtectionLevel level = (secure ? global::DataProtectionLevel.Private : global::DataProtectionLevel.Clear);
			// Commands are sent only when the wanted level differs from the cached one.
			if (level != dataProtection)
			{
				SendCommand("PBSZ 0", asyncOperation);
				FtpResponse e = ReadResponse(0, asyncOperation);
				// A failed PBSZ is tolerated after AUTH SSL or in implicit mode; a failed PROT is
				// tolerated only in implicit mode. In both cases the level is still cached.
				if (!authSslUsed && securityMode != SslSecurityMode.Implicit && e.Group != 2)
				{
					throw new FtpException(e);
				}

				if (secure)
				{
					SendCommand("PROT P", asyncOperation);
				}
				else
				{
					SendCommand("PROT C", asyncOperation);
				}

				e = ReadResponse(0, asyncOperation);
				if (securityMode != SslSecurityMode.Implicit && e.Group != 2)
				{
					throw new FtpException(e);
				}

				dataProtection = level;
			}
		}

		/// <summary>
		/// Returns early when the flag already matches, so turning SSCN off where it was never on
		/// needs no server support. Any real change requires SscEnable to be both supported and
		/// enabled, and needs a 2xx reply before the flag is updated.
		/// </summary>
		private void SetSscn(bool enable, AsyncOperation asyncOperation)
		{
			if (enable == sscnActive)
			{
				return;
			}
			if ((SupportedFeatures & EnabledFeatures & FtpFeature.SscEnable) == FtpFeature.None)
			{
				throw new FtpException("One or both servers do not support secure server-to-server transfers.", FtpExceptionStatus.OperationFailed);
			}

			if (enable)
			{
				SendCommand("SSCN ON", asyncOperation);
			}
			else
			{
				SendCommand("SSCN OFF", asyncOperation);
			}

			ReadResponse(2, asyncOperation);
			sscnActive = enable;
		}

		#endregion

		#region Private and Internal Methods

		/// <summary>
		/// Applies only when responseDecryptor is set and the line has a three-character code
		/// followed by '-' or ' ' and some payload. The passive-mode reply is left as plain text.
		/// </summary>
		internal bool TryDecryptResponse(ref string line)
		{
			if (responseDecryptor == null)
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

			string s = line.Substring(4);
			// Pads the Base64 payload with '=' to a multiple of four: 10 characters give (10 + 3)
			// / 4 * 4 = 12, so two '=' are added.
			s = s.PadRight((s.Length + 3) / 4 * 4, '=');
			byte[] bin = Convert.FromBase64String(s);
			// Decrypts in place in the same buffer. Trailing NUL padding is trimmed, and the code
			// and separator are put back in front.
			responseDecryptor.TransformBlock(bin, 0, bin.Length, bin, 0);
			s = GetEncoding().GetString(bin, 0, bin.Length);
			line = line.Substring(0, 4) + s.TrimEnd('\0');
			return true;
		}

		#endregion

		#region Private Methods

		private void SendCommand(string command, AsyncOperation asyncOperation)
		{
			SendCommand(command, null, asyncOperation);
		}

		/// <summary>
		/// If a reply is still pending, it is read and discarded, with timeout checks, before
		/// anything is written. Then the state goes to Operating, which throws if still Busy; the
		/// command is written and traced; and the state goes to Busy. traceText, when given, is
		/// logged instead of the real command.
		/// </summary>
		private void SendCommand(string command, string traceText, AsyncOperation asyncOperation)
		{
			if (state == RemoteFileSystemState.Disposed)
			{
				throw new ObjectDisposedException("Ftp");
			}
			if (pendingResponse != null)
			{
				UpdateLastActivity();
				while (controlConnection.ReadResponse(asyncOperation) == null)
				{
					CheckResponseTimeout();
				}
				pendingResponse = null;
			}
			try
			{
				SetState(RemoteFileSystemState.Operating, asyncOperation);
				UpdateLastActivity();
				WriteCommand(command, asyncOperation);
				if (traceText != null)
				{
					TraceCommand(traceText, asyncOperation);
				}
				else
				{
					TraceCommand(command, asyncOperation);
				}
				SetState(RemoteFileSystemState.Busy, asyncOperation);
			}
			catch (FtpException e)
			{
				if (e.Status == FtpExceptionStatus.ConnectionClosed)
				{
					CloseConnection(global::DisconnectReason.ConnectionClosed, asyncOperation);
				}
				HandleCommandFailure(asyncOperation);
				throw;
			}
			catch (System.Net.Sockets.SocketException e2)
			{
				CloseConnection(global::DisconnectReason.SocketError, asyncOperation);
				// Socket failures while sending surface with SendFailure status, unlike
				// SocketError in ReadResponse.
				throw new FtpException(e2, FtpExceptionStatus.SendFailure);
			}
		}

		private void WriteCommand(string command, AsyncOperation asyncOperation)
		{
			string str;
			if (commandEncryptor != null)
			{
				// When commandEncryptor is set, the whole command is encrypted before CRLF is
				// appended. Both steps use the same session encoding.
				str = EncryptCommand(command, GetEncoding(), commandEncryptor);
			}
			else
			{
				str = command;
			}

			byte[] bin = GetEncoding().GetBytes(str + "\r\n");
			controlConnection.Send(bin, asyncOperation);
		}

		#endregion

		#region Private and Internal Properties

		internal FtpProxy ActiveProxy
		{
			get
			{
				return proxy;
			}
		}

		internal bool IsReady
		{
			get
			{
				// True only in Ready; Intermediate after a 3xx reply does not count.
				return state == RemoteFileSystemState.Ready;
			}
		}

		internal int ServerVersion
		{
			get
			{
				return serverVersion;
			}
		}

		#endregion

		private bool UseMlst
		{
			get
			{
				// MLST is used when the feature is supported and enabled, except on Gene6 servers
				// whose stored serverVersion is below 302.
				return ((serverType != FtpServerType.Gene6 || (serverType == FtpServerType.Gene6 && serverVersion >= 302)) && (supportedFeatures & enabledFeatures & FtpFeature.Mlst) != 0);
			}
		}

		private sealed partial class TransferInfo
		{
			public TransferInfo()
			{
				// length starts at -1L instead of the default 0.
				length = -1L;
			}
		}

		private sealed partial class TransferEntry
		{
			/// <summary>
			/// Stores the transfer info together with a reply code and its text.
			/// </summary>
			public TransferEntry(Ftp.TransferInfo info, int code, String text)
			{
				this.info = info;
				this.code = code;
				this.text = text;
			}
		}
	}
}
