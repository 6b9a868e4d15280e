/*
 * Adds the event-based side of the Sftp client's asynchronous password change, authentication,
 * connect, disconnect and connection-reuse calls, along with the server-driven events and the
 * proxy setting. Each short overload forwards to a longer overload that takes an explicit
 * completion callback. The callback it passes is a protected OnXxxCompleted method, which raises
 * the matching public event, so subscribers to that event hear of completions started through
 * those short overloads. Every event here stores its handlers with a lock-free compare-and-swap
 * loop. The proxy object is created on first read under a lock on dv.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides secure file system access over an SSH channel.
    /// </summary>
	public partial class Sftp : FileSystem, IRemoteFileSystem, ISecureShellClient
	{
        /// <summary>
        /// Occurs after a ChangePasswordAsync operation completes.
        /// </summary>
        [Description("Occurs after a ChangePasswordAsync operation completes.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> ChangePasswordCompleted
		{
			// Delegates are immutable, so adding a handler builds a new combined list and
			// publishes it with Interlocked.CompareExchange instead of taking a lock. Every event
			// accessor below uses the same loop shape, each on its own field.
			add
			{
				ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> comparand;
				// Snapshot of dy. On each retry, valA holds whatever dy contained at the moment of
				// the failed exchange.
				ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> valA = dy;
				do
				{
					comparand = valA;
					// Delegate.Combine returns a new delegate. Combining onto a null field yields
					// value alone, and combining a null value leaves the list unchanged.
					ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> value2 = (ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>)Delegate.Combine(comparand, value);
					// Stores value2 only if dy still equals comparand, and returns what dy held.
					// Example: threads A and B both read list L. A swaps in L+a, so B's exchange
					// returns L+a rather than L. B then loops, combines b onto L+a, and neither
					// handler is lost.
					valA = Interlocked.CompareExchange(ref dy, value2, comparand);
				}
				while (valA != comparand);
			}
			// Mirrors add. Delegate.Remove drops the last matching entry and returns the list
			// unchanged when value is absent. It returns null once the last handler goes, which
			// leaves dy null so the raiser skips the call.
			remove
			{
				ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> comparand;
				var valA = dy;
				do
				{
					comparand = valA;
					var value2 = (ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref dy, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		protected virtual void OnChangePasswordCompleted(object sender, ExtendedAsyncCompletedEventArgs<SecureShellChangePasswordResult> e)
		{
			// Copying dy into a local before the null check stops a concurrent removal of the last
			// handler from making the field null between the check and the call.
			var eventHandler = this.dy;
			if (eventHandler != null)
			{
				// The sender passed in is forwarded unchanged, unlike the server-driven raisers
				// further down, which substitute this.
				eventHandler(sender, e);
			}
        }

		/// <summary>
		/// Passes OnChangePasswordCompleted as the callback, so the result reaches
		/// ChangePasswordCompleted subscribers. userState is handed through untouched.
		/// </summary>
		public Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, object userState = null)
		{
			return this.ChangePasswordAsync(userName, oldPassword, newPassword, new ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>(OnChangePasswordCompleted), userState);
		}

        /// <summary>
        /// Occurs after a AuthenticateAsync operation completes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Occurs after a AuthenticateAsync operation completes.")]
		public event AsyncCompletedEventHandler AuthenticateCompleted
		{
			// Same compare-and-swap add as ChangePasswordCompleted, here on dz.
			add
			{
				AsyncCompletedEventHandler comparand;
				AsyncCompletedEventHandler valA = dz;
				do
				{
					comparand = valA;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref dz, value2, comparand);
				}
				while (valA != comparand);
			}
			// Same compare-and-swap remove, on dz; the last removal leaves dz null.
			remove
			{
				AsyncCompletedEventHandler comparand;
				var valA = dz;
				do
				{
					comparand = valA;
					var value2 = (AsyncCompletedEventHandler)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref dz, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Local snapshot of dz for the same race reason as in OnChangePasswordCompleted.
			var eventHandler = this.dz;
			if (eventHandler != null)
			{
				eventHandler(sender, e);
			}
        }

        /// <summary>
        /// Like every AuthenticateAsync overload here without a callback parameter, this one
        /// supplies OnAuthenticateCompleted, so all of them report through the
        /// AuthenticateCompleted event.
        /// </summary>
        public Task AuthenticateAsync(SecureShellGssApiCredentials credentials, object userState = null)
		{
			return this.AuthenticateAsync(credentials, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		public Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState = null)
		{
			return this.AuthenticateAsync(userName, password, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Keyboard-interactive form without a password. The (string)null cast gives the null
		/// argument the type string, so the call binds to the overload that takes a password string
		/// and a keyboard-interactive handler.
		/// </summary>
		public Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState = null)
		{
			return this.AuthenticateAsync(userName, (string)null, keyboardInteractiveAuthenticationHandler, callback, userState);
		}

		public Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState = null)
		{
			return this.AuthenticateAsync(userName, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		public Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, object userState = null)
		{
			return this.AuthenticateAsync(userName, password, privateKey, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		public Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, object userState = null)
		{
			return this.AuthenticateAsync(userName, privateKey, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Checks run before any key is loaded. A null userName raises ArgumentNullException. An
		/// empty one raises ArgumentException, as does the case where both password and
		/// privateKeyFilePath are null; either one alone passes.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, string privateKeyFilePath, string passphrase, AsyncCompletedEventHandler callback, object userState = null)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "userName");
			}
			if (password == null && privateKeyFilePath == null)
			{
				throw new ArgumentException("Either private key or password must be specified.");
			}
            // A key object is built only when a path is given, together with passphrase. Example:
            // password "pw" with a null path forwards a null key, while a null password with a
            // path forwards only the loaded key.
            return this.AuthenticateAsync(userName, password, privateKeyFilePath == null ? null : new SecureShellPrivateKey(privateKeyFilePath, passphrase), callback, userState);
		}

		/// <summary>
		/// Reports through AuthenticateCompleted after the same three checks in the callback
		/// overload above.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, string privateKeyFilePath, string passphrase, object userState = null)
		{
			return this.AuthenticateAsync(userName, password, privateKeyFilePath, passphrase, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Stream variant of the path overload, with the same three checks in the same order.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, Stream privateKeyStream, string passphrase, AsyncCompletedEventHandler callback, object userState = null)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "userName");
			}
			if (password == null && privateKeyStream == null)
			{
				throw new ArgumentException("Either private key or password must be specified.");
			}
            // The stream goes straight into SecureShellPrivateKey with passphrase. A null stream
            // forwards a null key, which is allowed only because password was non-null.
            return this.AuthenticateAsync(userName, password, privateKeyStream == null ? null : new SecureShellPrivateKey(privateKeyStream, passphrase), callback, userState);
		}

		/// <summary>
		/// Stream form that reports through AuthenticateCompleted.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, Stream privateKeyStream, string passphrase, object userState = null)
		{
			return this.AuthenticateAsync(userName, password, privateKeyStream, passphrase, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Password-only form; the outcome is reported through AuthenticateCompleted.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, object userState = null)
		{
			return this.AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
        }

        /// <summary>
        /// Occurs after a ConnectAsync operation completes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Occurs after a ConnectAsync operation completes.")]
		public event AsyncCompletedEventHandler ConnectCompleted
		{
			// Compare-and-swap add on ea, as described for ChangePasswordCompleted.
			add
			{
				AsyncCompletedEventHandler comparand;
				AsyncCompletedEventHandler valA = ea;
				do
				{
					comparand = valA;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref ea, value2, comparand);
				}
				while (valA != comparand);
			}
			// Compare-and-swap remove on ea.
			remove
			{
				AsyncCompletedEventHandler comparand;
				var valA = ea;
				do
				{
					comparand = valA;
					var value2 = (AsyncCompletedEventHandler)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref ea, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Snapshot of ea so a concurrent unsubscribe cannot null it between check and call.
			var eventHandler = this.ea;
			if (eventHandler != null)
			{
				eventHandler(sender, e);
			}
        }

		/// <summary>
		/// serverPort is passed through as given; no range check happens at this level.
		/// </summary>
		public Task ConnectAsync(string serverName, int serverPort, object userState = null)
		{
			return this.ConnectAsync(serverName, serverPort, new AsyncCompletedEventHandler(OnConnectCompleted), userState);
		}

        /// <summary>
        /// Occurs after a DisconnectAsync operation completes.
        /// </summary>
        [Description("Occurs after a DisconnectAsync operation completes.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event AsyncCompletedEventHandler DisconnectCompleted
		{
			// Compare-and-swap add on eb.
			add
			{
				AsyncCompletedEventHandler comparand;
				AsyncCompletedEventHandler valA = eb;
				do
				{
					comparand = valA;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref eb, value2, comparand);
				}
				while (valA != comparand);
			}
			// Compare-and-swap remove on eb.
			remove
			{
				AsyncCompletedEventHandler comparand;
				AsyncCompletedEventHandler valA = eb;
				do
				{
					comparand = valA;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref eb, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Snapshot of eb, the same race guard as the other raisers.
			var eventHandler = this.eb;
			if (eventHandler != null)
			{
				eventHandler(sender, e);
			}
        }

		/// <summary>
		/// Passes OnDisconnectCompleted, so the result reaches DisconnectCompleted subscribers.
		/// </summary>
		public Task DisconnectAsync(object userState = null)
		{
			return this.DisconnectAsync(new AsyncCompletedEventHandler(OnDisconnectCompleted), userState);
		}

        /// <summary>
        /// Occurs after a ReuseConnectionAsync operation completes.
        /// </summary>
        [Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Occurs after a ReuseConnectionAsync operation completes.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler ReuseConnectionCompleted
		{
			// Compare-and-swap add on ec.
			add
			{
				AsyncCompletedEventHandler comparand;
				AsyncCompletedEventHandler valA = ec;
				do
				{
					comparand = valA;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref ec, value2, comparand);
				}
				while (valA != comparand);
			}
			// Compare-and-swap remove on ec.
			remove
			{
				AsyncCompletedEventHandler comparand;
				AsyncCompletedEventHandler valA = ec;
				do
				{
					comparand = valA;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref ec, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnReuseConnectionCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Snapshot of ec before invoking, for the same reason as above.
			var eventHandler = this.ec;
			if (eventHandler != null)
			{
				eventHandler(sender, e);
			}
        }

		/// <summary>
		/// Connection-object form; completion goes to ReuseConnectionCompleted through
		/// OnReuseConnectionCompleted.
		/// </summary>
		public Task ReuseConnectionAsync(SecureShellConnection connection, object userState = null)
		{
			return this.ReuseConnectionAsync(connection, new AsyncCompletedEventHandler(OnReuseConnectionCompleted), userState);
		}

		/// <summary>
		/// The null check must come before the IsAuthenticated read, which would otherwise throw
		/// NullReferenceException. A client that is not authenticated is refused with
		/// InvalidOperationException before its Connection is touched.
		/// </summary>
		public Task ReuseConnectionAsync(ISecureShellClient sshClient, AsyncCompletedEventHandler callback, object userState = null)
		{
			if (sshClient == null)
			{
				throw new ArgumentNullException("sshClient");
			}
			if (!sshClient.IsAuthenticated)
			{
				throw new InvalidOperationException("Not authenticated to the server.");
			}
            // Only the client's Connection is forwarded, with the caller's callback and state. The
            // returned task comes from the connection-based overload.
            return this.ReuseConnectionAsync(sshClient.Connection, callback, userState);
		}

		/// <summary>
		/// Client form that routes completion through OnReuseConnectionCompleted, after the same
		/// checks.
		/// </summary>
		public Task ReuseConnectionAsync(ISecureShellClient sshClient, object userState = null)
		{
			return this.ReuseConnectionAsync(sshClient, new AsyncCompletedEventHandler(OnReuseConnectionCompleted), userState);
		}

        /// <summary>
        /// Occurs when a banner message is received from the server.
        /// </summary>
        [Description("Occurs when a banner message is received from the server.")]
		public event EventHandler<BannerEventArgs> Banner
		{
			// Compare-and-swap add on ed.
			add
			{
				EventHandler<BannerEventArgs> comparand;
				EventHandler<BannerEventArgs> valA = ed;
				do
				{
					comparand = valA;
					EventHandler<BannerEventArgs> value2 = (EventHandler<BannerEventArgs>)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref ed, value2, comparand);
				}
				while (valA != comparand);
			}
			// Compare-and-swap remove on ed.
			remove
			{
				EventHandler<BannerEventArgs> comparand;
				EventHandler<BannerEventArgs> valA = ed;
				do
				{
					comparand = valA;
					EventHandler<BannerEventArgs> value2 = (EventHandler<BannerEventArgs>)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref ed, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		/// <summary>
		/// Raised with this as sender, whatever sender the caller supplied. With no subscriber, the
		/// banner goes nowhere.
		/// </summary>
		protected virtual void OnBanner(object sender, BannerEventArgs e)
		{
			var eventHandler = this.ed;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

        /// <summary>
        /// Occurs when a fingerprint is received from the server and needs to be validated.
        /// </summary>
        [Description("Occurs when a fingerprint is received from the server and needs to be validated.")]
		public event EventHandler<HostKeyVerifyingEventArgs> HostKeyVerifying
		{
			add
			{
				EventHandler<HostKeyVerifyingEventArgs> comparand;
				EventHandler<HostKeyVerifyingEventArgs> valA = ee;
				do
				{
					comparand = valA;
					EventHandler<HostKeyVerifyingEventArgs> value2 = (EventHandler<HostKeyVerifyingEventArgs>)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref ee, value2, comparand);
				}
				while (valA != comparand);
			}
			remove
			{
				EventHandler<HostKeyVerifyingEventArgs> comparand;
				EventHandler<HostKeyVerifyingEventArgs> valA = ee;
				do
				{
					comparand = valA;
					EventHandler<HostKeyVerifyingEventArgs> value2 = (EventHandler<HostKeyVerifyingEventArgs>)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref ee, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		/// <summary>
		/// Handlers receive this as sender, and whatever they set on e is left for the caller to
		/// read.
		/// </summary>
		protected virtual void OnHostKeyVerifying(object sender, HostKeyVerifyingEventArgs e)
		{
			// Local copy of ee so the null test and the call see the same list.
			var eventHandler = this.ee;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
			else
			{
				e.Accept = true;
			}
		}

        /// <summary>
        /// Occurs when an authentication request is received from the server that cannot be answered programatically.
        /// </summary>
        [Description("Occurs when an authentication request is received from the server that cannot be answered programatically.")]
		public event KeyboardInteractiveAuthenticationEventHandler KeyboardInteractiveAuthentication
		{
			add
			{
				KeyboardInteractiveAuthenticationEventHandler comparand;
				KeyboardInteractiveAuthenticationEventHandler valA = ef;
				do
				{
					comparand = valA;
					KeyboardInteractiveAuthenticationEventHandler value2 = (KeyboardInteractiveAuthenticationEventHandler)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref ef, value2, comparand);
				}
				while (valA != comparand);
			}
			remove
			{
				KeyboardInteractiveAuthenticationEventHandler comparand;
				KeyboardInteractiveAuthenticationEventHandler valA = ef;
				do
				{
					comparand = valA;
					KeyboardInteractiveAuthenticationEventHandler value2 = (KeyboardInteractiveAuthenticationEventHandler)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref ef, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		/// <summary>
		/// Handlers receive this as sender. When none is attached, e.Ignore() is called on the
		/// arguments; otherwise the response is left to the handlers.
		/// </summary>
		protected virtual void OnKeyboardInteractiveAuthentication(object sender, KeyboardInteractiveAuthenticationEventArgs e)
		{
			var eventHandler = this.ef;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
			else
			{
				e.Ignore();
			}
		}

        /// <summary>
        /// Occurs when user's password need to be changed.
        /// </summary>
        [Description("Occurs when user's password need to be changed.")]
        public event EventHandler<PasswordChangeRequestEventArgs> PasswordChangeRequest
		{
			add
			{
				EventHandler<PasswordChangeRequestEventArgs> comparand;
				EventHandler<PasswordChangeRequestEventArgs> valA = eg;
				do
				{
					comparand = valA;
					EventHandler<PasswordChangeRequestEventArgs> value2 = (EventHandler<PasswordChangeRequestEventArgs>)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref eg, value2, comparand);
				}
				while (valA != comparand);
			}
			remove
			{
				EventHandler<PasswordChangeRequestEventArgs> comparand;
				EventHandler<PasswordChangeRequestEventArgs> valA = eg;
				do
				{
					comparand = valA;
					EventHandler<PasswordChangeRequestEventArgs> value2 = (EventHandler<PasswordChangeRequestEventArgs>)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref eg, value2, comparand);
				}
				while (valA != comparand);
			}
		}

		/// <summary>
		/// Unlike the host-key and keyboard-interactive raisers, nothing is set on e when there is
		/// no subscriber.
		/// </summary>
		protected virtual void OnPasswordChangeRequest(object sender, PasswordChangeRequestEventArgs e)
		{
			// Snapshot of eg before the null check.
			var eventHandler = this.eg;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

        /// <summary>
        /// Occurs when a command has been sent to or a response has been received from the server.
        /// </summary>
        [Description("Occurs when a command has been sent to or a response has been received from the server.")]
		public event EventHandler<CommandResponseEventArgs> CommandResponse
		{
			// Compare-and-swap add on eh, following the same pattern as the other events.
			add
			{
				EventHandler<CommandResponseEventArgs> comparand;
				EventHandler<CommandResponseEventArgs> valA = eh;
				do
				{
					comparand = valA;
					EventHandler<CommandResponseEventArgs> value2 = (EventHandler<CommandResponseEventArgs>)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref eh, value2, comparand);
				}
				while (valA != comparand);
			}
			// Compare-and-swap remove on eh.
			remove
			{
				EventHandler<CommandResponseEventArgs> comparand;
				EventHandler<CommandResponseEventArgs> valA = eh;
				do
				{
					comparand = valA;
					EventHandler<CommandResponseEventArgs> value2 = (EventHandler<CommandResponseEventArgs>)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref eh, value2, comparand);
				}
				while (valA != comparand);
			}
		}

        /// <summary>
        /// Occurs when the state of the Sftp object is changed.
        /// </summary>
        [Description("Occurs when the state of the Sftp object is changed.")]
        public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged
		{
			// Compare-and-swap add on ei.
			add
			{
				EventHandler<RemoteFileSystemStateChangedEventArgs> comparand;
				EventHandler<RemoteFileSystemStateChangedEventArgs> valA = ei;
				do
				{
					comparand = valA;
					EventHandler<RemoteFileSystemStateChangedEventArgs> value2 = (EventHandler<RemoteFileSystemStateChangedEventArgs>)Delegate.Combine(comparand, value);
					valA = Interlocked.CompareExchange(ref ei, value2, comparand);
				}
				while (valA != comparand);
			}
			// Compare-and-swap remove on ei.
			remove
			{
				EventHandler<RemoteFileSystemStateChangedEventArgs> comparand;
				EventHandler<RemoteFileSystemStateChangedEventArgs> valA = ei;
				do
				{
					comparand = valA;
					EventHandler<RemoteFileSystemStateChangedEventArgs> value2 = (EventHandler<RemoteFileSystemStateChangedEventArgs>)Delegate.Remove(comparand, value);
					valA = Interlocked.CompareExchange(ref ei, value2, comparand);
				}
				while (valA != comparand);
			}
		}

        /// <summary>
        /// Gets or sets the web proxy to connect through.
        /// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WebProxyEx Proxy
		{
			// Creates a WebProxyEx on first read. Doing the null check and the creation under the
			// lock on dv keeps two concurrent first reads from producing two different proxy
			// objects.
			get
			{
				object syncRoot = this.dv;
				bool lockTaken = false;
				try
				{
					// The ref lockTaken form of Monitor.Enter lets the finally block release the
					// lock only when it was actually acquired.
					Monitor.Enter(syncRoot, ref lockTaken);
					if (this.dj == null)
					{
						this.dj = new WebProxyEx();
					}
					return this.dj as WebProxyEx;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			set
			{
				// Null is rejected, so after a set the getter returns the assigned object rather
				// than creating a fresh default.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				object syncRoot = this.dv;
				bool lockTaken = false;
				try
				{
					// Takes the same lock as the getter, so an assignment cannot interleave with
					// the lazy creation.
					Monitor.Enter(syncRoot, ref lockTaken);
					this.dj = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
		}

        /// <summary>
        /// Passes this instance, cast to IRemoteFileSystem, with the conn and authn arrays
        /// unchanged to FileSystem.c_48467878, and stores the result in ej, replacing any earlier
        /// value.
        /// </summary>
        protected internal override void EnsureFileSystem(FileSystem fileSystem, object[] conn, object[] authn)
		{
			ej = FileSystem.c_48467878((IRemoteFileSystem)this, conn, authn);
        }
	}
}
