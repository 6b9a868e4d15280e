using System;
using ComponentPro.Net.Mail.Headers;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using System.Text.RegularExpressions ;
using System.Text ;

using ComponentPro.Diagnostics;
using ComponentPro.Licensing.Mail;
using ComponentPro.Security ;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Client used to establish connections with an SMTP mail server and send e-mail messages.
	/// This class supports ESMTP extensions such as STARTTLS, AUTH (CRAM-MD5, DIGEST-MD5, PLAIN, LOGIN, XOAUTH2),
	/// PIPELINING, CHUNKING, BINARYMIME, 8BITMIME, SIZE, DSN and ETRN.
	/// </summary>
	public class Smtp : Component, IAsyncOperationOwner
	{
		/// <summary>
		/// The default port of the SMTP service.
		/// </summary>
		public const int DefaultPort = 25 ; 
		/// <summary>
		/// The default port of the SMTP service with security mode is SecurityMode.Implicit.
		/// </summary>
		public const int DefaultImplicitSslPort = 465 ; 
		/// <summary>
		/// An alternative port of the SMTP service with security mode is SecurityMode.Explicit.
		/// </summary>
		public const int AlternativeExplicitSslPort = 587 ; 
		internal const string FullName = "Smtp";

		// Caches
		private readonly byte[] _giant = new byte[96 * 1024] ;
		private readonly byte[] _dotMessage= new byte[] {0x0D, 0x0A, 0x2E, 0x0D, 0x0A} ;

		// Lock
		private object in_lock = new object();

		// Server info
		private Encoding _encoding = Encoding.UTF8 ;
		private int _timeout = 60000;
		private int _abortTimeout = 3000;
		private SmtpExtensions _enabledExtensions = SmtpExtensions.All;
		private DeliveryStatusNotificationType _dsn = DeliveryStatusNotificationType.Failure;

		// Client state
		private SmtpConfig _config;
		private IStreamSocketFactory _proxy;
		private string _fromDomain;
		private DeliveryStatusNotificationReturnMessageMethod _dsnReturnMethod;
		private SmtpChannel _channel;
		private MailClientState _state;
		private MailClientTransferState _transferState;
		private AsyncOperation _asyncOp;
		private bool _busy;
		private bool _aborting;
		private int _lastActivity;
		private bool _connected;
		private bool _authenticated;
		private string _ehloExtensions;
		private SmtpAuthenticationMethod[] _serverAuthMethods;
		private SmtpAuthenticationMethod[] _supportedAuthMethods;
		private SmtpExtensions _serverExtensions;
		private string _serverDomain;
		private int _maxMailSize;
		private bool _secured;
		private static int _instanceCounter;
		private int _instanceId;
		private string _userName;
		private string _serverName;
		private int _serverPort;

		/// <summary>
		/// Initializes a new instance of the Smtp class.
		/// </summary>
		public Smtp()
		{
			Initialize();
		} // Smtp

		private void Initialize()
		{
			UltimateLicenseManager.Validate();
			InternalUtils.InitLicenses();
			// The local host name, lower-cased, is announced in EHLO/HELO. "localhost" is used
			// when none is available.
			_fromDomain = Dns.GetHostName();
			if (string.IsNullOrEmpty(_fromDomain))
			{
				_fromDomain = "localhost";
			}
			else
			{
				_fromDomain = _fromDomain.ToLower(CultureInfo.InvariantCulture);
			} // if-else
			Config = new SmtpConfig();
			// Gives each instance a distinct id for trace output and ToString.
			_instanceId = Interlocked.Increment(ref _instanceCounter);
			ResetState();
		} // Initialize

		#region Internal helpers
		private void RaiseStateChanged(MailClientState oldState, MailClientState newState)
		{
			Trace(TraceEventType.Verbose, TraceCategory.Info, "State changed from '{0}' to '{1}'.", oldState, newState);
			OnStateChanged(this, new MailClientStateChangedEventArgs(_asyncOp, oldState, newState));
		} // RaiseStateChanged

		private bool RaiseRejectedRecipient(string address, SmtpResponse response)
		{
			SmtpRejectedRecipientEventArgs e = new SmtpRejectedRecipientEventArgs(_asyncOp, address, response, false);
			OnRejectedRecipient(this, e);
			// True means the handler chose to ignore the rejection.
			return e.Ignore;
		} // RaiseRejectedRecipient

		private void ReportCommand(string command)
		{
			Trace(TraceEventType.Information, TraceCategory.Command, command);
			OnCommandResponse(this, new CommandResponseEventArgs(command, null, _asyncOp));
		} // ReportCommand

		internal void ReportResponse(string response)
		{
			Trace(TraceEventType.Information, TraceCategory.Response, response);
			OnCommandResponse(this, new CommandResponseEventArgs(null, response, _asyncOp));
		} // ReportResponse

		internal void Trace(TraceEventType eventType, TraceCategory category, string message)
		{
			XTrace.Default.WriteLine(this, eventType, category.ToString(), message);
		} // Trace

		internal void Trace(TraceEventType eventType, TraceCategory category, string message, byte[] data, int offset, int count)
		{
			XTrace.Default.WriteLine(this, eventType, category.ToString(), message, data, offset, count);
		} // Trace

		internal void Trace(TraceEventType eventType, TraceCategory category, string format, params object[] args)
		{
			XTrace.Default.WriteLine(this, eventType, category.ToString(), format, args);
		} // Trace

		private void Lock()
		{
			lock (in_lock)
			{
				// Only one operation may run at a time per instance. A second call fails at once
				// instead of waiting.
				if (_busy)
				{
					Trace(TraceEventType.Error, TraceCategory.Info, "Another operation is pending.");
					throw new SmtpException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
				} // if
				if (_state == MailClientState.Disposed)
				{
					throw new ObjectDisposedException(FullName, "Object was disposed.");
				} // if
				_busy = true;
			} // lock
		} // Lock

		private void Unlock()
		{
			lock (in_lock)
			{
				// Unlocking after a disconnect is tolerated, because ResetState has already
				// cleared _busy.
				if (!_busy && _state != MailClientState.Disconnected)
				{
					Trace(TraceEventType.Error, TraceCategory.Info, "Pop3 object is not locked.");
					throw new InvalidOperationException("Pop3 object is not locked.");
				} // if
				_busy = false;
				_aborting = false;
			} // lock
		} // Unlock

		private void SetTransferState(MailClientTransferState newState)
		{
			// No event is raised when the state is unchanged, so repeated None settings in finally
			// blocks stay silent.
			if (_transferState == newState)
			{
				return;
			} // if
			lock (in_lock)
			{
				_transferState = newState;
			} // lock
			OnProgress(this, new SmtpProgressEventArgs(_asyncOp, _transferState, 0L, null, 0, 0, 0L));
		} // SetTransferState

		private void SetState(MailClientState newState)
		{
			if (_state == newState)
			{
				return;
			} // if
			MailClientState oldState = _state;
			// From Disconnected, only Connecting or Disposed is allowed. Any other transition
			// means a command was attempted without a connection.
			if (oldState == MailClientState.Disconnected)
			{
				if (newState != MailClientState.Connecting && newState != MailClientState.Disposed)
				{
					throw new InvalidOperationException("Not connected to the server.");
				} // if
			}
			else
			{
				if (oldState == MailClientState.Disposed)
				{
					throw new ObjectDisposedException(FullName);
				} // if
				if (newState == MailClientState.Connecting)
				{
					throw new InvalidOperationException("Already connected to the server.");
				} // if
				// A command may start only after a complete reply, after a 3xx continuation, or
				// during pipelining.
				if (newState == MailClientState.Sending
					&& oldState != MailClientState.Ready
					&& oldState != MailClientState.Processing
					&& oldState != MailClientState.Pipelining)
				{
					throw new InvalidOperationException("Cannot send another command to the server because the previous one has not completed.");
				} // if
			} // if-else
			_state = newState;
			RaiseStateChanged(oldState, newState);
		} // SetState

		private void CheckConnected()
		{
			if (!_connected)
			{
				throw new InvalidOperationException("Not connected to the server.");
			} // if
		} // CheckConnected

		private void CloseConnection()
		{
			SmtpChannel channel = _channel;
			if (channel != null)
			{
				channel.Close();
			} // if
			_connected = false;
			SetTransferState(MailClientTransferState.None);
			// After disposal the Disposed state is kept, so the state machine is not driven back
			// to Disconnected.
			if (_state != MailClientState.Disposed)
			{
				SetState(MailClientState.Disconnected);
				ResetState();
			} // if
		} // CloseConnection

		private void ResetState()
		{
			lock (in_lock)
			{
				_channel = null;
				_asyncOp = null;
				_busy = false;
				_aborting = false;
				_lastActivity = 0;
				_connected = false;
				_authenticated = false;
				_ehloExtensions = null;
				// The supported list shares the empty array, because there is nothing to copy.
				_serverAuthMethods = new SmtpAuthenticationMethod[0];
				_supportedAuthMethods = _serverAuthMethods;
				_serverExtensions = 0;
				_serverDomain = null;
				_maxMailSize = 0;
				_serverName = null;
				_serverPort = 0;
				_userName = null;
				_secured = false;
			} // lock
		} // ResetState

		private void ResetTimeout()
		{
			// ResetTimeout is ignored while aborting. Otherwise ongoing I/O would keep pushing
			// back the abort timeout and the abort would never expire.
			if (!_aborting)
			{
				_lastActivity = Environment.TickCount;
			} // if
		} // ResetTimeout

		internal void CheckTimeout()
		{
			lock (in_lock)
			{
				// The subtraction relies on int wrap-around, so elapsed stays correct when
				// Environment.TickCount rolls over from positive to negative.
				int elapsed = Environment.TickCount - _lastActivity;
				if (_timeout > 0 && elapsed > _timeout)
				{
					throw new SmtpException("Timeout exceeded.", MailClientExceptionStatus.Timeout);
				} // if
				// During an abort, the shorter abort timeout applies. Cancel resets _lastActivity,
				// so this limit counts from the moment the abort was requested.
				if (_aborting && _abortTimeout > 0 && elapsed > _abortTimeout)
				{
					throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
				} // if
			} // lock
		} // CheckTimeout

		internal void WaitForCompletion(IAsyncResult result)
		{
			// Polls every 50 ms so the timeout and abort checks can interrupt an asynchronous wait
			// that would otherwise block indefinitely.
			while (!result.AsyncWaitHandle.WaitOne(50, true))
			{
				CheckTimeout();
			} // while
		} // WaitForCompletion

		private void HandleException(Exception exc)
		{
			Trace(TraceEventType.Error, TraceCategory.Info, exc.ToString());
			// If a failure happened because the object was disposed during the call, it is wrapped
			// so the caller sees why. Other exceptions are left for the caller to rethrow.
			if (_state == MailClientState.Disposed && !(exc is ObjectDisposedException))
			{
				throw new SmtpException("The object was disposed while an operation was in progress.", exc, MailClientExceptionStatus.OperationFailure);
			} // if
		} // HandleException

		private SmtpResponse ExecuteCommand(string command)
		{
			Lock();
			try
			{
				CheckConnected();
				WriteCommand(command);
				return ReadResponseCore(2);
			}
			catch (Exception exc)
			{
				HandleException(exc);
				throw;
			}
			finally
			{
				Unlock();
			} // try-catch-finally
		} // ExecuteCommand

		private void WriteCommand(string command)
		{
			WriteCommand(command, null);
		} // WriteCommand

		private void WriteCommand(string command, string displayText)
		{
			try
			{
				if (_state != MailClientState.Pipelining)
				{
					SetState(MailClientState.Sending);
				} // if
				ResetTimeout();
				byte[] data = Encoding.GetBytes(command + "\r\n");
				_channel.Send(data, 0, data.Length);
				if (displayText != null)
				{
					ReportCommand(displayText);
				}
				else
				{
					ReportCommand(command);
				} // if-else
				if (_state != MailClientState.Pipelining)
				{
					SetState(MailClientState.Reading);
				} // if
			}
			catch (SmtpException exc)
			{
				if (exc.Status == MailClientExceptionStatus.ConnectionClosed)
				{
					CloseConnection();
				} // if
				throw;
			}
			catch (SocketException exc)
			{
				CloseConnection();
				throw new SmtpException(exc.Message, exc, MailClientExceptionStatus.SendFailure);
			} // try-catch
		} // WriteCommand

		private SmtpResponse ReadResponseCore(int expectedGroup)
		{
			return ReadResponseCore(expectedGroup, true);
		} // ReadResponseCore

		private SmtpResponse ReadResponseCore(int expectedGroup, bool wait)
		{
			switch (_state)
			{
				case MailClientState.Disposed:
					throw new ObjectDisposedException(FullName);
				case MailClientState.Reading:
				case MailClientState.Pipelining:
					break;
				default:
					throw new InvalidOperationException("No response from the server is expected.");
			} // switch

			SmtpResponse response;
			try
			{
				ResetTimeout();
				while (true)
				{
					response = _channel.ReadResponse();
					if (response != null)
					{
						break;
					} // if
					if (!wait)
					{
						return null;
					} // if
					CheckTimeout();
					Thread.Sleep(1);
				} // while
			}
			catch (SmtpException exc)
			{
				if (exc.Status == MailClientExceptionStatus.ConnectionClosed)
				{
					CloseConnection();
				} // if
				throw;
			}
			catch (SocketException exc)
			{
				CloseConnection();
				throw new SmtpException(exc.Message, exc, MailClientExceptionStatus.SocketError);
			} // try-catch

			// Intermediate 1xx replies leave the state unchanged. A 3xx reply means the server
			// expects more input (DATA, AUTH continuations), so the state becomes Processing. Any
			// other final reply returns to Ready. While pipelining, the caller manages the state
			// itself.
			if (_state != MailClientState.Pipelining && response.Group != 1)
			{
				if (response.Group == 3)
				{
					SetState(MailClientState.Processing);
				}
				else
				{
					SetState(MailClientState.Ready);
				} // if-else
			} // if
			if ((_serverExtensions & _enabledExtensions & SmtpExtensions.EnhancedStatusCodes) != 0)
			{
				response.ParseEnhancedStatusCode();
			} // if
			// The channel may reuse its response object, so the result is cloned before it is
			// handed out or stored.
			response = response.Clone();
			// An expectedGroup of 0 accepts any reply class and leaves the check to the caller.
			// Otherwise a reply of a different class is thrown as an SmtpException.
			if (response.Group == expectedGroup || expectedGroup == 0)
			{
				return response;
			} // if
			throw new SmtpException(response);
		} // ReadResponseCore

		private bool IsAborting
		{
			get
			{
				lock (in_lock)
				{
					return _aborting;
				} // lock
			}
		} // IsAborting

		private void SendReset()
		{
			SetState(MailClientState.Sending);
			WriteCommand("RSET");
			ReadResponseCore(2);
		} // SendReset

		private void SendChunk(DotStuffingReader reader, ref long sent, long total)
		{
			// Each BDAT chunk is up to the full 96 KB buffer. Its exact byte count must be
			// announced in the command before any payload bytes follow.
			int length = reader.Read(_giant, 0, _giant.Length);
			string command = "BDAT " + length;
			// The reader is checked after the read. So a message that fits in one buffer goes out
			// as a single "BDAT n LAST".
			if (reader.EndOfStream)
			{
				command += " LAST";
			} // if
			WriteCommand(command);
			int offset = 0;
			while (offset < length)
			{
				// The chunk is written in 3 KB slices only so that Progress fires at a steady
				// granularity. For example, a 7000-byte chunk is written as 3072, 3072 and 856
				// bytes.
				int count = Math.Min(3072, length - offset);
				_channel.Send(_giant, offset, count);
				sent = sent + count;
				OnProgress(this, new SmtpProgressEventArgs(_asyncOp, _transferState, sent, _giant, offset, count, total));
				offset += count;
			} // while
		} // SendChunk

		private void SendData(DotStuffingReader reader, long total)
		{
			if (_state != MailClientState.Pipelining)
			{
				SetState(MailClientState.Sending);
			} // if
			SetTransferState(MailClientTransferState.Sending);
			try
			{
				long sent = 0L;
				do
				{
					// DATA mode reads in 3 KB pieces into the shared buffer. Progress handlers
					// receive that buffer and must copy it if they keep the data.
					int count = reader.Read(_giant, 0, 3072);
					_channel.Send(_giant, 0, count);
					sent += count;
					OnProgress(this, new SmtpProgressEventArgs(_asyncOp, _transferState, sent, _giant, 0, count, total));
				} while (!reader.EndOfStream);
				// NeedsLineBreak selects either the full five-byte terminator or only its last
				// three bytes, depending on whether the data already ended with a line break.
				if (reader.NeedsTerminatingCrlf)
				{
					_channel.Send(_dotMessage, 0, 5);
					sent += 5L;
					OnProgress(this, new SmtpProgressEventArgs(_asyncOp, _transferState, sent, _dotMessage, 0, 5, total));
				}
				else
				{
					_channel.Send(_dotMessage, 2, 3);
					sent += 3L;
					OnProgress(this, new SmtpProgressEventArgs(_asyncOp, _transferState, sent, _dotMessage, 2, 3, total));
				} // if-else
			}
			finally
			{
				SetTransferState(MailClientTransferState.None);
			} // try-finally
			if (_state != MailClientState.Pipelining)
			{
				SetState(MailClientState.Reading);
			} // if
			ReadResponseCore(2);
		} // SendData

		private void SendMailFrom(string sender, string parameters)
		{
			WriteCommand("MAIL FROM:<" + sender + ">" + parameters);
			SmtpResponse response = ReadResponseCore(0);
			if (response.Group != 2)
			{
				// These reply codes mean the server ran out of storage. The transaction is reset
				// before the exception is thrown so the connection stays usable.
				if (response.Code == 452 || response.Code == 552)
				{
					SendReset();
				} // if
				throw new SmtpException(response);
			} // if
		} // SendMailFrom

		private void SendRecipientsAndData(bool chunking, string[] recipients, DotStuffingReader reader, string rcptParams, long total)
		{
			ArrayList rejected = new ArrayList();
			int accepted = 0;
			for (int i = 0; i < recipients.Length; i++)
			{
				if (IsAborting)
				{
					// Before each RCPT, a pending abort clears the partial transaction with RSET
					// and then stops.
					SendReset();
					throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
				} // if
				WriteCommand("RCPT TO:<" + recipients[i] + ">" + rcptParams);
				SmtpResponse response = ReadResponseCore(0);
				if (response.Group != 2)
				{
					// A handler may set Ignore to drop this rejection. An ignored recipient is
					// neither added to the error list nor counted as accepted.
					if (!RaiseRejectedRecipient(recipients[i], response))
					{
						rejected.Add(new SmtpRejectedRecipient(recipients[i], response.Clone()));
					} // if
				}
				else
				{
					accepted++;
				} // if-else
			} // for
			// If any recipient was rejected and the RejectedRecipient handler did not ignore it,
			// the whole transaction is aborted. No message is sent to the accepted recipients
			// either.
			if (rejected.Count > 0)
			{
				SendReset();
				throw new SmtpException("One or more recipients rejected. Call SmtpException.GetRejectedRecipients() to get a collection of rejected email addresses.", MailClientExceptionStatus.OperationFailure, (SmtpRejectedRecipient[])rejected.ToArray(typeof(SmtpRejectedRecipient)));
			} // if
			// If every recipient was rejected but ignored, nothing is delivered, and the method
			// returns without error after RSET.
			if (accepted == 0)
			{
				SendReset();
				return;
			} // if
			if (IsAborting)
			{
				SendReset();
				throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
			} // if
			if (!chunking)
			{
				// DATA must get a 3xx reply before any content is written.
				WriteCommand("DATA");
				ReadResponseCore(3);
				SendData(reader, total);
				return;
			} // if
			long sent = 0L;
			SetTransferState(MailClientTransferState.Sending);
			try
			{
				do
				{
					SendChunk(reader, ref sent, total);
					SmtpResponse response = ReadResponseCore(0);
					if (response.Group != 2)
					{
						SendReset();
						throw new SmtpException(response);
					} // if
					if (IsAborting)
					{
						SendReset();
						throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
					} // if
				} while (!reader.EndOfStream);
			}
			finally
			{
				SetTransferState(MailClientTransferState.None);
			} // try-finally
		} // SendRecipientsAndData

		private void SendRecipientsAndDataPipelined(bool chunking, string[] recipients, DotStuffingReader reader, string rcptParams, long total)
		{
			SetState(MailClientState.Pipelining);
			ArrayList rejected = new ArrayList();
			int accepted = 0;
			int responses = 0;
			int written = 0;
			for (int i = 0; i < recipients.Length; i++)
			{
				if (IsAborting)
				{
					break;
				} // if
				WriteCommand("RCPT TO:<" + recipients[i] + ">" + rcptParams);
				written++;
				// Non-blocking read, so replies that are already available are consumed while the
				// remaining RCPT commands are still being written. Null means no reply is
				// available yet.
				SmtpResponse response = ReadResponseCore(0, false);
				if (response != null)
				{
					responses++;
					if (response.Group != 2)
					{
						// In pipelined mode, responses arrive in the order the commands were sent,
						// so the Nth response belongs to recipients[N-1], not to recipients[i].
						// Some RCPT commands may still be waiting for their reply.
						if (!RaiseRejectedRecipient(recipients[responses - 1], response))
						{
							rejected.Add(new SmtpRejectedRecipient(recipients[responses - 1], response.Clone()));
						} // if
					}
					else
					{
						accepted++;
					} // if-else
				} // if
			} // for
			// Drains the replies still owed for recipients written above. This loop also runs
			// after an abort broke the write loop early, so only replies to commands actually
			// written are waited for here.
			while (responses < written)
			{
				SmtpResponse response = ReadResponseCore(0);
				responses++;
				if (response.Group != 2)
				{
					if (!RaiseRejectedRecipient(recipients[responses - 1], response))
					{
						rejected.Add(new SmtpRejectedRecipient(recipients[responses - 1], response.Clone()));
					} // if
				}
				else
				{
					accepted++;
				} // if-else
			} // while
			if (IsAborting)
			{
				SendReset();
				throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
			} // if
			if (rejected.Count > 0)
			{
				SendReset();
				throw new SmtpException("One or more recipients rejected. Call SmtpException.GetRejectedRecipients() to get a collection of rejected email addresses.", MailClientExceptionStatus.OperationFailure, (SmtpRejectedRecipient[])rejected.ToArray(typeof(SmtpRejectedRecipient)));
			} // if
			if (accepted == 0)
			{
				SendReset();
				return;
			} // if
			if (chunking)
			{
				SetTransferState(MailClientTransferState.Sending);
				try
				{
					int pending = 0;
					long sent = 0L;
					SmtpException error = null;
					while (true)
					{
						if (!reader.EndOfStream && error == null)
						{
							SendChunk(reader, ref sent, total);
							pending++;
						} // if
						// This read blocks only once the reader is exhausted. Until then the loop
						// keeps writing further BDAT chunks without waiting for their replies.
						SmtpResponse response = ReadResponseCore(0, reader.EndOfStream);
						if (response != null)
						{
							pending--;
							if (response.Group != 2)
							{
								// After the first failed chunk, the replies to all chunks still in
								// flight are read, so the connection is back in step before RSET
								// is sent.
								for (; pending > 0; pending--)
								{
									ReadResponseCore(0);
								} // for
								if (error == null)
								{
									error = new SmtpException(response);
								} // if
							} // if
						} // if
						// The loop ends only when nothing is pending and there is either no more
						// data or an error. Without this check the loop could exit while BDAT
						// replies are still unread.
						if (reader.EndOfStream || error != null)
						{
							if (pending == 0)
							{
								break;
							} // if
							if (response == null)
							{
								// Nothing is left to send and no reply is available yet, so this
								// short sleep keeps the loop from spinning.
								Thread.Sleep(10);
							} // if
						} // if
						if (IsAborting)
						{
							error = new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
						} // if
					} // while
					if (error != null)
					{
						SendReset();
						throw error;
					} // if
				}
				finally
				{
					SetTransferState(MailClientTransferState.None);
				} // try-finally
				// Pipelining state suppresses the automatic Ready transition in ReadResponseCore,
				// so it is restored explicitly here and at the end of this method.
				SetState(MailClientState.Ready);
				return;
			} // if
			WriteCommand("DATA");
			ReadResponseCore(3);
			if (IsAborting)
			{
				SendReset();
				throw new SmtpException("The operation was aborted.", MailClientExceptionStatus.OperationCancelled);
			} // if
			SendData(reader, total);
			SetState(MailClientState.Ready);
		} // SendRecipientsAndDataPipelined

		private void CheckConnectArgs(ref string serverName, ref int serverPort, SecurityMode security)
		{
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName");
			} // if
			// The name is trimmed before the emptiness and validity checks, and the trimmed value
			// is returned through the ref parameter.
			serverName = serverName.Trim();
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			} // if
			// Port 0 selects the default for the security mode: 465 for implicit, 587 for
			// explicit, 25 otherwise.
			if (serverPort == 0)
			{
				switch (security)
				{
					case SecurityMode.Implicit:
						serverPort = DefaultImplicitSslPort;
						break;
					case SecurityMode.Explicit:
						serverPort = AlternativeExplicitSslPort;
						break;
					default:
						serverPort = DefaultPort;
						break;
				} // switch
			} // if
			if (!NetworkHelpers.IsValidHostName(serverName))
			{
				throw new ArgumentException("Hostname is invalid.", "serverName");
			} // if
			if (serverPort < 1 || serverPort > 65535)
			{
				throw InternalUtils.GetArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
			} // if
		} // CheckConnectArgs

		internal string ConnectWithSsl(string serverName, int serverPort, SslConfig sslConfig, SecurityMode security)
		{
			CheckConnectArgs(ref serverName, ref serverPort, security);
			return ConnectCore(serverName, serverPort, sslConfig, security);
		} // ConnectWithSsl

		private string ConnectCore(string serverName, int serverPort, SslConfig sslConfig, SecurityMode security)
		{
			Lock();
			try
			{
				try
				{
					SetState(MailClientState.Connecting);
					ResetTimeout();
					Trace(TraceEventType.Information, TraceCategory.Info, "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].",
						serverName, serverPort, "UltimateMail", GetType().Assembly.GetName().Version, _proxy != null ? _proxy.ToString() : "NONE");
					_channel = new SmtpChannel(this, _proxy, serverName, serverPort);
					_serverName = serverName;
					_serverPort = serverPort;
					// With implicit security, TLS starts before anything is read, so the greeting
					// itself arrives encrypted.
					if (security == SecurityMode.Implicit)
					{
						sslConfig = PrepareSslConfig(sslConfig, _asyncOp);
						_channel.StartTls(sslConfig);
						_secured = true;
					} // if
					// The greeting is read without a command having been sent, so the state is set
					// to Reading by hand.
					SetState(MailClientState.Reading);
					SmtpResponse response = ReadResponseCore(2);
					string greeting = response.RawResponse;
					SendHello();
					// _connected is set only after greeting and EHLO succeed. STARTTLS is then
					// allowed to run inside this same locked call.
					_connected = true;
					if (security == SecurityMode.Explicit)
					{
						StartTls(sslConfig);
					} // if
					// Unlock is called here because every failure path goes through
					// CloseConnection, and CloseConnection resets the busy flag via ResetState.
					Unlock();
					return greeting;
				}
				catch (SocketException exc)
				{
					CloseConnection();
					throw new SmtpException(exc.Message, exc, MailClientExceptionStatus.SocketError);
				}
				catch (ProxySocketException exc)
				{
					CloseConnection();
					MailClientExceptionStatus status;
					switch (exc.Status)
					{
						case ProxySocketExceptionStatus.ConnectionFailed:
							status = MailClientExceptionStatus.ConnectionFailed;
							break;
						case ProxySocketExceptionStatus.UnknownHost:
							status = MailClientExceptionStatus.UnknownHost;
							break;
						case ProxySocketExceptionStatus.UnknownProxyHost:
							status = MailClientExceptionStatus.UnknownProxyHost;
							break;
						case ProxySocketExceptionStatus.ConnectionClosed:
							status = MailClientExceptionStatus.ConnectionClosed;
							break;
						default:
							status = MailClientExceptionStatus.SocketError;
							break;
					} // switch
					throw new SmtpException(exc.Message, exc, status);
				}
				catch
				{
					CloseConnection();
					throw;
				} // try-catch
			}
			catch (Exception exc)
			{
				HandleException(exc);
				throw;
			} // try-catch
		} // ConnectCore

		private string DisconnectCore()
		{
			Lock();
			try
			{
				// Disconnecting while already disconnected returns an empty string instead of
				// failing.
				if (_state == MailClientState.Disconnected)
				{
					Unlock();
					return "";
				} // if
				try
				{
					try
					{
						WriteCommand("QUIT");
						// The QUIT reply is read only if the write left the client reading. Write
						// errors are swallowed, because the connection is closed in any case.
						if (_state == MailClientState.Reading)
						{
							SmtpResponse response = ReadResponseCore(2);
							return response.Description;
						} // if
					}
					catch (InvalidOperationException)
					{
					}
					catch (SmtpException)
					{
					} // try-catch
				}
				finally
				{
					// The connection is always closed, whether or not QUIT succeeded.
					CloseConnection();
				} // try-finally
				return "";
			}
			catch (Exception exc)
			{
				HandleException(exc);
				throw;
			} // try-catch
		} // DisconnectCore

		private string GetExtensionParameter(string name)
		{
			// Matches a keyword at the start of any reply line, optionally followed by a space and
			// parameters. The result is null if absent and the parameters, or an empty string, if
			// present.
			string pattern = string.Format(CultureInfo.InvariantCulture, "^{0}(?:\\x20(.*))?$", name);
			Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			Match match = regex.Match(_ehloExtensions);
			if (!match.Success)
			{
				return null;
			} // if
			return match.Result("$1");
		} // GetExtensionParameter

		private void SendHello()
		{
			// EHLO is tried first. A 5xx reply means the server does not support it, and it falls
			// back to HELO with no extensions; any other failure class is fatal.
			WriteCommand("EHLO " + _fromDomain);
			SmtpResponse response = ReadResponseCore(0);
			int group = response.Group;
			if (group == 2)
			{
				string text = SmtpResponseText.GetText(response);
				_ehloExtensions = "";
				if (text != null)
				{
					// The first line of the EHLO reply is the server domain, and the remaining
					// lines are keywords. A single-line reply leaves the keyword list empty.
					int index = text.IndexOf('\n');
					if (index > 0)
					{
						_serverDomain = text.Substring(0, index);
						_ehloExtensions = text.Substring(index + 1);
					} // if
				} // if
			}
			else if (group == 5)
			{
				WriteCommand("HELO " + _fromDomain);
				response = ReadResponseCore(2);
				if (response.Description.IndexOf('\n') < 0)
				{
					_serverDomain = response.Description;
				}
				else
				{
					_serverDomain = null;
				} // if-else
				_ehloExtensions = "";
			}
			else
			{
				throw new SmtpException(response);
			} // if-else

			SmtpExtensions extensions = 0;
			if (GetExtensionParameter("PIPELINING") != null)
			{
				extensions |= SmtpExtensions.Pipelining;
			} // if
			if (GetExtensionParameter("8BITMIME") != null)
			{
				extensions |= SmtpExtensions.EightBitMime;
			} // if
			if (GetExtensionParameter("BINARYMIME") != null)
			{
				extensions |= SmtpExtensions.BinaryMime;
			} // if
			if (GetExtensionParameter("CHUNKING") != null)
			{
				extensions |= SmtpExtensions.Chunking;
			} // if
			if (GetExtensionParameter("ETRN") != null)
			{
				extensions |= SmtpExtensions.EnhancedTurn;
			} // if
			if (GetExtensionParameter("ENHANCEDSTATUSCODES") != null)
			{
				extensions |= SmtpExtensions.EnhancedStatusCodes;
			} // if
			if (GetExtensionParameter("DSN") != null)
			{
				extensions |= SmtpExtensions.DeliveryStatusNotifications;
			} // if
			if (GetExtensionParameter("STARTTLS") != null)
			{
				extensions |= SmtpExtensions.ExplicitSecurity;
			} // if
			_serverExtensions = extensions;

			// AUTH mechanisms are matched as space-delimited tokens. Padding the parameter with
			// spaces on both sides lets the first and last names match too; for example "PLAIN
			// LOGIN" becomes " PLAIN LOGIN " and " LOGIN " is found.
			string auth = GetExtensionParameter("AUTH");
			if (auth != null)
			{
				auth = " " + auth.ToUpper(CultureInfo.InvariantCulture) + " ";
				ArrayList methods = new ArrayList();
				if (auth.IndexOf(" CRAM-MD5 ") >= 0)
				{
					methods.Add(SmtpAuthenticationMethod.SaslCramMd5);
				} // if
				if (auth.IndexOf(" DIGEST-MD5 ") >= 0)
				{
					methods.Add(SmtpAuthenticationMethod.SaslDigestMd5);
				} // if
				if (auth.IndexOf(" PLAIN ") >= 0)
				{
					methods.Add(SmtpAuthenticationMethod.SaslPlain);
				} // if
				if (auth.IndexOf(" LOGIN ") >= 0)
				{
					methods.Add(SmtpAuthenticationMethod.SaslLogin);
				} // if
				if (auth.IndexOf(" XOAUTH2 ") >= 0)
				{
					methods.Add(SmtpAuthenticationMethod.OAuth20);
				} // if
				_serverAuthMethods = (SmtpAuthenticationMethod[])methods.ToArray(typeof(SmtpAuthenticationMethod));
				// A copy is kept, so callers of SupportedAuthenticationMethods cannot change the
				// list used for Auto selection.
				_supportedAuthMethods = (SmtpAuthenticationMethod[])_serverAuthMethods.Clone();
			}
			else
			{
				_serverAuthMethods = new SmtpAuthenticationMethod[0];
				_supportedAuthMethods = _serverAuthMethods;
			} // if-else

			string size = GetExtensionParameter("SIZE");
			if (size != null)
			{
				_serverExtensions |= SmtpExtensions.MessageSizeDeclaration;
				// -1 means SIZE was advertised, either with no value or with one that could not be
				// parsed. MaxMailSize reports it as 0, and SendMessageData still sends SIZE=
				// because the value is non-zero.
				_maxMailSize = -1;
				if (size.Length > 0)
				{
					try
					{
						// SIZE values are clamped to int range. "100000000000" becomes 2147483647,
						// and an unparsable value leaves -1, meaning "advertised but unknown".
						_maxMailSize = (int)Math.Min(2147483647L, Convert.ToInt64(size, CultureInfo.InvariantCulture));
					}
					catch (FormatException)
					{
					}
					catch (OverflowException)
					{
					} // try-catch
				} // if
			} // if
		} // SendHello

		private void UpgradeConnectionCore(SslConfig sslConfig)
		{
			Lock();
			try
			{
				try
				{
					CheckConnected();
					StartTls(sslConfig);
				}
				catch (Exception exc)
				{
					HandleException(exc);
					throw;
				} // try-catch
			}
			finally
			{
				Unlock();
			} // try-finally
		} // UpgradeConnectionCore

		private SslConfig PrepareSslConfig(SslConfig sslConfig, AsyncOperation asyncOp)
		{
			if (sslConfig == null)
			{
				sslConfig = _config.GetSslConfig();
			}
			else
			{
				// The caller's configuration is copied, so setting the name and certificate
				// callbacks below does not change the caller's object.
				sslConfig = sslConfig.GetSslConfig();
			} // if-else
			if (string.IsNullOrEmpty(sslConfig.CommonName))
			{
				// When no CommonName is given, the certificate is checked against the host name
				// used to connect.
				sslConfig.CommonName = ServerName;
			} // if
			sslConfig.CertificateRequestHandler = new MailClientCertificateSelector(asyncOp, this, OnCertificateRequired);
			sslConfig.CertificateVerifier = new MailCertificateVerifier(asyncOp, this, OnCertificateReceived);
			return sslConfig;
		} // PrepareSslConfig

		private void StartTls(SslConfig sslConfig)
		{
			// Explicit TLS needs both the server's STARTTLS advertisement and the client's enabled
			// flag.
			if ((_serverExtensions & SmtpExtensions.ExplicitSecurity) == 0)
			{
				throw new SmtpException("The server does not support Explicit TLS/SSL.", MailClientExceptionStatus.OperationFailure);
			} // if
			if ((_enabledExtensions & SmtpExtensions.ExplicitSecurity) == 0)
			{
				throw new SmtpException("The server support Explicit TLS/SSL but the client disabled it.", MailClientExceptionStatus.OperationFailure);
			} // if
			sslConfig = PrepareSslConfig(sslConfig, _asyncOp);
			// PrepareSslConfig runs before STARTTLS, so a configuration error does not leave the
			// server already waiting for a handshake.
			WriteCommand("STARTTLS");
			ReadResponseCore(2);
			_channel.StartTls(sslConfig);
			// Extensions and AUTH methods are discarded after TLS, so EHLO is sent again over the
			// secured channel to learn them afresh.
			SendHello();
			_secured = true;
		} // StartTls

		private void SendCommandCore(string command)
		{
			Lock();
			try
			{
				try
				{
					CheckConnected();
					WriteCommand(command);
				}
				catch (Exception exc)
				{
					HandleException(exc);
					throw;
				} // try-catch
			}
			finally
			{
				Unlock();
			} // try-finally
		} // SendCommandCore

		private void SendMessageData(string sender, string[] recipients, string envelopeId, Stream data, TransferEncoding encoding)
		{
			bool chunking = (_serverExtensions & _enabledExtensions & SmtpExtensions.Chunking) != 0;
			long total = 0L;
			if (data.CanSeek)
			{
				total = data.Length;
			} // if
			if (!chunking)
			{
				// Without chunking, the transfer ends with at least the three-byte terminator that
				// SendData writes. That is counted in advance so the progress total matches.
				total += 3L;
			} // if
			// The second argument is true only for DATA mode. It lets the reader prepare the
			// message for the terminator-based transfer; BDAT sends raw byte counts instead.
			DotStuffingReader reader = new DotStuffingReader(data, !chunking);
			StringBuilder mailParams = new StringBuilder();
			StringBuilder rcptParams = new StringBuilder();
			if ((_serverExtensions & _enabledExtensions & SmtpExtensions.DeliveryStatusNotifications) != 0)
			{
				switch (_dsnReturnMethod)
				{
					case DeliveryStatusNotificationReturnMessageMethod.FullMessage:
						mailParams.Append(" RET=FULL");
						break;
					case DeliveryStatusNotificationReturnMessageMethod.HeadersOnly:
						mailParams.Append(" RET=HDRS");
						break;
				} // switch
				if (envelopeId != null && envelopeId.Length > 0)
				{
					mailParams.Append(" ENVID=");
					// ENVID is xtext. Characters outside printable ASCII, and '+' and '=', become
					// "+XX" in hex; for example "a=b" becomes "a+3Db". Characters at 128 and above
					// are dropped.
					for (int i = 0; i < envelopeId.Length; i++)
					{
						char c = envelopeId[i];
						if (c < 128)
						{
							if (c < '!' || c > '~' || c == '+' || c == '=')
							{
								mailParams.AppendFormat(CultureInfo.InvariantCulture, "+{0:X2}", (int)c);
							}
							else
							{
								mailParams.Append(c);
							} // if-else
						} // if
					} // for
				} // if
				rcptParams.Append(" NOTIFY=");
				bool never = true;
				if ((_dsn & DeliveryStatusNotificationType.Success) != 0)
				{
					never = false;
					rcptParams.Append("SUCCESS,");
				} // if
				if ((_dsn & DeliveryStatusNotificationType.Delay) != 0)
				{
					never = false;
					rcptParams.Append("DELAY,");
				} // if
				if ((_dsn & DeliveryStatusNotificationType.Failure) != 0)
				{
					never = false;
					rcptParams.Append("FAILURE,");
				} // if
				// If no notification flag is set, NEVER is sent. This keeps the NOTIFY parameter
				// from being left empty.
				if (never)
				{
					rcptParams.Append("NEVER");
				}
				else
				{
					// Removes the trailing comma left by the last appended keyword. For example,
					// "SUCCESS,FAILURE," becomes "SUCCESS,FAILURE".
					rcptParams.Length = rcptParams.Length - 1;
				} // if-else
			} // if
			if (encoding == TransferEncoding.EightBit)
			{
				mailParams.Append(" BODY=8BITMIME");
			}
			else if (encoding == TransferEncoding.Binary)
			{
				mailParams.Append(" BODY=BINARYMIME");
			} // if-else
			// SIZE is declared only for seekable streams, because only then is the length known
			// before the transfer.
			if (data.CanSeek && (_serverExtensions & _enabledExtensions & SmtpExtensions.MessageSizeDeclaration) != 0 && _maxMailSize != 0)
			{
				mailParams.AppendFormat(CultureInfo.InvariantCulture, " SIZE={0}", data.Length);
			} // if
			SendMailFrom(sender, mailParams.ToString());
			// Pipelining is used only when both the server advertised it and the client has it
			// enabled. Otherwise each command waits for its reply.
			if ((_serverExtensions & _enabledExtensions & SmtpExtensions.Pipelining) == 0)
			{
				SendRecipientsAndData(chunking, recipients, reader, rcptParams.ToString(), total);
				return;
			} // if
			SendRecipientsAndDataPipelined(chunking, recipients, reader, rcptParams.ToString(), total);
		} // SendMessageData

		/// <summary>
		/// Walks the MIME tree and returns the strongest encoding needed: SevenBit, then EightBit,
		/// then Binary. An unrecognised encoding anywhere yields Unknown, and that result sticks,
		/// because the EightBit and Binary cases never overwrite Unknown.
		/// </summary>
		private static TransferEncoding GetRequiredEncoding(MimeEntity entity, TransferEncoding current)
		{
			if (entity.IsMultipart)
			{
				for (int i = 0; i < entity.Parts.Count; i++)
				{
					current = GetRequiredEncoding(entity.Parts[i], current);
				} // for
			} // if
			if (entity.EmbeddedMessage != null)
			{
				current = GetRequiredEncoding(entity.EmbeddedMessage, current);
			} // if
			switch (entity.TransferEncoding)
			{
				case TransferEncoding.EightBit:
					// EightBit must not downgrade an earlier Binary result, and must not hide an
					// earlier Unknown.
					if (current != TransferEncoding.Unknown && current != TransferEncoding.Binary)
					{
						current = TransferEncoding.EightBit;
					} // if
					break;
				case TransferEncoding.Binary:
					if (current != TransferEncoding.Unknown)
					{
						current = TransferEncoding.Binary;
					} // if
					break;
				case TransferEncoding.QuotedPrintable:
				case TransferEncoding.Base64:
				case TransferEncoding.SevenBit:
					break;
				default:
					current = TransferEncoding.Unknown;
					break;
			} // switch
			return current;
		} // GetRequiredEncoding

		private static void ChangeEncoding(MimeEntity entity, TransferEncoding from, TransferEncoding to)
		{
			if (entity.IsMultipart)
			{
				for (int i = 0; i < entity.Parts.Count; i++)
				{
					ChangeEncoding(entity.Parts[i], from, to);
				} // for
			} // if
			if (entity.EmbeddedMessage != null)
			{
				ChangeEncoding(entity.EmbeddedMessage, from, to);
			} // if
			if (entity.TransferEncoding != from)
			{
				return;
			} // if
			// Locked entities cannot be re-encoded. Sending would then require an encoding the
			// server does not accept, so the send fails.
			if (entity.IsLocked)
			{
				throw new SmtpException("Cannot change the message part since its content-transfer-encoding is not accepted by the server.", MailClientExceptionStatus.OperationFailure);
			} // if
			// Multipart and message entities cannot themselves be base64-encoded, so they are
			// marked 7bit instead. Their children are converted on their own.
			if (entity.ContentType.MediaType.StartsWith("multipart/"))
			{
				to = TransferEncoding.SevenBit;
			} // if
			if (entity.ContentType.MediaType.StartsWith("message/"))
			{
				to = TransferEncoding.SevenBit;
			} // if
			entity.TransferEncoding = to;
		} // ChangeEncoding

		internal static void NormalizeEncoding(MimeMessage message)
		{
			TransferEncoding? previous = null;
			while (true)
			{
				TransferEncoding encoding = GetRequiredEncoding(message, TransferEncoding.SevenBit);
				if (encoding == TransferEncoding.QuotedPrintable || encoding == TransferEncoding.Base64 || encoding == TransferEncoding.SevenBit)
				{
					return;
				} // if
				// If a conversion pass leaves the same required encoding, the next pass would loop
				// forever, so the method throws instead.
				if (encoding == previous)
				{
					throw new SmtpException("Unsupported MIME message encoding.", MailClientExceptionStatus.OperationFailure);
				} // if
				previous = encoding;
				ChangeEncoding(message, encoding, TransferEncoding.Base64);
			} // while
		} // NormalizeEncoding

		private static void ParseSenderAndRecipients(string sender, string recipients, out MailAddress from, out MailAddressCollection to, bool allowNullSender)
		{
			try
			{
				if (sender != null)
				{
					from = new MailAddress(sender);
					if (!allowNullSender && (from.Address == null || from.Address.Length == 0))
					{
						from = null;
					} // if
				}
				else
				{
					from = null;
				} // if-else
			}
			catch (MimeException exc)
			{
				if (exc.Status != MimeExceptionStatus.HeaderParserError)
				{
					throw;
				} // if
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "sender", exc.Message), "sender", exc);
			}
			catch (ArgumentException exc)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "sender", exc.Message), "sender", exc);
			} // try-catch
			try
			{
				if (recipients != null)
				{
					to = new MailAddressCollection(recipients);
				}
				else
				{
					to = null;
				} // if-else
			}
			catch (MimeException exc)
			{
				if (exc.Status != MimeExceptionStatus.HeaderParserError)
				{
					throw;
				} // if
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "recipients", exc.Message), "recipients", exc);
			}
			catch (ArgumentException exc)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "recipients", exc.Message), "recipients", exc);
			} // try-catch
		} // ParseSenderAndRecipients

		private static MimeMessage CreateMessage(string from, string to, string subject, string body)
		{
			if (from == null)
			{
				throw new ArgumentNullException("from");
			} // if
			if (to == null)
			{
				throw new ArgumentNullException("to");
			} // if
			if (subject == null)
			{
				subject = "";
			} // if
			if (body == null)
			{
				body = "";
			} // if
			if (from.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "from");
			} // if
			if (to.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "to");
			} // if

			MailAddressCollection fromList;
			MailAddressCollection toList;
			UnstructuredHeader subjectHeader;
			try
			{
				fromList = new MailAddressCollection(from);
			}
			catch (MimeException exc)
			{
				if (exc.Status != MimeExceptionStatus.HeaderParserError)
				{
					throw;
				} // if
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "from", exc.Message), "from", exc);
			}
			catch (ArgumentException exc)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "from", exc.Message), "from", exc);
			} // try-catch
			try
			{
				toList = new MailAddressCollection(to);
			}
			catch (MimeException exc)
			{
				if (exc.Status != MimeExceptionStatus.HeaderParserError)
				{
					throw;
				} // if
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "to", exc.Message), "to", exc);
			}
			catch (ArgumentException exc)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "to", exc.Message), "to", exc);
			} // try-catch
			try
			{
				subjectHeader = new UnstructuredHeader(subject);
			}
			catch (MimeException exc)
			{
				if (exc.Status != MimeExceptionStatus.HeaderParserError)
				{
					throw;
				} // if
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "subject", exc.Message), "subject", exc);
			}
			catch (ArgumentException exc)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "subject", exc.Message), "subject", exc);
			} // try-catch

			MimeMessage message = new MimeMessage();
			message.Headers.Add(new Header("From", fromList));
			message.Headers.Add(new Header("To", toList));
			message.Date = new MailDateTime(DateTime.Now);
			message.MessageId = new MessageIdentifier();
			message.Headers.Add(new Header("Subject", subjectHeader));
			try
			{
				message.SetBodyText(body);
			}
			catch (MimeException exc)
			{
				if (exc.Status != MimeExceptionStatus.OperationError)
				{
					throw;
				} // if
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0} value: {1}", "body", exc.Message), "body", exc);
			} // try-catch
			return message;
		} // CreateMessage

		private void SendMessageCore(MimeMessage message, Stream data, MailAddress sender, MailAddressCollection recipients)
		{
			if (message == null)
			{
				throw new ArgumentNullException("mail");
			} // if
			MailAddressCollection list;
			if (recipients == null)
			{
				list = new MailAddressCollection();
				list.AddRange(message.To);
				list.AddRange(message.Cc);
				list.AddRange(message.Bcc);
			}
			else
			{
				list = recipients;
			} // if-else
			ArrayList addresses = new ArrayList();
			for (int i = 0; i < list.Count; i++)
			{
				MailAddress address = list[i];
				// Group entries and similar addresses with an empty mailbox are skipped. If
				// nothing remains, the send fails before any command is sent.
				if (address.Address.Length > 0)
				{
					addresses.Add(address.Address);
				} // if
			} // for
			if (addresses.Count == 0)
			{
				throw new SmtpException("No recipients found in the message.", MailClientExceptionStatus.OperationFailure);
			} // if
			bool allowNullSender = Config.AllowNullSender;
			string[] recipientAddresses = (string[])addresses.ToArray(typeof(string));
			string from = null;
			if (sender == null)
			{
				if (message.Sender != null)
				{
					from = message.Sender.Address;
					if (from.Length == 0)
					{
						from = null;
					} // if
				} // if
				if (from == null)
				{
					for (int i = 0; i < message.From.Count; i++)
					{
						MailAddress address = message.From[i];
						if (address.Address != null && address.Address.Length > 0)
						{
							from = address.Address;
							// With more than one From address, the chosen mailbox is written as
							// Sender, so the message identifies which author is the envelope
							// sender.
							if (message.From.Count > 1)
							{
								message.Sender = address;
							} // if
							break;
						} // if
					} // for
				} // if
				if (from == null || from.Length == 0)
				{
					if (!allowNullSender)
					{
						throw new SmtpException("No sender found in the message.", MailClientExceptionStatus.OperationFailure);
					} // if
					// An empty reverse-path ("MAIL FROM:<>") is sent only when null senders are
					// allowed.
					from = "";
				} // if
			}
			else
			{
				from = sender.Address;
				if (from == null || from.Length == 0)
				{
					if (!allowNullSender)
					{
						throw new SmtpException("No sender specified.", MailClientExceptionStatus.OperationFailure);
					} // if
					from = "";
				} // if
			} // if-else

			TransferEncoding encoding;
			if (!Config.SkipEncodingCheck)
			{
				encoding = GetRequiredEncoding(message, TransferEncoding.SevenBit);
				if (encoding != TransferEncoding.QuotedPrintable && encoding != TransferEncoding.Base64 && encoding != TransferEncoding.SevenBit)
				{
					// Unknown encodings are always converted to base64. A caller-supplied raw
					// stream cannot be rewritten, so with a stream it throws instead.
					if (encoding != TransferEncoding.EightBit && encoding != TransferEncoding.Binary)
					{
						if (data != null)
						{
							throw new SmtpException("Cannot change the message part since its content-transfer-encoding is not accepted by the server.", MailClientExceptionStatus.OperationFailure);
						} // if
						ChangeEncoding(message, TransferEncoding.Unknown, TransferEncoding.Base64);
						encoding = GetRequiredEncoding(message, TransferEncoding.SevenBit);
					} // if
					// Binary content needs both CHUNKING and BINARYMIME, since binary data can
					// only be sent with BDAT.
					SmtpExtensions binaryRequired = SmtpExtensions.Chunking | SmtpExtensions.BinaryMime;
					if (encoding == TransferEncoding.Binary && (_serverExtensions & _enabledExtensions & binaryRequired) != binaryRequired)
					{
						if (data != null)
						{
							throw new SmtpException("Cannot change the message part since its content-transfer-encoding is not accepted by the server.", MailClientExceptionStatus.OperationFailure);
						} // if
						ChangeEncoding(message, TransferEncoding.Binary, TransferEncoding.Base64);
						encoding = GetRequiredEncoding(message, TransferEncoding.SevenBit);
					} // if
					if (encoding == TransferEncoding.EightBit && (_serverExtensions & _enabledExtensions & SmtpExtensions.EightBitMime) != SmtpExtensions.EightBitMime)
					{
						if (data != null)
						{
							throw new SmtpException("Cannot change the message part since its content-transfer-encoding is not accepted by the server.", MailClientExceptionStatus.OperationFailure);
						} // if
						ChangeEncoding(message, TransferEncoding.EightBit, TransferEncoding.Base64);
						// Converting the remaining 8bit parts to base64 leaves only 7bit-safe
						// content, so BODY=8BITMIME is not sent.
						encoding = TransferEncoding.Base64;
					} // if
				} // if
			}
			else if ((_serverExtensions & _enabledExtensions & SmtpExtensions.EightBitMime) != 0)
			{
				encoding = TransferEncoding.EightBit;
			}
			else
			{
				encoding = TransferEncoding.SevenBit;
			} // if-else

			if (data == null)
			{
				if (message.Date == null)
				{
					message.Date = new MailDateTime(DateTime.Now);
				} // if
				// By default the message is first serialized to memory, so its length is known for
				// SIZE and progress. SendWithNoBuffer streams the content directly instead.
				if (!Config.SendWithNoBuffer)
				{
					MemoryStream buffer = new MemoryStream();
					message.Options |= MimeOptions.EncodeForTransport;
					message.Save(buffer);
					buffer.Position = 0L;
					data = buffer;
				}
				else
				{
					data = message.GetContentStream();
				} // if-else
			} // if
			OnSendingMessage(this, new SmtpSendingMessageEventArgs(_asyncOp, message, data));
			SendMessageData(from, recipientAddresses, message.EnvelopeId, data, encoding);
		} // SendMessageCore

		private void AuthenticateWith(string userName, string password, SmtpAuthenticationMethod method)
		{
			string user = userName;
			string prefix = "AUTH ";
			switch (method)
			{
				case SmtpAuthenticationMethod.SaslCramMd5:
				{
					if (SecuritySettings.FipsAlgorithmsOnly)
					{
						throw new SmtpException("CramMD5 not supported in FIPS-compliant mode.", MailClientExceptionStatus.OperationFailure);
					} // if
					WriteCommand(prefix + "CRAM-MD5");
					string challenge = ReadResponseCore(3).Description.Trim();
					byte[] challengeBytes = Convert.FromBase64String(challenge);
					string decoded = _encoding.GetString(challengeBytes, 0, challengeBytes.Length);
					HmacMd5 hmac = new HmacMd5(_encoding.GetBytes(password));
					byte[] hash = hmac.ComputeHash(_encoding.GetBytes(decoded));
					// The CRAM-MD5 reply is "user hexdigest", with the digest in lowercase hex and
					// no separators. For example, bytes 0A-FF become "0aff".
					string digest = BitConverter.ToString(hash).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
					byte[] reply = _encoding.GetBytes(user + " " + digest);
					string encoded = Convert.ToBase64String(reply, 0, reply.Length);
					WriteCommand(encoded);
					ReadResponseCore(2);
					break;
				}
				case SmtpAuthenticationMethod.SaslDigestMd5:
					try
					{
						WriteCommand(prefix + "DIGEST-MD5");
						string challenge = ReadResponseCore(3).Description.Trim();
						DigestMd5Client digestClient = new DigestMd5Client(challenge, "smtp");
						string reply = digestClient.CreateResponse(user, password);
						WriteCommand(reply);
						challenge = ReadResponseCore(3).Description.Trim();
						if (!digestClient.VerifyServerResponse(challenge))
						{
							throw new SmtpException("Bad DIGEST-MD5 response was received from the server.", MailClientExceptionStatus.OperationFailure);
						} // if
						// DIGEST-MD5 finishes with an empty line after the server's rspauth has
						// been verified. Only then does the server send its final 2xx.
						WriteCommand("");
						ReadResponseCore(2);
					}
					catch (System.Security.Cryptography.CryptographicException exc)
					{
						throw new SmtpException(exc.Message, exc, MailClientExceptionStatus.OperationFailure);
					} // try-catch
					break;
				case SmtpAuthenticationMethod.SaslPlain:
				{
					// SASL PLAIN has the form authzid NUL authcid NUL password. Here the authzid
					// is empty.
					string credentials = "\0" + user + "\0" + password;
					byte[] bytes = _encoding.GetBytes(credentials);
					credentials = Convert.ToBase64String(bytes, 0, bytes.Length);
					// The second argument is what is logged and reported. The credentials are
					// masked with '*' of the same length.
					WriteCommand(prefix + "PLAIN " + credentials, prefix + "PLAIN " + "".PadRight(credentials.Length, '*'));
					ReadResponseCore(2);
					break;
				}
				case SmtpAuthenticationMethod.SaslLogin:
				{
					WriteCommand(prefix + "LOGIN");
					ReadResponseCore(3);
					byte[] userBytes = _encoding.GetBytes(user);
					user = Convert.ToBase64String(userBytes, 0, userBytes.Length);
					WriteCommand(user);
					ReadResponseCore(3);
					byte[] passwordBytes = _encoding.GetBytes(password);
					password = Convert.ToBase64String(passwordBytes, 0, passwordBytes.Length);
					WriteCommand(password, "".PadRight(password.Length, '*'));
					ReadResponseCore(2);
					break;
				}
				case SmtpAuthenticationMethod.OAuth20:
					// For XOAUTH2, the password argument carries the prepared token string, which
					// is sent as is.
					WriteCommand(prefix + "XOAUTH2 " + password, prefix + "XOAUTH2 " + "".PadRight(password.Length, '*'));
					ReadResponseCore(2);
					break;
				default:
					throw new ArgumentException("Unknown authentication method.", "method");
			} // switch
			// Reached only if every step succeeded. Any failed reply throws first, so
			// _authenticated is never set on failure.
			_userName = userName;
			_authenticated = true;
		} // AuthenticateWith

		private void SendCore(MimeMessage message, MailAddress sender, MailAddressCollection recipients, bool clone)
		{
			Lock();
			try
			{
				try
				{
					CheckConnected();
					// The public MimeMessage path clones the message, because SendMessageCore may
					// change encodings, Date and Sender on the object it is given.
					SendMessageCore(clone ? (MimeMessage)message.Clone() : message, null, sender, recipients);
				}
				catch (Exception exc)
				{
					HandleException(exc);
					throw;
				} // try-catch
			}
			finally
			{
				Unlock();
			} // try-finally
		} // SendCore

		private void SendCore(MailMessage message, MailAddress sender, MailAddressCollection recipients)
		{
			Lock();
			try
			{
				try
				{
					CheckConnected();
					SendMessageCore(message.GetMimeMessage(), null, sender, recipients);
				}
				catch (Exception exc)
				{
					HandleException(exc);
					throw;
				} // try-catch
			}
			finally
			{
				Unlock();
			} // try-finally
		} // SendCore

		private void SendCore(string from, string to, string subject, string body)
		{
			MimeMessage message = CreateMessage(from, to, subject, body);
			Lock();
			try
			{
				try
				{
					CheckConnected();
					SendMessageCore(message, null, null, null);
				}
				catch (Exception exc)
				{
					HandleException(exc);
					throw;
				} // try-catch
			}
			finally
			{
				Unlock();
			} // try-finally
		} // SendCore

		private void SendCore(Stream input)
		{
			Lock();
			try
			{
				try
				{
					CheckConnected();
					if (!Config.SendWithNoBuffer)
					{
						MimeMessage message = new MimeMessage();
						message.Options = MimeOptions.LoadFull;
						message.Load(input);
						SendMessageCore(message, null, null, null);
					}
					else
					{
						// Without buffering, the stream is read twice: once for the headers and
						// once for sending. That requires seeking.
						if (!input.CanSeek)
						{
							throw new InvalidOperationException("MIME message stream is not seekable.");
						} // if
						// The position is saved because loading only the headers consumes part of
						// the stream. The raw bytes are then sent from where the caller left the
						// stream.
						long position = input.Position;
						MimeMessage message = new MimeMessage();
						message.Options = MimeOptions.HeadersOnly | MimeOptions.KeepRawContent;
						message.Load(input);
						input.Seek(position, SeekOrigin.Begin);
						SendMessageCore(message, input, null, null);
					} // if-else
				}
				catch (Exception exc)
				{
					HandleException(exc);
					throw;
				} // try-catch
			}
			finally
			{
				Unlock();
			} // try-finally
		} // SendCore

		private void SendCore(string fileName)
		{
			Stream input;
			try
			{
				CheckConnected();
				// The file is opened outside the busy lock. Send(Stream) takes the lock itself,
				// and the file is closed after the send whatever the outcome.
				input = File.OpenRead(fileName);
			}
			catch (Exception exc)
			{
				HandleException(exc);
				throw;
			} // try-catch
			try
			{
				Send(input);
			}
			finally
			{
				input.Close();
			} // try-finally
		} // SendCore

		private void AuthenticateCore(string userName, string password, SmtpAuthenticationMethod method)
		{
			Lock();
			try
			{
				try
				{
					CheckConnected();
					if (_authenticated)
					{
						throw new InvalidOperationException("Already authenticated.");
					} // if
					if (method == SmtpAuthenticationMethod.Auto)
					{
						// Auto tries challenge-response methods before cleartext ones, and skips
						// the MD5-based methods in FIPS-only mode. XOAUTH2 is never chosen
						// automatically.
						if (!SecuritySettings.FipsAlgorithmsOnly && Array.IndexOf(_serverAuthMethods, SmtpAuthenticationMethod.SaslCramMd5) >= 0)
						{
							AuthenticateWith(userName, password, SmtpAuthenticationMethod.SaslCramMd5);
							return;
						} // if
						if (!SecuritySettings.FipsAlgorithmsOnly && Array.IndexOf(_serverAuthMethods, SmtpAuthenticationMethod.SaslDigestMd5) >= 0)
						{
							AuthenticateWith(userName, password, SmtpAuthenticationMethod.SaslDigestMd5);
							return;
						} // if
						if (Array.IndexOf(_serverAuthMethods, SmtpAuthenticationMethod.SaslPlain) >= 0)
						{
							AuthenticateWith(userName, password, SmtpAuthenticationMethod.SaslPlain);
							return;
						} // if
						if (Array.IndexOf(_serverAuthMethods, SmtpAuthenticationMethod.SaslLogin) >= 0)
						{
							AuthenticateWith(userName, password, SmtpAuthenticationMethod.SaslLogin);
							return;
						} // if
						throw new SmtpException("The server advertises the supported authentication methods but it does not accept any of them. Consider using TLS/SSL connection.", MailClientExceptionStatus.OperationFailure);
					} // if
					// An explicit method must be in the set the server advertised during EHLO.
					if (Array.IndexOf(_serverAuthMethods, method) < 0)
					{
						throw new SmtpException(string.Format(CultureInfo.InvariantCulture, "The server does not support the authentication method '{0}'. Try using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", method), MailClientExceptionStatus.OperationFailure);
					} // if
					AuthenticateWith(userName, password, method);
				}
				catch (Exception exc)
				{
					HandleException(exc);
					throw;
				} // try-catch
			}
			finally
			{
				Unlock();
			} // try-finally
		} // AuthenticateCore

		private SmtpResponse VerifyCore(MailAddress address)
		{
			Lock();
			try
			{
				CheckConnected();
				WriteCommand("VRFY <" + address.Address + ">");
				return ReadResponseCore(0);
			}
			catch (Exception exc)
			{
				HandleException(exc);
				throw;
			}
			finally
			{
				Unlock();
			} // try-catch-finally
		} // VerifyCore

		private SmtpResponse ReadResponseInternal()
		{
			Lock();
			try
			{
				CheckConnected();
				return ReadResponseCore(0);
			}
			catch (Exception exc)
			{
				HandleException(exc);
				throw;
			}
			finally
			{
				Unlock();
			} // try-catch-finally
		} // ReadResponseInternal

		AsyncOperation IAsyncOperationOwner.CurrentOperation
		{
			get
			{
				return _asyncOp;
			}
			set
			{
				_asyncOp = value;
			}
		} // AsyncOp

		private static object InvokeAsyncMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args)
		{
			Smtp client = (Smtp)instance;
			// Dispatches queued asynchronous calls. The argument order must match the
			// InitiateCompleted call for each method id.
			switch ((AsyncMethod)methodId)
			{
				case AsyncMethod.Connect:
					// Asynchronous connects always use the default SSL configuration.
					return client.ConnectCore((string)args[0], (int)args[1], null, (SecurityMode)args[2]);
				case AsyncMethod.Disconnect:
					return client.DisconnectCore();
				case AsyncMethod.Authenticate:
					client.AuthenticateCore((string)args[0], (string)args[1], (SmtpAuthenticationMethod)args[2]);
					return null;
				case AsyncMethod.UpgradeConnection:
					client.UpgradeConnection();
					return null;
				case AsyncMethod.SendMailMessage:
					client.SendCore((MailMessage)args[0], (MailAddress)args[1], (MailAddressCollection)args[2]);
					return null;
				case AsyncMethod.SendText:
					client.SendCore((string)args[0], (string)args[1], (string)args[2], (string)args[3]);
					return null;
				case AsyncMethod.SendStream:
					client.SendCore((Stream)args[0]);
					return null;
				case AsyncMethod.SendFile:
					client.Send((string)args[0]);
					return null;
				case AsyncMethod.Verify:
					return client.VerifyCore((MailAddress)args[0]);
				case AsyncMethod.SendCommand:
					client.SendCommandCore((string)args[0]);
					return null;
				case AsyncMethod.ReadResponse:
					return client.ReadResponseInternal();
				case AsyncMethod.KeepAlive:
					client.KeepAlive();
					return null;
				case AsyncMethod.EnhancedTurn:
					client.ExecuteCommand("ETRN " + (string)args[0]);
					return null;
				case AsyncMethod.GetDomainMX:
					return ResolveDomainMx((string)args[0]);
				default:
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, FullName));
			} // switch
		} // InvokeAsyncMethod

		private enum AsyncMethod
		{
			Connect = 0,
			Disconnect = 1,
			Authenticate = 2,
			UpgradeConnection = 3,
			SendCommand = 4,
			ReadResponse = 5,
			SendMailMessage = 6,
			SendText = 7,
			SendStream = 8,
			SendFile = 9,
			Verify = 10,
			KeepAlive = 11,
			EnhancedTurn = 12,
			GetDomainMX = 13,
		} // AsyncMethod
		#endregion

		#region Async events / event triggers
		/// <summary>
		/// Occurs when an asynchronous authentication operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous authentication operation completes.")]
		public event AsyncCompletedEventHandler AuthenticateCompleted;
		/// <summary>
		/// Raises the AuthenticateCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler tmp = AuthenticateCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnAuthenticateCompleted
		/// <summary>
		/// Signs in to an OAuth-based email service provider.
		/// </summary>
		/// <param name="token">The token to use for authentication.</param>
		/// <param name="authenticationMethod">The authentication method to use for authentication.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task AuthenticateAsync(string token, SmtpAuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback, object userState)
		{
			// Checking
			if (token == null)
			{
				throw new ArgumentNullException("token");
			}
			if (token.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "token");
			} // if
			// The token overloads accept only XOAUTH2. Other methods need a user name and
			// password.
			if (authenticationMethod != SmtpAuthenticationMethod.OAuth20)
				throw new SmtpException(string.Format("Authentication method {0} is not token-based.", authenticationMethod), MailClientExceptionStatus.OperationFailure);

			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.Authenticate, null, token, authenticationMethod) ;
		} // AuthenticateAsync
		/// <summary>
		/// Signs in to an OAuth-based email service provider.
		/// </summary>
		/// <param name="token">The token to use for authentication.</param>
		/// <param name="authenticationMethod">The authentication method to use for authentication.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task AuthenticateAsync(string token, SmtpAuthenticationMethod authenticationMethod, object userState)
		{
			return AuthenticateAsync(token, authenticationMethod, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		} // AuthenticateAsync
		/// <summary>
		/// Signs in to an OAuth-based email service provider.
		/// </summary>
		/// <param name="token">The token to use for authentication.</param>
		/// <param name="authenticationMethod">The authentication method to use for authentication.</param>
		public Task AuthenticateAsync(string token, SmtpAuthenticationMethod authenticationMethod)
		{
			return AuthenticateAsync(token, authenticationMethod, new AsyncCompletedEventHandler(OnAuthenticateCompleted), null);
		} // AuthenticateAsync
		/// <summary>
		/// Signs in to an email service provider using specified credentials.
		/// </summary>
		/// <param name="userName">The user name of the account.</param>
		/// <param name="password">The password to use for authentication.</param>
		/// <param name="authenticationMethod">The authentication method to use for authentication.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task AuthenticateAsync(string userName, string password, SmtpAuthenticationMethod authenticationMethod, AsyncCompletedEventHandler callback, object userState)
		{
			// Checking
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "userName");
			} // if
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			if (password.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "password");
			} // if

			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.Authenticate, userName, password, authenticationMethod) ;
		} // AuthenticateAsync
		/// <summary>
		/// Signs in to an email service provider using specified credentials.
		/// </summary>
		/// <param name="userName">The user name of the account.</param>
		/// <param name="password">The password to use for authentication.</param>
		/// <param name="authenticationMethod">The authentication method to use for authentication.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task AuthenticateAsync(string userName, string password, SmtpAuthenticationMethod authenticationMethod, object userState)
		{
			return AuthenticateAsync(userName, password, authenticationMethod, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		} // AuthenticateAsync
		/// <summary>
		/// Signs in to an email service provider using specified credentials.
		/// </summary>
		/// <param name="userName">The user name of the account.</param>
		/// <param name="password">The password to use for authentication.</param>
		/// <param name="authenticationMethod">The authentication method to use for authentication.</param>
		public Task AuthenticateAsync(string userName, string password, SmtpAuthenticationMethod authenticationMethod)
		{
			return AuthenticateAsync(userName, password, authenticationMethod, new AsyncCompletedEventHandler(OnAuthenticateCompleted), null);
		} // AuthenticateAsync
		/// <summary>
		/// Signs in to an email service provider using specified credentials.
		/// </summary>
		/// <param name="userName">The user name of the account.</param>
		/// <param name="password">The password to use for authentication.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState)
		{
			return AuthenticateAsync(userName, password, SmtpAuthenticationMethod.Auto, callback, userState);
		} // AuthenticateAsync
		/// <summary>
		/// Signs in to an email service provider using specified credentials.
		/// </summary>
		/// <param name="userName">The user name of the account.</param>
		/// <param name="password">The password to use for authentication.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task AuthenticateAsync(string userName, string password, object userState)
		{
			return AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		} // AuthenticateAsync
		/// <summary>
		/// Signs in to an email service provider using specified credentials.
		/// </summary>
		/// <param name="userName">The user name of the account.</param>
		/// <param name="password">The password to use for authentication.</param>
		public Task AuthenticateAsync(string userName, string password)
		{
			return AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(OnAuthenticateCompleted), null);
		} // AuthenticateAsync
		/// <summary>
		/// Occurs when an asynchronous ConnectAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ConnectAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> ConnectCompleted;
		/// <summary>
		/// Raises the ConnectCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnConnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			ExtendedAsyncCompletedEventHandler<string> tmp = ConnectCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnConnectCompleted
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> ConnectAsync(string serverName, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return ConnectAsync(serverName, Smtp.DefaultPort, SecurityMode.None, callback, userState) ;
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> ConnectAsync(string serverName, object userState)
		{
			return ConnectAsync(serverName, new ExtendedAsyncCompletedEventHandler<string>(OnConnectCompleted), userState);
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		public Task<string> ConnectAsync(string serverName)
		{
			return ConnectAsync(serverName, new ExtendedAsyncCompletedEventHandler<string>(OnConnectCompleted), null);
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> ConnectAsync(string serverName, int serverPort, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return ConnectAsync(serverName, serverPort, SecurityMode.None, callback, userState) ;
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> ConnectAsync(string serverName, int serverPort, object userState)
		{
			return ConnectAsync(serverName, serverPort, new ExtendedAsyncCompletedEventHandler<string>(OnConnectCompleted), userState) ;
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		public Task<string> ConnectAsync(string serverName, int serverPort)
		{
			return ConnectAsync(serverName, serverPort, new ExtendedAsyncCompletedEventHandler<string>(OnConnectCompleted), null);
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		/// <param name="security">The security mode to use for the connection.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> ConnectAsync(string serverName, int serverPort, SecurityMode security, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			// Checking
			CheckConnectArgs(ref serverName, ref serverPort, security);

			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.Connect, serverName, serverPort, security) ;
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		/// <param name="security">The security mode to use for the connection.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> ConnectAsync(string serverName, int serverPort, SecurityMode security, object userState)
		{
			return ConnectAsync(serverName, serverPort, security, new ExtendedAsyncCompletedEventHandler<string>(OnConnectCompleted), userState) ;
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		/// <param name="security">The security mode to use for the connection.</param>
		public Task<string> ConnectAsync(string serverName, int serverPort, SecurityMode security)
		{
			return ConnectAsync(serverName, serverPort, security, new ExtendedAsyncCompletedEventHandler<string>(OnConnectCompleted), null);
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="security">The security mode to use for the connection.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> ConnectAsync(string serverName, SecurityMode security, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return ConnectAsync(serverName, 0, security, callback, userState) ;
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="security">The security mode to use for the connection.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> ConnectAsync(string serverName, SecurityMode security, object userState)
		{
			return ConnectAsync(serverName, 0, security, new ExtendedAsyncCompletedEventHandler<string>(OnConnectCompleted), userState) ;
		} // ConnectAsync
		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="security">The security mode to use for the connection.</param>
		public Task<string> ConnectAsync(string serverName, SecurityMode security)
		{
			return ConnectAsync(serverName, 0, security, new ExtendedAsyncCompletedEventHandler<string>(OnConnectCompleted), null);
		} // ConnectAsync
		/// <summary>
		/// Occurs when an asynchronous DisconnectAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> DisconnectCompleted;
		/// <summary>
		/// Raises the DisconnectCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnDisconnectCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			ExtendedAsyncCompletedEventHandler<string> tmp = DisconnectCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnDisconnectCompleted
		/// <summary>
		/// Closes the connection with the service provider.
		/// </summary>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> DisconnectAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.Disconnect) ;
		} // DisconnectAsync
		/// <summary>
		/// Closes the connection with the service provider.
		/// </summary>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<string> DisconnectAsync(object userState)
		{
			return DisconnectAsync(new ExtendedAsyncCompletedEventHandler<string>(OnDisconnectCompleted), userState);
		} // DisconnectAsync
		/// <summary>
		/// Closes the connection with the service provider.
		/// </summary>
		public Task<string> DisconnectAsync()
		{
			return DisconnectAsync(new ExtendedAsyncCompletedEventHandler<string>(OnDisconnectCompleted), null);
		} // DisconnectAsync
		/// <summary>
		/// Occurs when an asynchronous ReadResponseAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<SmtpResponse> ReadResponseCompleted;
		/// <summary>
		/// Raises the ReadResponseCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<SmtpResponse> e)
		{
			ExtendedAsyncCompletedEventHandler<SmtpResponse> tmp = ReadResponseCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnReadResponseCompleted
		/// <summary>
		/// Reads a response from the server.
		/// </summary>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<SmtpResponse> ReadResponseAsync(ExtendedAsyncCompletedEventHandler<SmtpResponse> callback, object userState)
		{
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.ReadResponse);
		} // ReadResponseAsync
		/// <summary>
		/// Reads a response from the server.
		/// </summary>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task<SmtpResponse> ReadResponseAsync(object userState)
		{
			return ReadResponseAsync(new ExtendedAsyncCompletedEventHandler<SmtpResponse>(OnReadResponseCompleted), userState);
		} // ReadResponseAsync
		/// <summary>
		/// Reads a response from the server.
		/// </summary>
		public Task<SmtpResponse> ReadResponseAsync()
		{
			return ReadResponseAsync(new ExtendedAsyncCompletedEventHandler<SmtpResponse>(OnReadResponseCompleted), null);
		} // ReadResponseAsync
		/// <summary>
		/// Occurs when an asynchronous SendCommandAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
		public event AsyncCompletedEventHandler SendCommandCompleted;
		/// <summary>
		/// Raises the SendCommandCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler tmp = SendCommandCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnSendCommandCompleted
		/// <summary>
		/// Sends a command to the server.
		/// </summary>
		/// <param name="command">The command to send.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendCommandAsync(string command, AsyncCompletedEventHandler callback, object userState)
		{
			// Checking
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "command");
			} // if

			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.SendCommand, command) ;
		} // SendCommandAsync
		/// <summary>
		/// Sends a command to the server.
		/// </summary>
		/// <param name="command">The command to send.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendCommandAsync(string command, object userState)
		{
			return SendCommandAsync(command, new AsyncCompletedEventHandler(OnSendCommandCompleted), userState);
		} // SendCommandAsync
		/// <summary>
		/// Sends a command to the server.
		/// </summary>
		/// <param name="command">The command to send.</param>
		public Task SendCommandAsync(string command)
		{
			return SendCommandAsync(command, new AsyncCompletedEventHandler(OnSendCommandCompleted), null);
		} // SendCommandAsync
		/// <summary>
		/// Occurs when an asynchronous UpgradeConnectionAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
		public event AsyncCompletedEventHandler UpgradeConnectionCompleted;
		/// <summary>
		/// Raises the UpgradeConnectionCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler tmp = UpgradeConnectionCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnUpgradeConnectionCompleted
		/// <summary>
		/// Upgrades the plain connection to an encrypted TLS connection.
		/// </summary>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task UpgradeConnectionAsync(AsyncCompletedEventHandler callback, object userState)
		{
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.UpgradeConnection) ;
		} // UpgradeConnectionAsync
		/// <summary>
		/// Upgrades the plain connection to an encrypted TLS connection.
		/// </summary>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task UpgradeConnectionAsync(object userState)
		{
			return UpgradeConnectionAsync(new AsyncCompletedEventHandler(OnUpgradeConnectionCompleted), userState);
		} // UpgradeConnectionAsync
		/// <summary>
		/// Upgrades the plain connection to an encrypted TLS connection.
		/// </summary>
		public Task UpgradeConnectionAsync()
		{
			return UpgradeConnectionAsync(new AsyncCompletedEventHandler(OnUpgradeConnectionCompleted), null);
		} // UpgradeConnectionAsync
		/// <summary>
		/// Occurs when an asynchronous KeepAliveAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous KeepAliveAsync operation completes.")]
		public event AsyncCompletedEventHandler KeepAliveCompleted;
		/// <summary>
		/// Raises the KeepAliveCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler tmp = KeepAliveCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnKeepAliveCompleted
		/// <summary>
		/// Sends NOOP command to the server processing anything to ensure the connection continues to be alive.
		/// </summary>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task KeepAliveAsync(AsyncCompletedEventHandler callback, object userState)
		{
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.KeepAlive) ;
		} // KeepAliveAsync
		/// <summary>
		/// Sends NOOP command to the server processing anything to ensure the connection continues to be alive.
		/// </summary>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task KeepAliveAsync(object userState)
		{
			return KeepAliveAsync(new AsyncCompletedEventHandler(OnKeepAliveCompleted), userState);
		} // KeepAliveAsync
		/// <summary>
		/// Sends NOOP command to the server processing anything to ensure the connection continues to be alive.
		/// </summary>
		public Task KeepAliveAsync()
		{
			return KeepAliveAsync(new AsyncCompletedEventHandler(OnKeepAliveCompleted), null);
		} // KeepAliveAsync
		/// <summary>
		/// Occurs when an asynchronous EnhancedTurnAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous EnhancedTurnAsync operation completes.")]
		public event AsyncCompletedEventHandler EnhancedTurnCompleted;
		/// <summary>
		/// Raises the EnhancedTurnCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnEnhancedTurnCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler tmp = EnhancedTurnCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnEnhancedTurnCompleted
		/// <summary>
		/// Sends ETRN command to the service provider to invoke a delayed message delivery for the
		/// destination node and waits for a response.
		/// </summary>
		/// <param name="nodeName">The name of the destination node.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task EnhancedTurnAsync(string nodeName, AsyncCompletedEventHandler callback, object userState)
		{
			// Checking
			if (nodeName == null)
				throw new ArgumentNullException("nodeName");
			if (nodeName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "nodeName");

			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.EnhancedTurn, nodeName) ;
		} // EnhancedTurnAsync
		/// <summary>
		/// Sends ETRN command to the service provider to invoke a delayed message delivery for the
		/// destination node and waits for a response.
		/// </summary>
		/// <param name="nodeName">The name of the destination node.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task EnhancedTurnAsync(string nodeName, object userState)
		{
			return EnhancedTurnAsync(nodeName, new AsyncCompletedEventHandler(OnEnhancedTurnCompleted), userState);
		} // EnhancedTurnAsync
		/// <summary>
		/// Sends ETRN command to the service provider to invoke a delayed message delivery for the
		/// destination node and waits for a response.
		/// </summary>
		/// <param name="nodeName">The name of the destination node.</param>
		public Task EnhancedTurnAsync(string nodeName)
		{
			return EnhancedTurnAsync(nodeName, new AsyncCompletedEventHandler(OnEnhancedTurnCompleted), null);
		} // EnhancedTurnAsync
		/// <summary>
		/// Asynchronously returns the list of Mail eXchange servers for the specific domain.
		/// </summary>
		/// <param name="domain">The domain name to get MX records of.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public static Task<string[]> GetDomainMXAsync(string domain, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
		{
			// No instance is passed, because the MX lookup is static.
			return AsyncHelper.RunAsync<string[]>(null, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.GetDomainMX, domain) ;
		} // GetDomainMXAsync
		/// <summary>
		/// Asynchronously returns the list of Mail eXchange servers for the specific domain.
		/// </summary>
		/// <param name="domain">The domain name to get MX records of.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		public static Task<string[]> GetDomainMXAsync(string domain, ExtendedAsyncCompletedEventHandler<string[]> callback)
		{
			return GetDomainMXAsync(domain, callback, null) ;
		} // GetDomainMXAsync
		
		/// <summary>
		/// Occurs when an asynchronous VerifyAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous VerifyAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<SmtpResponse> VerifyCompleted;
		/// <summary>
		/// Raises the VerifyCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnVerifyCompleted(object sender, ExtendedAsyncCompletedEventArgs<SmtpResponse> e)
		{
			ExtendedAsyncCompletedEventHandler<SmtpResponse> tmp = VerifyCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnVerifyCompleted
		/// <summary>
		/// Verifies existence of an email address.
		/// </summary>
		/// <param name="toEmailAddress">The email of the account to check.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		/// <remarks>
		/// Please note that some servers may not support the command. In addition, most of the servers
		/// don't provide that information.
		/// </remarks>
		/// <exception cref="ArgumentNullException">email is a null reference.</exception>
		/// <exception cref="ArgumentException">email cannot be empty.</exception>
		public Task<SmtpResponse> VerifyAsync(string toEmailAddress, ExtendedAsyncCompletedEventHandler<SmtpResponse> callback, object userState)
		{
			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.Verify,
				ParseMailbox(toEmailAddress)) ;
		} // VerifyAsync
		/// <summary>
		/// Verifies existence of an email address.
		/// </summary>
		/// <param name="toEmailAddress">The email of the account to check.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		/// <remarks>
		/// Please note that some servers may not support the command. In addition, most of the servers
		/// don't provide that information.
		/// </remarks>
		/// <exception cref="ArgumentNullException">email is a null reference.</exception>
		/// <exception cref="ArgumentException">email cannot be empty.</exception>
		public Task<SmtpResponse> VerifyAsync(string toEmailAddress, object userState)
		{
			return VerifyAsync(toEmailAddress, new ExtendedAsyncCompletedEventHandler<SmtpResponse>(OnVerifyCompleted), userState);
		} // VerifyAsync
		/// <summary>
		/// Verifies existence of an email address.
		/// </summary>
		/// <param name="toEmailAddress">The email of the account to check.</param>
		/// <remarks>
		/// Please note that some servers may not support the command. In addition, most of the servers
		/// don't provide that information.
		/// </remarks>
		/// <exception cref="ArgumentNullException">email is a null reference.</exception>
		/// <exception cref="ArgumentException">email cannot be empty.</exception>
		public Task<SmtpResponse> VerifyAsync(string toEmailAddress)
		{
			return VerifyAsync(toEmailAddress, new ExtendedAsyncCompletedEventHandler<SmtpResponse>(OnVerifyCompleted), null);
		} // VerifyAsync
		/// <summary>
		/// Occurs when an asynchronous SendAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous SendAsync operation completes.")]
		public event AsyncCompletedEventHandler SendCompleted;
		/// <summary>
		/// Raises the SendCompleted event, if  any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An AsyncCompletedEventArgs object providing the event data.</param>
		protected virtual void OnSendCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler tmp = SendCompleted ;
			if (tmp != null)
			{
				tmp(sender, e);
			} // if
		} // OnSendCompleted
		/// <summary>
		/// Sends a message via Mail object to the specified recipients, using explicit sender.
		/// </summary>
		/// <param name="mail">The Mail object containing a MIME message to send.</param>
		/// <param name="sender">The value to use on the MAIL command. Can be a null reference.</param>
		/// <param name="recipients">The value to use on the RCPT command. Can be a null reference.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(MailMessage mail, string sender, string recipients, AsyncCompletedEventHandler callback, object userState)
		{
			// Check args
			if (mail == null)
			{
				throw new ArgumentNullException("mail");
			}

			MailAddress mailFrom;
			MailAddressCollection mailTo;
			ParseSenderAndRecipients(sender, recipients, out mailFrom, out mailTo, Config.AllowNullSender);

			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.SendMailMessage, mail, mailFrom, mailTo) ;
		} // SendAsync
		/// <summary>
		/// Sends a message via Mail object to the specified recipients, using explicit sender.
		/// </summary>
		/// <param name="mail">The Mail object containing a MIME message to send.</param>
		/// <param name="sender">The value to use on the MAIL command. Can be a null reference.</param>
		/// <param name="recipients">The value to use on the RCPT command. Can be a null reference.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(MailMessage mail, string sender, string recipients, object userState)
		{
			return SendAsync(mail, sender, recipients, new AsyncCompletedEventHandler(OnSendCompleted), userState);
		} // SendAsync
		/// <summary>
		/// Sends a message via Mail object to the specified recipients, using explicit sender.
		/// </summary>
		/// <param name="mail">The Mail object containing a MIME message to send.</param>
		/// <param name="sender">The value to use on the MAIL command. Can be a null reference.</param>
		/// <param name="recipients">The value to use on the RCPT command. Can be a null reference.</param>
		public Task SendAsync(MailMessage mail, string sender, string recipients)
		{
			return SendAsync(mail, sender, recipients, new AsyncCompletedEventHandler(OnSendCompleted), null);
		} // SendAsync
		/// <summary>
		/// Sends a message via Mail object to the sender and recipients specified in the message.
		/// </summary>
		/// <param name="mail">The Mail object containing a MIME message to send.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(MailMessage mail, AsyncCompletedEventHandler callback, object userState)
		{
			return SendAsync(mail, null, null, callback, userState);
		} // SendAsync
		/// <summary>
		/// Sends a message via Mail object to the sender and recipients specified in the message.
		/// </summary>
		/// <param name="mail">The Mail object containing a MIME message to send.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(MailMessage mail, object userState)
		{
			return SendAsync(mail, null, null, new AsyncCompletedEventHandler(OnSendCompleted), userState);
		} // SendAsync
		/// <summary>
		/// Sends a message via Mail object to the sender and recipients specified in the message.
		/// </summary>
		/// <param name="mail">The Mail object containing a MIME message to send.</param>
		public Task SendAsync(MailMessage mail)
		{
			return SendAsync(mail, null, null, new AsyncCompletedEventHandler(OnSendCompleted), null);
		} // SendAsync
		/// <summary>
		/// Sends a text message via Mail object to the specified recipients.
		/// </summary>
		/// <param name="from">The email address of the sender.</param>
		/// <param name="to">The email addresses of the recipients separated by comma.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="body">The text of the message.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(string from, string to, string subject, string body, AsyncCompletedEventHandler callback, object userState)
		{
			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.SendText, from, to, subject, body) ;
		} // SendAsync
		/// <summary>
		/// Sends a text message via Mail object to the specified recipients.
		/// </summary>
		/// <param name="from">The email address of the sender.</param>
		/// <param name="to">The email addresses of the recipients separated by comma.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="body">The text of the message.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(string from, string to, string subject, string body, object userState)
		{
			return SendAsync(from, to, subject, body, new AsyncCompletedEventHandler(OnSendCompleted), userState);
		} // SendAsync
		/// <summary>
		/// Sends a text message via Mail object to the specified recipients.
		/// </summary>
		/// <param name="from">The email address of the sender.</param>
		/// <param name="to">The email addresses of the recipients separated by comma.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="body">The text of the message.</param>
		public Task SendAsync(string from, string to, string subject, string body)
		{
			return SendAsync(from, to, subject, body, new AsyncCompletedEventHandler(OnSendCompleted), null);
		} // SendAsync
		/// <summary>
		/// Sends a message via the mail stream.
		/// </summary>
		/// <param name="input">A stream containing the MIME message to send.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(Stream input, AsyncCompletedEventHandler callback, object userState)
		{
			// Check args
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.SendStream, input) ;
		} // SendAsync
		/// <summary>
		/// Sends a message via the mail stream.
		/// </summary>
		/// <param name="input">A stream containing the MIME message to send.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(Stream input, object userState)
		{
			return SendAsync(input, new AsyncCompletedEventHandler(OnSendCompleted), userState);
		} // SendAsync
		/// <summary>
		/// Sends a message via the mail stream.
		/// </summary>
		/// <param name="input">A stream containing the MIME message to send.</param>
		public Task SendAsync(Stream input)
		{
			return SendAsync(input, new AsyncCompletedEventHandler(OnSendCompleted), null);
		} // SendAsync
		/// <summary>
		/// Sends a MIME message contained in the specified file via the mail stream.
		/// </summary>
		/// <param name="fileName">The path and name of a file containing the MIME message to send.</param>
		/// <param name="callback">An asynchronous event handler to raise upon completion.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(string fileName, AsyncCompletedEventHandler callback, object userState)
		{
			// Checking
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			} // if

			// Send
			return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, (int) AsyncMethod.SendFile, fileName) ;
		} // SendAsync
		/// <summary>
		/// Sends a MIME message contained in the specified file via the mail stream.
		/// </summary>
		/// <param name="fileName">The path and name of a file containing the MIME message to send.</param>
		/// <param name="userState">Optional user object passed to the callback delegate.</param>
		public Task SendAsync(string fileName, object userState)
		{
			return SendAsync(fileName, new AsyncCompletedEventHandler(OnSendCompleted), userState);
		} // SendAsync
		/// <summary>
		/// Sends a MIME message contained in the specified file via the mail stream.
		/// </summary>
		/// <param name="fileName">The path and name of a file containing the MIME message to send.</param>
		public Task SendAsync(string fileName)
		{
			return SendAsync(fileName, new AsyncCompletedEventHandler(OnSendCompleted), null);
		} // SendAsync
		#endregion

		#region Events / event triggers
		/// <summary>
		/// Occurs when the server replies to a command.
		/// </summary>
		public event CommandResponseEventHandler CommandResponse ;
		/// <summary>
		/// Fires the CommandResponse event, if any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An CommandResponseEventArgs object providing the event data.</param>
		protected virtual void OnCommandResponse(object sender, CommandResponseEventArgs e)
		{
			CommandResponseEventHandler tmp = CommandResponse ;
			if (tmp != null)
			{
				if (e.AsyncOp == null)
				{
					tmp(sender, e);
				}
				else
				{
					// With an asynchronous operation, events are raised synchronously on its
					// captured context, so the I/O thread waits for the handlers.
					e.AsyncOp.SynchronizationContext.Send(delegate(object param) {tmp(sender, e);}, null);
				} // if-else
			} // if
		} // OnCommandResponse

		/// <summary>
		/// Occurs when the client changes state.
		/// </summary>
		public event MailClientStateChangedEventHandler StateChanged ;
		/// <summary>
		/// Fires the StateChanged event, if any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An MailClientStateChangedEventArgs object providing the event data.</param>
		protected virtual void OnStateChanged(object sender, MailClientStateChangedEventArgs e)
		{
			MailClientStateChangedEventHandler tmp = StateChanged ;
			if (tmp != null)
			{
				if (e.AsyncOp == null)
				{
					tmp(sender, e);
				}
				else
				{
					e.AsyncOp.SynchronizationContext.Send(delegate(object param) {tmp(sender, e);}, null);
				} // if-else
			} // if
		} // OnStateChanged

		/// <summary>
		/// Occurs when transfer progress is updated.
		/// </summary>
		public event SmtpProgressEventHandler Progress ;
		/// <summary>
		/// Fires the Progress event, if any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An SmtpProgressEventArgs object providing the event data.</param>
		protected virtual void OnProgress(object sender, SmtpProgressEventArgs e)
		{
			SmtpProgressEventHandler tmp = Progress ;
			if (tmp != null)
			{
				if (e.AsyncOp == null)
				{
					tmp(sender, e);
				}
				else
				{
					e.AsyncOp.SynchronizationContext.Send(delegate(object param) {tmp(sender, e);}, null);
				}
			} // if
		} // OnProgress

		/// <summary>
		/// Occurs when errors occur during sending or building a message for recipients that was rejected
		/// by the server.
		/// </summary>
		public event SmtpRejectedRecipientEventHandler RejectedRecipient ;
		/// <summary>
		/// Fires the RejectedRecipient event, if any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An SmtpRejectedRecipientEventArgs object providing the event data.</param>
		protected virtual void OnRejectedRecipient(object sender, SmtpRejectedRecipientEventArgs e)
		{
			SmtpRejectedRecipientEventHandler tmp = RejectedRecipient ;
			if (tmp != null)
			{
				if (e.AsyncOp == null)
				{
					tmp(sender, e);
				}
				else
				{
					e.AsyncOp.SynchronizationContext.Send(delegate(object param) {tmp(sender, e);}, null);
				} // if-else
			} // if
		} // OnRejectedRecipient

		/// <summary>
		/// Occurs when a message is about to be sent to the server.
		/// </summary>
		public event SmtpSendingMessageEventHandler SendingMessage;
		/// <summary>
		/// Fires the SendingMessage event, if any.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An SmtpSendingMessageEventArgs object providing the event data.</param>
		protected virtual void OnSendingMessage(object sender, SmtpSendingMessageEventArgs e)
		{
			SmtpSendingMessageEventHandler tmp = SendingMessage ;
			if (tmp != null)
			{
				if (e.AsyncOp == null)
				{
					tmp(sender, e);
				}
				else
				{
					e.AsyncOp.SynchronizationContext.Send(delegate(object param) {tmp(sender, e);}, null);
				} // if-else
			} // if
		} // OnSendingMessage
		/// <summary>
		/// Occurs when a server certificate is received while negotiating a TLS/SSL handshake.
		/// </summary>
		public event CertificateReceivedEventHandler CertificateReceived ;
		/// <summary>
		/// Fires the CertificateReceived callback.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An CertificateReceivedEventArgs object providing the event data.</param>
		protected virtual void OnCertificateReceived(object sender, CertificateReceivedEventArgs e)
		{
			CertificateReceivedEventHandler tmp = CertificateReceived ;
			if (tmp != null)
			{
				if (e.AsyncOp == null)
				{
					tmp(sender, e);
				}
				else
				{
					e.AsyncOp.SynchronizationContext.Send(delegate(object param) {tmp(sender, e);}, null);
				} // if-else
			} // if
		} // OnCertificateReceived

		/// <summary>
		/// Occurs when a client certificate is required while negotiating a TLS/SSL handshake.
		/// </summary>
		public event CertificateRequiredEventHandler CertificateRequired ;
		/// <summary>
		/// Fires the CertificateRequired callback.
		/// </summary>
		/// <param name="sender">The object sending this event.</param>
		/// <param name="e">An CertificateRequiredEventArgs object providing the event data.</param>
		protected virtual void OnCertificateRequired(object sender, CertificateRequiredEventArgs e)
		{
			CertificateRequiredEventHandler tmp = CertificateRequired ;
			if (tmp != null)
			{
				if (e.AsyncOp == null)
				{
					tmp(sender, e);
				}
				else
				{
					e.AsyncOp.SynchronizationContext.Send(delegate(object param) {tmp(sender, e);}, null);
				} // if-else
			} // if
		} // OnCertificateRequired
		#endregion

		#region Properties
		/// <summary>
		/// Gets the user name used to sign in.
		/// </summary>
		public string UserName
		{
			get
			{
				return _userName;
			}
		} // UserName

		/// <summary>
		/// Gets the name of the server the client is connected to.
		/// </summary>
		public string ServerName
		{
			get
			{
				return _serverName;
			}
		} // ServerName

		/// <summary>
		/// Gets the port of the server the client is connected to.
		/// </summary>
		public int ServerPort
		{
			get
			{
				return _serverPort;
			}
		} // ServerPort

		/// <summary>
		/// Gets or sets the proxy used to connect to the server.
		/// </summary>
		public WebProxyEx Proxy
		{
			get
			{
				lock (in_lock)
				{
					if (_proxy == null)
					{
						_proxy = new WebProxyEx();
					} // if
					return _proxy as WebProxyEx;
				} // lock
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				} // if
				Lock();
				_proxy = value;
				Unlock();
			}
		} // Proxy

		/// <summary>
		/// Gets or sets the encoding used for commands sent to the server.
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				return _encoding;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				} // if
				Lock();
				_encoding = value;
				Unlock();
			}
		} // Encoding

		/// <summary>
		/// Gets or sets the client configuration.
		/// </summary>
		public SmtpConfig Config
		{
			get
			{
				return _config;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value", "Value cannot be null.");
				} // if
				_config = value;
			}
		} // Config

		/// <summary>
		/// Gets the extensions supported by the server.
		/// </summary>
		public SmtpExtensions SupportedExtensions
		{
			get
			{
				lock (in_lock)
				{
					CheckConnected();
					return _serverExtensions;
				} // lock
			}
		} // SupportedExtensions

		/// <summary>
		/// Gets or sets the extensions the client is allowed to use.
		/// </summary>
		public SmtpExtensions EnabledExtensions
		{
			get
			{
				return _enabledExtensions;
			}
			set
			{
				Lock();
				_enabledExtensions = value;
				Unlock();
			}
		} // EnabledExtensions

		/// <summary>
		/// Gets the authentication methods supported by the server.
		/// </summary>
		public SmtpAuthenticationMethod[] SupportedAuthenticationMethods
		{
			get
			{
				lock (in_lock)
				{
					CheckConnected();
					return _supportedAuthMethods;
				} // lock
			}
		} // SupportedAuthenticationMethods

		/// <summary>
		/// Gets a value indicating whether the connection is secured with TLS/SSL.
		/// </summary>
		public bool IsConnectionSecured
		{
			get
			{
				lock (in_lock)
				{
					CheckConnected();
					return _secured;
				} // lock
			}
		} // IsConnectionSecured

		/// <summary>
		/// Gets or sets the timeout in milliseconds; -1 means infinite.
		/// </summary>
		public int Timeout
		{
			get
			{
				return _timeout;
			}
			set
			{
				if (value < -1)
				{
					throw InternalUtils.GetArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				} // if
				// Zero or negative values mean no timeout (-1). Positive values below one second
				// are raised to 1000 ms.
				if (value < 1)
				{
					value = -1;
				}
				else if (value < 1000)
				{
					value = 1000;
				} // if-else
				Lock();
				_timeout = value;
				Unlock();
			}
		} // Timeout

		/// <summary>
		/// Gets or sets the time in milliseconds to wait for an aborted operation to finish.
		/// </summary>
		public int AbortTimeout
		{
			get
			{
				return _abortTimeout;
			}
			set
			{
				// The abort timeout is never shorter than one second.
				if (value < 1000)
				{
					value = 1000;
				} // if
				Lock();
				_abortTimeout = value;
				Unlock();
			}
		} // AbortTimeout

		/// <summary>
		/// Gets the current state of the client.
		/// </summary>
		public MailClientState State
		{
			get
			{
				return _state;
			}
		} // State

		/// <summary>
		/// Gets the local end point of the connection.
		/// </summary>
		public EndPoint LocalEndPoint
		{
			get
			{
				lock (in_lock)
				{
					CheckConnected();
					return _channel.LocalEndPoint;
				} // lock
			}
		} // LocalEndPoint

		/// <summary>
		/// Gets the remote end point of the connection.
		/// </summary>
		public EndPoint RemoteEndPoint
		{
			get
			{
				lock (in_lock)
				{
					CheckConnected();
					return _channel.RemoteEndPoint;
				} // lock
			}
		} // RemoteEndPoint

		/// <summary>
		/// Gets a value indicating whether the client is connected to the server.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				if (_state == MailClientState.Disposed)
				{
					throw new ObjectDisposedException(FullName);
				} // if
				return _connected;
			}
		} // IsConnected

		/// <summary>
		/// Gets a value indicating whether the client has signed in.
		/// </summary>
		public bool IsAuthenticated
		{
			get
			{
				return _authenticated;
			}
		} // IsAuthenticated

		/// <summary>
		/// Gets or sets the delivery status notifications to request.
		/// </summary>
		public DeliveryStatusNotificationType DeliveryStatusNotificationType
		{
			get
			{
				return _dsn;
			}
			set
			{
				Lock();
				_dsn = value;
				Unlock();
			}
		} // DeliveryStatusNotificationType

		/// <summary>
		/// Gets or sets how much of the message is returned with delivery status notifications.
		/// </summary>
		public DeliveryStatusNotificationReturnMessageMethod DeliveryStatusNotificationReturnMessageMethod
		{
			get
			{
				return _dsnReturnMethod;
			}
			set
			{
				Lock();
				_dsnReturnMethod = value;
				Unlock();
			}
		} // DeliveryStatusNotificationReturnMessageMethod

		/// <summary>
		/// Gets the maximum message size accepted by the server; 0 if unknown.
		/// </summary>
		public int MaxMailSize
		{
			get
			{
				lock (in_lock)
				{
					CheckConnected();
					// Negative internal values (SIZE advertised without a usable number) are
					// reported as 0.
					return Math.Max(0, _maxMailSize);
				} // lock
			}
		} // MaxMailSize

		/// <summary>
		/// Gets the domain name announced by the server.
		/// </summary>
		public string ServerDomain
		{
			get
			{
				lock (in_lock)
				{
					CheckConnected();
					return _serverDomain;
				} // lock
			}
		} // ServerDomain

		/// <summary>
		/// Gets or sets the domain name sent with the EHLO/HELO command.
		/// </summary>
		public string FromDomain
		{
			get
			{
				return _fromDomain;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				} // if
				value = value.Trim();
				if (value.Length == 0)
				{
					throw new ArgumentException("Argument cannot be empty.", "value");
				} // if
				Lock();
				_fromDomain = value;
				Unlock();
			}
		} // FromDomain

		/// <summary>
		/// Gets a value indicating whether an operation is in progress.
		/// </summary>
		public bool IsBusy
		{
			get
			{
				return _busy;
			}
		} // IsBusy
		#endregion

		#region Methods
		/// <summary>
		/// Releases the resources used by the client.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			lock (in_lock)
			{
				if (_state != MailClientState.Disposed)
				{
					MailClientState oldState = _state;
					// The state is set directly rather than through SetState, which would reject
					// leaving some states. Disposal must always succeed.
					_state = MailClientState.Disposed;
					if (disposing)
					{
						RaiseStateChanged(oldState, MailClientState.Disposed);
					} // if
				} // if
			} // lock
			if (disposing)
			{
				CloseConnection();
			}
			else
			{
				// On the finalizer path, other objects may already be finalized, so the channel is
				// not touched and only the fields are cleared.
				ResetState();
			} // if-else
			base.Dispose(disposing);
		} // Dispose

		/// <summary>
		/// Aborts the operation in progress.
		/// </summary>
		public void Cancel()
		{
			lock (in_lock)
			{
				if (!_busy)
				{
					Trace(TraceEventType.Information, TraceCategory.Info, "Not aborting operation, nothing to abort.");
					return;
				} // if
				if (_aborting)
				{
					Trace(TraceEventType.Information, TraceCategory.Info, "Already aborting operation.");
					return;
				} // if
				// Starts the abort timeout window now, before _aborting blocks further timeout
				// resets.
				ResetTimeout();
				_aborting = true;
			} // lock
		} // Cancel

		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		public string Connect(string serverName)
		{
			return Connect(serverName, DefaultPort, SecurityMode.None);
		} // Connect

		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		public string Connect(string serverName, int serverPort)
		{
			return Connect(serverName, serverPort, SecurityMode.None);
		} // Connect

		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="security">The security mode to use for the connection.</param>
		public string Connect(string serverName, SecurityMode security)
		{
			return Connect(serverName, 0, security);
		} // Connect

		/// <summary>
		/// Opens the connection with the service provider.
		/// </summary>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		/// <param name="security">The security mode to use for the connection.</param>
		public string Connect(string serverName, int serverPort, SecurityMode security)
		{
			CheckConnectArgs(ref serverName, ref serverPort, security);
			return ConnectCore(serverName, serverPort, null, security);
		} // Connect

		/// <summary>
		/// Closes the connection with the service provider.
		/// </summary>
		public string Disconnect()
		{
			return DisconnectCore();
		} // Disconnect

		/// <summary>
		/// Signs in to an email service provider using specified credentials.
		/// </summary>
		/// <param name="userName">The user name of the account.</param>
		/// <param name="password">The password to use for authentication.</param>
		/// <param name="method">The authentication method to use for authentication.</param>
		public void Authenticate(string userName, string password, SmtpAuthenticationMethod method)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			} // if
			if (userName.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "userName");
			} // if
			if (password == null)
			{
				throw new ArgumentNullException("password");
			} // if
			if (password.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "password");
			} // if
			AuthenticateCore(userName, password, method);
		} // Authenticate

		/// <summary>
		/// Signs in to an OAuth-based email service provider.
		/// </summary>
		/// <param name="token">The token to use for authentication.</param>
		/// <param name="method">The authentication method to use for authentication.</param>
		public void Authenticate(string token, SmtpAuthenticationMethod method)
		{
			if (token == null)
			{
				throw new ArgumentNullException("token");
			} // if
			if (token.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "token");
			} // if
			if (method != SmtpAuthenticationMethod.OAuth20)
			{
				throw new SmtpException(string.Format("Authentication method {0} is not token-based.", method), MailClientExceptionStatus.OperationFailure);
			} // if
			AuthenticateCore(null, token, method);
		} // Authenticate

		/// <summary>
		/// Signs in to an email service provider using specified credentials.
		/// </summary>
		/// <param name="userName">The user name of the account.</param>
		/// <param name="password">The password to use for authentication.</param>
		public void Authenticate(string userName, string password)
		{
			Authenticate(userName, password, SmtpAuthenticationMethod.Auto);
		} // Authenticate

		/// <summary>
		/// Upgrades the plain connection to an encrypted TLS connection.
		/// </summary>
		public void UpgradeConnection()
		{
			UpgradeConnectionCore(null);
		} // UpgradeConnection

		private void SendMime(MimeMessage message, string sender, string recipients)
		{
			if (message == null)
			{
				throw new ArgumentNullException("mail");
			} // if
			MailAddress mailFrom;
			MailAddressCollection mailTo;
			ParseSenderAndRecipients(sender, recipients, out mailFrom, out mailTo, Config.AllowNullSender);
			SendCore(message, mailFrom, mailTo, true);
		} // SendMime

		private void SendMime(MimeMessage message)
		{
			SendMime(message, null, null);
		} // SendMime

		/// <summary>
		/// Sends a message via Mail object to the specified recipients, using explicit sender.
		/// </summary>
		/// <param name="mail">The Mail object containing a MIME message to send.</param>
		/// <param name="sender">The value to use on the MAIL command. Can be a null reference.</param>
		/// <param name="recipients">The value to use on the RCPT command. Can be a null reference.</param>
		public void Send(MailMessage mail, string sender, string recipients)
		{
			if (mail == null)
			{
				throw new ArgumentNullException("mail");
			} // if
			MailAddress mailFrom;
			MailAddressCollection mailTo;
			ParseSenderAndRecipients(sender, recipients, out mailFrom, out mailTo, Config.AllowNullSender);
			SendCore(mail, mailFrom, mailTo);
		} // Send

		/// <summary>
		/// Sends a message via Mail object to the sender and recipients specified in the message.
		/// </summary>
		/// <param name="mail">The Mail object containing a MIME message to send.</param>
		public void Send(MailMessage mail)
		{
			Send(mail, null, null);
		} // Send

		/// <summary>
		/// Sends a text message to the specified recipients.
		/// </summary>
		/// <param name="from">The email address of the sender.</param>
		/// <param name="to">The email addresses of the recipients separated by comma.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="body">The text of the message.</param>
		public void Send(string from, string to, string subject, string body)
		{
			SendCore(from, to, subject, body);
		} // Send

		/// <summary>
		/// Sends a message via the mail stream.
		/// </summary>
		/// <param name="input">A stream containing the MIME message to send.</param>
		public void Send(Stream input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			} // if
			SendCore(input);
		} // Send

		/// <summary>
		/// Sends a MIME message contained in the specified file.
		/// </summary>
		/// <param name="fileName">The path and name of a file containing the MIME message to send.</param>
		public void Send(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			} // if
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			} // if
			SendCore(fileName);
		} // Send

		/// <summary>
		/// Verifies existence of an email address.
		/// </summary>
		/// <param name="toEmailAddress">The email of the account to check.</param>
		public SmtpResponse Verify(string toEmailAddress)
		{
			return VerifyCore(ParseMailbox(toEmailAddress));
		} // Verify

		private MailAddress ParseMailbox(string toEmailAddress)
		{
			if (toEmailAddress == null)
			{
				throw new ArgumentNullException("toEmailAddress");
			} // if
			if (toEmailAddress.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "toEmailAddress");
			} // if
			int first = toEmailAddress.IndexOf('@');
			int last = toEmailAddress.LastIndexOf('@');
			// Exactly one '@' is allowed. "a@b@c" is rejected before parsing.
			if (first != last)
			{
				throw new ArgumentException("A specified mailbox is invalid.", "toEmailAddress");
			} // if
			MailAddress address;
			try
			{
				address = new MailAddress(toEmailAddress);
			}
			catch (MimeException exc)
			{
				throw new ArgumentException("A specified mailbox is invalid.", "toEmailAddress", exc);
			} // try-catch
			string host = address.Host;
			string user = address.User;
			if (host.Length == 0 || user.Length == 0)
			{
				throw new ArgumentException("A specified mailbox is invalid.", "toEmailAddress");
			} // if
			for (int i = 0; i < host.Length; i++)
			{
				char c = host[i];
				// The domain must be letters, digits, '-' or '.', so address literals are
				// rejected. The local part must be printable ASCII.
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '.')
				{
					continue;
				} // if
				throw new ArgumentException("A specified mailbox is invalid.", "toEmailAddress");
			} // for
			for (int i = 0; i < user.Length; i++)
			{
				char c = user[i];
				if (c < ' ' || c >= 127 || c == '@')
				{
					throw new ArgumentException("A specified mailbox is invalid.", "toEmailAddress");
				} // if
			} // for
			return address;
		} // ParseMailbox

		/// <summary>
		/// Sends a command to the server.
		/// </summary>
		/// <param name="command">The command to send.</param>
		public void SendCommand(string command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			} // if
			if (command.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "command");
			} // if
			SendCommandCore(command);
		} // SendCommand

		/// <summary>
		/// Reads a response from the server.
		/// </summary>
		public SmtpResponse ReadResponse()
		{
			return ReadResponseInternal();
		} // ReadResponse

		/// <summary>
		/// Returns a string that identifies this client instance.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}: {1}", FullName, _instanceId);
		} // ToString

		/// <summary>
		/// Sends NOOP command to the server processing anything to ensure the connection continues to be alive.
		/// </summary>
		public void KeepAlive()
		{
			ExecuteCommand("NOOP");
		} // KeepAlive
		#endregion

		#region Static methods
		private static void SendDirect(MimeMessage message, string serverName, int serverPort)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			} // if
			// A fresh client per call. Dispose in finally closes the connection even if connect or
			// send fails.
			Smtp client = new Smtp();
			try
			{
				client.Connect(serverName, serverPort);
				client.SendMime(message);
				client.Disconnect();
			}
			finally
			{
				client.Dispose();
			} // try-finally
		} // SendDirect

		/// <summary>
		/// Connects to the specified server and sends the message.
		/// </summary>
		/// <param name="message">The message to send.</param>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		public static void Send(MailMessage message, string serverName, int serverPort)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			} // if
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName");
			} // if
			if (serverName.Trim().Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			} // if
			if (serverPort < 1 || serverPort > 65535)
			{
				throw InternalUtils.GetArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
			} // if
			SendDirect(message.GetMimeMessage(), serverName, serverPort);
		} // Send

		/// <summary>
		/// Connects to the specified server and sends the MIME message contained in the specified file.
		/// </summary>
		/// <param name="fileName">The path and name of a file containing the MIME message to send.</param>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		public static void Send(string fileName, string serverName, int serverPort)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			} // if
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			} // if
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName");
			} // if
			if (serverName.Trim().Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			} // if
			if (serverPort < 1 || serverPort > 65535)
			{
				throw InternalUtils.GetArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
			} // if
			SendFileDirect(fileName, serverName, serverPort);
		} // Send

		private static void SendFileDirect(string fileName, string serverName, int serverPort)
		{
			MimeMessage message = new MimeMessage();
			message.Options = MimeOptions.LoadFull;
			message.Load(fileName);
			SendDirect(message, serverName, serverPort);
		} // SendFileDirect

		private static void SendTextDirect(string from, string to, string subject, string body, string serverName, int serverPort)
		{
			MimeMessage message = CreateMessage(from, to, subject, body);
			SendDirect(message, serverName, serverPort);
		} // SendTextDirect

		/// <summary>
		/// Connects to the specified server on the default port and sends the message.
		/// </summary>
		/// <param name="message">The message to send.</param>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		public static void Send(MailMessage message, string serverName)
		{
			Send(message, serverName, DefaultPort);
		} // Send

		/// <summary>
		/// Connects to the specified server on the default port and sends the MIME message contained in the specified file.
		/// </summary>
		/// <param name="fileName">The path and name of a file containing the MIME message to send.</param>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		public static void Send(string fileName, string serverName)
		{
			Send(fileName, serverName, DefaultPort);
		} // Send

		/// <summary>
		/// Connects to the specified server and sends a text message.
		/// </summary>
		/// <param name="from">The email address of the sender.</param>
		/// <param name="to">The email addresses of the recipients separated by comma.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="body">The text of the message.</param>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		/// <param name="serverPort">The port number of the server.</param>
		public static void Send(string from, string to, string subject, string body, string serverName, int serverPort)
		{
			if (serverPort < 1 || serverPort > 65535)
			{
				throw InternalUtils.GetArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
			} // if
			SendTextDirect(from, to, subject, body, serverName, serverPort);
		} // Send

		/// <summary>
		/// Connects to the specified server on the default port and sends a text message.
		/// </summary>
		/// <param name="from">The email address of the sender.</param>
		/// <param name="to">The email addresses of the recipients separated by comma.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="body">The text of the message.</param>
		/// <param name="serverName">The DNS name or IP address of the server.</param>
		public static void Send(string from, string to, string subject, string body, string serverName)
		{
			Send(from, to, subject, body, serverName, DefaultPort);
		} // Send

		private static void SendDirect(MimeMessage message, SmtpSendOptions configuration)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			} // if
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			} // if
			if (string.IsNullOrEmpty(configuration.ServerName))
			{
				throw new ArgumentException("Server name not specified in the configuration.", "configuration");
			} // if
			Smtp client = new Smtp();
			try
			{
				client.Config.AllowNullSender = configuration.AllowNullSender;
				client.Config.SendWithNoBuffer = configuration.SendWithNoBuffer;
				if (configuration.Proxy != null)
				{
					client.Proxy = configuration.Proxy;
				} // if
				SslConfig sslConfig = configuration.SslConfiguration;
				// A client certificate replaces the certificate provider on a copy of the supplied
				// SSL configuration. The caller's configuration is left unchanged.
				if (configuration.ClientCertificate != null)
				{
					if (sslConfig == null)
					{
						sslConfig = new SslConfig();
					}
					else
					{
						sslConfig = sslConfig.GetSslConfig();
					} // if-else
					sslConfig.CertificateRequestHandler = StaticCertificateProvider.Create(configuration.ClientCertificate);
				} // if
				client.ConnectWithSsl(configuration.ServerName, configuration.ServerPort, sslConfig, configuration.Security);
				// Authentication is attempted only when both a user name and a password are given.
				// Otherwise the message is sent without AUTH.
				if (!string.IsNullOrEmpty(configuration.UserName) && configuration.Password != null)
				{
					client.Authenticate(configuration.UserName, configuration.Password, configuration.AuthenticationMethod);
				} // if
				client.SendMime(message);
				client.Disconnect();
			}
			finally
			{
				client.Dispose();
			} // try-finally
		} // SendDirect

		/// <summary>
		/// Connects to the server described by the options and sends the message.
		/// </summary>
		/// <param name="message">The message to send.</param>
		/// <param name="configuration">The connection and authentication options.</param>
		public static void Send(MailMessage message, SmtpSendOptions configuration)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			} // if
			SendDirect(message.GetMimeMessage(), configuration);
		} // Send

		/// <summary>
		/// Connects to the server described by the options and sends the MIME message contained in the specified file.
		/// </summary>
		/// <param name="fileName">The path and name of a file containing the MIME message to send.</param>
		/// <param name="configuration">The connection and authentication options.</param>
		public static void Send(string fileName, SmtpSendOptions configuration)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			} // if
			if (fileName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "fileName");
			} // if
			SendFileDirect(fileName, configuration);
		} // Send

		private static void SendFileDirect(string fileName, SmtpSendOptions configuration)
		{
			MimeMessage message = new MimeMessage();
			message.Options = MimeOptions.LoadFull;
			message.Load(fileName);
			SendDirect(message, configuration);
		} // SendFileDirect

		/// <summary>
		/// Connects to the server described by the options and sends a text message.
		/// </summary>
		/// <param name="from">The email address of the sender.</param>
		/// <param name="to">The email addresses of the recipients separated by comma.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="body">The text of the message.</param>
		/// <param name="configuration">The connection and authentication options.</param>
		public static void Send(string from, string to, string subject, string body, SmtpSendOptions configuration)
		{
			SendTextDirect(from, to, subject, body, configuration);
		} // Send

		private static void SendTextDirect(string from, string to, string subject, string body, SmtpSendOptions configuration)
		{
			MimeMessage message = CreateMessage(from, to, subject, body);
			SendDirect(message, configuration);
		} // SendTextDirect

		/// <summary>
		/// Returns the list of Mail eXchange servers for the specified domain.
		/// </summary>
		/// <param name="domain">The domain name to get MX records of.</param>
		public static string[] ResolveDomainMx(string domain)
		{
			// An endpoint that resolves directly (for example an IP literal) skips the MX query.
			IPEndPoint endPoint = NetworkHelper.GetEndPoint(domain, DefaultPort);
			if (endPoint == null)
			{
				string[] dnsServers;
				try
				{
					dnsServers = DnsSettings.GetDnsServers();
				}
				catch (Exception exc)
				{
					throw new SmtpException("Unable to determine DNS servers.", exc, MailClientExceptionStatus.UnknownHost);
				} // try-catch
				// Only the first configured DNS server is queried, with a 10-second limit.
				if (dnsServers.Length != 0)
				{
					endPoint = NetworkHelper.GetEndPoint(dnsServers[0], DefaultPort);
					if (endPoint != null)
					{
						string[] servers = MxResolver.Query(endPoint.Address, domain, 10000);
						if (servers.Length != 0)
						{
							return servers;
						} // if
					} // if
				} // if
			} // if
			// With no MX answer, the domain's own address records are used. If it resolves, the
			// domain itself is returned as the only exchanger.
			IPHostEntry entry;
			try
			{
				entry = Dns.GetHostEntry(domain);
			}
			catch (SocketException exc)
			{
				int errorCode = exc.ErrorCode;
				// These resolver errors mean the name is unknown, and they produce an empty list
				// instead of an exception.
				if (errorCode == 10109 || errorCode == 11001 || errorCode == 11004)
				{
					return new string[0];
				} // if
				throw new SmtpException(Utils.GetSocketErrorMessage(exc), exc, MailClientExceptionStatus.UnknownHost);
			} // try-catch
			endPoint = NetworkHelper.GetEndPoint(entry, DefaultPort);
			if (endPoint == null)
			{
				return new string[0];
			} // if
			return new string[] { domain };
		} // ResolveDomainMx
		#endregion
	}  // Smtp
}  // ComponentPro.Net.Mail
