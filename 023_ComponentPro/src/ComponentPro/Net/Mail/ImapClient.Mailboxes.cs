using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace ComponentPro.Net.Mail {

	/// <summary>
	/// Connects to and communicates with an IMAP4 server to access and manage an e-mail account. 
	/// </summary>
	public partial class ImapClient
		: System.ComponentModel.Component {

		#region Events

		/// <summary>
		/// Occurs when data is send or received.
		/// </summary>
		[System.ComponentModel.Description("Occurs when data is send or received.")]
		public event ImapProgressEventHandler
		Progress
		{
			// Lock-free subscribe: the delegate is combined and stored with CompareExchange, and
			// the loop retries if another thread changed the field in between, so no concurrent
			// add or remove is lost.
			add
			{
				ImapProgressEventHandler current;
				ImapProgressEventHandler original;
				current = ba;
				do
				{
					original = current;
					ImapProgressEventHandler updated = (ImapProgressEventHandler)Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref ba, updated, original);
				} while ((object)current != (object)original);
			}

			// Same retry loop as add, but removing the handler. Removing a handler that is not
			// subscribed leaves the list unchanged.
			remove
			{
				ImapProgressEventHandler current;
				ImapProgressEventHandler original;
				current = ba;
				do
				{
					original = current;
					ImapProgressEventHandler updated = (ImapProgressEventHandler)Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref ba, updated, original);
				} while ((object)current != (object)original);
			}
		}

		/// <summary>
		/// Raises the Progress events. You may override this method to provide more verbose notification
		/// of the task progress.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnProgress(ImapProgressEventArgs e)
		{
			// The field is read twice, so a concurrent unsubscribe between the null check and the
			// call can cause a NullReferenceException.
			if (ba != null)
				ba(this, e);
		}

		/// <summary>
		/// Occurs when a notification message is received.
		/// </summary>
		[System.ComponentModel.Description("Occurs when a notification message is received.")]
		public event ImapUpdateEventHandler
		Update
		{
			add
			{
				ImapUpdateEventHandler current;
				ImapUpdateEventHandler original;
				current = bb;
				do
				{
					original = current;
					ImapUpdateEventHandler updated = (ImapUpdateEventHandler)Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref bb, updated, original);
				} while ((object)current != (object)original);
			}

			remove
			{
				ImapUpdateEventHandler current;
				ImapUpdateEventHandler original;
				current = bb;
				do
				{
					original = current;
					ImapUpdateEventHandler updated = (ImapUpdateEventHandler)Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref bb, updated, original);
				} while ((object)current != (object)original);
			}
		}

		/// <summary>
		/// Raises the Update event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnUpdate(ImapUpdateEventArgs e)
		{
			if (bb != null)
				bb(this, e);
		}

		#endregion

		/// <summary>
		/// Passes queued untagged updates to the Update handlers in arrival order. The queue is
		/// always emptied, even when there is no handler or a handler throws, so stale updates are
		/// never replayed on a later call.
		/// </summary>
		private void c_T8E()
		{
			try
			{
				// The handler is read once into a local, so an unsubscribe on another thread
				// cannot null it between the check and the calls.
				ImapUpdateEventHandler handler = bb;
				if (handler == null)
					return;

				while (c_G8E.Count > 0)
				{
					ImapUpdateEventArgs args;
					args = (ImapUpdateEventArgs)c_G8E.Dequeue();
					handler(this, args);
				}
			}
			finally
			{
				// Clearing in finally drops the rest of the queue if a handler throws. Those
				// updates are lost, not retried.
				c_G8E.Clear();
			}

			return;
		}

		internal void c_TQE(System.Diagnostics.TraceEventType eventType, c_OM category, string message)
		{
			ComponentPro.Diagnostics.XTrace.WriteLine(null, this, eventType, c_SOC, message, category.ToString());
		}

		internal void c_TQE(System.Diagnostics.TraceEventType eventType, c_OM category, string message, byte[] data, int offset, int count)
		{
			ComponentPro.Diagnostics.XTrace.WriteLine(null, this, eventType, c_SOC, message, category.ToString(), data, offset, count);
		}

		internal void c_TQE(System.Diagnostics.TraceEventType eventType, c_OM category, string format, params object[] args)
		{
			ComponentPro.Diagnostics.XTrace.WriteLine(null, this, eventType, category.ToString(), c_SOC, format, args);
		}

		internal c_JI c_JI
		{
			get
			{
				return c_K8E;
			}

			set
			{
				// Setting the value and pushing it to c_JSC happen under the same lock as TlsDebug
				// add and remove, so c_JSC always receives a consistent pair.
				lock (this)
				{
					c_K8E = value;
					if (c_JSC != null)
						c_JSC.c_MBF(value, c_M8E);
				}
			}
		}

		internal event c_KI
		TlsDebug
		{
			// Changes to the handler list are pushed at once to c_JSC, if it exists, together with
			// the current c_K8E value.
			add
			{
				lock (this)
				{
					c_M8E = (c_KI)Delegate.Combine(c_M8E, value);
					if (c_JSC != null)
						c_JSC.c_MBF(c_K8E, c_M8E);
				}
			}

			remove
			{
				lock (this)
				{
					c_M8E = (c_KI)Delegate.Remove(c_M8E, value);
					if (c_JSC != null)
						c_JSC.c_MBF(c_K8E, c_M8E);
				}
			}
		}

		/// <summary>
		/// Occurs when an IMAP server's certificate was received and verified.
		/// </summary>
		[System.ComponentModel.Description("Occurs when an IMAP server's certificate was received and verified.")]
		public event ComponentPro.Security.CertificateReceivedEventHandler
		CertificateReceived
		{
			add
			{
				ComponentPro.Security.CertificateReceivedEventHandler current;
				ComponentPro.Security.CertificateReceivedEventHandler original;
				current = bc;
				do
				{
					original = current;
					ComponentPro.Security.CertificateReceivedEventHandler updated = (ComponentPro.Security.CertificateReceivedEventHandler)Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref bc, updated, original);
				} while ((object)current != (object)original);
			}

			remove
			{
				ComponentPro.Security.CertificateReceivedEventHandler current;
				ComponentPro.Security.CertificateReceivedEventHandler original;
				current = bc;
				do
				{
					original = current;
					ComponentPro.Security.CertificateReceivedEventHandler updated = (ComponentPro.Security.CertificateReceivedEventHandler)Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref bc, updated, original);
				} while ((object)current != (object)original);
			}
		}

		/// <summary>
		/// Raises the CertificateReceived event. You may override this method to provide more verbose notification
		/// of the task progress.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnCertificateReceived(object sender, ComponentPro.Security.CertificateReceivedEventArgs e)
		{
			if (bc != null)
				bc(this, e);
		}

		/// <summary>
		/// Occurs when a client certificate is required by the IMAP server, or the one provided was not accepted.
		/// </summary>
		[System.ComponentModel.Description("Occurs when a client certificate is required by the IMAP server, or the one provided was not accepted.")]
		public event ComponentPro.Security.CertificateRequiredEventHandler
		CertificateRequired
		{
			add
			{
				ComponentPro.Security.CertificateRequiredEventHandler current;
				ComponentPro.Security.CertificateRequiredEventHandler original;
				current = bd;
				do
				{
					original = current;
					ComponentPro.Security.CertificateRequiredEventHandler updated = (ComponentPro.Security.CertificateRequiredEventHandler)Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref bd, updated, original);
				} while ((object)current != (object)original);
			}

			remove
			{
				ComponentPro.Security.CertificateRequiredEventHandler current;
				ComponentPro.Security.CertificateRequiredEventHandler original;
				current = bd;
				do
				{
					original = current;
					ComponentPro.Security.CertificateRequiredEventHandler updated = (ComponentPro.Security.CertificateRequiredEventHandler)Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref bd, updated, original);
				} while ((object)current != (object)original);
			}
		}

		/// <summary>
		/// Raises the CertificateRequired event. You may override this method to provide more verbose notification
		/// of the task progress.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnCertificateRequired(object sender, ComponentPro.Security.CertificateRequiredEventArgs e)
		{
			if (bd != null)
				bd(this, e);
		}

		/// <summary>
		/// Forcefully aborts the current operation being performed by the IMAP client if it is operating asynchronously,
		/// in such a way that the component should not be considered safe to use until closed and reopened.
		/// </summary>
		public void Cancel()
		{
			// c_W7E must be set, meaning an operation is in progress, or there is nothing to
			// cancel. The c_X7E flag makes repeated calls do nothing.
			lock (c_Q2B)
			{
				if (!c_W7E)
					return;

				if (c_X7E)
					return;		// operation is being canceled already

				// c_SRE runs before the flag is set, and both happen under c_Q2B, so loops that
				// check c_X7E under that lock see the cancel only once c_SRE has finished.
				c_SRE();
				c_X7E = true;
			}
		}

		/// <summary>
		/// Authenticates the client to the server using the specified username and password and the default method. The default
		/// method is determined by the order of the methods reported by the server and the preference of the end-user.
		/// </summary>
		/// <param name="userName">A String that contains the user's name.</param>
		/// <param name="password">A String that contains the user's password.</param>
		/// <exception cref="System.InvalidOperationException">Client is already authenticated.</exception>
		/// <exception cref="ArgumentNullException">
		/// Value cannot be null.
		/// Parameter name: userName
		/// </exception>
		/// <exception cref="ArgumentException">
		/// String cannot have zero length.
		/// Parameter name: userName
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Value cannot be null.
		/// Parameter name: password
		/// </exception>
		/// <exception cref="ArgumentException">
		/// String cannot have zero length.
		/// Parameter name: password
		/// </exception>
		/// <remarks>
		/// Your application should handle the MailException exception. See Error Handling for additional information.
		/// </remarks>
		public void Authenticate(string userName, string password)
		{
			Authenticate(userName, password, MailClientAuthenticationMethod.Auto);
		}

		/// <summary>
		/// Authenticates the client to the server using the specified external authentication method. This overload
		/// handles the following methods: 'None', 'External' (client certificate).
		/// </summary>
		/// <param name="method">Authentication method to use.</param>
		/// <exception cref="System.ArgumentException">
		/// Specified authentication method is not supported by the server. Consider using <see cref="MailClientAuthenticationMethod.Auto"/>
		/// or use another method from the list returned by <see cref="ImapClient.SupportedAuthenticationMethods"/>.
		/// </exception>
		/// <exception cref="ImapException">You have to specify username and password.</exception>
		/// <exception cref="System.InvalidOperationException">Client is already authenticated.</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Authenticate(MailClientAuthenticationMethod method)
		{
			switch (method)
			{
				// Auto without credentials tries GSS-API first, then NTLM, then External, taking
				// the first one the server lists in c_B8E. Password-based methods are never chosen
				// here.
				case MailClientAuthenticationMethod.Auto:
					{
						if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslKerberosGssApi, 0, c_B8E.Length) >= 0)
							method = MailClientAuthenticationMethod.SaslKerberosGssApi;
						else if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslNtlm, 0, c_B8E.Length) >= 0)
							method = MailClientAuthenticationMethod.SaslNtlm;
						else if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.External, 0, c_B8E.Length) >= 0)
							method = MailClientAuthenticationMethod.External;
						else
							throw new ImapException("None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.", MailClientExceptionStatus.OperationFailure);
						break;
					}

				case MailClientAuthenticationMethod.SaslNtlm:
				case MailClientAuthenticationMethod.External:
				case MailClientAuthenticationMethod.SaslKerberosGssApi:
					break;

				// Every other method needs a user name and password, so it is refused before any
				// contact with the server.
				default:
					throw new ImapException(string.Format("You have to specify username and password for '{0}' authentication method.", method), MailClientExceptionStatus.OperationFailure);
			}

			// Every public operation follows the same pattern: c_Q8E on entry, c_M9E on any
			// exception before rethrowing, and c_S8E in finally. Keep this order when adding
			// operations.
			c_Q8E();
			try
			{
				c_B9E();
				// The Already authenticated check runs after c_B9E, so the connection checks come
				// first and a second Authenticate call always fails.
				if (c_A8E)
					throw new InvalidOperationException("Already authenticated.");

				if (Array.IndexOf(c_B8E, method, 0, c_B8E.Length) < 0)
					throw new ImapException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", method), MailClientExceptionStatus.OperationFailure);

				// perform authentication
				c_XDF(null, null, method, null);
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Authenticates the client to the server using the specified username and password, in time-consuming Kerberos GSS-API. The
		/// supported SSPI methods are Kerberos, Creds, NTLM, and Negotiate.
		/// </summary>
		/// <param name="method">Authentication method to use. The supported SSPI methods are Kerberos, Creds, NTLM, and Negotiate.</param>
		/// <param name="targetName">Service principal name. You have to specify a name in the "foo@some.host" format. You may also specify
		/// an empty string (""), and then a server name, derived from the underlying connection, will be used as a target name, supporting
		/// Kerberos password-based authentication.</param>
		/// <param name="userName">A String that contains the user's name.</param>
		/// <param name="password">A String that contains the user's password.</param>
		/// <param name="domain">A string containing the domain or computer name that contains the user account. Specify null
		/// to use the default domain.</param>
		/// <exception cref="System.InvalidOperationException">Client is already authenticated.</exception>
		/// <exception cref="ArgumentNullException">
		/// Value cannot be null.
		/// Parameter name: targetName
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Value cannot be null.
		/// Parameter name: userName
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// String cannot have zero length
		/// Parameter name: userName
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Value cannot be null.
		/// Parameter name: password
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// String cannot have zero length.
		/// Parameter name: password
		/// </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		/// <seealso cref="SspiAuthenticationMethod"/>
		public void Authenticate(SspiAuthenticationMethod method, string targetName, string userName, string password, string domain)
		{
			c_WHF(c_U.c_WLC(method.ToString(), targetName, userName, password, domain));
		}

		/// <summary>
		/// Credentials go only through GSS-API, which the server must list. Otherwise the call
		/// fails before any attempt is made.
		/// </summary>
		internal void c_WHF(c_U credentials)
		{
			c_Q8E();
			try
			{
				c_B9E();
				if (c_A8E)
					throw new InvalidOperationException("Already authenticated.");

				if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslKerberosGssApi, 0, c_B8E.Length) < 0)
					throw new ImapException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", MailClientAuthenticationMethod.SaslKerberosGssApi), MailClientExceptionStatus.OperationFailure);

				// perform authentication
				c_XDF(null, null, MailClientAuthenticationMethod.SaslKerberosGssApi, credentials);
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Authenticates the client to the server using the specified username and password and the method. 
		/// </summary>
		/// <param name="userName">A String that contains the user's name.</param>
		/// <param name="password">A String that contains the user's password.</param>
		/// <param name="method">Authentication method to use.</param>
		/// <exception cref="System.ArgumentException">
		/// Specified authentication method is not supported by the server. Consider using <see cref="MailClientAuthenticationMethod.Auto"/>
		/// or use another method from the list returned by <see cref="ImapClient.SupportedAuthenticationMethods"/>.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">Client is already authenticated.</exception>
		/// <exception cref="ArgumentNullException">
		/// Value cannot be null.
		/// Parameter name: userName
		/// </exception>
		/// <exception cref="ArgumentException">
		/// String cannot have zero length.
		/// Parameter name: userName
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Value cannot be null.
		/// Parameter name: password
		/// </exception>
		/// <exception cref="ArgumentException">
		/// String cannot have zero length.
		/// Parameter name: password
		/// </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Authenticate(string userName, string password, MailClientAuthenticationMethod method)
		{
			// Inputs made only of whitespace are rejected as empty, because Trim is applied before
			// the length check.
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Trim().Length == 0)
				throw new ArgumentException("String cannot have zero length.", "userName");
			if (password == null)
				throw new ArgumentNullException("password");
			if (password.Trim().Length == 0)
				throw new ArgumentException("String cannot have zero length.", "password");

			c_Q8E();
			try
			{
				c_B9E();
				if (c_A8E)
					throw new InvalidOperationException("Already authenticated.");

				// Auto with credentials tries, in order, CRAM-MD5, DIGEST-MD5, PLAIN, LOGIN,
				// plain-text login, GSS-API and then NTLM. It uses the first method the server
				// lists and never falls back to another after a failure.
				if (method == MailClientAuthenticationMethod.Auto)
				{
					if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslCramMd5, 0, c_B8E.Length) >= 0)
					{
						c_XDF(userName, password, MailClientAuthenticationMethod.SaslCramMd5, null);
						return;
					}

					if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslDigestMd5, 0, c_B8E.Length) >= 0)
					{
						c_XDF(userName, password, MailClientAuthenticationMethod.SaslDigestMd5, null);
						return;
					}

					if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslPlain, 0, c_B8E.Length) >= 0)
					{
						// PLAIN is skipped when c_I8E contains "QQMail". Auto then moves on to
						// LOGIN and the methods after it.
						if (c_I8E == null || c_I8E.IndexOf("QQMail") < 0)
						{
							c_XDF(userName, password, MailClientAuthenticationMethod.SaslPlain, null);
							return;
						}
					}

					if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslLogin, 0, c_B8E.Length) >= 0)
					{
						c_XDF(userName, password, MailClientAuthenticationMethod.SaslLogin, null);
						return;
					}

					if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.RegularClearText, 0, c_B8E.Length) >= 0)
					{
						c_XDF(userName, password, MailClientAuthenticationMethod.RegularClearText, null);
						return;
					}

					if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslKerberosGssApi, 0, c_B8E.Length) >= 0)
					{
						c_XDF(userName, password, MailClientAuthenticationMethod.SaslKerberosGssApi, null);
						return;
					}

					if (Array.IndexOf(c_B8E, MailClientAuthenticationMethod.SaslNtlm, 0, c_B8E.Length) >= 0)
					{
						c_XDF(userName, password, MailClientAuthenticationMethod.SaslNtlm, null);
						return;
					}

					throw new ImapException("None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.", MailClientExceptionStatus.OperationFailure);
				}

				// use specific method
				if (Array.IndexOf(c_B8E, method, 0, c_B8E.Length) < 0)
					throw new ImapException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by SupportedAuthenticationMethods.", method), MailClientExceptionStatus.OperationFailure);

				// perform authentication
				c_XDF(userName, password, method, null);

			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Lets the server know that the client is still alive. Notifies the IMAP server when a long period elapses
		/// between commands. The command can be also used to get mailbox updates.
		/// </summary>
		/// <returns>true if new notification was received.</returns>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public bool Noop()
		{
			return Noop(1);
		}

		/// <summary>
		/// Lets the server know that the client is still alive. Notifies the IMAP server when a long period elapses
		/// between commands. The command can be also used to get mailbox updates.
		/// </summary>
		/// <returns>true if new notification was received.</returns>
		/// <exception cref="ArgumentOutOfRangeException">duration</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public bool Noop(int duration)
		{
			if (duration < 1)
				throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");

			c_Q8E();
			try
			{
				bool notified;
				c_C9E();

				// Durations under 10 ms send a single NOOP with no waiting, and held updates stay
				// queued for the caller to dispatch.
				if (duration < 10)
				{
					c_BAF("NOOP");
					return c_G8E.Count > 0;
				}

				notified = false;

				// TickCount is in milliseconds and wraps after about 24.9 days, so an end time
				// computed near the wrap can be negative and end the loop at once. Example: with
				// TickCount at 1000 and duration 30000, the loop runs until TickCount reaches
				// 31000.
				int endTime = Environment.TickCount + duration;

				// Bit 0x04 must be set both in the server's capability flags and in the client's
				// enabled flags for IDLE to be used. If either lacks it, the client polls with
				// NOOP instead.
				if (((long)c_D8E & (long)c_T7E & 0x04) == 0x00)
				{

					// non-idle mode
					do
					{
						c_BAF("NOOP");
						notified |= c_G8E.Count > 0;
						// dispatch any held untagged updates if any
						c_T8E();

						lock (c_Q2B)
						{
							bool canceled;
							canceled = c_X7E;

							if (canceled)
								break;
						}

						int delay;
						// Each sleep lasts at most 5000 ms and never goes below zero, so a NOOP is
						// sent at least every 5 seconds and the last sleep ends on time. Example:
						// with 3200 ms left the delay is 3200; with 12000 ms left it is 5000.
						delay = Math.Max(0, Math.Min(5000, endTime - Environment.TickCount));
						Thread.Sleep(delay);
					} while (Environment.TickCount < endTime);

					// One more NOOP is sent after the wait, so updates that arrived during the
					// last sleep are still reported. It is skipped after a cancel so that no
					// command goes out on a connection that is being aborted.
					if (!c_X7E)
					{
						c_BAF("NOOP");
						notified |= c_G8E.Count > 0;
						// dispatch any held untagged updates if any
						c_T8E();
					}
				}
				else
				{
					// IDLE mode

					c_BAF("NOOP");

					// Held updates are dispatched before IDLE starts, because a handler may issue
					// commands, and that is only possible while the connection is not idling.
					if (c_G8E.Count > 0)
					{
						// dispatch any held untagged updates before entering IDLE, in case notification handler
						// peforms actions that cause the connection to enter IDLE again
						c_T8E();
					}

					string tag = c_CAF(null, "IDLE");

					ImapResponse response = c_DAF(
						"IDLE",
						c_GM.B,
						tag,
						true);

					c_N9E("IDLE", response);
					notified |= c_G8E.Count > 0;
					// dispatch any held untagged updates
					c_T8E();

					while (Environment.TickCount < endTime)
					{
						lock (c_Q2B)
						{
							bool canceled;
							canceled = c_X7E;

							if (canceled)
								break;
						}

						// Each pass reads only untagged responses for the same tag. A null result
						// means nothing arrived, so the loop goes on polling until the end time or
						// a cancel.
						response = c_DAF("IDLE", c_GM.C, tag, true);		// receive any untagged responses

						if (response != null)
						{
							c_N9E("IDLE", response);
							notified |= c_G8E.Count > 0;
							// dispatch any held untagged updates
							c_T8E();
						}

						Thread.Sleep(1);
						c_SRE();
					}

					// DONE must be sent before the tagged IDLE completion can arrive. Reading the
					// tagged response first would wait forever.
					c_YKC("DONE");

					// The last argument is false here, unlike the untagged reads, because this
					// read waits for the final tagged result of IDLE.
					response = c_DAF("IDLE", c_GM.A, tag, false);		// receive the tagged response
					c_N9E("IDLE", response);
					notified |= c_G8E.Count > 0;
					// dispatch any held untagged updates
					c_T8E();
				}

				return notified;
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Determines whether the specified folder exists.
		/// </summary>
		/// <param name="folder">Complete folder path. You can use \ or / as folder separator.</param>
		/// <returns>true if the specified folder exists.</returns>
		/// <exception cref="System.ArgumentException">
		/// The specified folder ame contains special wildcard characters.
		/// Parameter name: folder
		/// </exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">This object has already been disposed.</exception>
		/// <exception cref="ImapException">
		/// An IMAP error occurred while communicating with the server.
		/// </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public bool MailboxExists(string folder)
		{
			// Null, empty or a bare separator means the root, which is treated as always existing
			// without asking the server.
			if (string.IsNullOrEmpty(folder) || folder == "\\" || folder == "/")
				return true;

			// Wildcard characters are refused here because they would make the lookup match
			// patterns instead of one name.
			if (folder.IndexOfAny(c_R7E) >= 0)
				throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");

			c_Q8E();
			try
			{
				c_C9E();
				Mailbox mailbox = c_YBF(folder, false);
				if (mailbox == null)
					return false;

				return true;
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Retrieves the list of mailboxes that the specified user has access to. 
		/// </summary>
		/// <param name="mailbox">The name of the mailboxes to return. Use empty string to reference the main mailbox.</param>
		/// <param name="subscribedOnly">If true, only subscribed mailboxes are listed.</param>
		/// <returns>A list of mailboxes.</returns>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		/// An IMAP error occurred while communicating with the server.
		/// </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public MailboxCollection ListMailboxes(string mailbox, bool subscribedOnly)
		{
			return ListMailboxes(mailbox, subscribedOnly, false);
		}

		/// <summary>
		/// Retrieves the list of all mailboxes that the specified user has access to. 
		/// </summary>
		/// <param name="mailbox">The name of the mailboxes to return.</param>
		/// <returns>A list of mailboxes.</returns>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		/// An IMAP error occurred while communicating with the server.
		/// </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public MailboxCollection ListMailboxes(string mailbox)
		{
			return ListMailboxes(mailbox, false, false);
		}

		/// <summary>
		/// Retrieves the list of all mailboxes that the specified user has access to. 
		/// </summary>
		/// <returns>A list of mailboxes.</returns>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		/// An IMAP error occurred while communicating with the server.
		/// </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public MailboxCollection ListMailboxes()
		{
			return ListMailboxes("", false, false);
		}

		/// <summary>
		/// Retrieves the list of mailboxes available to user. 
		/// </summary>
		/// <param name="folder">The name of a folder or mail store to return. Keep empty string to reference the primary folder. Use \ or / reference a root folder. You can use * or % wildcards. 
		/// They have can have different meaning on different servers. Generally * wildcards refers to any name of a folder or a subfolder,
		/// while % refers to any name of a folder, not including any of its subfolders.</param>
		/// <param name="subscribedOnly">If true, only subscribed mailboxes are listed.</param>
		/// <param name="recursive">If false, only one-level folders are returned. Set to true to return folders from full path.</param>
		/// <remarks>
		/// This method returns a list of names, as defined in [RFC-2060].  An empty ("" string) mailbox
		/// name argument is a special request to return the hierarchy delimiter and the root name of the
		/// name given in the reference.  The value returned as the root MAY be an empty string.  If the
		/// returned root is not an empty string, it will have a hierarchy delimiter as its last character
		/// if it is an existing mailbox.
		/// </remarks>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		/// An IMAP error occurred while communicating with the server.
		/// </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public MailboxCollection ListMailboxes(string folder, bool subscribedOnly, bool recursive)
		{
			c_Q8E();
			try
			{
				c_C9E();

				// determine regular or recursive listing
				if (string.IsNullOrEmpty(folder) || folder == "\\" || folder == "/")
					folder = recursive ? "*" : "%";
				else if (folder.IndexOfAny(c_R7E) < 0)
				{
					// resolve folder case
					Mailbox info = c_YBF(folder, true);
					if (info == null)
						throw new ImapException("Folder not found.", MailClientExceptionStatus.OperationFailure);

					folder = info.Name;
					// The delimiter is added only when it is missing, so a name that already ends
					// in it does not get a doubled delimiter.
					if (info.LevelsDelimiter.Length > 0 && !folder.EndsWith(info.LevelsDelimiter))
						folder += info.LevelsDelimiter;

					folder += recursive ? '*' : '%';
				}
				else
				{
					// respect recursive flag
					if (recursive)
					{
						if (folder.EndsWith("%"))
							folder = folder.Substring(0, folder.Length - 1) + '*';
					}
					else
					{
						if (folder.EndsWith("*"))
							folder = folder.Substring(0, folder.Length - 1) + '%';
					}
				}

				string command;
				if (subscribedOnly)
					command = "LSUB";
				else if (((long)c_D8E & (long)c_T7E & 0x08) != 0x00)
					command = "XLIST";
				else
					command = "LIST";

				ImapResponse response = c_BAF(command, "", c_MM.c_ACF(folder));

				MailboxCollection list = new MailboxCollection();

				// add received mailboxes
				foreach (ImapResponseLine line in response.c_P9E())
				{
					// Only lines whose code matches the command sent become mailboxes. Other
					// untagged lines in the same response are skipped.
					if (line.Code != command)
						continue;

					c_JM data = c_JM.c_Z2C(line.Parameters, response, c_CRC);
					Mailbox mailbox = Mailbox.c_CCF(data, command);

					list.c_ZHF(mailbox);
				}

				return list;
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Deselects the currently selected mailbox. No messages will flag as deleted.
		/// See Also: <seealso cref="ImapClient.Select(System.String)">ImapClient.Select(string)</seealso>,
		/// <seealso cref="ImapClient.Deselect">ImapClient.Select(bool)</seealso> 
		/// </summary>
		/// <exception cref="System.InvalidOperationException">No folder is selected.</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Deselect(bool purgeDeleted)
		{
			c_Q8E();
			try
			{
				c_C9E();
				// Deselect fails when nothing is selected. Without purgeDeleted, no command is
				// sent and only the local selection is cleared, so the server may still consider
				// the mailbox selected.
				if (c_F8E == null)
					throw new InvalidOperationException("No folder is selected.");

				if (purgeDeleted)
					c_BAF("CLOSE");

				c_F8E = null;
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Deselects the currently selected mailbox. No messages will flag as deleted.
		/// See Also: <seealso cref="ImapClient.Select(System.String)">ImapClient.Select(string)</seealso> 
		/// </summary>
		/// <exception cref="System.InvalidOperationException">No folder is selected.</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Deselect()
		{
			Deselect(false);
		}

		/// <summary>
		/// Select a mailbox so that messages in the mailbox can be accessed. Once the mailbox is selected, messages can be
		/// retrieved, copied, moved.
		/// See Also: <seealso cref="ImapClient.Deselect">ImapClient.SelectMailbox(string)</seealso>,
		/// <seealso cref="ImapClient.Select(System.String, System.Boolean)">ImapClient.SelectMailbox(string, bool)</seealso>, <seealso cref="ImapClient.GetSelectedMailboxInfo">ImapClient.GetSelectedMailboxInfo()</seealso> 
		/// </summary>
		/// <param name="mailboxName">Name of a mailbox to elect, as returned by ListMailboxes method.</param>
		/// <exception cref="System.ArgumentNullException">mailboxName</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Select(string mailboxName)
		{
			Select(mailboxName, false);
		}

		/// <summary>
		/// Select a mailbox so that messages in the mailbox can be accessed. Once the mailbox is selected, messages can be
		/// retrieved, copied, moved.
		/// See Also: <seealso cref="ImapClient.Deselect">ImapClient.SelectMailbox(string)</seealso>,
		/// <seealso cref="ImapClient.Select(System.String)">ImapClient.SelectMailbox(string, bool)</seealso>, <seealso cref="ImapClient.GetSelectedMailboxInfo">ImapClient.GetSelectedMailboxInfo()</seealso> 
		/// </summary>
		/// <param name="mailboxName">Name of a mailbox to elect, as returned by ListMailboxes method.</param>
		/// <param name="readOnly">If true, the mailbox is opened in read-only mode.</param>
		/// <exception cref="System.ArgumentNullException">mailboxName</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Select(string mailboxName, bool readOnly)
		{
			if (mailboxName == null)
				throw new ArgumentNullException("mailboxName");

			c_Q8E();
			try
			{
				c_C9E();

				string encodedName = c_MM.c_ACF(mailboxName);
				StringBuilder sb = new StringBuilder("(UNSEEN)");

				ImapResponse statusResponse;
				// STATUS is sent before SELECT, while the target is not yet selected. A STATUS
				// line may be missing, in which case the mailbox is created without those counts.
				statusResponse = c_BAF("STATUS", encodedName, sb);

				ImapResponseLine statusLine;		// response may not be supported, so this will be null
				statusLine = statusResponse.c_NBF("STATUS");

				// The selection is cleared before SELECT is sent, so a failed SELECT leaves no
				// mailbox marked as selected.
				c_F8E = null;

				string commandName;

				// select mailbox
				commandName = readOnly ? "EXAMINE" : "SELECT";

				string tag;
				tag = c_CAF(null, commandName, encodedName);

				ImapResponse response = c_DAF(commandName, c_GM.A, tag, false);
				if (response.Code == ImapResponseCode.OK)
				{
					// get read - only selection
					readOnly |= response.c_NBF("OK", "READ-ONLY") != null;
					// generate info from selected mailbox status response
					c_F8E = new Mailbox(mailboxName, readOnly, true);
					if (statusLine != null && statusLine.Parameters != null)
					{
						c_JM data = c_JM.c_Z2C(statusLine.Parameters, statusResponse, c_CRC);
						c_F8E.c_EIF(data);
					}
				}

				// The response is checked after the local state has been updated, so any failure
				// code still becomes an exception for the caller.
				c_N9E(commandName, response);
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Creates a new mailbox with the specified name.
		/// </summary>
		/// <param name="mailboxName">Name of new mailbox to create.</param>
		/// <exception cref="System.ArgumentNullException">mailboxName</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		///		<para>An IMAP error occurred while communicating with the server.</para>
		///	</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void CreateMailbox(string mailboxName)
		{
			if (mailboxName == null)
				throw new ArgumentNullException("mailboxName");
			if (mailboxName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "mailboxName");

			c_AAF("CREATE", c_MM.c_ACF(mailboxName));
		}

		/// <summary>
		/// Deletes the specified mailbox. Generally, you cannot delete the folder that is currently selected.
		/// You cannot delete a mailbox which contains subfolders.
		/// </summary>
		/// <param name="mailboxName">Name of mailbox to delete.</param>
		/// <exception cref="System.ArgumentNullException">mailboxName</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		///		<para>An IMAP error occurred while communicating with the server.</para>
		///	</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void DeleteMailbox(string mailboxName)
		{
			if (mailboxName == null)
				throw new ArgumentNullException("mailboxName");
			if (mailboxName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "mailboxName");

			c_AAF("DELETE", c_MM.c_ACF(mailboxName));
		}

		/// <summary>
		/// Rename an existing mailbox.
		/// </summary>
		/// <param name="mailboxName">Nmae of mailbox to rename.</param>
		/// <param name="newMailboxName">New name of mailbox.</param>
		/// <exception cref="System.ArgumentNullException">mailboxName</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		///		<para>An IMAP error occurred while communicating with the server.</para>
		///	</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void RenameMailbox(string mailboxName, string newMailboxName)
		{
			if (mailboxName == null)
				throw new ArgumentNullException("mailboxName");
			if (mailboxName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "mailboxName");
			if (newMailboxName == null)
				throw new ArgumentNullException("newMailboxName");
			if (newMailboxName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "newMailboxName");

			c_AAF("RENAME", c_MM.c_ACF(mailboxName), c_MM.c_ACF(newMailboxName));
		}

		/// <summary>
		/// Adds the specified mailbox name to the server's set of "active" or "subscribed" mailboxes.
		/// </summary>
		/// <param name="mailboxName">Name of the mailbox to add as an "active" or "subscribed" mailbox.</param>
		/// <exception cref="System.ArgumentNullException">mailboxName</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		///		<para>An IMAP error occurred while communicating with the server.</para>
		///	</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Subscribe(string mailboxName)
		{
			if (mailboxName == null)
				throw new ArgumentNullException("mailboxName");
			if (mailboxName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "mailboxName");

			c_AAF("SUBSCRIBE", c_MM.c_ACF(mailboxName));
		}

		/// <summary>
		/// Removes the specified mailbox name from the server's set of "active" or "subscribed" mailboxes as returned by
		/// the LSUB command.
		/// </summary>
		/// <param name="mailboxName">Name of the mailbox to remove from the set of "active" or "subscribed" mailboxes.</param>
		/// <exception cref="System.ArgumentNullException">mailboxName</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		///		<para>An IMAP error occurred while communicating with the server.</para>
		///	</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Unsubscribe(string mailboxName)
		{
			if (mailboxName == null)
				throw new ArgumentNullException("mailboxName");
			if (mailboxName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "mailboxName");

			c_AAF("UNSUBSCRIBE", c_MM.c_ACF(mailboxName));
		}

		/// <summary>
		/// Obtains meta-information about a mailbox. 
		/// </summary>
		/// <param name="mailboxName">
		/// Name of a mailbox to retrieve, as returned by the ListMailboxes method.
		/// </param>
		/// <returns>Information about the mailbox.</returns>
		/// <exception cref="System.ArgumentNullException">mailboxName</exception>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="ImapException">
		///	<para>An IMAP error occurred while communicating with the server,
		/// or the command is not supported by the server.</para>
		///	</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public Mailbox GetMailboxInfo(string mailboxName)
		{
			if (mailboxName == null)
				throw new ArgumentNullException("mailboxName");
			if (mailboxName.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "mailboxName");

			StringBuilder sb = new StringBuilder("(MESSAGES RECENT UNSEEN UIDNEXT UIDVALIDITY)");
			ImapResponse response = c_AAF("STATUS", c_MM.c_ACF(mailboxName), sb);

			ImapResponseLine statusLine = response.c_NBF("STATUS");
			// A missing or empty STATUS line is an error here, unlike in Select, because this call
			// has nothing else to return.
			if (statusLine == null || statusLine.Parameters == null)
				throw new ImapException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "STATUS"), MailClientExceptionStatus.InvalidResponse);

			c_JM data;
			data = c_JM.c_Z2C(statusLine.Parameters, response, c_CRC);

			Mailbox mailbox;
			mailbox = Mailbox.c_GIF(mailboxName, data);

			return mailbox;
		}

		/// <summary>
		/// Requests a checkpoint of the currently selected mailbox.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.InvalidOperationException">No folder is selected.</exception>
		/// <exception cref="ImapException">
		///	<para>An IMAP error occurred while communicating with the server.</para>
		///	</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void SetMailboxCheckpoint()
		{
			c_Q8E();
			try
			{
				c_C9E();
				if (c_F8E == null)
					throw new InvalidOperationException("No folder is selected.");

				c_BAF("CHECK");
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}

		/// <summary>
		/// Permanently deletes messages in the selected mailbox flagged with the Deleted flag.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="System.InvalidOperationException">No folder is selected.</exception>
		/// <exception cref="ImapException">
		///	<para>An IMAP error occurred while communicating with the server.</para>
		///	</exception>
		/// <remarks>
		/// Your application should handle the MailException exception.
		/// </remarks>
		public void Purge()
		{
			Purge(null);
		}

		/// <summary>
		/// Permanently deletes messages specified by the message set parameter.
		/// </summary>
		/// <param name="messageSet">Sequential or UID message set that specifies messages to purge.</param>
		/// <exception cref="System.InvalidOperationException">Not connected to a server or not authenticated.</exception>
		/// <exception cref="System.ObjectDisposedException">The object has already been disposed. Parameter name: ifaceName </exception>
		/// <exception cref="System.InvalidOperationException">No folder is selected.</exception>
		/// <exception cref="ImapException">
		///	<para>An IMAP error occurred while communicating with the server.</para>
		///	</exception>
		/// <exception cref="System.ArgumentException">Purge method only accepts message sets based on unique IDs. </exception>
		/// <remarks>
		/// <para>
		/// Your application should handle the MailException exception.
		/// </para>
		/// </remarks>
		public void Purge(ImapMessageIdSet messageSet)
		{
			// A message set that is non-empty per c_HIF must use UIDs, and bit 0x01 must be set in
			// both flag sets. Both are checked before any contact with the server.
			if (messageSet != null && !messageSet.c_HIF)
			{
				if (messageSet.UseUniqueId == false)
					throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");

				if (((long)c_D8E & (long)c_T7E & 0x01) == 0x00)
					throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
			}

			c_Q8E();
			try
			{
				c_C9E();
				if (c_F8E == null)
					throw new InvalidOperationException("No folder is selected.");

				// selected messages
				if (messageSet == null || messageSet.c_HIF)
					c_BAF("EXPUNGE");
				else
					c_BAF("UID", "EXPUNGE", messageSet);
			}
			catch (Exception ex)
			{
				c_M9E(ex);
				throw;
			}
			finally
			{
				c_S8E();
			}
		}
	}
}
