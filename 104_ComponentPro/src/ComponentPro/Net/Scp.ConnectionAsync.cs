/*
 * Exposes the asynchronous SSH session operations (change password, authenticate, connect,
 * disconnect and reuse of an existing connection), along with the events that report their
 * completion and the server's prompts. Each operation family ends in one AsyncMethodRunner.Run
 * call. That call receives this instance, a completion callback, the user state,
 * ExecuteAsyncMethod, a fixed integer (0 to 4, one per family) and a packed argument array. The
 * shorter overloads fill in OnXxxCompleted as the callback, so callers who pass no callback get
 * the result through the returned Task and the matching Completed event. Argument checks run on
 * the caller's thread before Run, so they throw directly rather than through the Task.
 */
using ComponentPro;
using ComponentPro.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
	public partial class Scp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
	{
		/// <summary>
		/// Packs the three strings in the order user name, old password, new password under
		/// operation code 0. It uses the generic Run, so the returned Task carries a
		/// SecureShellChangePasswordResult. No argument is checked here, so null strings reach
		/// ExecuteAsyncMethod unchanged.
		/// </summary>
		public Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> callback, object userState)
		{
			return AsyncMethodRunner.Run<SecureShellChangePasswordResult>(this, callback, userState, new AsyncMethodHandler(this.ExecuteAsyncMethod), 0, new object[]
			{
				userName,
				oldPassword,
				newPassword
			});
		}

		/// <summary>
		/// Raised by OnChangePasswordCompleted, which is the default callback of the shorter
		/// ChangePasswordAsync overloads. A caller-supplied callback replaces it, so this event
		/// does not fire in that case.
		/// </summary>
		[Description("Occurs after a ChangePasswordAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> ChangePasswordCompleted
		{
			// Synchronized makes the accessor lock on this instance, so concurrent add and remove
			// calls cannot lose each other's updates to the shared delegate field.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Delegate.Combine returns the other operand when one side is null, so the first
				// subscription simply stores the handler.
				this.aj = (ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>)Delegate.Combine(this.aj, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				// Delegate.Remove leaves the field unchanged if the handler was never added, and
				// sets it to null once the last handler is removed; that null is what the On
				// method tests for.
				this.aj = (ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>)Delegate.Remove(this.aj, value);
			}
		}

		/// <summary>
		/// Default completion callback: forwards the sender and the result args to every
		/// subscriber, and does nothing when none are attached.
		/// </summary>
		protected virtual void OnChangePasswordCompleted(object sender, ExtendedAsyncCompletedEventArgs<SecureShellChangePasswordResult> e)
		{
			if (this.aj != null)
			{
				this.aj(sender, e);
			}
		}

		/// <summary>
		/// Supplies OnChangePasswordCompleted as the callback, so completion is reported through
		/// the ChangePasswordCompleted event.
		/// </summary>
		public Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, object userState)
		{
			return this.ChangePasswordAsync(userName, oldPassword, newPassword, new ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>(this.OnChangePasswordCompleted), userState);
		}

		public Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword)
		{
			return this.ChangePasswordAsync(userName, oldPassword, newPassword, new ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>(this.OnChangePasswordCompleted), null);
		}

		/// <summary>
		/// Raised by OnAuthenticateCompleted, which every AuthenticateAsync overload without an
		/// explicit callback passes to Run.
		/// </summary>
		[Description("Occurs after a AuthenticateAsync operation completes.")]
		public event AsyncCompletedEventHandler AuthenticateCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.ak = (AsyncCompletedEventHandler)Delegate.Combine(this.ak, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.ak = (AsyncCompletedEventHandler)Delegate.Remove(this.ak, value);
			}
		}

		protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (this.ak != null)
			{
				this.ak(sender, e);
			}
		}

		/// <summary>
		/// Keyboard-interactive form. The user name must be non-null and non-empty, and the handler
		/// must be non-null. The password may be null, since the overloads without a password
		/// forward null here.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "userName");
			}
			if (keyboardInteractiveAuthenticationHandler == null)
			{
				throw new ArgumentNullException("keyboardInteractiveAuthenticationHandler");
			}
			// Every authentication overload uses code 1 with the same four slots: user name,
			// password, private key, keyboard-interactive handler. Slots that were not supplied
			// are null. For example, AuthenticateAsync("admin", h) produces ["admin", null, null,
			// h], so any new overload should keep this slot order.
			return AsyncMethodRunner.Run(this, callback, userState, new AsyncMethodHandler(this.ExecuteAsyncMethod), 1, new object[]
			{
				userName,
				password,
				null,
				keyboardInteractiveAuthenticationHandler
			});
		}

		public Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState)
		{
			return this.AuthenticateAsync(userName, password, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
		}

		public Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
		{
			return this.AuthenticateAsync(userName, password, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// Forwards with a null password, so the user name and handler checks of the full overload
		/// still apply.
		/// </summary>
		public Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState)
		{
			return this.AuthenticateAsync(userName, null, keyboardInteractiveAuthenticationHandler, callback, userState);
		}

		public Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState)
		{
			return this.AuthenticateAsync(userName, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
		}

		public Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
		{
			return this.AuthenticateAsync(userName, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// Password and/or private key form. Either credential may be null, but not both; if both
		/// are null an ArgumentException is thrown before anything is queued.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "userName");
			}
			if (password == null && privateKey == null)
			{
				throw new ArgumentException("Either private key or password must be specified.");
			}
			// The keyboard-interactive slot is always null here, so authentication in this form
			// relies only on the password and key slots.
			return AsyncMethodRunner.Run(this, callback, userState, new AsyncMethodHandler(this.ExecuteAsyncMethod), 1, new object[]
			{
				userName,
				password,
				privateKey,
				null
			});
		}

		public Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, object userState)
		{
			return this.AuthenticateAsync(userName, password, privateKey, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
		}

		public Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey)
		{
			return this.AuthenticateAsync(userName, password, privateKey, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// Key-only form. Only the key is checked here; the packed array has a null password slot,
		/// as in ["admin", null, key, null].
		/// </summary>
		public Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState)
		{
			if (privateKey == null)
			{
				throw new ArgumentNullException("privateKey");
			}
			return AsyncMethodRunner.Run(this, callback, userState, new AsyncMethodHandler(this.ExecuteAsyncMethod), 1, new object[]
			{
				userName,
				null,
				privateKey,
				null
			});
		}

		public Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, object userState)
		{
			return this.AuthenticateAsync(userName, privateKey, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
		}

		public Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey)
		{
			return this.AuthenticateAsync(userName, privateKey, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// Password-only form. Only the password is checked before the array is packed with null
		/// key and handler slots.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState)
		{
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			return AsyncMethodRunner.Run(this, callback, userState, new AsyncMethodHandler(this.ExecuteAsyncMethod), 1, new object[]
			{
				userName,
				password,
				null,
				null
			});
		}

		public Task AuthenticateAsync(string userName, string password, object userState)
		{
			return this.AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), userState);
		}

		public Task AuthenticateAsync(string userName, string password)
		{
			return this.AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(this.OnAuthenticateCompleted), null);
		}

		/// <summary>
		/// Raised by OnConnectCompleted when a ConnectAsync call was made without an explicit
		/// callback.
		/// </summary>
		[Description("Occurs after a ConnectAsync operation completes.")]
		public event AsyncCompletedEventHandler ConnectCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.al = (AsyncCompletedEventHandler)Delegate.Combine(this.al, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.al = (AsyncCompletedEventHandler)Delegate.Remove(this.al, value);
			}
		}

		protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (this.al != null)
			{
				this.al(sender, e);
			}
		}

		/// <summary>
		/// Supplies port 22 and forwards to the port-taking overload, which does the validation.
		/// </summary>
		public Task ConnectAsync(string serverName, AsyncCompletedEventHandler callback, object userState)
		{
			return this.ConnectAsync(serverName, 22, callback, userState);
		}

		public Task ConnectAsync(string serverName, object userState)
		{
			return this.ConnectAsync(serverName, new AsyncCompletedEventHandler(this.OnConnectCompleted), userState);
		}

		public Task ConnectAsync(string serverName)
		{
			return this.ConnectAsync(serverName, new AsyncCompletedEventHandler(this.OnConnectCompleted), null);
		}

		/// <summary>
		/// All ConnectAsync overloads end here, so validation and packing happen in exactly one
		/// place.
		/// </summary>
		public Task ConnectAsync(string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState)
		{
			// serverName is passed by ref, so the value packed below is whatever
			// ValidateServerAddress leaves in it, not necessarily the caller's string. Any
			// exception it throws surfaces from this call before a Task exists.
			this.ValidateServerAddress(ref serverName, serverPort);
			// Packs the host and port as code 2. For example, ConnectAsync("host") arrives here as
			// ("host", 22, OnConnectCompleted, null) and queues ["host", 22].
			return AsyncMethodRunner.Run(this, callback, userState, new AsyncMethodHandler(this.ExecuteAsyncMethod), 2, new object[]
			{
				serverName,
				serverPort
			});
		}

		public Task ConnectAsync(string serverName, int serverPort, object userState)
		{
			return this.ConnectAsync(serverName, serverPort, new AsyncCompletedEventHandler(this.OnConnectCompleted), userState);
		}

		public Task ConnectAsync(string serverName, int serverPort)
		{
			return this.ConnectAsync(serverName, serverPort, new AsyncCompletedEventHandler(this.OnConnectCompleted), null);
		}

		[Description("Occurs after a DisconnectAsync operation completes.")]
		public event AsyncCompletedEventHandler DisconnectCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.am = (AsyncCompletedEventHandler)Delegate.Combine(this.am, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.am = (AsyncCompletedEventHandler)Delegate.Remove(this.am, value);
			}
		}

		protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (this.am != null)
			{
				this.am(sender, e);
			}
		}

		/// <summary>
		/// Disconnect takes no arguments, so it queues code 3 with an empty array rather than null.
		/// </summary>
		public Task DisconnectAsync(AsyncCompletedEventHandler callback, object userState)
		{
			return AsyncMethodRunner.Run(this, callback, userState, new AsyncMethodHandler(this.ExecuteAsyncMethod), 3, new object[0]);
		}

		public Task DisconnectAsync(object userState)
		{
			return this.DisconnectAsync(new AsyncCompletedEventHandler(this.OnDisconnectCompleted), userState);
		}

		public Task DisconnectAsync()
		{
			return this.DisconnectAsync(new AsyncCompletedEventHandler(this.OnDisconnectCompleted), null);
		}

		[Description("Occurs after a ReuseConnectionAsync operation completes.")]
		public event AsyncCompletedEventHandler ReuseConnectionCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.an = (AsyncCompletedEventHandler)Delegate.Combine(this.an, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.an = (AsyncCompletedEventHandler)Delegate.Remove(this.an, value);
			}
		}

		protected virtual void OnReuseConnectionCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (this.an != null)
			{
				this.an(sender, e);
			}
		}

		/// <summary>
		/// Queues code 4 with the given connection as the only argument; a null connection is
		/// rejected before queuing.
		/// </summary>
		public Task ReuseConnectionAsync(SecureShellConnection connection, AsyncCompletedEventHandler callback, object userState)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			return AsyncMethodRunner.Run(this, callback, userState, new AsyncMethodHandler(this.ExecuteAsyncMethod), 4, new object[]
			{
				connection
			});
		}

		public Task ReuseConnectionAsync(SecureShellConnection connection, object userState)
		{
			return this.ReuseConnectionAsync(connection, new AsyncCompletedEventHandler(this.OnReuseConnectionCompleted), userState);
		}

		public Task ReuseConnectionAsync(SecureShellConnection connection)
		{
			return this.ReuseConnectionAsync(connection, new AsyncCompletedEventHandler(this.OnReuseConnectionCompleted), null);
		}

		/// <summary>
		/// Takes the Connection of another client that has already authenticated. IsAuthenticated
		/// is checked first, so a client that is connected but not logged in raises
		/// InvalidOperationException. The forwarded call then still rejects a null Connection.
		/// </summary>
		public Task ReuseConnectionAsync(ISecureShellClient sshClient, AsyncCompletedEventHandler callback, object userState)
		{
			if (sshClient == null)
			{
				throw new ArgumentNullException("sshClient");
			}
			if (!sshClient.IsAuthenticated)
			{
				throw new InvalidOperationException("Not authenticated to the server.");
			}
			return this.ReuseConnectionAsync(sshClient.Connection, callback, userState);
		}

		public Task ReuseConnectionAsync(ISecureShellClient sshClient, object userState)
		{
			return this.ReuseConnectionAsync(sshClient, new AsyncCompletedEventHandler(this.OnReuseConnectionCompleted), userState);
		}

		public Task ReuseConnectionAsync(ISecureShellClient sshClient)
		{
			return this.ReuseConnectionAsync(sshClient, new AsyncCompletedEventHandler(this.OnReuseConnectionCompleted), null);
		}

		[Description("Occurs when a banner message is received from the server.")]
		public event BannerEventHandler Banner
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.ao = (BannerEventHandler)Delegate.Combine(this.ao, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.ao = (BannerEventHandler)Delegate.Remove(this.ao, value);
			}
		}

		/// <summary>
		/// Invokes the subscribers with this instance as the sender, whatever sender was passed in.
		/// </summary>
		protected virtual void OnBanner(object sender, BannerEventArgs e)
		{
			if (this.ao != null)
			{
				this.ao(this, e);
			}
		}

		[Description("Occurs when a fingerprint is received from the server and needs to be validated.")]
		public event HostKeyVerifyingEventHandler HostKeyVerifying
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.ap = (HostKeyVerifyingEventHandler)Delegate.Combine(this.ap, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.ap = (HostKeyVerifyingEventHandler)Delegate.Remove(this.ap, value);
			}
		}

		/// <summary>
		/// When subscribers exist they receive this instance as the sender, and the method returns
		/// right after them, so any Accept value they set is left as they set it.
		/// </summary>
		protected virtual void OnHostKeyVerifying(object sender, HostKeyVerifyingEventArgs e)
		{
			if (this.ap != null)
			{
				this.ap(this, e);
				return;
			}
			e.Accept = true;
		}

		[Description("Occurs when an authentication request is received from the server that cannot be answered programatically.")]
		public event KeyboardInteractiveAuthenticationEventHandler KeyboardInteractiveAuthentication
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.aq = (KeyboardInteractiveAuthenticationEventHandler)Delegate.Combine(this.aq, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.aq = (KeyboardInteractiveAuthenticationEventHandler)Delegate.Remove(this.aq, value);
			}
		}

		/// <summary>
		/// With subscribers attached, they answer the prompt. With none attached, the args' Ignore
		/// method is called instead.
		/// </summary>
		protected virtual void OnKeyboardInteractiveAuthentication(object sender, KeyboardInteractiveAuthenticationEventArgs e)
		{
			if (this.aq != null)
			{
				this.aq(this, e);
				return;
			}
			e.Ignore();
		}

		[Description("Occurs when user's password need to be changed.")]
		public event PasswordChangeRequestEventHandler PasswordChangeRequest
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.ar = (PasswordChangeRequestEventHandler)Delegate.Combine(this.ar, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.ar = (PasswordChangeRequestEventHandler)Delegate.Remove(this.ar, value);
			}
		}

		/// <summary>
		/// Has no fallback: with no subscribers the args are left exactly as received.
		/// </summary>
		protected virtual void OnPasswordChangeRequest(object sender, PasswordChangeRequestEventArgs e)
		{
			if (this.ar != null)
			{
				this.ar(this, e);
			}
		}

		[Description("Occurs when a command has been sent to or a response has been received from the server.")]
		public event CommandResponseEventHandler CommandResponse
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.at = (CommandResponseEventHandler)Delegate.Combine(this.at, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.at = (CommandResponseEventHandler)Delegate.Remove(this.at, value);
			}
		}

		/// <summary>
		/// Copies the delegate to a local before testing it, so a concurrent unsubscribe cannot
		/// make the invoked value null after the check.
		/// </summary>
		protected internal virtual void OnCommandResponse(object sender, CommandResponseEventArgs e)
		{
			CommandResponseEventHandler handler = this.at;
			if (handler != null)
			{
				// Without an async operation the handler runs on the current thread.
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				// SynchronizationContext.Send runs the handler on the operation's captured context
				// and blocks until it returns, so handlers see the event in order and on the
				// caller's context.
				e.AsyncOp.SynchronizationContext.Send(delegate(object state)
				{
					handler(sender, e);
				}, null);
			}
		}

		/// <summary>
		/// The new modifier hides the base class event. A handler added through a FileSystem-typed
		/// reference lands on the base event, not on this one.
		/// </summary>
		[Description("Occurs when the state of the Sftp object is changed.")]
		public new event RemoteFileSystemStateChangedEventHandler StateChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.au = (RemoteFileSystemStateChangedEventHandler)Delegate.Combine(this.au, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.au = (RemoteFileSystemStateChangedEventHandler)Delegate.Remove(this.au, value);
			}
		}

		/// <summary>
		/// Uses the same local copy and SynchronizationContext marshalling as OnCommandResponse.
		/// </summary>
		protected virtual void OnStateChanged(object sender, RemoteFileSystemStateChangedEventArgs e)
		{
			RemoteFileSystemStateChangedEventHandler handler = this.au;
			if (handler != null)
			{
				if (e.AsyncOp == null)
				{
					handler(sender, e);
					return;
				}
				e.AsyncOp.SynchronizationContext.Send(delegate(object state)
				{
					handler(sender, e);
				}, null);
			}
		}

		/// <summary>
		/// Stores nothing itself; both accessors read and write c_V2A.CompressionEnabled, so the
		/// value follows whatever that object holds.
		/// </summary>
		[DefaultValue(false)]
		[Description("Indicates whether transfer compression is to be used if supported by the server.")]
		[Category("Data Transfer")]
		public bool CompressionEnabled
		{
			get
			{
				return this.c_V2A.CompressionEnabled;
			}
			set
			{
				this.c_V2A.CompressionEnabled = value;
			}
		}

		/// <summary>
		/// Explicit interface members forward with base calls. The call is non-virtual, so a call
		/// through an IFileSystem reference runs FileSystem's implementation even if this class
		/// declares its own.
		/// </summary>
		string IFileSystem.NormalizePath(string path)
		{
			return base.NormalizePath(path);
		}

		/// <summary>
		/// The same forwarding applies to every CopyTo overload below; each returns the base
		/// method's long result unchanged.
		/// </summary>
		long IFileSystem.CopyTo(AbstractFileInfo source, FileSystem destination, string destinationPath)
		{
			return base.CopyTo(source, destination, destinationPath);
		}

		long IFileSystem.CopyTo(string sourcePath, FileSystem destination, string destinationPath)
		{
			return base.CopyTo(sourcePath, destination, destinationPath);
		}

		long IFileSystem.CopyTo(AbstractFileInfo source, long numBytes, AbstractFileInfo destination, long srcOffset, long dstOffset)
		{
			return base.CopyTo(source, numBytes, destination, srcOffset, dstOffset);
		}

		long IFileSystem.CopyTo(AbstractFileInfo source, long numBytes, FileSystem destination, string destinationPath, long srcOffset, long dstOffset)
		{
			return base.CopyTo(source, numBytes, destination, destinationPath, srcOffset, dstOffset);
		}

		long IFileSystem.CopyTo(string sourcePath, long numBytes, FileSystem destination, string destinationPath, long srcOffset, long dstOffset)
		{
			return base.CopyTo(sourcePath, numBytes, destination, destinationPath, srcOffset, dstOffset);
		}
	}
}
