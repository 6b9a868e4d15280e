/*
 * Runs the FTP control connection: it serializes operations through a lock flag, keeps a
 * connection state machine, sends commands, reads replies, and sets up data-transfer parameters
 * such as TYPE, MODE, PRET, PORT and PASV/EPSV. SendCommand moves the state from Ready to Sending
 * and then to Reading, and ReadResponse or PollResponse move it back when a final reply arrives.
 * Socket failures and closed connections go through HandleDisconnection, which clears every
 * per-session field via ResetSession; other FTP errors while reading trigger TryFlush to drain the
 * pending reply. Keep-alive NOOP replies are counted and filtered out, and when a command
 * encryptor or response decryptor is set, arguments and replies pass through them as base64 text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using ComponentPro;
using ComponentPro.Security;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
    public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		/// <summary>
		/// Used as the object name in every ObjectDisposedException thrown here.
		/// </summary>
		internal const string ObjectName = "Ftp";
		
		/// <summary>
		/// The default FTP port number.
		/// </summary>
		public const int DefaultPort = 21;

		/// <summary>
		/// The default FTP port number for implicit SSL connections.
		/// </summary>
		public const int DefaultImplicitSslPort = 990;

        /// <summary>
        /// Set only while TryFlush drains a reply; TryFlush calls ReadResponse, which calls
        /// TryFlush again on FtpException, so this flag stops that inner call from recursing.
        /// </summary>
        bool flushing = false;

		long longValue;
		AsyncOperation operation;

		ExtendedAsyncCompletedEventHandler<long> longCompletedHandler1;
		AsyncCompletedEventHandler completedHandler1;
		AsyncCompletedEventHandler completedHandler2;
		AsyncCompletedEventHandler completedHandler3;
		AsyncCompletedEventHandler completedHandler4;
		ExtendedAsyncCompletedEventHandler<FtpResponse> responseCompletedHandler1;
		AsyncCompletedEventHandler completedHandler5;
		ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler1;
		ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler2;
		ExtendedAsyncCompletedEventHandler<FtpResponse> responseCompletedHandler2;
		AsyncCompletedEventHandler completedHandler6;
		AsyncCompletedEventHandler completedHandler7;
		ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler3;
		AsyncCompletedEventHandler completedHandler8;

		CommandResponseEventHandler commandResponseHandler;
		RemoteFileSystemStateChangedEventHandler stateChangedHandler;
		FtpListItemReceivedEventHandler listItemReceivedHandler;
		CertificateReceivedEventHandler certificateReceivedHandler;
		CertificateRequiredEventHandler certificateRequiredHandler;

		object[] objects1;
		object[] objects2;
		FtpResponse savedResponse;
		bool flag1;
		SslConfig securityConfig;

		c_RA auxiliary = null;
		byte[] buffer;

		int number1 = 0;
		int number2 = 1;

		FileTransferType transferType;
		FtpTransferMode transferMode;
		c_JQ controlChannel;
		c_RQ connection;
		c_BQ component;

		/// <summary>
		/// Connection state checked and changed through SetState; Closed is final, and most methods
		/// throw ObjectDisposedException once it is reached.
		/// </summary>
		ComponentPro.IO.RemoteFileSystemState state;

		/// <summary>
		/// Written only under c_ZAB by SetTransferState and ResetTransferState.
		/// </summary>
		ComponentPro.IO.TransferState transferState = TransferState.None;

		/// <summary>
		/// True while an operation holds the object; set by Lock, cleared by Unlock and
		/// ResetSession, always under c_ZAB.
		/// </summary>
		bool locked = false;

		/// <summary>
		/// Environment.TickCount value of the last recorded activity; CheckTimeout measures elapsed
		/// time from it.
		/// </summary>
		int lastActivity;

		bool connected;
		bool loggedIn;
		string text1;
		bool flag2;
		string[] textList;
		/// <summary>
		/// Holds the FileTransferType last accepted by the server as an int; -1 after ResetSession
		/// means no TYPE has succeeded yet.
		/// </summary>
		int currentTransferType;
		/// <summary>
		/// Mode last accepted by MODE; SetTransferMode sends nothing when the requested mode equals
		/// this value.
		/// </summary>
		FtpTransferMode currentTransferMode;
		FtpProxy proxy;
		bool flag3;
		string text2;
		string text3;
		int lastNoopTime;
		/// <summary>
		/// Count of NOOPs sent by PollResponse whose replies have not yet been consumed by
		/// IsNoopResponse.
		/// </summary>
		int pendingNoops;
		FtpServerType serverType;
		c_SF option1;
		c_SF option2;
		/// <summary>
		/// Starts true for each session and turns false for the rest of it after a 5xx reply to
		/// PRET.
		/// </summary>
		bool pretSupported;
		bool flag4;
		c_RF option4;
		SslConfig connectionSecurity;
		bool flag5;
		c_YC secureLayer;
		FtpSecurityMode securityMode;
		ICryptoTransform responseDecryptor;
		ICryptoTransform commandEncryptor;
		string text4;
		c_SF option3;
		string text5;
		internal c_ER handler;
		AsyncCompletedEventHandler completedHandler9;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> statisticsCompletedHandler1;
		/// <summary>
		/// Keep-alive interval compared with Environment.TickCount differences; zero or less
		/// disables NOOPs and NOOP-reply filtering.
		/// </summary>
		internal int keepAliveInterval;
		internal int number3;
		bool flag7;
		string text6;
		bool flag8;
		bool flag9;
		/// <summary>
		/// When true, Lock keeps polling while another operation holds the object instead of
		/// throwing.
		/// </summary>
		bool waitForLock;
		OptionValue optionValue;
		bool flag10;
		bool flag11;
		bool flag12;
		bool usePeerAddressForPassive;
		bool flag13;
		bool flag14;
		bool flag15;
		bool flag16;
		bool flag17;
		ExtendedAsyncCompletedEventHandler<long> longCompletedHandler2;
		ExtendedAsyncCompletedEventHandler<long> longCompletedHandler3;
		ExtendedAsyncCompletedEventHandler<long> longCompletedHandler4;
		ExtendedAsyncCompletedEventHandler<long> longCompletedHandler5;
		AsyncCompletedEventHandler completedHandler10;
		ExtendedAsyncCompletedEventHandler<TimeSpan> timeSpanCompletedHandler;
		ExtendedAsyncCompletedEventHandler<System.IO.Stream> streamCompletedHandler1;
		ExtendedAsyncCompletedEventHandler<System.IO.Stream> streamCompletedHandler2;
		int number4;
		string text7;
		string text8;
		ExtendedAsyncCompletedEventHandler<string[]> stringArrayCompletedHandler;
		SearchCondition[] searchConditions;
		TimeSpan timeSpan1;
		bool flag18;
		int number5;
		int number6;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> statisticsCompletedHandler2;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> statisticsCompletedHandler3;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> statisticsCompletedHandler4;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> statisticsCompletedHandler5;
		bool flag19;
		ReconnectionErrorCheckingEventHandler reconnectionErrorCheckingHandler;
		ReconnectingEventHandler reconnectingHandler;
		ReconnectedEventHandler reconnectedHandler;

		/// <summary>
		/// Traces the outgoing text and raises CommandResponse with the command set and the
		/// response null; ReportResponse does the reverse.
		/// </summary>
		void ReportCommand(string command, AsyncOperation asyncOperation)
		{
			Trace(TraceEventType.Information, c_TF.RequestString_Send, command);
			OnCommandResponse(this, new CommandResponseEventArgs(command, null, asyncOperation));
		}

		internal void ReportResponse(string response, AsyncOperation asyncOperation)
		{
			Trace(TraceEventType.Information, c_TF.ResponseString_Receive, response);
			OnCommandResponse(this, new CommandResponseEventArgs(null, response, asyncOperation));
		}

		#region Trace operations

		internal void Trace(TraceEventType eventType, c_TF eventId, string message)
		{
			XTrace.WriteLine(this, eventType, eventId.ToString(), message);
		}

		internal void Trace(TraceEventType eventType, c_TF eventId, string message, byte[] data, int offset, int count)
		{
			XTrace.WriteLine(this, eventType, eventId.ToString(), message, data, offset, count);
		}
		
		internal void Trace(TraceEventType eventType, c_TF eventId, string format, params object[] args)
		{
			XTrace.WriteLine(this, eventType, eventId.ToString(), format, args);
		}

		#endregion

		/// <summary>
		/// Must be called under c_ZAB. Returns true when the object is free; when it is busy it
		/// throws FtpException with NotFinished, unless waitForLock is set, in which case it
		/// returns false so Lock retries.
		/// </summary>
		bool CanLock()
		{
			if (!locked)
                return true;

            if (!waitForLock)
            {
			    Trace(TraceEventType.Error, c_TF.General, "Cannot do another operation because the Ftp object is locked by another operation which is still in progress.");
			    throw new FtpException("Cannot do another operation because the Ftp object is locked by another operation which is still in progress.", FtpExceptionStatus.NotFinished);
            }

            return false;
		}

		/// <summary>
		/// Each attempt takes c_ZAB, fails fast with ObjectDisposedException once the state is
		/// Closed, and claims the flag if CanLock allows; a waiting caller therefore stops waiting
		/// when the object is disposed.
		/// </summary>
		void Lock()
		{
            while (true)
            {
                lock (c_ZAB)
                {
                    if (state == RemoteFileSystemState.Closed)
                        throw new ObjectDisposedException(Ftp.ObjectName, "Ftp object was disposed.");

		            if (CanLock())
                    {
                        locked = true;
			            break;
                    }
                }

                // The sleep happens outside the lock statement so the current holder can take
                // c_ZAB and call Unlock.
                Thread.Sleep(1);
            }
		}

		/// <summary>
		/// Unlocking an unlocked object throws only while connected; HandleDisconnection and
		/// ResetSession clear the flag themselves, so an Unlock after a dropped connection or
		/// disposal does not throw.
		/// </summary>
		void Unlock()
		{
            lock (c_ZAB)
            {
			    if (!locked && state != RemoteFileSystemState.Unconnected && state != RemoteFileSystemState.Closed)
			    {
				    Trace(TraceEventType.Error, c_TF.General, "Ftp object is not locked.");
				    throw new InvalidOperationException("Ftp object is not locked.");
			    }
			    locked = false;
			}
		}

		void ResetTransferState()
		{
			// The unlocked comparison skips taking c_ZAB when nothing changes; the write itself is
			// done under the lock.
			if (transferState == TransferState.None)
				return;
			lock (c_ZAB)
				transferState = TransferState.None;
		}

		void SetTransferState(TransferState newState)
		{
			if (transferState == newState)
				return;
			lock (c_ZAB)
				transferState = newState;
		}

		/// <summary>
		/// Enforces the transition rules: nothing may leave Closed, Unconnected may only go to
		/// Connecting or Closed, no connected state may go to Connecting, and Sending is allowed
		/// only from Ready or Closing. ReadResponse sets Closing after a 3xx reply, so a follow-up
		/// command may be sent. A call with the current state returns without raising StateChanged.
		/// </summary>
		void SetState(RemoteFileSystemState newState, AsyncOperation asyncOperation)
		{
			if (state == newState)
				return;
			Trace(TraceEventType.Verbose, c_TF.General, "State changed from " + state + " to " + newState);
			RemoteFileSystemState oldState = state;
			switch (oldState)
			{
			case RemoteFileSystemState.Closed:
				throw new ObjectDisposedException(Ftp.ObjectName);
			case RemoteFileSystemState.Unconnected:
				switch (newState)
				{
				case RemoteFileSystemState.Connecting:
				case RemoteFileSystemState.Closed:
					state = newState;
					OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOperation));
					return;
				default:
					throw new InvalidOperationException("Not connected to the server.");
				}
			}
			switch (newState)
			{
			case RemoteFileSystemState.Connecting:
				throw new InvalidOperationException("Already connected to the server.");
			case RemoteFileSystemState.Sending:
				if (oldState != RemoteFileSystemState.Ready && oldState != RemoteFileSystemState.Closing)
				{
					throw new InvalidOperationException("The response for previous command was not received. The previous command was probably timed out. You may want to reconnect or call the Flush method to clear the current Sending or Reading state.");
				}
				break;
			}
			state = newState;
			OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOperation));
		}

		void EnsureConnected()
		{
			if (!connected)
				throw new InvalidOperationException("Not connected to the server.");
		}

		/// <summary>
		/// Order matters here: the control channel and the connection are shut first, then the
		/// state drops to Unconnected and the session fields reset. Once the state is Closed, the
		/// state and session fields are left as they are and only the buffer is released.
		/// </summary>
		void HandleDisconnection(c_DQ reason, AsyncOperation asyncOperation)
		{
			if (controlChannel != null)
				controlChannel.c_KPC();
			if (connection != null)
				connection.c_XDB(reason);
			ResetTransferState();
			if (state != RemoteFileSystemState.Closed)
			{
				SetState(RemoteFileSystemState.Unconnected, asyncOperation);
				ResetSession();
			}
			buffer = null;
		}

		/// <summary>
		/// Returns every per-session field to its starting value under c_ZAB, including a new c_YQ
		/// handler, PRET support and no encryption, so nothing learned from the previous server
		/// carries over; the state field itself is not changed here.
		/// </summary>
		void ResetSession()
		{
			lock (c_ZAB)
			{
                controlChannel = null;
				locked = false;
				lastActivity = 0;
				connected = false;
				loggedIn = false;
				text1 = null;
				flag2 = false;
				textList = null;
				c_FSE.c_GSE = FtpFeatures.c_HR.A;
				currentTransferType = -1;
				currentTransferMode = FtpTransferMode.Stream;
				flag3 = false;
				proxy = null;
				text2 = null;
				text3 = null;
				lastNoopTime = 0;
				pendingNoops = 0;
				serverType = FtpServerType.GenericFtp;
				handler = new c_YQ(this);
				option1 = c_SF.Off;
				option2 = c_SF.Off;
				option3 = c_SF.Off;
				pretSupported = true;
				text8 = null;
				number4 = 0;
				text7 = null;
				flag4 = false;
				option4 = c_RF.Off;
				connectionSecurity = null;
				flag5 = false;
				secureLayer = null;
				securityMode = FtpSecurityMode.None;
				responseDecryptor = null;
				commandEncryptor = null;
				text4 = null;
				flag19 = false;
			}
		}

		/// <summary>
		/// While c_EHA(c_FAA) holds, the timestamp is not refreshed, so CheckTimeout's second check
		/// keeps measuring from the last update made before that condition became true. Returns the
		/// timestamp either way.
		/// </summary>
		internal int UpdateActivityTime()
		{
			if (!c_EHA(c_FAA))
				lastActivity = Environment.TickCount;
			return lastActivity;
		}

		internal void CheckTimeout()
		{
			lock (c_ZAB)
			{
				// Plain int subtraction keeps the difference right across TickCount wrap-around:
				// lastActivity int.MaxValue - 10 and a current tick of int.MinValue + 5 give an
				// elapsed value of 16.
				int elapsed = Environment.TickCount - lastActivity;
				
				// Check typical timeout exception
                if (c_KTB > 0 && elapsed > c_KTB)
				{
					Trace(TraceEventType.Information, c_TF.General, "Timeout exceeded.");
					throw new FtpException("Timeout exceeded.", FtpExceptionStatus.Timeout);
				}

                // This check applies only while c_EHA(c_FAA) holds, uses c_AUE as its limit and
                // throws a cancellation rather than an FtpException.
                if (c_EHA(c_FAA))
                {
				    if (c_AUE > 0 && elapsed > c_AUE)
				    {
					    Trace(TraceEventType.Information, c_TF.General, "Abort timeout exceeded.");
					    throw new FileSystemOperationCancelledException("Abort timeout exceeded.", null);
				    }
                }
			}
		}

		/// <summary>
		/// Traces every exception. If the object was closed during the operation, any exception
		/// except ObjectDisposedException is wrapped and thrown here; otherwise it is returned for
		/// the caller to throw.
		/// </summary>
		internal override Exception c_JHA(Exception exception)
		{
			Trace(TraceEventType.Error, c_TF.General, exception.ToString());

			if (state == RemoteFileSystemState.Closed && !(exception is ObjectDisposedException))
			{
				throw new FtpException("Ftp object was disposed while an operation was in progress.", exception, FtpExceptionStatus.OperationFailed);
			}
			return exception;
		}

		/// <summary>
		/// Only the text after the first space is encrypted, and the verb stays readable. A command
		/// with no space, or with nothing after it, comes back unchanged. The argument bytes are
		/// zero-padded to whole blocks: with 8-byte blocks, a 10-byte argument becomes 16 bytes.
		/// </summary>
		string EncryptCommandArgument(string command, Encoding encoding, ICryptoTransform transform)
		{
			int spaceIndex = command.IndexOf(' ');
			if (spaceIndex < 0)
				return command;
			string argument = command.Substring(spaceIndex + 1);
			if (argument.Length == 0)
				return command;
			int blockSize = transform.OutputBlockSize;
			byte[] data = encoding.GetBytes(argument);
			if (data.Length % blockSize != 0)
			{
				byte[] padded = new byte[blockSize * (data.Length / blockSize + 1)];
				data.CopyTo(padded, 0);
				data = padded;
			}
			// The transform writes over its own input buffer, so the padded array holds the
			// ciphertext afterwards.
			transform.TransformBlock(data, 0, data.Length, data, 0);
			// Trailing '=' padding is stripped from the base64 text; DecryptResponse restores
			// padding on the receiving side.
			return command.Substring(0, spaceIndex + 1) + System.Convert.ToBase64String(data).TrimEnd('=');
		}

		void WriteCommand(string command, AsyncOperation asyncOperation)
		{
			string line;
			if (commandEncryptor != null)
				line = EncryptCommandArgument(command, c_KHB(), commandEncryptor);
			else
				line = command;
			// The CRLF terminator is appended after encryption, so it is always sent in the clear
			// using the c_KHB() encoding.
			byte[] data = c_KHB().GetBytes(line + "\r\n");
			controlChannel.c_S3B(data, asyncOperation);
		}

		internal void SendCommand(string command, AsyncOperation asyncOperation)
		{
			SendCommand(command, null, asyncOperation);
		}
		
		/// <summary>
		/// displayText, when given, replaces the command in the trace and the CommandResponse
		/// event, while the real command is still the text written to the channel.
		/// </summary>
		void SendCommand(string command, string displayText, AsyncOperation asyncOperation)
		{
			if (state == RemoteFileSystemState.Closed)
				throw new ObjectDisposedException(Ftp.ObjectName);
			try
			{
				// Throws if the previous reply is still outstanding, before anything is written.
				SetState(RemoteFileSystemState.Sending, asyncOperation);
				UpdateActivityTime();
				WriteCommand(command, asyncOperation);
				if (displayText != null)
				{
					ReportCommand(displayText, asyncOperation);
				}
				else
				{
					ReportCommand(command, asyncOperation);
				}
				SetState(RemoteFileSystemState.Reading, asyncOperation);
			}
			catch (FtpException e)
			{
				if (e.Status == FtpExceptionStatus.ConnectionClosed)
				{
					HandleDisconnection(c_DQ.B, asyncOperation);
				}
				// The drain is attempted before the exception is rethrown, so the object may be
				// back in Ready for the next command.
				TryFlush(asyncOperation);
				throw;
			}
			catch (SocketException socketException)
			{
				HandleDisconnection(c_DQ.C, asyncOperation);
				// Socket errors are reported as FtpException with SendFailure after the session
				// has been torn down.
				throw new FtpException(socketException, FtpExceptionStatus.SendFailure);
			}
		}

		/// <summary>
		/// Only matches while NOOPs are outstanding and keep-alive is on. Each match consumes one
		/// pending NOOP: with pendingNoops at 1, a "200 NOOP ok" reply returns true and leaves 0,
		/// so the next 200 reply is passed through as a real answer.
		/// </summary>
		bool IsNoopResponse(FtpResponse response)
		{
			if (pendingNoops > 0 && keepAliveInterval > 0)
            {
				if (response.Code >= 211 && response.Code <= 213
					|| (response.Code == 200 && (response.Description.StartsWith("OK", StringComparison.Ordinal)
						|| response.Description.StartsWith("NOOP", StringComparison.Ordinal)
						|| response.Description.StartsWith("Command NOOP succeed", StringComparison.Ordinal)
                        || response.Description.StartsWith("No-operation ", StringComparison.Ordinal)
                        || response.Description.StartsWith("No operation ", StringComparison.Ordinal)
                        || response.Description.StartsWith("Ok. Parameter was ", StringComparison.Ordinal)
                        || response.Description.StartsWith("Command okay", StringComparison.Ordinal)))
                    || (response.Code == 451 && response.Description.StartsWith("Another command is currently pending", StringComparison.Ordinal)))
				{
					Trace(TraceEventType.Verbose, c_TF.General, "NOOP response detected.");
					pendingNoops--;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Non-blocking reply check allowed in Ready or Reading. A NOOP is first sent through c_PUE
		/// when the keep-alive interval has passed. c_QUE is called with 0 when wait is true and 1
		/// otherwise, and a false result returns null without reading.
		/// </summary>
		internal FtpResponse PollResponse(bool wait, AsyncOperation asyncOperation)
		{
			switch (state)
			{
				case RemoteFileSystemState.Closed:
					throw new ObjectDisposedException(ObjectName);
				case RemoteFileSystemState.Ready:
				case RemoteFileSystemState.Reading:
					if (keepAliveInterval > 0)
					{
						int now = Environment.TickCount;
						int elapsed = now - lastNoopTime;
						if (elapsed > keepAliveInterval)
						{
							ReportCommand("NOOP", asyncOperation);
							controlChannel.c_PUE();
							lastNoopTime = now;
							pendingNoops++;
						}
					}
					if (!controlChannel.c_QUE((wait ? 0 : 1)))
					{
						return null;
					}
					FtpResponse response;
					try
					{
						response = controlChannel.c_WJC(asyncOperation);
					}
					catch (FtpException ftpException)
					{
                        if (ftpException.Status == FtpExceptionStatus.ConnectionClosed)
                        {
                            HandleDisconnection(c_DQ.B, asyncOperation);
                        }
						throw;
					}
					catch (SocketException socketException)
					{
						HandleDisconnection(c_DQ.C, asyncOperation);
						throw new FtpException(socketException, FtpExceptionStatus.SocketError);
					}
					// A reply recognised as a NOOP answer is hidden from the caller as null.
					if (response != null && IsNoopResponse(response))
						response = null;
					// Only final replies return the state to Ready; 1xx and 3xx replies leave it
					// as it was. Unlike ReadResponse, no flush is tried on failure here.
					if (response != null && (response.Group == 2 || response.Group == 4 || response.Group == 5))
					{
						SetState(RemoteFileSystemState.Ready, asyncOperation);
					}
					return response;
				default:
					throw new InvalidOperationException("No response from the server is expected.");
			}
		}

		/// <summary>
		/// Leaves the text untouched and returns false when no decryptor is set, when the reply is
		/// shorter than five characters, when its fourth character is not '-' or ' ', or when it is
		/// a " Entering Passive Mode" reply, which stays plain.
		/// </summary>
		internal bool DecryptResponse(ref string response)
		{
			if (responseDecryptor == null)
				return false;
			if (response.Length < 5)
				return false;
			if (response[3] != '-' && response[3] != ' ')
				return false;
			if (response.IndexOf(" Entering Passive Mode", StringComparison.Ordinal) == 3)
				return false;
			string text = response.Substring(4);
			// Restores the stripped base64 padding by rounding the length up to a multiple of
			// four: 10 characters become 12, with two '='.
			text = text.PadRight((text.Length + (4 - 1)) / 4 * 4, '=');
			byte[] data = Convert.FromBase64String(text);
			responseDecryptor.TransformBlock(data, 0, data.Length, data, 0);
			text = c_KHB().GetString(data, 0, data.Length);
			// The code and separator are kept, and trailing NULs left by the sender's zero padding
			// are trimmed.
			response = response.Substring(0, 4) + text.TrimEnd('\0');
			return true;
		}

		/// <summary>
		/// Requires the Reading state. It loops until c_WJC returns a reply, calling CheckTimeout
		/// between empty reads, and skips NOOP replies when skipNoop is set. A 1xx reply leaves the
		/// state in Reading so the caller can read the final reply next, a 3xx reply sets Closing,
		/// and any other reply sets Ready.
		/// </summary>
		internal FtpResponse ReadResponse(int expectedGroup, bool skipNoop, AsyncOperation asyncOperation)
		{
			if (state != RemoteFileSystemState.Reading)
			{
                if (state == RemoteFileSystemState.Closed)
                    throw new ObjectDisposedException(Ftp.ObjectName);
				throw new InvalidOperationException("No response from the server is expected.");
			}
			try
			{
				UpdateActivityTime();
				FtpResponse response;
				while (true)
				{
					response = controlChannel.c_WJC(asyncOperation);
					if (response != null)
					{
						if (skipNoop && IsNoopResponse(response))
						{
							UpdateActivityTime();
							continue;
						}
						if (response.Group != 1)
						{
							if (response.Group == 3)
						            SetState(RemoteFileSystemState.Closing, asyncOperation);
                            else
						        SetState(RemoteFileSystemState.Ready, asyncOperation);
						}
						c_WUE();
						// The state is updated before this check, so an unexpected group such as
						// 550 when 2 was expected leaves the object Ready and then throws
						// FtpException carrying that reply.
						if (response.Group == expectedGroup || expectedGroup == 0)
						    break;
						throw new FtpException(response);
					}
					CheckTimeout();
				}
				return response;
			}
			catch (FtpException ftpException)
			{
                if (ftpException.Status == FtpExceptionStatus.ConnectionClosed)
                {
                    HandleDisconnection(c_DQ.B, asyncOperation);
                }
                TryFlush(asyncOperation);
				throw;
			}
			catch (SocketException socketException)
			{
				HandleDisconnection(c_DQ.C, asyncOperation);
				throw new FtpException(socketException, FtpExceptionStatus.SocketError);
			}
		}

		bool flag6 = false;

		/// <summary>
		/// Runs only when no flush is in progress, c_XUE is set, a reply is pending and the session
		/// is logged in. The timeout is temporarily replaced by c_AUE so draining cannot wait
		/// longer than that limit, and the finally block restores it.
		/// </summary>
		void TryFlush(AsyncOperation asyncOperation)
		{
			if (!flushing && c_XUE)
			{
				if (state == RemoteFileSystemState.Reading || state == RemoteFileSystemState.Sending)
				{
					if (loggedIn)
					{
						flushing = true;
                        int savedTimeout = c_KTB;
                        try
                        {
						    Trace(TraceEventType.Verbose, c_TF.General, "An error occurrred. Trying to flush the remaning data...");
						    // ReadResponse requires Reading, so a failure during Sending is moved
						    // to Reading first.
						    SetState(RemoteFileSystemState.Reading, asyncOperation);
                            c_KTB = c_AUE;
						    FtpResponse response = ReadResponse(0, asyncOperation);
						    // A 1xx or 3xx reply is not final, so one more reply is read.
						    if (response.Group == 1 || response.Group == 3)
						    {
							    response = ReadResponse(0, asyncOperation);
						    }
						    SetState(RemoteFileSystemState.Ready, asyncOperation);
						    Trace(TraceEventType.Transfer, c_TF.General, "Flush successfully. State changed to Ready.");
                        }
						catch (Exception exception)
						{
							// Whatever the drain does, the object is forced back to Ready unless
							// the connection was lost or closed in the meantime.
							if (state != RemoteFileSystemState.Unconnected && state != RemoteFileSystemState.Closed)
								SetState(RemoteFileSystemState.Ready, asyncOperation);
							Trace(TraceEventType.Verbose, c_TF.General, "Flush failed with error: {0}. But we still keep going. The State is reset to Ready.", exception.ToString());
						}
                        finally
                        {
                            c_KTB = savedTimeout;
                            flushing = false;
                        }
					}
				}
			}
		}


		internal FtpResponse ReadResponse(int expectedGroup, AsyncOperation asyncOperation)
		{
			return ReadResponse(expectedGroup, false, asyncOperation);
		}

		/// <summary>
		/// Ascii is sent as TYPE A and Binary as TYPE I; other values throw before anything is
		/// sent. A non-2xx reply throws from ReadResponse, leaving currentTransferType unchanged.
		/// </summary>
		void SetTransferType(FileTransferType transferType, AsyncOperation asyncOperation)
		{
			char typeCode;
			switch (transferType)
			{
				case FileTransferType.Ascii:
					typeCode = 'A';
					break;
				case FileTransferType.Binary:
					typeCode = 'I';
					break;
				default:
					throw new ArgumentOutOfRangeException("transferType", transferType, "Argument is out of range of valid values.");
			}
			SendCommand("TYPE " + typeCode, asyncOperation);
			ReadResponse(2, asyncOperation);
			currentTransferType = (int) transferType;
		}

		void SetTransferMode(FtpTransferMode transferMode, AsyncOperation asyncOperation)
		{
			switch (transferMode)
			{
				case FtpTransferMode.ZlibCompressed:
					// Zlib is kept only when bit 256 is set in both c_FSE.c_GSE and c_FSE.c_HSE;
					// otherwise the request falls back to Stream, and nothing is sent if Stream is
					// already current.
					if (((long)c_FSE.c_GSE & (long)c_FSE.c_HSE & 256L) == 0L)
						transferMode = FtpTransferMode.Stream;
					break;
				case FtpTransferMode.Block:
					if (serverType != FtpServerType.MsFtp7)
						transferMode = FtpTransferMode.Stream;
					break;
			}
			if (currentTransferMode == transferMode)
				return;
			char modeCode;
			switch (transferMode)
			{
				case FtpTransferMode.Stream:
					modeCode = 'S';
					break;
				case FtpTransferMode.ZlibCompressed:
					modeCode = 'Z';
					break;
				case FtpTransferMode.Block:
					modeCode = 'B';
					break;
				default:
					throw new ArgumentOutOfRangeException("transferMode", transferMode, "Argument is out of range of valid values.");
			}
			SendCommand("MODE " + modeCode, asyncOperation);
			// Any reply group is accepted without throwing. Only a 2xx updates the cached mode, so
			// after a refusal the next call sends MODE again.
			FtpResponse response = ReadResponse(0, asyncOperation);
			if (response.Group == 2)
			{
				currentTransferMode = transferMode;
			}
		}

		/// <summary>
		/// A 2xx reply returns quietly. Any other reply throws, and a 5xx also turns PRET off for
		/// the rest of the session, so later transfers skip it.
		/// </summary>
		void SendPret(string command, AsyncOperation asyncOperation)
		{
			if (pretSupported)
			{
				SendCommand("PRET " + command, asyncOperation);
				FtpResponse response = ReadResponse(0, asyncOperation);
				if (response.Group == 2)
					return;
				if (response.Group == 5)
                    pretSupported = false;
				throw new FtpException(response);
			}
		}

		void SendPort(EndPoint endPoint, AsyncOperation asyncOperation)
		{
			IPEndPoint ipEndPoint = endPoint as IPEndPoint;
			if (ipEndPoint == null)
				throw new FtpException("Cannot transfer data with the FTP control channel running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
			// When c_GVE is set to something other than IPAddress.None, its address replaces the
			// local one and the port is kept.
			if (c_GVE != IPAddress.None)
				ipEndPoint = new IPEndPoint(c_GVE, ipEndPoint.Port);
			string portCommand = c_LQ.c_JVE(ipEndPoint);
			SendCommand(portCommand, asyncOperation);
			ReadResponse(2, asyncOperation);
		}

		static bool IsPrivateAddress(IPAddress address)
		{
			if (address.AddressFamily != AddressFamily.InterNetwork)
				return false;
			byte[] bytes = address.GetAddressBytes();
			if (bytes.Length != 4)
				return false;
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes, 0, bytes.Length);
			uint value = BitConverter.ToUInt32(bytes, 0);
			if ((value & 0xFF000000) == 0x0A000000) // 10.0.0.0
				return true;
			if ((value & 0xFFF00000) == 0xAC100000) // 172.16.0.0
				return true;
			if ((value & 0xFFFF0000) == 0xC0A80000) // 192.168.0.0
				return true;
			if ((value & 0xFFFF0000) == 0xC0A80000) // 192.168.0.0
				return true;
			if ((value & 0xFF000000) == 0x7F000000) // 127.0.0.0
				return true;
			return false;
		}

		static bool IsLoopbackAddress(IPAddress address)
		{
			if (address.AddressFamily != AddressFamily.InterNetwork)
				return false;
			byte[] bytes = address.GetAddressBytes();
			if (bytes.Length != 4)
				return false;
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes, 0, bytes.Length);
			uint value = BitConverter.ToUInt32(bytes, 0);
			if ((value & 0xFF000000) == 0x7F000000) // 127.0.0.0
				return true;
			return false;
		}

		/// <summary>
		/// PASV is used unless the endpoint from controlChannel.c_DEB is non-IPv4, in which case
		/// EPSV is sent.
		/// </summary>
		IPEndPoint EnterPassiveMode(AsyncOperation asyncOperation)
		{
			string command = "PASV";
			IPEndPoint controlEndPoint = controlChannel.c_DEB as IPEndPoint;
			if (controlEndPoint != null)
			{
				IPAddress address = controlEndPoint.Address;
				if (address.AddressFamily != AddressFamily.InterNetwork)
					command = "EPSV";
			}
			SendCommand(command, asyncOperation);
			FtpResponse response = ReadResponse(2, asyncOperation);
			// For this server type, when c_QUE(500000) returns true, the state is set to Reading
			// directly, without SetState or a StateChanged event, so ReadResponse accepts a second
			// 2xx reply.
			if (serverType == FtpServerType.EdiPubnet && controlChannel.c_QUE(500000))
			{
				state = RemoteFileSystemState.Reading;
				ReadResponse(2, asyncOperation);
			}
			IPEndPoint dataEndPoint = c_LQ.c_PVE(controlEndPoint, command, response.RawResponse);
			// The parsed endpoint is returned unchanged when the control endpoint is unknown or
			// not IPv4, or when a proxy is configured.
			if (controlEndPoint == null || controlEndPoint.AddressFamily != AddressFamily.InterNetwork || proxy.ProxyType != FtpProxyType.NoProxy)
				return dataEndPoint;
			if (usePeerAddressForPassive || (!IsPrivateAddress(controlEndPoint.Address) && IsPrivateAddress(dataEndPoint.Address)))
				return new IPEndPoint(controlEndPoint.Address, dataEndPoint.Port);
			return dataEndPoint;
		}
	}
}
