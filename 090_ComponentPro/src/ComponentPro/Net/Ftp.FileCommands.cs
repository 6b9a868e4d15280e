/*
 * Implements part of an FTP client: directory changes with a cached working path, existence checks
 * for files and directories, server feature negotiation, downloads into a stream or a seekable
 * stream, clearing of the secured command channel, and logout. InitializeValue runs DetectFeatures
 * first, because it fills myFeaturesAsString and myFtpServerFeatures, which GetFeature, SetFact,
 * SetUtf8 and ListDirectory read later. Many public-facing helpers share one wrapper:
 * ReleaseDeferredTransfer, then ThrowIfNotConnected, then the work, with ProcessException before
 * rethrowing and ReleaseRestartMarker in a finally block. myServerCurrentDirectoryPath caches the
 * server's working directory; commands that may change it clear it or set it again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Security.Cryptography;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Security;
using ComponentPro.Compression;

namespace ComponentPro.Net
{
	/// <summary>
	/// Establishes an FTP connection with a server. Can transfer files, list directories etc.
	/// </summary>
	/// <exclude />
	/// <threadsafe static="true" instance="false" />
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		#region RemoteFileSystem related

		#region Permissions

		/// <exclude />
		public ExtendedAsyncResult<FileSystemTransferStatistics>  SetMultipleFilesPermissionsAsync(string remotePath,
			string permissions,
			bool recursive,
			SearchCondition searchCondition
			)
		{
			// Forwards to another overload, passing OnSetMultipleFilesPermissionsCompleted as the
			// completion handler and null as the user state.
			return SetMultipleFilesPermissionsAsync(remotePath,
				permissions,
				recursive,
				searchCondition,
				OnSetMultipleFilesPermissionsCompleted,
				null
				);
		}


		/// <exclude />
		public ExtendedAsyncResult<FileSystemTransferStatistics>  SetMultipleFilesPermissionsAsync(string remotePath,
			string permissions,
			bool buildTree,
			bool recursive,
			SearchCondition searchCondition,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState
			)
		{
			// Passes null as the second argument and forwards every other argument unchanged; all
			// the shorter overloads end up here.
			return SetMultipleFilesPermissionsAsync(remotePath,
				null,
				permissions,
				buildTree,
				recursive,
				searchCondition,
				callback,
				userState
				);
		}


		/// <exclude />
		public ExtendedAsyncResult<FileSystemTransferStatistics>  SetMultipleFilesPermissionsAsync(string remotePath,
			string permissions,
			bool buildTree,
			bool recursive,
			SearchCondition searchCondition,
			object userState
			)
		{
			// Uses OnSetMultipleFilesPermissionsCompleted as the callback so that callers who give
			// only a user state still get the standard completion handling.
			return SetMultipleFilesPermissionsAsync(remotePath,
				permissions,
				buildTree,
				recursive,
				searchCondition,
				OnSetMultipleFilesPermissionsCompleted,
				userState
				);
		}


		/// <exclude />
		public ExtendedAsyncResult<FileSystemTransferStatistics>  SetMultipleFilesPermissionsAsync(string remotePath,
			string permissions,
			bool buildTree,
			bool recursive,
			SearchCondition searchCondition
			)
		{
			// Same forwarding as the overload above, but with no user state.
			return SetMultipleFilesPermissionsAsync(remotePath,
				permissions,
				buildTree,
				recursive,
				searchCondition,
				OnSetMultipleFilesPermissionsCompleted,
				null
				);
		}

		#endregion Permissions

		#endregion RemoteFileSystem related

		#region Non-interface implementation

		/// <summary>
		/// Returns a unique string to suffix the name of a file.
		/// </summary>
		private static string GetUntransferedFileExtension()
		{
			// Takes the first 8 characters of the GUID's default string form, which are the hex
			// digits before its first hyphen. Each call therefore yields a suffix of 12
			// characters: a space, "uid" and those 8 digits.
			return " uid" + Guid.NewGuid().ToString().Substring(0, 8);
		}

		/// <summary>
		/// Downloads the reply to command into stream and returns the number of bytes written. When
		/// untransferredPortion is true, progress goes to OnListProgress instead of the file
		/// progress event.
		/// </summary>
		internal long FtpReadFileToStream(string command, bool untransferredPortion, bool check, ProgressFileItem transferProgressFileItem, Stream stream, AsyncOperation asyncOperation)
		{
			// The source offset is passed to the data channel as the restart point. A negative
			// Size means no length limit.
			long offset = transferProgressFileItem.SourceOffset;
			long limit = transferProgressFileItem.Size;

            // Any transfer still pending on this connection is settled before a new data channel
            // is opened.
            ReleaseDeferredTransfer();

			FileSystemProgressEventArgs args;
			try
			{
				// The previous channel is passed to the new one; in Block mode the finally block
				// below keeps that field set, so the earlier channel is available here.
				myFtpDataChannel = new DataChannel(true, this, myFtpDataChannel, command, offset, limit, asyncOperation);
				myFtpDataStream = new TransferStream(myFtpDataChannel);
				myFtpDataStream.MaximumReadKilobytesPerSecond = MaximumTransferReadRate;
				myFtpDataStream.MaximumWriteKilobytesPerSecond = MaximumTransferWriteRate;
				// check chooses the CheckingFileToDownload state over DownloadingFile. The same
				// choice is made for every progress event below.
				FtpTransfer(command, untransferredPortion, myFtpDataChannel, offset, check ? TransferState.CheckingFileToDownload : TransferState.DownloadingFile, asyncOperation);
			}
			catch (System.Exception exception)
			{
                // Setup failed before any data was read, so the restart marker is released here.
                // The read loop below does not release it on failure.
                ReleaseRestartMarker();

				ProcessException(exception);
				throw;
			}

			long totalReadCount = 0;

			// Environment.TickCount is in milliseconds and can wrap around. The subtraction in the
			// interval test stays correct across a single wrap.
			int time = Environment.TickCount;
			long bytesSinceLastEvent = 0;

			try
			{
                try
                {
				// Get reference, this will change if compression is being used
				Stream resultStream = myFtpDataStream;

				// Wrap in compression, if necessary
				if(myFtpTransferMode == FtpTransferMode.Zlib)
				{
					// In Zlib mode the raw transfer stream is wrapped, so reads return
					// decompressed bytes and totalReadCount counts decompressed data.
					resultStream = new ZlibStream(resultStream);
				}

				long lastProgressReportingAboutReadDataRead = 0;
				int now = 0;
				int buffer;

				if(!untransferredPortion)
				{
					// A zero-byte event announces the start of a file transfer; listings get no
					// start event.
					args = new FileSystemProgressEventArgs(asyncOperation, check ? TransferState.CheckingFileToDownload : TransferState.Transferring, 0, 0, transferProgressFileItem);
					FileSystemProgressEventArgs.RaiseEvent(args);
				}

				do
				{
					buffer = myFtpTransferBufferSize;
					if(limit >= 0)
					{
						// Caps each read at the bytes still allowed. With limit 10000 and a
						// 4096-byte buffer the reads ask for 4096, 4096 and 1808, and then 0,
						// which ends the loop without another read.
						buffer = (int)Math.Min(limit - totalReadCount, buffer);
					}
					if(buffer != 0)
					{
						buffer = resultStream.Read(myFtpFileTransferBuffer, 0, buffer);
					}
					// A zero count means end of data or a reached limit. A final event is raised
					// only if bytes arrived since the last report.
					if(buffer == 0)
					{
						if(totalReadCount > lastProgressReportingAboutReadDataRead)
						{
							if(!untransferredPortion)
							{
								args = new FileSystemProgressEventArgs(asyncOperation, check ? TransferState.CheckingFileToDownload : TransferState.Transferring, totalReadCount, bytesSinceLastEvent, transferProgressFileItem);
								FileSystemProgressEventArgs.RaiseEvent(args);
							}
							else
							{
								OnListProgress(new RemoteFileSystemListProgressEventArgs(asyncOperation, totalReadCount, bytesSinceLastEvent, -1));
							}
						}

						break;
					}

					stream.Write(myFtpFileTransferBuffer, 0, buffer);
					totalReadCount += buffer;

					// Both rate-check counters are reduced once per chunk written.
					DecreaseReadCheckSize();
					DecreaseWriteCheckSize();

					// A ProgressInterval of 0 raises an event after every chunk. Otherwise chunks
					// are counted in bytesSinceLastEvent until the interval has passed.
					if(ProgressInterval == 0 || (now = Environment.TickCount) - time >= ProgressInterval)
					{
						if(!untransferredPortion)
						{
							args = new FileSystemProgressEventArgs(asyncOperation, check ? TransferState.CheckingFileToDownload : TransferState.Transferring, totalReadCount, bytesSinceLastEvent + buffer, transferProgressFileItem);
							FileSystemProgressEventArgs.RaiseEvent(args);
						}
						else
						{
							OnListProgress(new RemoteFileSystemListProgressEventArgs(asyncOperation, totalReadCount, bytesSinceLastEvent, -1));
						}
						// After an event is raised the counters are reset, so the next event
						// reports only bytes read after this point.
						time = now;
						bytesSinceLastEvent = 0;
						lastProgressReportingAboutReadDataRead = totalReadCount;
					}
					else
					{
						bytesSinceLastEvent += buffer;
					}
				}
				while(!transferProgressFileItem.CheckForCancellation());

				// The loop ends either on a zero-byte read or on cancellation. A non-zero last
				// chunk means cancellation stopped it while data was still flowing.
				if(buffer != 0)
				{
					transferProgressFileItem.State = TransferState.Cancelling;
				}
                }
                catch(System.Exception exception)
                {
					ProcessException(exception);
					throw;
                }
			}
			finally
			{
				// Outside Block mode the channel reference is dropped after each transfer. In
				// Block mode it is kept for the next DataChannel.
				if(myFtpTransferMode != FtpTransferMode.Block)
				{
					myFtpDataChannel = null;
				}
				if(myFtpDataStream != null)
				{
					// The stream's references are released even when reading failed or was
					// cancelled.
					myFtpDataStream.ReleaseReferences();
				}
			}

			return totalReadCount;
		}

		/// <summary>
		/// Decides whether ABOR is sent after a cancelled transfer. Auto returns false for the
		/// listed server types and true for all others; any setting other than Auto returns true
		/// only when it is Enable.
		/// </summary>
		private bool ShouldAbortAfterCancelling()
		{
			if(myFtpOptions.SendAbortCommand == OptionValue.Auto)
			{
				switch(myServerType)
				{
					case FtpServerType.WsFtp:
					case FtpServerType.Gene6:
					case FtpServerType.MsFtp7:
					case FtpServerType.MsFtp5:
					case FtpServerType.VsFtpd:
					case FtpServerType.VShell:
					case FtpServerType.Raiden:
					case FtpServerType.ProFtpd:
					case FtpServerType.As400:
					case FtpServerType.Cerberus:
					case FtpServerType.CoreFtp:
						return false;
					default:
						return true;
				}
			}
			else
			{
				return myFtpOptions.SendAbortCommand == OptionValue.Enable;
			}
		}

		internal void SetCurrentDirectory(string directory, AsyncOperation asyncOperation)
		{
			// Returns at once when the directory equals the cached server path, so repeated
			// changes to the same directory send no command.
			if(string.CompareOrdinal(directory, myServerCurrentDirectoryPath) == 0)
			{
				return;
			}

			// An empty path sends CWD with no argument. The server decides where that leads, so
			// the cache is cleared and the next GetCurrentDirectory asks with PWD.
			if (directory.Length == 0)
			{
				SendCommand("CWD", asyncOperation);
				myServerCurrentDirectoryPath = null;
				return;
			}
			if (directory == ".")
			{
				return;
			}
			// CDUP moves to the parent. The resulting path is not known without PWD, so the cache
			// is cleared.
			if (directory == "..")
			{
				SendCommand("CDUP", asyncOperation);
				myServerCurrentDirectoryPath = null;
				return;
			}

			SendCommand("CWD " + directory, asyncOperation);

			// Records the path the server reports after the change. If PWD returns null, as for a
			// 230 reply, the requested name is cached instead.
			myServerCurrentDirectoryPath = GetCurrentDirectoryForcingRawRequest(asyncOperation, false) ?? directory;
		}

		private void ThrowIfNotConnected()
		{
			if (!myIsConnected)
			{
				throw new System.InvalidOperationException("Not connected to the server.");
			}
		}

        /// <summary>
        /// Sends CCC so that further commands go unencrypted while the data channel settings stay
        /// protected.
        /// </summary>
        private void SecureControlChannel(AsyncOperation asyncOperation)
        {
			SecureStream secureStrm = null;
			SslSecurityOptions securityOptions = 0;

			ReleaseDeferredTransfer();
			try
			{
				ThrowIfNotConnected();

				secureStrm = myFtpMainChannel.SecureSocket;
				if (secureStrm == null)
				{
					throw new System.InvalidOperationException("TLS/SSL is not currently in use.");
				}

				// The original options are saved so that the finally block can restore them if any
				// step fails.
				securityOptions = secureStrm.Parameters.Options;

				SetSecureChannelParameters(false, asyncOperation);
				SetProtectionBuffer(DefaultDataChannelProtectionBufferSize, asyncOperation);

				// UnsecuredDataMask is set before CCC is sent. LeaveOpenSecureSocket is added only
				// when ActiveClearCommandChannel is off.
				secureStrm.Parameters.Options |= SslSecurityOptions.UnsecuredDataMask;

				if(!myFtpOptions.ActiveClearCommandChannel)
				{
					secureStrm.Parameters.Options |= SslSecurityOptions.LeaveOpenSecureSocket;
				}

				RawRequest("CCC", asyncOperation);
                ReadResponse(2, asyncOperation);

                // Runs only after a 2xx reply to CCC.
                myFtpMainChannel.ExplicitSecureSocket();

				// Clearing the local variable stops the finally block from restoring the old
				// options once the switch has succeeded.
				secureStrm = null;
				myIsSecuredChannelResumed = false;
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}
			finally
			{
				if (secureStrm != null)
				{
					secureStrm.Parameters.Options = securityOptions;
				}
				ReleaseRestartMarker();
			}
		}

		private void InitializeValue(string server, bool initMaskAndRelatedValues, AsyncOperation asyncOperation)
		{
			// The order matters: SetUtf8 and SetFact test the feature flags and feature text that
			// DetectFeatures sets.
			if (initMaskAndRelatedValues)
			{
				DetectFeatures(asyncOperation);
				GetMachineProcessingListFactsFromServer(asyncOperation);
				SetUtf8(asyncOperation);
				SetFact(asyncOperation);
			}

			// The working and root directory paths are reset to empty and STAT is enabled again
			// for the new session.
			myFtpServerWorkingDirectoryPath = "";
			myFtpServerRootDirectoryPath = "";
			myStatCommandIsEnabled = true;
			myServerName = server;
		}

		/// <summary>
		/// Normalises server and serverPort in place and throws on anything invalid. Because both
		/// are ref parameters, callers get the trimmed host and the resolved port.
		/// </summary>
		internal void CheckServerNameAndPort(ref string server, ref int serverPort, SslSecurityMode explicitSsl)
		{
			if (server == null)
			{
				throw new System.ArgumentNullException("serverName", "Hostname cannot be null.");
			}

			server = server.Trim();
			if (server.Length == 0)
			{
				throw new System.ArgumentException("Hostname cannot be empty.", "serverName");
			}

			// A port of 0 selects DefaultImplicitSslPort in Implicit mode and DefaultPort in every
			// other mode.
			if (serverPort == 0)
			{
				if (explicitSsl != SslSecurityMode.Implicit)
				{
					serverPort = DefaultPort;
				}
				else
				{
					serverPort = DefaultImplicitSslPort;
				}
			}

			if (server.StartsWith("ftp://", System.StringComparison.Ordinal))
			{
				// Some people inserted a URI such as "ftp://ftp.hostname.com" instead of just the hostname
				Uri serverUri;
				try
				{
					serverUri = new Uri(server);
				}
				catch 
				{ 
					serverUri = null; 
				}
				
				if (serverUri != null)
				{
					// A URI port is used only when it differs from both DefaultPort and the given
					// port. If the caller had set some other non-default port, the conflict
					// throws; if the caller's port was DefaultPort, the URI's port replaces it.
					if (serverUri.Port != DefaultPort && serverUri.Port != serverPort)
					{
						if (serverPort != DefaultPort)
						{
							throw new System.InvalidOperationException("Two different server ports specified.");
						}
						serverPort = serverUri.Port;
					}
					server = serverUri.Host;
				}
			}

			if (!NetUtil.IsValidHostName(server))
			{
				throw new System.ArgumentException("Hostname is invalid.", "serverName");
			}

			// Runs after the URI handling, so a port taken from the URI is checked against
			// 1..IPEndPoint.MaxPort as well.
			if (serverPort < 1 || serverPort > IPEndPoint.MaxPort)
			{
				throw new System.ArgumentOutOfRangeException("serverPort", "Port is out of range of valid values.");
			}
		}

        /// <summary>
        /// With no config given, the shared options object is cloned, and a given config is
        /// cloned too, so neither is altered. An empty common name falls back to the
        /// server name.
        /// </summary>
        private SslConfigBase CreateSslConfig(SslConfigBase sslConfig, AsyncOperation asyncOperation)
        {
            if (sslConfig == null)
            {
                sslConfig = myFtpOptions;
                sslConfig = sslConfig.Clone();
            }
            else
            {
                sslConfig = sslConfig.Clone();
            }

			// Done on the copy, so the options object the caller passed in keeps its own settings.
			ExceptionUtil.EnsureSpecificExceptionType<FtpException>(
					sslConfig,
					FtpExceptionStatus.OperationFailed
					);

			if (sslConfig.CommonName == null || sslConfig.CommonName.Length == 0)
			{
				sslConfig.CommonName = ServerName;
			}

			// Certificate request and verification events are routed through asyncOperation to
			// OnCertificateRequired and OnCertificateReceived on this instance.
			sslConfig.CertificateRequestHandler = new CertificateRequiredEventArgsAsyncEventInvoker(asyncOperation, this, OnCertificateRequired);
			sslConfig.CertificateVerifier = new CertificateReceivedEventArgsAsyncEventInvoker(asyncOperation, this, OnCertificateReceived);

            return sslConfig;
        }


        /// <summary>
        /// Moves a file between this connection and sourceFtp. Both connections must be connected.
        /// </summary>
        private void TransferFileToOrFromLocalFileSystem(Ftp sourceFtp, string sourcePath, string destinationPath, AsyncOperation asyncOperation)
        {
			ReleaseDeferredTransfer();

            try
            {
                // first ensure we are connected 
                ThrowIfNotConnected();
                // sourceFtp gets the same release, check and release sequence as this instance.
                // Its restart marker is released in the inner finally, before this instance's
                // marker is released.
                sourceFtp.ReleaseDeferredTransfer();
                try
                {
                    sourceFtp.ThrowIfNotConnected();

					TransferFileToOrFromLocalFileSystemOfSameClass(
							sourcePath,
							destinationPath,
							this,
							sourceFtp,
							asyncOperation
							);
                }
                finally
                {
                    sourceFtp.ReleaseRestartMarker();
                }
            }
            catch (System.Exception exception)
            {
                ProcessException(exception);
                throw;
            }
            finally
            {
				ReleaseRestartMarker();
			}
		}

		/// <summary>
		/// Builds an OPTS MLST request from the facts the server lists in its MLST feature line.
		/// The request is sent only when the facts the server now returns differ from the wanted
		/// set.
		/// </summary>
		private void SetFact(AsyncOperation asyncOperation)
		{
			// Negotiation runs when EnableFactsNegotiation is unset or true, and only if MLST is
			// both reported by the server and allowed in myFtpProtocol.
			if(!myFtpOptions.EnableFactsNegotiation.GetValueOrDefault(true))
			{
				return;
			}

			if((myFtpServerFeatures & myFtpProtocol & FtpFeatures.MachineProcessingList) == 0)
			{
				return;
			}

			string mlstResponse = GetFeature("MLST");
			if(mlstResponse == null)
			{
				return;
			}

			if(myServerType == FtpServerType.GlobalScape && myServerVersion >= 60 && myServerVersion <= 70)
			{
				mlstResponse = mlstResponse.ToLower(CultureInfo.InvariantCulture);
			}

			System.Text.StringBuilder factCollection = new System.Text.StringBuilder();
			bool returnDefaultFacts = false;

			foreach(string kvp in mlstResponse.Split((char)';'))
			{
				string fact = kvp.Trim();
				bool isOptionalFact = false;

				// A trailing asterisk marks a fact the server already returns. It is removed
				// before the name is compared; a lone "*" is left unchanged.
				if(fact.Length > 1 && fact[fact.Length - 1] == '*')
				{
					isOptionalFact = true;
					fact = fact.Substring(0, fact.Length - 1);
				}

				// Each wanted fact is added with its original case. The flag is set when a wanted
				// fact is not yet enabled, or when an unwanted fact is enabled. For example,
				// "Size*;Modify*;Perm;" sends "OPTS MLST Size;Modify;Perm;" because Perm is not
				// yet active.
				switch(fact.ToLower(CultureInfo.InvariantCulture))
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
						factCollection.Append(fact);
						factCollection.Append((char)';');
						if(!isOptionalFact)
						{
							returnDefaultFacts = true;
						}
						break;
					default:
						if(isOptionalFact)
						{
							returnDefaultFacts = true;
						}
						break;
				}
			}

			if(returnDefaultFacts && factCollection.Length > 0)
			{
				// The reply is read with 0 and not checked further, so a server that refuses the
				// options does not stop the login.
				RawRequest("OPTS MLST " + factCollection, asyncOperation);
				ReadResponse(0, asyncOperation);
			}
		}

		internal string FtpCreateDirectoryCore(string path, AsyncOperation asyncOperation)
		{
			// MKD; a 257 reply quotes the created path, and that quoted value is returned.
			RawRequest("MKD " + path, asyncOperation);
			string rawResponse = ReadResponse(2, asyncOperation).RawResponse;
			return FtpUtil.ParseQuotedValue(rawResponse);
		}

		internal string FtpCreateDirectory(string path, ProgressFileItem progressFileItem, AsyncOperation asyncOperation)
		{
			// Wraps FtpCreateDirectoryCore in the connection check, exception processing and
			// restart-marker release.
			ReleaseDeferredTransfer();
			try
			{
				ThrowIfNotConnected();
				return FtpCreateDirectoryCore(path, asyncOperation);
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}
			finally
			{
				ReleaseRestartMarker();
			}
		}

		internal void FtpDeleteFile(string path, ProgressFileItem progressFileItem, AsyncOperation asyncOperation)
		{
			// DELE goes through SendCommand, so the connection check, exception handling and
			// marker release come from there.
			SendCommand("DELE " + path, asyncOperation);
		}

		/// <summary>
		/// Probes command by sending it with "." as the argument and classifies the reply.
		/// </summary>
		private CommandUsageStatus DetectCommandUsage(string command, AsyncOperation asyncOperation)
		{
			RawRequest(command + " .", asyncOperation);
			FtpResponse response = ReadResponse(0, asyncOperation);
			// A 2xx reply, or the exact text "Mailbox Not Found.", counts as Allowed.
			if (response.Group == 2)
			{
				return CommandUsageStatus.Allowed;
			}
			if (response.Description.Equals("Mailbox Not Found.", System.StringComparison.Ordinal))
			{
				return CommandUsageStatus.Allowed;
			}
			if (response.Code != 550 && response.Code != 451)
			{
				// For codes other than 550 and 451: a 553 containing "cannot read" is Denied, 500
				// is Unsupported, and anything else is Unknown.
				if (response.Code == 553 && response.Description.IndexOf("cannot read", System.StringComparison.OrdinalIgnoreCase) >= 0)
				{
					return CommandUsageStatus.Denied;
				}
				if (response.Code == 500)
				{
					return CommandUsageStatus.Unsupported;
				}
				return CommandUsageStatus.Unknown;
			}

			// A 550 or 451 saying "no such file or directory" may only mean that "." was rejected
			// as a name. The probe is retried with the absolute path from PWD; a 2xx reply then
			// gives Allowed and anything else Unsupported.
			if (response.Description.IndexOf("no such file or directory", System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				RawRequest("PWD", asyncOperation);
				response = ReadResponse(0, asyncOperation);
				// A 230 reply to PWD carries no usable path, so it is excluded here.
				if (response.Group == 2 && response.Code != 230)
				{
					string currentDirectory = FtpUtil.ParseQuotedValue(response.RawResponse);
					if (currentDirectory != null && currentDirectory.Length > 0 && currentDirectory[0] == '/')
					{
						RawRequest(command + " " + currentDirectory, asyncOperation);
						response = ReadResponse(0, asyncOperation);
						if (response.Group == 2)
						{
							return CommandUsageStatus.Allowed;
						}
						return CommandUsageStatus.Unsupported;
					}
				}
			}

			// All other 550 and 451 replies, including cases where PWD gives no absolute path, end
			// as Denied.
			return CommandUsageStatus.Denied;
		}

		private void DetectFeatures(AsyncOperation asyncOperation)
		{
			// When detection is off, myFeaturesAsString keeps its value. GetFeature then returns
			// null if FEAT was never read.
			if (!myFtpOptions.DetectFeatures)
			{
				return;
			}

			// For MsFtp5, FEAT is not sent and the feature text is set to empty, so every feature
			// lookup fails.
			if (myServerType == FtpServerType.MsFtp5)
			{
				myFeaturesAsString = "";
				return;
			}

			RawRequest("FEAT", asyncOperation);

			FtpResponse response = ReadResponse(0, asyncOperation);
			if (response.Group == 2)
			{
				string rawResponse = FtpUtil.TrimResponse(response);
				myFeaturesAsString = "";
				if (rawResponse != null)
				{
					int index = rawResponse.IndexOf('\n');
					// Drops the reply's first line and keeps only the feature lines. A reply with
					// no line break leaves the feature text empty.
					if (index > 0)
					{
						myFeaturesAsString = rawResponse.Substring(index + 1);
					}
				}
			}
			else
			{
				myFeaturesAsString = "";
			}

			// The flags are rebuilt from scratch, so features from an earlier detection do not
			// carry over.
			FtpFeatures protocol = (FtpFeatures)0L;

			if (GetFeature("MFMT") != null)
			{
				protocol |= FtpFeatures.ModifyFileModificationTime;
			}
			if (GetFeature("SSCN") != null)
			{
				protocol |= FtpFeatures.SetSecuredClientNegotiation;
			}
			if (GetFeature("PRET") != null)
			{
				protocol |= FtpFeatures.PreTransferCommand;
			}
			if (GetFeature("XCRC") != null)
			{
				protocol |= FtpFeatures.CrcChecksum;
			}
			if (GetFeature("XMD5") != null)
			{
				protocol |= FtpFeatures.MD5Hash;
			}
			if (GetFeature("XSHA1") != null)
			{
				protocol |= FtpFeatures.SHA1Hash;
			}
			if (GetFeature("HOST") != null)
			{
				protocol |= FtpFeatures.Host;
			}
			if (GetFeature("UTF8") != null)
			{
				protocol |= FtpFeatures.UTF8;
			}
			if (GetFeature("MLST") != null)
			{
				protocol |= FtpFeatures.MachineProcessingList;
			}

			string mode = GetFeature("MODE");
			if(mode != null)
			{
				// Only a MODE value of exactly "Z", or one starting with "Z ", enables zlib.
				if(mode == "Z" || mode.StartsWith("Z ", System.StringComparison.Ordinal))
				{
					protocol |= FtpFeatures.ModeZlib;
				}
			}

			// Code that uses these flags also masks them with myFtpProtocol, so a feature counts
			// only if the server reports it and the client allows it.
			myFtpServerFeatures = protocol;
		}

		private void SetUtf8(AsyncOperation asyncOperation)
		{
			// UTF-8 is used only if the server advertises it and myFtpProtocol allows it.
			// myHasUtf8Support then decides GetControlChannelEncoding.
			if ((myFtpServerFeatures & myFtpProtocol & FtpFeatures.UTF8) == 0)
			{
				myHasUtf8Support = false;
				return;
			}

			FtpServerType sType = myServerType;
            FtpResponse response;
			if (sType == FtpServerType.WsFtp)
			{
				myHasUtf8Support = false;
				return;
			}
			if (sType == FtpServerType.Gene6 || sType == FtpServerType.Raiden)
			{
				// For Gene6 and Raiden, CLNT is sent before OPTS UTF8 ON. Its reply is read but
				// not checked.
				RawRequest("CLNT ComponentProFTP", asyncOperation);
                response = ReadResponse(0, asyncOperation);
			}

			RawRequest("OPTS UTF8 ON", asyncOperation);
			response = ReadResponse(0, asyncOperation);
			// Only a 2xx reply to OPTS UTF8 ON turns UTF-8 on. Any other reply leaves the
			// configured control encoding in use.
			if (response.Group == 2)
			{
				myHasUtf8Support = true;
				return;
			}

			myHasUtf8Support = false;
		}

		private bool DoesFtpResourceExist(string resource, AsyncOperation asyncOperation)
		{
			// When CwdDirectoryExists is set, all the checks below are skipped and the answer
			// comes from HasType alone.
			if (!myFtpOptions.CwdDirectoryExists)
			{
				// A listing of the parent directory settles the question when it gives a definite
				// answer.
				System.Nullable<bool> exists = DoesResourceExistInParentDirectoryListing(resource, FtpFileType.Directory, asyncOperation);
				if (exists.HasValue)
				{
					return exists.Value;
				}

				if (myTransferType != 1)
				{
					SetTransferType(FileTransferType.Binary, asyncOperation);
				}
				ApplyDirectoryListingSettings(asyncOperation);
				ApplyFileRetrievalSettings(asyncOperation);

				// The MDTM/SIZE check runs only when MDTM is allowed and SIZE is marked as not
				// enough to verify existence.
				if (myMdtmCommand == CommandUsageStatus.Allowed && myShouldFileSizeBeUsedToVerifyExistence == CommandUsageStatus.Denied)
				{
					RawRequest("MDTM " + resource, asyncOperation);
					FtpResponse response = ReadResponse(0, asyncOperation);
					// A 500 reply means MDTM is unknown, so the code falls through to HasType.
					// Another non-2xx reply means the path is missing. If MDTM succeeds, a
					// successful SIZE means a file, so false; a SIZE reply other than 2xx and 500
					// means a directory, so true.
					if (response.Code != 500)
					{
						if (response.Group != 2)
						{
							return false;
						}

						RawRequest("SIZE " + resource, asyncOperation);
						response = ReadResponse(0, asyncOperation);
						if (response.Group == 2)
						{
							return false;
						}
						if (response.Code != 500)
						{
							return true;
						}
					}
				}
			}

			string unused;

			// Fallback whenever the checks above give no answer.
			return HasType(resource, out unused, asyncOperation) == ListingType.Directory;
		}

		internal bool FtpDirectoryExists(string directory, AsyncOperation asyncOperation)
		{
			ReleaseDeferredTransfer();
			try
			{
				ThrowIfNotConnected();
				// "." and "/" are taken to exist without asking the server.
				if (directory == "." || directory == "/")
				{
					return true;
				}
				else
				{
					bool exists = DoesFtpResourceExist(directory, asyncOperation);
					// A miss is retried once with trailing separators removed. For example, "pub/"
					// is checked again as "pub".
					if (!exists && directory.Length > 1 && Array.IndexOf(DirectorySeparators, directory[directory.Length - 1]) >= 0)
					{
						exists = DoesFtpResourceExist(directory.TrimEnd(FileSystemPath.DefaultDirectorySeparators), asyncOperation);
					}
					return exists;
				}
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}
			finally
			{
				ReleaseRestartMarker();
			}
		}

		private string FtpQuit(AsyncOperation asyncOperation)
		{
			// The deferred transfer is released only when the state is not Ready. The same flag
			// decides the marker release in the Disconnected branch.
			bool releaseRestartMarker = myState != RemoteFileSystemState.Ready;
			if (releaseRestartMarker)
			{
				ReleaseDeferredTransfer();
			}
			string quitResponse;
			try
			{
				if (myState == RemoteFileSystemState.Disconnected)
				{
					if (releaseRestartMarker)
					{
						ReleaseRestartMarker();
					}
					quitResponse = "";
				}
				else
				{
					try
					{
						try
						{
							// QUIT is sent only while logged in or transferring. In that case the
							// raw reply is returned, and the finally block still moves the state
							// to Closing first.
							if (myState == RemoteFileSystemState.LoggedIn || myState == RemoteFileSystemState.Transferring)
							{
								RawRequest("QUIT", asyncOperation);
								FtpResponse response = ReadResponse(2, asyncOperation);
								quitResponse = response.RawResponse;
								return quitResponse;
							}
						}
						catch (System.InvalidOperationException)
						{
							// Do nothing; suppress exception from ThrowIfNotConnected().
						}
						catch (FtpException)
						{
							// Do nothing; suppress exception when the connection is already broken.
						}
						catch (TlsException)
						{
							// Do nothing; suppress exception when the connection is already broken.
						}
					}
					finally
					{
						// Runs whether QUIT succeeded, failed with one of the ignored errors, or
						// was not sent. Only the Disconnected branch above skips the Closing
						// state.
						ChangeFtpState(FtpState.Closing, asyncOperation);
					}

					quitResponse = "";
				}
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}
			return quitResponse;
		}

		/// <summary>
		/// Encrypts the text after the first space in command and puts it back as Base64. A command
		/// with no space, or with nothing after the space, is returned unchanged.
		/// </summary>
		private string EncodeEnhancedAviancePassword(string command, System.Text.Encoding utf8Encoding, System.Security.Cryptography.ICryptoTransform encryptor)
		{
			int index = command.IndexOf(' ');
			if (index < 0)
			{
				return command;
			}

			string oldPassword = command.Substring(index + 1);
			if (oldPassword.Length == 0)
			{
				return command;
			}

            int blockSize = encryptor.OutputBlockSize;
			byte[] passwordBytes = utf8Encoding.GetBytes(oldPassword);
			// Pads the bytes with zeros up to a whole number of blocks. For example, 5 bytes with
			// a 16-byte block become 16 bytes, with 11 zero bytes added; 16 bytes stay as they
			// are.
			if (passwordBytes.Length % blockSize != 0)
			{
				byte[] newBuffer = new byte[blockSize * (passwordBytes.Length / blockSize + 1)];
				passwordBytes.CopyTo(newBuffer, 0);
				passwordBytes = newBuffer;
			}

			// Encrypts the buffer in place. The Base64 text then has its trailing '=' removed, so
			// 16 bytes give 22 characters instead of 24.
			encryptor.TransformBlock(passwordBytes, 0, passwordBytes.Length, passwordBytes, 0);
			string result = command.Substring(0, index + 1) + Convert.ToBase64String(passwordBytes).TrimEnd('=');
			return result;
		}

		/// <summary>
		/// Ends the current transfer: the data stream reference is dropped and the state returns to
		/// None. In Block mode the data channel is kept for later transfers.
		/// </summary>
		internal void FtpConclude(bool releaseRestartMarker)
		{
			try
			{
				if (myFtpTransferMode != FtpTransferMode.Block)
				{
					myFtpDataChannel = null;
				}
				myFtpDataStream = null;
				ChangeState(TransferState.None);
			}
			finally
			{
				// Runs in a finally block, so the restart marker is released even if changing the
				// state throws. The releaseRestartMarker argument is not read here.
				ReleaseRestartMarker();
			}
		}

		/// <summary>
		/// Sends the specified command to the FTP server and reads the reply.
		/// </summary>
		private FtpResponse SendCommand(string command, AsyncOperation asyncOperation)
		{
			ReleaseDeferredTransfer();
			FtpResponse response;

			try
			{
				ThrowIfNotConnected();

				RawRequest(command, asyncOperation);
				// Reads the reply with 2 as the argument. Other methods that pass 0 check the
				// reply group themselves.
				response = ReadResponse(2, asyncOperation);
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}
			finally
			{
				ReleaseRestartMarker();
			}

			return response;
		}

		private bool FileExistsCore(string path, AsyncOperation asyncOperation)
		{
			// A definite answer from the parent directory listing takes priority over SIZE.
			System.Nullable<bool> exists = DoesResourceExistInParentDirectoryListing(path, FtpFileType.File, asyncOperation);
			if (exists.HasValue)
			{
				return exists.Value;
			}

			if (myTransferType != 1)
			{
				SetTransferType(FileTransferType.Binary, asyncOperation);
			}

			// When SIZE is Denied, existence is checked from a listing instead.
			if (mySizeCommand == CommandUsageStatus.Denied)
			{
				return FileExistsUsingList(path, asyncOperation);
			}
			else
			{
				ApplyFileRetrievalSettings(asyncOperation);
				RawRequest("SIZE " + path, asyncOperation);
				FtpResponse response = ReadResponse(0, asyncOperation);
				if (response.Group == 2)
				{
					// A successful SIZE proves a file when SIZE is marked Denied for existence
					// checks. When it is Allowed, HasType must also confirm a File, because some
					// servers answer SIZE for directories too.
					if (myShouldFileSizeBeUsedToVerifyExistence == CommandUsageStatus.Denied)
					{
						return true;
					}
					else if(myShouldFileSizeBeUsedToVerifyExistence == CommandUsageStatus.Allowed)
					{
						string unused;
						return HasType(path, out unused, asyncOperation) == ListingType.File;
					}
				}
					
				// A 500 reply means SIZE is not understood, so the check cannot be done and
				// throws. Other failure codes mean the file is missing.
				if (response.Code == 500)
				{
					throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed, response);
				}
					
				return false;
            }
        }

		internal bool FtpFileExists(string path, AsyncOperation asyncOperation)
		{
			// "." and "/" are taken to be directories, so no server command is sent.
			if (path.Length == 1 && (path[0] == '.' || path[0] == '/'))
			{
				return false;
			}

			ReleaseDeferredTransfer();
			try
			{
				ThrowIfNotConnected();

				return FileExistsCore(path, asyncOperation);
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}
			finally
			{
				ReleaseRestartMarker();
			}
		}

        /// <summary>
        /// The finalizer calls Dispose(false).
        /// </summary>
        ~Ftp()
        {
			Dispose(false);
        }

		/// <summary>
		/// Always sends PWD and does not use or update the cache. Returns null when the server
		/// answers 230, which means it has no current directory.
		/// </summary>
		internal string GetCurrentDirectoryForcingRawRequest(AsyncOperation asyncOperation, bool preserveName)
		{
			RawRequest("PWD", asyncOperation);

			FtpResponse response = ReadResponse(0, asyncOperation);

			if (response.Group != 2)
			{
				throw new FtpException(response);
			}

			// Any 2xx reply other than 230 is parsed as the quoted path. A reply with no quoted
			// value throws.
			if (response.Code == 230)
			{
				// RFC 959 specifies that the reply is 257 for a success
				// HOWEVER this is a violation as some servers, such as
				// Titan 5.4, return a reply other than 257 when they
				// are not logged in and attempt to issue the PWD command
				// because they state that there is no current working directory.
				// So they violate the spec by sending a reply like
				// 230 "No current working dir"
				// Thus we must check to see if the response code was not 257
				// and just return that there is no current directory for Titan

				// Return null indicting that there is no current directory.
				return null;
			}

			// If we got this far then the server is RFC 959 compliant and returned a 257 response 
			// which indicates a successful PWD communication.

			string directoryName;
			string currentDirectoryMessage;
			string parsedDirectoryName = FtpUtil.ParseQuotedValue(response.RawResponse, out currentDirectoryMessage);
			if(parsedDirectoryName == null)
			{
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);
			}

			// When the text after the quoted name is " is current library.", the name is replaced
			// by the one from As400GetDirectoryName, unless DisableAs400NameFormatCommand is set.
			if (currentDirectoryMessage.Equals(" is current library.", System.StringComparison.Ordinal)
				&& !myFtpOptions.DisableAs400NameFormatCommand)
			{
				parsedDirectoryName = As400GetDirectoryName(asyncOperation);
			}

			directoryName = parsedDirectoryName;
			return directoryName;
		}

		internal string GetCurrentDirectory(AsyncOperation asyncOperation)
		{
			// Returns the cached path when there is one. SetCurrentDirectory sets or clears this
			// cache.
			if (myServerCurrentDirectoryPath != null)
			{
				return myServerCurrentDirectoryPath;
			}

			FtpResponse response = SendCommand("PWD", asyncOperation);

			// Here a 230 reply gives an empty string instead of null and is not cached, so the
			// next call sends PWD again.
			if (response.Code == 230)
			{
				// RFC 959 specifies that the reply is 257 for a success
				// HOWEVER this is a violation as some servers, such as
				// Titan 5.4, return a reply other than 257 when they
				// are not logged in and attempt to issue the PWD command
				// because they state that there is no current working directory.
				// So they violate the spec by sending a reply like
				// 230 "No current working dir"
				// Thus we must check to see if the response code was not 257
				// and just return that there is no current directory for Titan
				return "";
			}

			// If we got this far then the server is RFC 959 compliant and returned a 257 response 
			// which indicates a successful PWD communication.

			string parsedDirectoryName = FtpUtil.ParseQuotedValue(response.RawResponse);
			if(parsedDirectoryName == null)
			{
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.InvalidResponse);
			}
			myServerCurrentDirectoryPath = parsedDirectoryName;

			return parsedDirectoryName;
		}

		/// <summary>
		/// Starts a RETR at the byte offset worked out from origin and returns a readable stream.
		/// On failure the restart marker is released; on success it is not released here.
		/// </summary>
		private System.IO.Stream FtpGetFileStreamAndSeek(string remotePath, SeekOrigin origin, long offset, AsyncOperation asyncOperation)
		{
			ReleaseDeferredTransfer();

			try
			{
				ThrowIfNotConnected();

				// The size is fetched only when seeking from the end or when item size is required
				// before transfer. Otherwise it is -1, which means no limit.
				long fileSize = origin == SeekOrigin.End || (GetItemInfoPartsBeforeTransferring(null, false) & ItemInfoParts.Size) != 0 ? FtpGetFileSize(remotePath, asyncOperation) : -1;
				if (origin == SeekOrigin.End)
				{
					// For example, with a file of 1000 bytes, an offset of -100 from End gives
					// 900, while -2000 gives -1000 and throws below.
					offset += fileSize;
				}
				if (offset < 0)
				{
					throw new FtpException("Cannot seek before the beginning of the file.", FtpExceptionStatus.OperationFailed);
				}

				string command = "RETR " + remotePath;

				myFtpDataChannel = new DataChannel(true, this, myFtpDataChannel, command, offset, fileSize, asyncOperation);
				FtpTransfer(command, false, myFtpDataChannel, offset, TransferState.DownloadingFile, asyncOperation);

				myFtpDataStream = new TransferStream(myFtpDataChannel);
				myFtpDataStream.MaximumReadKilobytesPerSecond = MaximumTransferReadRate;
				myFtpDataStream.MaximumWriteKilobytesPerSecond = MaximumTransferWriteRate;

				// Get reference, this will change if compression is being used
				Stream resultStream = myFtpDataStream;

				// Wrap in compression, if necessary
				if (myFtpTransferMode == FtpTransferMode.Zlib)
				{
					// As in FtpReadFileToStream, zlib mode wraps the stream so the caller reads
					// decompressed bytes.
					resultStream = new ZlibStream(resultStream);
				}

				return resultStream;
			}
			catch (System.Exception exception)
			{
				ReleaseRestartMarker();

				ProcessException(exception);
				throw;
			}
		}

		internal System.Text.Encoding GetControlChannelEncoding()
		{
			if (myHasUtf8Support)
			{
				return System.Text.Encoding.UTF8;
			}
			else
			{
				return myControlChannelEncoding;
			}
		}

		private string GetFeature(string featureName)
		{
			if (myFeaturesAsString == null)
			{
				return null;
			}
			// Matches a whole FEAT line in multiline mode, ignoring case. A line with just the
			// name returns an empty string, "NAME value" returns "value", and no match returns
			// null. featureName is inserted into the pattern unescaped.
			string featureNameMatchPattern  = "^{0}(?:\\x20(.*))?$";
			string featureValueMatchPattern = string.Format(featureNameMatchPattern, featureName);
			Regex regex = new Regex(featureValueMatchPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
			Match match = regex.Match(myFeaturesAsString);
			if (!match.Success)
			{
				return null;
			}
			return match.Result("$1");
		}


		internal DateTime GetModifiedTimeUsingMdtmCommand(string remotePath, AsyncOperation asyncOperation)
		{
			// MLST is preferred when available, unless ForceMdtm is set. The path is quoted the
			// same way for either command.
			bool useMlst = UseMlst && !myFtpOptions.ForceMdtm;
			FtpResponse response = SendCommand((useMlst ? "MLST " : "MDTM ") + QuotePath(remotePath), asyncOperation);

			// Errors from parsing the reply go through ProcessException too. Errors from the
			// command itself were already handled in SendCommand.
			try
			{
				if(useMlst)
				{
					return MlstModifyFactAsDateTime(response);
				}
				else
				{
					return FtpUtil.ParseModifiedTimeFromMdtmResponse(response.RawResponse);
				}
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}
		}

		/// <summary>
		/// Get the file size of the specified file on the server.
		/// </summary>
		/// <param name="remotePath">
		/// The file name.
		/// </param>
		/// <returns>
		/// The file size advertized by the server.
		/// </returns>
		internal long GetFileSizeUsingSizeCommand(string remotePath, AsyncOperation asyncOperation)
		{
			// Wraps FtpGetFileSize in the usual connection check, exception processing and
			// restart-marker release.
			ReleaseDeferredTransfer();
			try
			{
				ThrowIfNotConnected();
				return FtpGetFileSize(remotePath, asyncOperation);
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}
			finally
			{
				ReleaseRestartMarker();
			}
		}

		/// <summary>
		/// Builds and sends an MLSD or LIST command, then fills list through FtpListCallback. The
		/// callback gets both the absolute and the caller's path, so it can build full item paths.
		/// </summary>
		internal FileInfoCollection ListDirectory(string remoteDirectoryPath, string searchPattern, SearchCondition searchCondition, ListDirFlags listDirFlags, AsyncOperation asyncOperation)
		{
			FtpFileInfoCollection list = new FtpFileInfoCollection();

			string command;
			FtpListCallback callback;
			try
			{
				ThrowIfNotConnected();

				string originalRemoteDirectoryPath = remoteDirectoryPath;

				if ((listDirFlags & ListDirFlags.Relative) != 0 && remoteDirectoryPath != null)
				{
					// On a jailed root the client changes into the directory and lists with no
					// path argument.
					if (myRootDirectoryIsJailed)
					{
						PutIntoCurrentDirectory(remoteDirectoryPath, asyncOperation);
						remoteDirectoryPath = null;
					}
					else if (myCurrentLocalWorkingDirectory != null && !IsPathRooted(remoteDirectoryPath))
					{
						// The local working directory prefix is removed from the path. For
						// example, local "a/b" and path "a/b/c" give "c". Paths without that
						// prefix are combined with the remote working directory.
						if (DoesPathStartWithOtherPath(remoteDirectoryPath, myCurrentLocalWorkingDirectory))
						{
							remoteDirectoryPath = remoteDirectoryPath.Substring(myCurrentLocalWorkingDirectory.Length+1);
						}
						else
						{
							remoteDirectoryPath = CombinePath(myCurrentRemoteWorkingDirectory, remoteDirectoryPath);
						}
					}
				}

				FtpListingType fileListingTypeToUse;
				// MLSD is used when the server and client both allow machine-readable listings,
				// except on BulletProof servers; otherwise LIST is used, with "-la" when hidden
				// files are requested.
				if(myServerType != FtpServerType.BulletProof && (myFtpServerFeatures & myFtpProtocol & FtpFeatures.MachineProcessingList) != 0)
				{
					command = "MLSD";
					remoteDirectoryPath = QuotePath(remoteDirectoryPath);
					fileListingTypeToUse = FtpListingType.MachineProcessingList;
				}
				else
				{
					command = "LIST";
					if (myFtpOptions.ListHiddenFiles)
					{
						command += " -la";
					}
					fileListingTypeToUse = FtpListingType.List;
				}
				if (remoteDirectoryPath != null && remoteDirectoryPath.Length > 0)
				{
					command += " " + remoteDirectoryPath;
				}

				string resolvedRemoteDirectoryPath;
				// Without a remote working directory, the path is resolved against the cached
				// server directory. An empty path means the cached directory itself; a relative
				// path is joined to it; if nothing is cached, the original path is used as it is.
				if (myCurrentRemoteWorkingDirectory == null)
				{
					resolvedRemoteDirectoryPath = myServerCurrentDirectoryPath == null
												? originalRemoteDirectoryPath
												: (string.IsNullOrEmpty(originalRemoteDirectoryPath)
												? myServerCurrentDirectoryPath
												: (!IsPathRooted(originalRemoteDirectoryPath)
													? CombinePath(myServerCurrentDirectoryPath, originalRemoteDirectoryPath)
													: originalRemoteDirectoryPath)
											);
				}
				else
				{
					resolvedRemoteDirectoryPath = (!IsPathRooted(originalRemoteDirectoryPath))
						? FileSystemPath.Combine(FileSystemPath.Combine(myCurrentRemoteWorkingDirectory, myCurrentLocalWorkingDirectory), remoteDirectoryPath)
						: originalRemoteDirectoryPath;
				}

				callback = new FtpListCallback(asyncOperation, list, this, searchCondition, listDirFlags, resolvedRemoteDirectoryPath, originalRemoteDirectoryPath, searchPattern, fileListingTypeToUse);
			}
			catch (System.Exception exception)
			{
				ProcessException(exception);
				throw;
			}

			// Runs outside the try block, so errors during the listing itself are not passed
			// through ProcessException here.
			ListRemoteFileSystemDirectoryToReadDelegate(command, callback, asyncOperation);
			return list;
		}

		private DateTime MlstModifyFactAsDateTime(FtpResponse response)
		{
			// The fact line is parsed as MLST output first and as LIST output if that fails. If
			// both parsers fail, it throws.
			string rawResponse = FtpUtil.ExtractMlstRawResponse(response.RawResponse);
			FtpFileInfo info = FtpFileInfo.Parse(this, rawResponse, FtpListingType.MachineProcessingList, true);
			if (info == null)
			{
				info = ListFileParser.Parse(this, rawResponse, true);
			}
			if (info == null)
			{
				throw new FtpException("Invalid item format.", FtpExceptionStatus.UnknownError, response);
			}
			return info.LastWriteTime;
		}

		private string GetIPv4EndPoint(out IPEndPoint remoteIPEndPoint, out bool ipV6)
		{
			// The control connection's remote endpoint is returned whichever command is chosen.
			remoteIPEndPoint = myFtpMainChannel.RemoteEndPoint as IPEndPoint;
			// Returns the passive-mode command to use: EPSV when it is forced or when the control
			// connection is not IPv4, otherwise PASV. ipV6 is true exactly when EPSV is returned.
			if (myFtpOptions.ForceExtendedDataChannelCommand)
			{
				ipV6 = true;
				return "EPSV";
			}

			if (remoteIPEndPoint != null)
			{
				IPAddress address = remoteIPEndPoint.Address;
				if (address.AddressFamily != AddressFamily.InterNetwork)
				{
					ipV6 = true;
					return "EPSV";
				}
			}
			ipV6 = false;
			return "PASV";
		}

		#endregion Non-interface implementation
	}
}
