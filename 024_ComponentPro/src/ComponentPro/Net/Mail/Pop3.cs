/*
 * Runs one POP3 client session over a Pop3Channel, from connect and optional TLS through
 * capability discovery and login to mailbox commands such as STAT-backed stats, LIST, UIDL, TOP,
 * RETR, DELE and RSET. Each public operation enters through BeginOperation, which sets a busy flag
 * so that a second call fails at once instead of waiting, and it leaves through EndOperation. In
 * between, Execute sends one command line and parses the status line, and ReadDataLine or
 * DownloadData consume any multiline body up to the lone "." terminator. SetState enforces the
 * command order: a command can be sent only from Ready, so each response must be read fully before
 * the next command goes out. The LIST, UIDL and STAT results are cached in fields that DELE and
 * RSET invalidate, and Reset clears them whenever the connection closes. Connect must succeed
 * before Authenticate, and most mailbox commands require an authenticated session.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Collections;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Security;

using ComponentPro.Diagnostics;
using ComponentPro.Licensing.Mail;
using ComponentPro.Security;
using ComponentPro.IO;

namespace ComponentPro.Net.Mail
{
    public partial class Pop3 : Component, IAsyncOperationOwner
    {
		#region Event Notification Methods

        /// <summary>
        /// Traces the transition and then raises StateChanged with the current asyncOp, so
        /// asynchronous callers receive the event on their own synchronization context.
        /// </summary>
        private void RaiseStateChanged( MailClientState oldState, MailClientState newState )
        {
            WriteTrace( TraceEventType.Verbose, MailTraceSource.A, "State changed from '{0}' to '{1}'.", oldState, newState );
            OnStateChanged( this, new MailClientStateChangedEventArgs( asyncOp, oldState, newState ) );

		}

        /// <summary>
        /// Raises CommandResponse with only the command side filled in. Login passes masked text
        /// here instead of the real credentials.
        /// </summary>
        private void RaiseCommandSent( string command )
        {
            WriteTrace( TraceEventType.Information, MailTraceSource.B, command );
            OnCommandResponse( this, new CommandResponseEventArgs( command, null, asyncOp ) );
        }

        /// <summary>
        /// Raises CommandResponse with only the response side filled in. ReadResponseInternal also
        /// calls this directly for raw status lines.
        /// </summary>
        internal void RaiseResponseReceived( string response )
        {
            WriteTrace( TraceEventType.Information, MailTraceSource.C, response );
            OnCommandResponse( this, new CommandResponseEventArgs( null, response, asyncOp ) );
        }

		#endregion

        #region XTrace Methods

        internal void WriteTrace( TraceEventType eventType, MailTraceSource source, string message )
        {
            XTrace.Default.WriteLine( this, eventType, source.ToString(), message );
        }

        internal void WriteTrace( TraceEventType eventType, MailTraceSource source, string message, byte[] data, int offset, int count )
        {
            XTrace.Default.WriteLine( this, eventType, source.ToString(), message, data, offset, count );
        }

        internal void WriteTrace( TraceEventType eventType, MailTraceSource source, string format, params object[] args )
        {
            XTrace.Default.WriteLine( this, eventType, source.ToString(), format, args );
        }

        #endregion

        #region Test/Update State Methods

        /// <summary>
        /// Acts as a non-reentrant gate: it claims the object for one operation or throws. It never
        /// blocks waiting for the running operation to finish.
        /// </summary>
        private void BeginOperation()
        {
            // The Monitor.Enter overload with a ref flag guarantees that Exit runs only when the
            // lock was really acquired, even if Enter itself is interrupted.
            bool taken = false;
			try
			{
	            Monitor.Enter( syncRoot, ref taken );
	            // A concurrent or nested public call fails with NotFinished. Internal helpers that
	            // are called from inside an operation must therefore not call BeginOperation
	            // again.
	            if ( busy )
	            {
	                WriteTrace( TraceEventType.Error, MailTraceSource.A, "Another operation is pending." );
	                throw new Pop3Exception( "Another operation is pending.", MailClientExceptionStatus.NotFinished );
	            }
	            if ( state == MailClientState.Disposed )
	                throw new ObjectDisposedException( ObjectName, "Object was disposed." );
	            // Setting busy is the whole claim. The lock is held only for this check-and-set,
	            // not for the operation itself.
	            busy = true;
            }
			finally
			{
	            if ( taken ) Monitor.Exit( syncRoot );
			}
		}

        /// <summary>
        /// Releases the busy claim and clears any pending abort, so a later operation does not
        /// start with aborting already set.
        /// </summary>
        private void EndOperation()
        {
			bool taken = false;
			try
			{
	            Monitor.Enter( syncRoot, ref taken );
	            // When a failure has closed the connection, Reset has already cleared busy and the
	            // state is Disconnected. That case is accepted here so the finally blocks can
	            // still call EndOperation without throwing.
	            if ( ( !busy ) && ( state != MailClientState.Disconnected ) )
	            {
	                WriteTrace( TraceEventType.Error, MailTraceSource.A, "Pop3 object is not locked." );
	                throw new InvalidOperationException( "Pop3 object is not locked." );
	            }
	            busy = false;
	            aborting = false;
            }
			finally
			{
	            if ( taken ) Monitor.Exit( syncRoot );
			}
        }

        /// <summary>
        /// Updates the transfer state and reports it through Progress with zero byte counts. The
        /// check before the lock skips redundant events when the state does not change.
        /// </summary>
        private void SetTransferState( MailClientTransferState newState )
        {
            if ( transferState == newState ) return;

			bool taken = false;
			try
			{
	            Monitor.Enter( syncRoot, ref taken );
	            transferState = newState;
            }
			finally
			{
	            if ( taken ) Monitor.Exit( syncRoot );
			}

            OnProgress( this, new Pop3ProgressEventArgs( asyncOp, transferState, 0, 0 ) );
        }

        /// <summary>
        /// Enforces the allowed state transitions. Setting the current state again is a no-op, so
        /// repeated calls such as SetState(Ready) do not raise events.
        /// </summary>
        private void SetState( MailClientState newState )
        {
			if ( state == newState ) return;

			MailClientState oldState = state;

			switch ( oldState )
			{
				// From Disconnected, only Connecting and Disposed are allowed. Any protocol step
				// attempted after the connection dropped therefore fails with "Not connected".
				case MailClientState.Disconnected:
				{
					switch ( newState )
					{
						case MailClientState.Connecting:
						case MailClientState.Disposed:
							state = newState;
							RaiseStateChanged( oldState, newState );
							break;
						default:
							throw new InvalidOperationException( "Not connected to the server." );
					}
					break;
				}
				// Once the object is disposed, every further transition throws, which stops work
				// that is still in flight.
				case MailClientState.Disposed:
					throw new ObjectDisposedException( ObjectName );
                default:
                    switch ( newState )
                    {
                        case MailClientState.Connecting:
                            throw new InvalidOperationException( "Already connected to the server." );
                        // Sending is allowed only from Ready. If Reading or Downloading is still
                        // active, the previous response has not been fully consumed, and sending
                        // now would desynchronise the protocol stream.
                        case MailClientState.Sending:
                            if ( oldState != MailClientState.Ready )
                                throw new InvalidOperationException( "Cannot send another command to the server because the previous one has not completed." );
                            goto default;
                        default:
                            state = newState;
                            RaiseStateChanged(oldState, newState);
                            break;
                    }
                    break;
			}
        }

		#endregion

		#region Private Methods

        /// <summary>
        /// Checks only the connected flag, which ConnectInternal sets after the welcome and CAPA
        /// steps succeed.
        /// </summary>
        private void EnsureConnected()
        {
            if ( !connected )
                throw new InvalidOperationException( "Not connected to the server." );
        }

        /// <summary>
        /// Login is checked after connection, so a closed session reports "Not connected" rather
        /// than LoginRequired.
        /// </summary>
        private void EnsureAuthenticated()
        {
            EnsureConnected();

            if ( !authenticated )
                throw new Pop3Exception( "The operation cannot be performed before a successful login.", MailClientExceptionStatus.LoginRequired );
        }

		#endregion

		#region IDisposable

		/// <summary>
		/// Marks the object Disposed under the lock first, so a concurrent operation sees the new
		/// state through SetState, ReadLine or HandleException and stops.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			bool taken = false;
			MailClientState oldState;
			try
			{
				Monitor.Enter( syncRoot, ref taken );
				if ( state != MailClientState.Disposed )
				{
					oldState = state;
					state = MailClientState.Disposed;
					// The state-changed event is raised only on explicit disposal, not from the
					// finalizer path.
					if ( disposing )
		                RaiseStateChanged( oldState, MailClientState.Disposed );
				}
			}
			finally { if ( taken ) Monitor.Exit( syncRoot ); }

			// Explicit disposal closes the channel. The finalizer path only clears fields and does
			// not touch the managed channel object.
			if ( disposing )
				CloseConnection();
			else Reset();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Closes the channel and clears the connected flag. Because Reset also clears busy, a
		/// failing operation's EndOperation still succeeds once the state is Disconnected.
		/// </summary>
		private void CloseConnection()
		{
			Pop3Channel current = connection;
			if ( current != null )
				current.Close();
			connected = false;
			SetTransferState( MailClientTransferState.None );
			// After disposal the state must stay Disposed, so the Disconnected transition and the
			// field reset are skipped.
			if ( state != MailClientState.Disposed )
			{
				SetState( MailClientState.Disconnected );
				Reset();
			}
		}

		/// <summary>
		/// Returns every per-session field to its unconnected default under the lock. This includes
		/// the caches, the login result, the server quirk flags and the raw-response state.
		/// </summary>
		private void Reset()
		{
			bool taken = false;
			try
			{
				Monitor.Enter( syncRoot, ref taken );
				connection = null;
	            asyncOp = null;
	            busy = false;
	            aborting = false;
	            lastActivity = 0;
	            connected = false;
	            authenticated = false;
	            capabilities = null;
	            // Both fields share one empty array, so SupportedAuthenticationMethods returns an
	            // empty list, not null, before the next capability detection.
	            authMethods = new Pop3AuthenticationMethod[] { };
				supportedAuthMethods = authMethods;
				apopTimestamp = null;
				isExchangeServer = false;
				isExchange2000 = false;
				isIesMailServer = false;
	            sizeListCache = null;
	            uniqueIdListCache = null;
	            uniqueIdTable = null;
	            // The value -1 marks the STAT values as unknown, so GetMailboxStat issues a fresh
	            // STAT.
	            statMessageCount = -1;
	            statMailboxSize = -1;
	            // The value -1 means no raw command sent by SendCommandInternal is awaiting
	            // ReadResponse.
	            responseState = -1;
	            responseBytes = 0;
                host = null;
                port = 0;
				authenticatedUser = null;
				welcome = null;
				secured = false;
			}
			finally
			{
				if ( taken ) Monitor.Exit( syncRoot );
			}
		}

		/// <summary>
		/// While aborting, the activity clock is frozen. Cancel stamps it once before setting the
		/// flag, so CheckTimeout measures the abort grace period from that moment.
		/// </summary>
		private void ResetActivity()
		{
			if ( !aborting )
				lastActivity = Environment.TickCount;
		}

		/// <summary>
		/// Called during blocking waits, and throws once the idle time exceeds the configured
		/// limits. Example: with timeout 60000, a gap of 61000 ms raises Timeout, and after Cancel
		/// with abortTimeout 3000, a gap of 3001 ms raises OperationCancelled.
		/// </summary>
		internal void CheckTimeout()
		{
			bool taken = false;
			int elapsed;
			try
			{
				Monitor.Enter( syncRoot, ref taken );
				elapsed = Environment.TickCount - lastActivity;
				// A timeout of -1, as set by the Timeout property for values below 1, fails the
				// positive check and disables this limit.
				if ( ( timeout > 0 ) && ( elapsed > timeout ) )
					throw new Pop3Exception( "Timeout exceeded.", MailClientExceptionStatus.Timeout );
				if ( ( aborting ) && ( abortTimeout > 0 ) && ( elapsed > abortTimeout ) )
	                throw new Pop3Exception( "The operation was aborted.", MailClientExceptionStatus.OperationCancelled );
            }
			finally
			{
				if ( taken ) Monitor.Exit( syncRoot );
			}
		}

		internal bool IsAborting
		{
			get
			{
				return ( aborting );
			}
		}

		/// <summary>
		/// Polls the wait handle every 50 ms, so timeouts and cancellation are noticed within about
		/// that interval while an asynchronous socket call is pending.
		/// </summary>
		internal void WaitForCompletion( IAsyncResult asyncResult )
		{
			while ( !asyncResult.AsyncWaitHandle.WaitOne( 50, true ) )
				CheckTimeout();
		}

		/// <summary>
		/// Traces every failure and otherwise lets the caller rethrow the original exception. Only
		/// when the object was disposed mid-operation is the error replaced by an OperationFailure
		/// that wraps it.
		/// </summary>
		private void HandleException( Exception exception )
		{
			WriteTrace( TraceEventType.Error, MailTraceSource.A, exception.ToString() );

			if ( ( state == MailClientState.Disposed ) && ( !( exception is ObjectDisposedException ) ) )
				throw new Pop3Exception( "The object was disposed while an operation was in progress.", exception, MailClientExceptionStatus.OperationFailure );
		}

		#endregion

		#region Protocol Methods

		/// <summary>
		/// Sends one command and reads its status line. With allowError true, a -ERR reply returns
		/// null instead of throwing, which lets CAPA probing tolerate servers without that command.
		/// </summary>
		private string Execute( string command, bool multiline, bool allowError )
		{
		    SendCommandLine(command, null);
		    string status;
		    return (ReadResponseLine(multiline, allowError, out status));
		}

		private string Execute( string command, bool multiline )
		{
		    SendCommandLine(command, null);
		    string status;
		    return (ReadResponseLine(multiline, false, out status));
		}

        /// <summary>
        /// The logText overload sends the real command but reports logText to trace and events,
        /// which Login uses to mask credentials.
        /// </summary>
        private string Execute(string command, string logText, bool multiline)
        {
            SendCommandLine(command, logText);
            string status;
            return (ReadResponseLine(multiline, false, out status));
        }

        /// <summary>
        /// Sends one CRLF-terminated command and moves the state from Sending to Reading. A closed
        /// connection or socket error closes the channel before the error propagates.
        /// </summary>
        private void SendCommandLine(string command, string logText)
        {
			try
			{
				// This throws unless the state is Ready, so a command cannot be sent while the
				// previous response is still unread.
				SetState( MailClientState.Sending );
				ResetActivity();
				// The configured Encoding is applied to the whole line. For example, "USER name"
				// becomes the bytes of "USER name\r\n".
				byte[] data = encoding.GetBytes( command + "\r\n" );
				connection.Send( data );
				if ( logText == null )
                    RaiseCommandSent( command );
				else RaiseCommandSent( logText );
				SetState( MailClientState.Reading );
			}
			catch ( Pop3Exception ex ) when ( ex.Status == MailClientExceptionStatus.ConnectionClosed )
			{
				// Only a Pop3Exception carrying ConnectionClosed takes this path, by way of the
				// exception filter. Other Pop3Exceptions propagate with the connection left open.
				CloseConnection();
                throw;
            }
			catch ( SocketException ex )
			{
				CloseConnection();
				throw new Pop3Exception( ex.Message, ex, MailClientExceptionStatus.SocketError );
			}
        }

        /// <summary>
        /// Reads one raw protocol line, refreshing the activity clock first so that the wait for
        /// the reply is timed from now.
        /// </summary>
        private string ReadLine()
		{
			try
			{
	            if ( state == MailClientState.Disposed )
		            throw new ObjectDisposedException( ObjectName );
	            ResetActivity();
				int length;
				string line = connection.ReadLine( out length );
	            return ( line );
			}
			catch ( Pop3Exception ex ) when ( ex.Status == MailClientExceptionStatus.ConnectionClosed )
			{
				CloseConnection();
                throw;
            }
  			catch ( SocketException ex )
			{
				CloseConnection();
				throw new Pop3Exception( ex.Message, ex, MailClientExceptionStatus.SocketError );
			}
        }

        /// <summary>
        /// Splits a status line into a status token and its text, and moves the state to Ready or
        /// to Downloading when a body follows. Example: "+OK 2 200" gives status "+OK" and returns
        /// "2 200", while "+ abc" (a SASL continuation) gives status "+" and returns "abc".
        /// </summary>
        private string ReadResponseLine( bool multiline, bool allowError, out string status )
        {
			string response = ReadLine();
			RaiseResponseReceived(response);
			// A line shorter than two characters cannot hold "+ " or "-ERR", so it is rejected
			// before any indexing.
			if ( response.Length < 2 )
			    throw new Pop3Exception( "Invalid response.", MailClientExceptionStatus.InvalidResponse );
			// A "+" that is neither "+OK" nor followed by a space, such as "+X", is treated as
			// invalid.
			if ( response[ 0 ] == '+' )
			{
				if ( response.StartsWith( "+OK" ) )
				{
					status = "+OK";
					response = response.Substring( 3 );
				}
				else if ( response[ 1 ] == ' ' )
				{
					status = "+";
					response = response.Substring( 2 );
				}
				else
				    throw new Pop3Exception( "Invalid response.", MailClientExceptionStatus.InvalidResponse );
				// A multiline reply leaves the state in Downloading, so ReadDataLine or
				// DownloadData must consume the body before the next command is allowed.
				if ( !multiline )
					SetState( MailClientState.Ready );
				else
					SetState( MailClientState.Downloading );
				return ( response.Trim() );
			}
			else if ( response.StartsWith( "-ERR" ) )
			{
				// The error text without the "-ERR" prefix becomes the exception message. An empty
				// remainder is replaced by "Unknown error." so the exception always has text.
				response = response.Substring( 4 ).Trim();
				if ( response.Length == 0 ) response = "Unknown error.";
				// The state returns to Ready before the error is reported, because a -ERR reply
				// never has a body. This keeps the session usable for the next command.
				SetState( MailClientState.Ready );
				if ( allowError )
				{
					status = "-ERR";
					return null;
				}
				else
					throw new Pop3Exception( response, MailClientExceptionStatus.ProtocolError );
			}
			else
			    throw new Pop3Exception( "Invalid response.", MailClientExceptionStatus.InvalidResponse );
        }

        /// <summary>
        /// Reads one line of a multiline body. It undoes dot-stuffing and returns null on the lone
        /// "." terminator, after setting the state back to Ready. Example: "..x" returns ".x".
        /// </summary>
        private string ReadDataLine(out int length)
        {
			if ( state == MailClientState.Disposed )
				throw new ObjectDisposedException( ObjectName );
			ResetActivity();
			string line;
			try
			{
				line = connection.ReadLine( out length );
                // The data line is traced at Verbose level only; it does not raise
                // CommandResponse.
                WriteTrace( TraceEventType.Verbose, MailTraceSource.C, "{0}", line );

			}
			catch ( Pop3Exception ex ) when ( ex.Status == MailClientExceptionStatus.ConnectionClosed )
			{
				CloseConnection();
                throw;
            }
			catch ( SocketException ex )
			{
				CloseConnection();
				throw new Pop3Exception( ex.Message, ex, MailClientExceptionStatus.SocketError );
			}

			// An empty line is rejected as an invalid response and is not returned as an empty
			// entry.
			if ( line.Length == 0 )
			    throw new Pop3Exception( "Invalid response.", MailClientExceptionStatus.InvalidResponse );
			if ( line[ 0 ] == '.' )
			{
				if ( line.Length == 1 )
				{
					SetState( MailClientState.Ready );
					return null;
				}
				else return line.Substring( 1 );
			}
			else return line;
        }

        /// <summary>
        /// Streams a multiline body through Pop3DownloadStream into the caller's stream and returns
        /// the number of bytes read from the connection. Progress is raised after every non-empty
        /// chunk with the running total.
        /// </summary>
        private long DownloadData( Stream outerStream )
        {
			try
			{
				SetTransferState( MailClientTransferState.Downloading );
				// The wrapper decides when the terminator has been seen, through Terminated. It
				// also receives the flag for the server variant detected from the welcome line.
				var stream = new Pop3DownloadStream( outerStream );
				stream.IsExchange2000 = isExchange2000;
				long count = 0;
				do
				{
					if ( state == MailClientState.Disposed )
						throw new ObjectDisposedException( ObjectName );
					ResetActivity();
					// Lenient line-ending handling is enabled when the welcome identified a
					// specific server family or when the configuration asks for it.
					int localCount = connection.ReadDataLine( stream, isExchangeServer || Config.AcceptInvalidEndings );
		            count += localCount;
		            if ( localCount > 0 )
				        OnProgress( this, new Pop3ProgressEventArgs( asyncOp, transferState, count, localCount ) );
				}
				while ( !stream.Terminated );
				// The transfer state and protocol state are reset before Flush and Finish, so the
				// session is Ready even if the caller's stream then fails.
				SetTransferState( MailClientTransferState.None );
				SetState( MailClientState.Ready );
				stream.Flush();
                stream.Finish();
                return ( count );
			}
			catch ( Pop3Exception ex ) when ( ex.Status == MailClientExceptionStatus.ConnectionClosed )
			{
				// After the connection closes, the transfer state is cleared explicitly as well,
				// so Progress reports that no download is running.
				CloseConnection();
				SetTransferState( MailClientTransferState.None );
                throw;
            }
			catch ( SocketException ex )
			{
				CloseConnection();
				throw new Pop3Exception( ex.Message, ex, MailClientExceptionStatus.SocketError );
			}
			catch
			{
				// If a callback exception is thrown, it needs to bubble up unchanged and without disposing the stream.
				SetTransferState( MailClientTransferState.None );
				throw;
			}
        }

		#endregion

		#region Public Connection Methods

        /// <summary>
        /// Normalises and validates the target. The host is trimmed, and a port of 0 becomes 110,
        /// or 995 in Implicit mode. For example, Connect("host", SecurityMode.Implicit) ends up on
        /// port 995.
        /// </summary>
        private void ValidateServer( ref string serverName, ref int serverPort, SecurityMode security )
        {
			if ( serverName == null )
			    throw new ArgumentNullException( "serverName" );
			serverName = serverName.Trim();
			if ( serverName.Length == 0 ) throw new ArgumentException( "Hostname cannot be empty.", "serverName" );
			if ( serverPort == 0 )
			{
			    if ( security != SecurityMode.Implicit ) serverPort = DefaultPort;
			    else serverPort = DefaultImplicitSslPort;
			}
			if ( !NetworkHelpers.IsValidHostName( serverName ) )
			    throw new ArgumentException( "Hostname is invalid.", "serverName" );
			// The range check runs after the default substitution, so only explicit out-of-range
			// values such as -1 or 70000 are rejected here.
			if ( ( serverPort < 1 ) || ( serverPort > 65535 ) )
			    throw new ArgumentOutOfRangeException( "serverPort", serverPort, "Port is out of range of valid values." );
        }

        /// <summary>
        /// Opens the channel, optionally wraps it in TLS, reads the welcome, derives server quirks
        /// and the APOP timestamp, runs CAPA, and then optionally upgrades with STLS. On success it
        /// returns the welcome text without its status prefix.
        /// </summary>
        private string ConnectInternal( string serverName, int serverPort, SslConfig sslConfig, SecurityMode security )
        {
			BeginOperation();
			try
			{
				try
				{
					SetState( MailClientState.Connecting );
					ResetActivity();
					WriteTrace( TraceEventType.Information, MailTraceSource.A, "Connecting to {0}:{1} through proxy {4} [{2} v{3} (Evaluation Version)].", serverName, serverPort, "UltimateMail", GetType().Assembly.GetName().Version, proxy != null ? proxy.ToString() : "NONE" );
					// host and port are stored before TLS setup, because PrepareSslConfig falls
					// back to ServerName for the certificate common name.
					connection = new Pop3Channel( this, proxy, serverName, serverPort );
	                host = serverName;
	                port = serverPort;

					// In Implicit mode, TLS is negotiated before any protocol byte, so the welcome
					// line is already read over the secured channel.
					if ( security == SecurityMode.Implicit )
					{
						sslConfig = PrepareSslConfig( sslConfig, asyncOp );
						connection.Secure( sslConfig );
                        secured = true;
                    }

					// The state moves straight from Connecting to Reading, because the server
					// speaks first and no command is sent for the welcome.
					SetState( MailClientState.Reading );

					// Try to read the welcome message.
					string status;
					welcome = ReadResponseLine( false, false, out status );

                    // Get remote server software identification.
                    isExchangeServer = welcome.IndexOf( "Exchange Server" ) >= 0;
					isExchange2000 = welcome.IndexOf( "Exchange 2000" ) >= 0;
					isIesMailServer = welcome.IndexOf( "I&ES Mail Server" ) >= 0;

					// Takes the first angle-bracketed token of the welcome as the APOP timestamp.
					// Example: "+OK ready <abc.123>" yields "<abc.123>", and the angle brackets
					// are kept, as the digest input requires.
					Regex timestampRegex = new Regex( @"(<[^>]+>)", RegexOptions.IgnoreCase );
					Match timestampMatch = timestampRegex.Match( welcome );
					if ( timestampMatch.Success && ( timestampMatch.Groups.Count == 2 ) )
					{
						apopTimestamp = timestampMatch.Groups[ 1 ].Value;
						if ( apopTimestamp.Length <= 2 ) apopTimestamp = null;
					}

					// CAPA runs before connected is set, so any failure here leaves the object
					// unconnected and the catch blocks close the channel.
					DetectCapabilities();
					connected = true;

					// In Explicit mode, STLS follows CAPA, and StartTls then repeats capability
					// detection over the secured channel.
					if ( security == SecurityMode.Explicit )
					    StartTls( sslConfig );

					// On success the busy flag is released here. On failure, CloseConnection
					// resets busy, which is why no finally block calls EndOperation.
					EndOperation();
					return ( welcome );
				}
				catch ( SocketException ex )
				{
					CloseConnection();
					throw new Pop3Exception( ex.Message, ex, MailClientExceptionStatus.SocketError );
				}
				catch ( ProxySocketException ex )
				{
					CloseConnection();
					MailClientExceptionStatus status;
					// Maps proxy-level failure kinds onto the mail client statuses. Kinds without
					// a match are reported as SocketError.
					switch ( ex.Status )
					{
                        case ProxySocketExceptionStatus.ConnectionFailed: status = MailClientExceptionStatus.ConnectionFailed; break;
                        case ProxySocketExceptionStatus.UnknownHost: status = MailClientExceptionStatus.UnknownHost; break;
                        case ProxySocketExceptionStatus.UnknownProxyHost: status = MailClientExceptionStatus.UnknownProxyHost; break;
                        case ProxySocketExceptionStatus.ConnectionClosed: status = MailClientExceptionStatus.ConnectionClosed; break;
                        default: status = MailClientExceptionStatus.SocketError; break;
                    }
					throw new Pop3Exception( ex.Message, ex, status );
				}
				catch
				{
					// Any other failure, including protocol errors in the welcome or CAPA, still
					// closes the channel so that no half-open session is left behind.
					CloseConnection();
                    throw;
                }
			}
			catch ( Exception ex ) { HandleException( ex ); throw; }
        }

        /// <summary>
        /// Ends the session. It sends QUIT (after RSET when rollback is requested and the user is
        /// logged in) only when the protocol is idle. The channel is always closed, and the
        /// server's goodbye text is returned when there was one.
        /// </summary>
        private string DisconnectInternal( bool rollbackChanges )
        {
			BeginOperation();
			try
			{
				// An already disconnected object returns an empty string instead of failing.
				if ( state == MailClientState.Disconnected ) { EndOperation(); return ( "" ); }

				try
				{
					// If the state is not Ready, a response is still pending, so no QUIT is sent
					// and the connection is simply closed.
					if ( state == MailClientState.Ready )
					{
						// RSET undoes any DELE marks, so closing with QUIT then removes no
						// messages.
						if ( rollbackChanges && authenticated )
						    Execute("RSET", false);
						// QUIT is passed as multiline, which leaves the state in Downloading until
						// the finally block's CloseConnection resets everything. A failed QUIT or
						// RSET is ignored, because the connection is closed either way.
						return ( Execute( "QUIT", true ) );
					}
				}
				catch ( InvalidOperationException ) { }
				catch ( Pop3Exception ) { }
				finally { CloseConnection(); }
				return ( "" );
			}
			catch ( Exception ex ) { HandleException( ex ); throw; }
        }

		#endregion

		#region Protocol Discovery Methods

		/// <summary>
		/// Looks up one capability line by name, case-insensitively, in the stored CAPA text. It
		/// returns the rest of the line, an empty string if the name stands alone, or null if
		/// absent. Example: "SASL PLAIN LOGIN\nTOP\n" gives "PLAIN LOGIN" for SASL and "" for TOP.
		/// </summary>
		private string GetCapability( string name )
        {
			// The Multiline option makes ^ and $ match at each stored line break, so every
			// capability line is tested on its own.
			string pattern = string.Format( CultureInfo.InvariantCulture, @"^{0}(?:\x20(.*))?$", name );
			Regex capabilityRegex = new Regex( pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline );
			Match match = capabilityRegex.Match( capabilities );
			if ( !match.Success ) return ( null );
			else return ( match.Result( "$1" ) );
        }

        /// <summary>
        /// Builds the authentication method lists from CAPA and the welcome. ClearText is always
        /// present, SASL methods are added when listed, and APOP is put first when a timestamp
        /// exists and no exclusion applies.
        /// </summary>
        private void DetectCapabilities()
        {
			// Allowing -ERR returns null for servers without CAPA, and the welcome heuristics
			// below then decide whether APOP is allowed.
			string response = Execute( "CAPA", true, true );
			ArrayList methods = new ArrayList();
			methods.Add( Pop3AuthenticationMethod.ClearText );
			bool noApop = false;
			// Without CAPA, APOP is excluded when the welcome ends with ">" or starts with either
			// of two specific server banners.
			noApop |= ( ( response == null ) && ( welcome.EndsWith( ">" ) ) );
			noApop |= ( ( response == null ) && ( welcome.StartsWith( "Microsoft Windows POP3 Service" ) ) );
			noApop |= ( ( response == null ) && ( welcome.StartsWith( "Lotus Notes POP3 server version X2.0" ) ) );
			if ( response != null )
			{
				int length;
				string line;
				long total = 0;
				StringBuilder builder = new StringBuilder();
				// Each capability line is joined with "\n", so the regex in GetCapability can
				// anchor on line boundaries.
				while ( ( line = ReadDataLine( out length ) ) != null )
				{
					if ( length > 0 ) { total += length; OnProgress( this, new Pop3ProgressEventArgs( asyncOp, transferState, total, length ) ); }
					builder.Append( line );
					builder.Append( '\n' );
				}
				capabilities = builder.ToString();
				string implementation = GetCapability( "IMPLEMENTATION" );
				string sasl = GetCapability( "SASL" );
				// APOP is excluded when the IMPLEMENTATION capability names this particular
				// server.
				if ( implementation == "QuarkMail Server" ) noApop = true;
				if ( sasl != null )
				{
					// Padding the uppercased list with spaces makes every token match whole.
					// Example: "cram-md5 plain" becomes " CRAM-MD5 PLAIN ", which adds SaslCramMD5
					// and SaslPlain but would not match " LOGIN ".
					sasl = " " + sasl.ToUpper( CultureInfo.InvariantCulture ) + " ";
					if ( sasl.IndexOf( " CRAM-MD5 " ) >= 0 )
					    methods.Add( Pop3AuthenticationMethod.SaslCramMD5 );
					if ( sasl.IndexOf( " DIGEST-MD5 " ) >= 0 )
					    methods.Add( Pop3AuthenticationMethod.SaslDigestMD5 );
					// PLAIN and LOGIN are withheld when IMPLEMENTATION reports this exact
					// identifier.
					if ( ( sasl.IndexOf( " PLAIN " ) >= 0 ) && ( implementation != "Ipswitch_IMail_8.0" ) )
					    methods.Add( Pop3AuthenticationMethod.SaslPlain );
					if ( ( sasl.IndexOf( " LOGIN " ) >= 0 ) && ( implementation != "Ipswitch_IMail_8.0" ) )
					    methods.Add( Pop3AuthenticationMethod.SaslLogin );
				}
			}
			else capabilities = "";
			// Inserting at index 0 makes APOP the first entry whenever it is offered.
			if ( ( apopTimestamp != null ) && ( !noApop ) )
				methods.Insert( 0, Pop3AuthenticationMethod.APop );
			// authMethods drives Auto selection and the explicit-method check.
			// supportedAuthMethods is a separate clone returned to callers, so changes to the
			// returned array do not affect method selection.
			authMethods = (Pop3AuthenticationMethod[])methods.ToArray(typeof(Pop3AuthenticationMethod));
			supportedAuthMethods = (Pop3AuthenticationMethod[])authMethods.Clone();
        }

		#endregion

		#region Public SSL Methods

		/// <summary>
		/// Runs STLS on an open plain connection under the busy gate.
		/// </summary>
		private void UpgradeConnectionInternal( SslConfig sslConfig )
		{
			BeginOperation();
			try
			{
				EnsureConnected();
				StartTls( sslConfig );
            }
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
       }

        /// <summary>
        /// Produces a per-connection SSL config from the given one or from the Pop3Config defaults.
        /// It fills in the expected common name, and it routes certificate requests and
        /// verification to the CertificateRequired and CertificateReceived events for the given
        /// operation.
        /// </summary>
        private SslConfig PrepareSslConfig(SslConfig sslConfig, AsyncOperation operation)
        {
			if ( sslConfig == null )
			    sslConfig = config.GetSslConfig();
			else sslConfig = sslConfig.GetSslConfig();
			// With no explicit common name, the host name passed to Connect is used for
			// certificate name matching.
			if ( ( sslConfig.CommonName == null ) || ( sslConfig.CommonName.Length == 0 ) )
			    sslConfig.CommonName = ServerName;
            sslConfig.CertificateRequestHandler = new MailClientCertificateSelector( operation, this, OnCertificateRequired );
            sslConfig.CertificateVerifier = new MailCertificateVerifier( operation, this, OnCertificateReceived );
			return sslConfig;
        }

        /// <summary>
        /// Upgrades the plain connection in place. The server must accept STLS before the handshake
        /// starts.
        /// </summary>
        private void StartTls( SslConfig sslConfig )
        {
			sslConfig = PrepareSslConfig( sslConfig, asyncOp );
	        // Execute throws on -ERR, so the handshake is never attempted if the server refuses
	        // STLS.
	        Execute( "STLS", false, false );
	        connection.Secure( sslConfig );
	        // Capabilities are fetched again after TLS, because a server can advertise different
	        // mechanisms on a secured channel.
	        DetectCapabilities();
	        secured = true;
        }

		#endregion

		#region Private Helper Functions

		/// <summary>
		/// Computes the APOP digest: the MD5 hash of the timestamp bytes followed by the password
		/// bytes, written as lowercase hex with no separators. The 16-byte hash therefore yields 32
		/// hex characters.
		/// </summary>
		private static string ComputeApopDigest( byte[] password, byte[] timestamp )
		{
			byte[] data = new byte[ timestamp.Length + password.Length ];
			Array.Copy( timestamp, 0, data, 0, timestamp.Length );
			Array.Copy( password, 0, data, timestamp.Length, password.Length );
			using ( MD5 md5 = MD5.Create() )
			{
				byte[] hash = md5.ComputeHash( data );
				// BitConverter produces text such as "AB-CD-…", so the hyphens are removed and the
				// result is lowercased.
				return ( BitConverter.ToString( hash ).Replace( "-", "" ).ToLower( CultureInfo.InvariantCulture ) );
			}
		}

		/// <summary>
		/// Performs one login exchange for the given method. Every step goes through Execute, which
		/// throws on -ERR, so authenticated is set only after the whole exchange succeeds.
		/// </summary>
		private void Login( string userName, string password, Pop3AuthenticationMethod method, IntegratedLoginContext context )
		{
			string digest;
			string response;
			string credentials;
			switch ( method )
			{
				case Pop3AuthenticationMethod.APop:
					// If no timestamp was captured, "-" is sent in place of a digest, and the
					// server's reply decides the outcome.
					if ( apopTimestamp == null ) digest = "-"; else digest = ComputeApopDigest( encoding.GetBytes( password ), encoding.GetBytes( apopTimestamp ) );
					Execute( "APOP " + userName + " " + digest, false, false );
					break;
				case Pop3AuthenticationMethod.SaslPlain:
					response = Execute( "AUTH PLAIN", false, false );
					// SASL PLAIN sends one message: an empty authorization identity, NUL, user,
					// NUL, password, all Base64-encoded. Example: user "u" and password "p"
					// produce the bytes "\0u\0p", which encode to "AHUAcA==".
					credentials = "\0" + userName + "\0" + password;
					byte[] plainBytes = encoding.GetBytes( credentials ); credentials = Convert.ToBase64String( plainBytes, 0, plainBytes.Length );
					// The trace and events see only asterisks of the same length as the Base64
					// text.
					Execute( credentials, "".PadRight( credentials.Length, '*' ), false );
					break;
				case Pop3AuthenticationMethod.SaslLogin:
					response = Execute( "AUTH LOGIN", false, false );
					// SASL LOGIN sends the user name and the password as two separate Base64
					// lines, each answering its own server prompt, and both are masked in the log.
					byte[] userBytes = encoding.GetBytes( userName ); string encodedUser = Convert.ToBase64String( userBytes, 0, userBytes.Length );
					Execute( encodedUser, "".PadRight( encodedUser.Length, '*' ), false );
					byte[] passwordBytes = encoding.GetBytes( password ); password = Convert.ToBase64String( passwordBytes, 0, passwordBytes.Length );
					Execute( password, "".PadRight( password.Length, '*' ), false );
					break;
				case Pop3AuthenticationMethod.SaslDigestMD5:
					try
					{
						response = Execute( "AUTH DIGEST-MD5", false, false );
						// The challenge text from the "+ " continuation initialises the digest
						// client for the "pop3" service.
						DigestMd5Client digestAuth = new DigestMd5Client( response, "pop3" );
						string answer = digestAuth.CreateResponse( userName, password );
		                answer = Execute( answer, false );
						// After the client response, the server sends its own proof, which is
						// verified before the final empty line completes the exchange.
						if ( !digestAuth.VerifyServerResponse( answer ) )
						    throw new Pop3Exception( "Bad DIGEST-MD5 response was received from the server.", MailClientExceptionStatus.OperationFailure );
						Execute( "", false );
					}
					catch ( CryptographicException ex )
					{
						throw new Pop3Exception( ex.Message, ex, MailClientExceptionStatus.OperationFailure );
					}
					break;
				case Pop3AuthenticationMethod.SaslCramMD5:
                    // CRAM-MD5 is refused outright when only FIPS algorithms are allowed, because
                    // it depends on MD5.
                    if (SecuritySettings.FipsAlgorithmsOnly)
                        throw new Pop3Exception("CramMD5 not supported in FIPS-compliant mode.", MailClientExceptionStatus.OperationFailure);
					response = Execute( "AUTH CRAM-MD5", false, false );
					// The continuation text is the Base64 challenge. HMAC-MD5, keyed with the
					// password bytes, is computed over the decoded challenge.
					byte[] challenge = Convert.FromBase64String( response );
					HmacMd5 hmac = new HmacMd5( encoding.GetBytes( password ) );
					byte[] hash = hmac.ComputeHash( challenge );
					string hexHash = BitConverter.ToString( hash ).Replace( "-", "" ).ToLower( CultureInfo.InvariantCulture );
					// The answer is "user hexdigest" in Base64, using the same lowercase hex form
					// as APOP.
					byte[] answerBytes = encoding.GetBytes( userName + " " + hexHash );
					string cramAnswer = Convert.ToBase64String( answerBytes, 0, answerBytes.Length );
	                Execute( cramAnswer, false );
					break;
				case Pop3AuthenticationMethod.ClearText:
	                Execute( "USER " + userName, false );
	                // The PASS line is logged as "PASS " followed by one asterisk per password
	                // character.
	                Execute( "PASS " + password, "PASS " + "".PadRight( password.Length, '*' ), false );
					break;
				default: throw new Pop3Exception( "Unknown authentication method.", MailClientExceptionStatus.OperationFailure );
			}
			// The user name is recorded only after the last step succeeded and is exposed through
			// UserName.
			authenticatedUser = userName;
			authenticated = true;
		}

		#endregion

		#region POP3 Commands

		#region UIDL Command

        /// <summary>
        /// Fetches the full UIDL list and returns it from cache when one is held. The same entries
        /// are also indexed by message number for GetUniqueId and DeleteInternal.
        /// </summary>
        private ArrayList GetUniqueIdList()
        {
            ArrayList cached = uniqueIdListCache; if (cached != null) return cached;

            #region [Receive response]
            string response = Execute("UIDL", true);
            try
            {
                SetTransferState(MailClientTransferState.Downloading);

                ArrayList list = new ArrayList();
                Hashtable table = new Hashtable();
                string line;
                Pop3Exception error = null;
                int length;
                long total = 0;
                while ((line = ReadDataLine(out length)) != null)
                {
                    if (length > 0) { total += length; OnProgress(this, new Pop3ProgressEventArgs(asyncOp, transferState, total, length)); }
                    // After the first parse error, further lines are still read but ignored, so
                    // the stream is drained to its "." terminator. The first error is then thrown
                    // with the session back in Ready.
                    if (error == null)
                    {
                        // Entries carry size 0, because UIDL reports only the number and the
                        // identifier.
                        try { int index; string uniqueId; Pop3Utils.ParseUidlResponse(line, out index, out uniqueId); Pop3Message entry = new Pop3Message(index, uniqueId, 0); list.Add(entry); table[index] = entry; }
                        catch (Pop3Exception ex) { error = ex; }
                    }
                }
                if (error != null) throw error;
                #endregion

                // Both caches are assigned together, so a non-null list always comes with its
                // table.
                uniqueIdListCache = list; uniqueIdTable = table;
                return (list);
            }
            finally { SetTransferState(MailClientTransferState.None); }
        }

        #endregion

        #region Uid Command

        /// <summary>
        /// Returns the identifier of one message, from the UIDL table when cached, or else with
        /// "UIDL n". The number echoed by the server must equal the request.
        /// </summary>
        private string GetUniqueId(int messageIndex)
        {
            if (uniqueIdTable != null) { Pop3Message cached = uniqueIdTable[messageIndex] as Pop3Message; if (cached != null) return (cached.UniqueId); }
            string response = Execute("UIDL " + messageIndex, false);
            int index; string uniqueId; Pop3Utils.ParseUidlResponse(response, out index, out uniqueId);
            if (index != messageIndex) throw new Pop3Exception("Message number mismatch.", MailClientExceptionStatus.InvalidResponse);
            return (uniqueId);
        }

        #endregion

        #region List Command

        /// <summary>
        /// Returns the size of one message, by a linear search of the LIST cache when present, or
        /// else with "LIST n" and an index check.
        /// </summary>
        private long GetMessageSize(int messageIndex)
        {
            if (sizeListCache != null) { for (int i = 0; i < sizeListCache.Count; i++) { Pop3Message cached = (Pop3Message)sizeListCache[i]; if (cached.MessageInboxIndex == messageIndex) return cached.Size; } }
            string response = Execute("LIST " + messageIndex, false); int index; long size; Pop3Utils.ParseStatusResponse(response, out index, out size); if (index != messageIndex) throw new Pop3Exception("Message number mismatch.", MailClientExceptionStatus.InvalidResponse);
            return (size);
        }

        #endregion

		#region Top Command

		/// <summary>
		/// Retrieves the headers with TOP into memory and rewinds the stream for reading. One body
		/// line is requested, or none when the welcome identified a particular server.
		/// </summary>
		private MemoryStream DownloadHeaderStream( int messageIndex )
		{
			MemoryStream stream = new MemoryStream();
			string lineCount;
			if ( isIesMailServer ) lineCount = " 0"; else lineCount = " 1";
            Execute( "TOP " + messageIndex + lineCount, true );
			DownloadData( stream );
			// A trailing CRLF is appended so the buffered text ends with an empty line even when
			// the server's reply stops right after the headers.
			stream.WriteByte( (byte)'\r' );
			stream.WriteByte( (byte)'\n' );
			stream.Position = 0;
			return ( stream );
		}

		/// <summary>
		/// Parses the header block into a MimeMessage, in headers-only mode that skips unparsable
		/// headers. If parsing still fails, a placeholder message is used, and the error travels
		/// inside the returned Pop3Message instead of being thrown.
		/// </summary>
		private Pop3Message DownloadHeaders( int messageIndex, string uniqueId, long size )
		{
			MemoryStream stream = DownloadHeaderStream( messageIndex );

            #region [Parse message]
            Exception ex = null;
            MimeMessage message;
            try
            {
                message = new MimeMessage();
                message.Options = MimeOptions.IgnoreUnparsableHeaders | MimeOptions.HeadersOnly;
                message.Load(stream);
            }
            catch (MimeException mimeError) { ex = mimeError; message = new MimeMessage(); message.Subject = "Unparsable headers."; }
            #endregion

            return (new Pop3Message(messageIndex, uniqueId, size, message, ex));

		}
		#endregion

        #region Multi-log-in Helper Functions

        /// <summary>
        /// Used as the factory that MailFileHelper.CreateFile calls to wrap file-creation failures
        /// as OperationFailure errors.
        /// </summary>
        private Pop3Exception CreateFileException( string message, Exception innerException )
        {
            return ( new Pop3Exception( message, innerException, MailClientExceptionStatus.OperationFailure ) );
        }

        #endregion
        #endregion

        #region Specific Commands

        #region Login [USER, PASS, APOP, AUTH]

        /// <summary>
        /// Authenticates the session. This method must be called before
        /// most POP3 commands can be issued.
        /// </summary>
        private void AuthenticateInternal( string userName, string password, Pop3AuthenticationMethod method )
        {
            BeginOperation();
            try
            {
                EnsureConnected();

                // A second login on the same session is refused, because POP3 leaves the
                // AUTHORIZATION state after the first successful login.
                if ( authenticated ) throw new InvalidOperationException( "Already authenticated." );

                // Auto tries the methods in this order: CRAM-MD5 and DIGEST-MD5 (skipped in FIPS
                // mode), then APOP, PLAIN and LOGIN, and finally USER/PASS. Only the first
                // available method is attempted, so a rejected login is not retried with another.
                if ( method == Pop3AuthenticationMethod.Auto )
                {
                    if ((!SecuritySettings.FipsAlgorithmsOnly) && (Array.IndexOf<Pop3AuthenticationMethod>(authMethods, Pop3AuthenticationMethod.SaslCramMD5, 0, authMethods.Length) >= 0)) { Login(userName, password, Pop3AuthenticationMethod.SaslCramMD5, null); return; }
					if ((!SecuritySettings.FipsAlgorithmsOnly) && (Array.IndexOf<Pop3AuthenticationMethod>(authMethods, Pop3AuthenticationMethod.SaslDigestMD5, 0, authMethods.Length) >= 0)) { Login(userName, password, Pop3AuthenticationMethod.SaslDigestMD5, null); return; }
					if ( Array.IndexOf<Pop3AuthenticationMethod>( authMethods, Pop3AuthenticationMethod.APop, 0, authMethods.Length ) >= 0 )
					    { Login( userName, password, Pop3AuthenticationMethod.APop, null ); return; }
					if ( Array.IndexOf<Pop3AuthenticationMethod>( authMethods, Pop3AuthenticationMethod.SaslPlain, 0, authMethods.Length ) >= 0 )
					    { Login( userName, password, Pop3AuthenticationMethod.SaslPlain, null ); return; }
					if ( Array.IndexOf<Pop3AuthenticationMethod>( authMethods, Pop3AuthenticationMethod.SaslLogin, 0, authMethods.Length ) >= 0 )
					    { Login( userName, password, Pop3AuthenticationMethod.SaslLogin, null ); return; }
					Login( userName, password, Pop3AuthenticationMethod.ClearText, null ) ;
					return;
                } // Auto
				else
				{
					// An explicit method must appear in the detected list. APOP is the exception:
					// it is allowed whenever a timestamp was captured, even if the welcome
					// heuristics left it out of the list.
					if ( ( method != Pop3AuthenticationMethod.APop ) || ( apopTimestamp == null ) )
						if ( Array.IndexOf( authMethods, method, 0, authMethods.Length ) < 0 )
		                    throw new Pop3Exception( string.Format( CultureInfo.InvariantCulture, "The server does not support the authentication method '{0}'. Try using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", method ), MailClientExceptionStatus.OperationFailure );
	                Login( userName, password, method, null );
				}
			}
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
        }

		#endregion

		#region Retr Command

		/// <summary>
		/// Returns the message corresponding to the MessageInboxIndex index.
		/// </summary>
		private long DownloadMessageInternal( int messageIndex, Stream output )
		{
			BeginOperation();
			try
			{
				// For a welcome starting with "Gpop ", retrieval uses TOP with a very large line
				// count instead of RETR, unless the configuration turns this off.
				EnsureAuthenticated(); bool useTop = welcome.StartsWith( "Gpop ", StringComparison.OrdinalIgnoreCase );
                    if ((useTop) && (Config.DisableGmailRetrieveWorkaround)) useTop = false;
				string command;
				if ( useTop )
				{
					command = "TOP " + messageIndex + " 99999999";
				}
				else command = "RETR " + messageIndex;
	            // Both commands return a multiline body, which DownloadData streams into output.
	            // The byte count it returns becomes the result.
	            Execute( command, true );
	            return ( DownloadData( output ) );
            }
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
		}

		#endregion

		#region Rset Command

        /// <summary>
        /// Undeletes all messages marked for deletion in the INBOX, resets the inbox and re-assigns index numbers to
        /// Pop3Messages.
        /// </summary>
        private void UndeleteInternal()
        {
            BeginOperation();
            // RSET clears every deletion mark, so the STAT values and all list caches are
            // discarded and fetched again on next use.
            try { EnsureAuthenticated(); Execute( "RSET", false ); statMessageCount = -1; statMailboxSize = -1; uniqueIdListCache = null; uniqueIdTable = null; sizeListCache = null; }
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
        }

		#endregion

		#region Dele Command

		/// <summary>
		/// Deletes the message at the given index position.
		/// </summary>
		/// <param name="messageIndex">Index of the message to delete.</param>
		private void DeleteInternal( int messageIndex )
		{
			BeginOperation();
			try
			{
				// Message numbers stay stable within a POP3 session, so only the deleted entry is
				// removed from the caches. The STAT values are reset to unknown, because the count
				// and total size change.
				EnsureAuthenticated(); Execute( "DELE " + messageIndex, false ); statMessageCount = -1; statMailboxSize = -1;
				if ( uniqueIdListCache != null )
				{
                    Pop3Message cached = uniqueIdTable[ messageIndex ] as Pop3Message;
					if ( cached != null ) { uniqueIdTable.Remove( messageIndex ); uniqueIdListCache.Remove( cached ); }
				}
				if ( sizeListCache != null )
				{
					// The loop steps back after RemoveAt so the element that moves into slot i is
					// not skipped.
					for ( int i = 0; i < sizeListCache.Count; i++ ) { Pop3Message cached = (Pop3Message)sizeListCache[ i ]; if ( cached.MessageInboxIndex == messageIndex ) { sizeListCache.RemoveAt( i ); i--; } }
				}
            }
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
		}

		#endregion

		#region List Command

		/// <summary>
		/// Returns a collection Pop3Messages depending on the envelope part given.
		/// </summary>
		/// <param name="parts">Envelope parts to retrieve.</param>
		/// <returns>The list of messages.</returns>
		private Pop3MessageCollection ListMessagesInternal( Pop3EnvelopeParts parts )
		{
			// Builds the message list from LIST and/or UIDL data. If both are needed, the two
			// lists are merged by message number, and headers are fetched per message when
			// FullHeaders is set. A pending Cancel is checked between steps.
			BeginOperation();
			try
			{
				EnsureAuthenticated();

				// First gather message id envelope part in a list.
				ArrayList uniqueIdList = null;
				// UIDL is fetched only when identifiers are requested.
				if ( ( parts & Pop3EnvelopeParts.UniqueId ) == Pop3EnvelopeParts.UniqueId )
				    uniqueIdList = GetUniqueIdList();
				lock ( syncRoot ) { if ( aborting ) throw new Pop3Exception( "The operation was aborted.", MailClientExceptionStatus.OperationCancelled ); }

				// Then gather size parameter in another list.
				ArrayList sizeList = null;
				// LIST is fetched when sizes are requested, and also when UIDL was skipped,
				// because some list is needed to enumerate the messages.
				if ( ( uniqueIdList == null ) || ( ( parts & Pop3EnvelopeParts.Size ) == Pop3EnvelopeParts.Size ) )
				    sizeList = GetSizeList();
				lock ( syncRoot ) { if ( aborting ) throw new Pop3Exception( "The operation was aborted.", MailClientExceptionStatus.OperationCancelled ); }

				Pop3MessageCollection mailbox = new Pop3MessageCollection();

				// if idList or sizeList is null, then the other has the collection with the proper index values.
				if ( uniqueIdList == null )
				{
					// With only one list available, it is copied below as the source of indexes
					// (and of sizes, if it came from LIST).
					uniqueIdList = sizeList;
					sizeList = null;
				}

                // The value passed to InternalAdd is the inverse of DontAllowDuplicateUniqueIds.
                bool noDuplicates = !Config.DontAllowDuplicateUniqueIds;
                if (sizeList == null)
                {
                    for (int i = 0; i < uniqueIdList.Count; i++)
                    {
                        Pop3Message item = (Pop3Message)uniqueIdList[i];
                        // Entries are copied before ClearEnvelope, so trimming the result never
                        // alters the cached UIDL or LIST entries.
                        item = new Pop3Message(item.MessageInboxIndex, item.UniqueId, item.Size);
                        item.ClearEnvelope(parts);
                        mailbox.InternalAdd(item, noDuplicates);
                    }
                }
				else
				{
                    int i1 = 0;
                    int i2 = 0;
					// The smaller of the two counts is used as the total in MessageListProgress
					// events.
					int totalCount = ( uniqueIdList.Count < sizeList.Count ) ? uniqueIdList.Count : sizeList.Count;
                    // Both lists are ascending by message number and are merged like a sorted
                    // join. Example: UIDL numbers [1,2,4] and LIST numbers [1,3,4] pair 1 and 4.
                    // At 2 against 3 the UIDL side advances, and at 4 against 3 the LIST side
                    // advances.
                    while ((i1 < uniqueIdList.Count) && (i2 < sizeList.Count))
                    {
						lock ( syncRoot ) { if ( aborting ) throw new Pop3Exception( "The operation was aborted.", MailClientExceptionStatus.OperationCancelled ); }
                        Pop3Message firstItem = (Pop3Message)uniqueIdList[i1];
                        Pop3Message secondItem = (Pop3Message)sizeList[i2];
						int num1 = firstItem.MessageInboxIndex;
						int num2 = secondItem.MessageInboxIndex;
						if ( num1 == num2 )
						{
							Pop3Message message;
							// Headers are fetched with a separate TOP round trip per matched
							// message, and progress is reported before each one.
							if ( ( parts & Pop3EnvelopeParts.FullHeaders ) == Pop3EnvelopeParts.FullHeaders )
							{
								lock ( syncRoot ) { if ( aborting ) throw new Pop3Exception( "The operation was aborted.", MailClientExceptionStatus.OperationCancelled ); }
								OnMessageListProgress( this, new Pop3MessageListProgressEventArgs( this.asyncOp, totalCount, i1 ) );
								message = DownloadHeaders( num1, firstItem.UniqueId, secondItem.Size );
							}
							else
							{
								message = new Pop3Message( num1, firstItem.UniqueId, secondItem.Size );
							}

							message.ClearEnvelope( parts );
							mailbox.InternalAdd( message, noDuplicates );
							i1++;
							i2++;
						}
						else if ( num1 < num2 ) i1++;
						else i2++; // this should not happen, but theoretically possible if the UIDL and LIST cache are out of synch, and the message was removed from
						// the server. Then the UIDL cache is synched after the LIST call, and clears the associated ID to that message.
					}
                }

				return ( mailbox );
			}
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
		}

		#endregion

		#region Top Command

		/// <summary>
		/// Returns the header of the message corresponding to the MessageInboxIndex index.
		/// </summary>
		private long DownloadMessageHeadersInternal( int messageIndex, Stream output )
		{
			BeginOperation();
			try
			{
				EnsureAuthenticated();
				// The buffered header block includes the appended CRLF added by
				// DownloadHeaderStream.
				MemoryStream stream = DownloadHeaderStream( messageIndex );
				int length = (int)stream.Length; 
				// GetBuffer exposes the internal array, which may be longer than the data. length
				// therefore bounds every read and write.
				Byte[] buffer = stream.GetBuffer();
				// Cuts the output at the first blank line, keeping the CRLF that ends the last
				// header. Example: "A: b\r\n\r\nbody" finds i=4, so 6 bytes are written. The scan
				// stops before the final four bytes, so if the only blank line is the appended
				// one, the whole buffer is written.
				for ( int i = 0; i < ( length - 4 ); i++ ) { if ( ( buffer[ i ] == '\r' ) && ( buffer[ i + 1 ] == '\n' ) && ( buffer[ i + 2 ] == '\r' ) && ( buffer[ i + 3 ] == '\n' ) ) { length = i + 2; break; } }
				output.Write( buffer, 0, length );
				stream.Close();
		        return ( length );
			}
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
		}

        /// <summary>
        /// Returns a trimmed Pop3Message, depending on the Pop3EnvelopeParts object, a bit filter.
        /// </summary>
        /// <param name="messageIndex">Index of the message.</param>
        /// <param name="parts">Envelope parts to retrieve.</param>
        /// <returns>The message.</returns>
        private Pop3Message DownloadPop3MessageInternal(int messageIndex, Pop3EnvelopeParts parts)
        {
            BeginOperation();
            try
            {
                EnsureAuthenticated(); string uniqueId = null; long size = 0;
				// The size is fetched when Size or MessageInboxIndex is requested, with "LIST n"
				// or from the LIST cache.
				if ( ( ( parts & Pop3EnvelopeParts.Size ) == Pop3EnvelopeParts.Size ) || ( ( parts & Pop3EnvelopeParts.MessageInboxIndex ) == Pop3EnvelopeParts.MessageInboxIndex ) ) size = GetMessageSize( messageIndex );
				// The identifier is fetched only when requested, or when the size lookup returned
				// -1.
				if ( ( ( parts & Pop3EnvelopeParts.UniqueId ) == Pop3EnvelopeParts.UniqueId ) || ( size == -1 ) ) uniqueId = GetUniqueId( messageIndex );
				Pop3Message message;
				// For FullHeaders, the already-gathered identifier and size are passed along with
				// the header block fetched by TOP.
				if ( ( parts & Pop3EnvelopeParts.FullHeaders ) == Pop3EnvelopeParts.FullHeaders ) message = DownloadHeaders( messageIndex, uniqueId, size ); else message = new Pop3Message( messageIndex, uniqueId, size );
                message.ClearEnvelope(parts);
                return (message);
            }
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
        }
		#endregion

		#region Po3 Request Commands

		private void SendCommandInternal( string command, bool multiline )
		{
			BeginOperation();
			// Sends a raw command and records how ReadResponse should treat the reply.
			// responseState 1 means the reply may carry a body, and 0 means a single status line.
			try { EnsureConnected(); SendCommandLine( command, null ); responseState = ( ( multiline ) ? 1 : 0 ); responseBytes = 0; }
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
		}

		/// <summary>
		/// Returns one line of a raw command's reply per call, and null when there is nothing more.
		/// Example: after SendCommand("LIST", true), the calls return "+OK …", then each data line,
		/// then null at ".", which resets responseState to -1.
		/// </summary>
		private string ReadResponseInternal()
		{
			BeginOperation();
			try
			{
				EnsureConnected(); if ( responseState < 0 ) throw new InvalidOperationException( "Not awaiting response." );
				// State 3 marks a multiline command that got a non-positive reply. The next call
				// reports the end of that reply with null and reads nothing.
				if ( responseState == 3 ) { responseState = -1; return null; }
				string line = ReadLine();
				switch ( responseState )
				{
					// In the body phase, the running byte total counts each line plus its CRLF.
					// Example: a 10-character line adds 12.
					case 2: responseBytes += line.Length + 2; OnProgress( this, new Pop3ProgressEventArgs( asyncOp, transferState, responseBytes, line.Length + 2 ) ); break;
					// A status line starting with "+" and longer than two characters opens the
					// body phase, and anything else ends the reply. -ERR lines are returned as
					// text here, not thrown.
					case 1: RaiseResponseReceived( line ); if ( ( line.Length > 2 ) && ( line[ 0 ] == '+' ) ) { SetState( MailClientState.Downloading ); SetTransferState( MailClientTransferState.Downloading ); responseState = 2; } else { SetState( MailClientState.Ready ); responseState = 3; } return line;
					// A single-line reply finishes the exchange and puts the session back in Ready
					// for the next command.
					case 0: RaiseResponseReceived( line ); SetState( MailClientState.Ready ); responseState = -1; return line;
					default: break;
				}
				// In the body phase, the lone "." ends the reply, and any other leading dot is
				// removed, as in ReadDataLine.
				if ( ( line.Length > 0 ) && ( line[ 0 ] == '.' ) ) { if ( line.Length == 1 ) { SetTransferState( MailClientTransferState.None ); SetState( MailClientState.Ready ); responseState = -1; return null; } else line = line.Substring( 1 ); }
				return line;
			}
			catch ( Exception ex ) { HandleException( ex ); throw; }
			finally { EndOperation(); }
		}
		#endregion

		#region Support functions

		/// <summary>
		/// Creates the target file and downloads into it, disposing the file stream when done. The
		/// busy gate is taken inside the stream overload.
		/// </summary>
		private long DownloadMessageInternal( int messageIndex, string fileName ) { using ( Stream output = MailFileHelper.CreateFile( fileName, CreateFileException ) ) return DownloadMessageInternal( messageIndex, (output) ); }

        #region Helper Functions

        /// <summary>
        /// Fetches the full LIST scan listing and caches it. Parse errors are deferred the same way
        /// as in GetUniqueIdList, so the body is always drained to its terminator.
        /// </summary>
        private ArrayList GetSizeList()
        {
            ArrayList cached = sizeListCache; if (cached != null) return cached;

            string response = Execute("LIST", true);
            try
            {
                SetTransferState(MailClientTransferState.Downloading);

                ArrayList list = new ArrayList();
                string line;
                Pop3Exception error = null;
                int length;
                long total = 0;
                while ((line = ReadDataLine(out length)) != null)
                {
                    if (length > 0) { total += length; OnProgress(this, new Pop3ProgressEventArgs(asyncOp, transferState, total, length)); }
                    if (error == null)
                    {
                        // Entries from LIST carry a size but a null identifier.
                        // ListMessagesInternal pairs them with UIDL entries by message number.
                        try { int index; long size; Pop3Utils.ParseStatusResponse(line, out index, out size); list.Add(new Pop3Message(index, null, size)); }
                        catch (Pop3Exception ex) { error = ex; }
                    }
                }
                if (error != null) throw error;

                sizeListCache = list;
                return (list);
            }
            finally { SetTransferState(MailClientTransferState.None); }
        }

        /// <summary>
        /// Downloads a whole message into memory, rewinds the stream and parses it. The
        /// AcceptInvalidHeaders and AcceptInvalidMime settings loosen the parser.
        /// </summary>
        private MimeMessage DownloadMimeMessage( int messageIndex )
        {
            MemoryStream stream = new MemoryStream();
            // This call holds the busy gate only during the download. Parsing runs after
            // EndOperation.
            DownloadMessageInternal( messageIndex, stream );
	        stream.Position = 0;
	        MimeMessage message = new MimeMessage();
            if ( Config.AcceptInvalidHeaders ) message.Options |= MimeOptions.IgnoreUnparsableHeaders;
            if ( Config.AcceptInvalidMime ) message.Options |= MimeOptions.IgnoreInvalidMime;
            message.Load( stream );

            return message;
        }

		/// <summary>
		/// Wraps the parsed MimeMessage in a MailMessage, and passes null through when no message
		/// was obtained.
		/// </summary>
		private MailMessage DownloadMailMessageInternal( int messageIndex ) { MimeMessage message = GetMimeMessage( messageIndex ); return ( ( message == null ) ? null : new MailMessage( message ) ); }

		private MimeMessage GetMimeMessage( int messageIndex ) { return DownloadMimeMessage( messageIndex ); }


        /// <summary>
        /// Looks up a message number by exact, case-sensitive identifier match in the cached or
        /// freshly fetched UIDL list. It returns the first match, or null when none exists.
        /// </summary>
        private int? GetMessageInboxIndexInternal(string uniqueId)
        {
            ArrayList list = GetUniqueIdList(); for (int i = 0; i < list.Count; i++) { Pop3Message message = (Pop3Message)list[i]; if (message.UniqueId == uniqueId) return (message.MessageInboxIndex); }
            return (null);
        }

        #endregion

        #endregion

		#endregion
    }
}
