using System;
using System.ComponentModel;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Security;
using System.Net.Sockets;

using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Net
{
	public partial class Sftp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
	{
		#region AuthenticateAsync Method

		#region TAP Methods
		
		public Task AuthenticateAsync( string userName, SecureShellPrivateKey privateKey )
		{
			// With no callback given, completion is reported through OnAuthenticateCompleted and
			// the user state is null.
			return AuthenticateAsync( userName, privateKey, OnAuthenticateCompleted, null );
		}

		#endregion

		public Task AuthenticateAsync( string userName, string password, AsyncCompletedEventHandler callback, object userState )
		{
			// Validate the arguments
			if( password == null )
				throw new ArgumentNullException( "password" );

			// The password is queued as args[1]. The two trailing nulls fill the key and handler
			// slots that AuthenticateCore expects.
			return AsyncOperationManager.TaskCreate( this, callback, userState, AsyncMethod,
				(int)AsyncMethodId.AuthenticateCore, userName, password, null, null );
		}

		public Task AuthenticateAsync( string userName, string password, object userState )
		{
			return AuthenticateAsync( userName, password, OnAuthenticateCompleted, userState );
		}

		public Task AuthenticateAsync( string userName, string password )
		{
			return AuthenticateAsync( userName, password, OnAuthenticateCompleted, null );
		}
		#endregion AuthenticateAsync Method

		#region ConnectAsync Method

		/// <summary>
		/// Occurs after a <see cref="ConnectAsync(string, AsyncCompletedEventHandler, object)"/> operation completes.
		/// </summary>
		[Description("Occurs after a ConnectAsync operation completes.")]
		public event AsyncCompletedEventHandler ConnectCompleted
		{
			add { bo += value; }
			remove { bo -= value; }
		}

		/// <summary>
		/// Raises the <see cref="ConnectCompleted"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> object that contains event data.</param>
		protected virtual void OnConnectCompleted( object sender, AsyncCompletedEventArgs e )
		{
			// The handler field is copied to a local first, so a handler removed between the null
			// check and the call can't cause a null invocation.
			AsyncCompletedEventHandler connectCompleted = this.bo;
			if( connectCompleted != null )
				connectCompleted( sender, e );
		}

		#region TAP Methods

		public Task ConnectAsync( string serverName, AsyncCompletedEventHandler callback, object userState )
		{
			// DefaultPort is used when no port is given.
			return ConnectAsync( serverName, DefaultPort, callback, userState );
		}

		public Task ConnectAsync( string serverName, object userState )
		{
			// Overloads without a callback report completion through OnConnectCompleted.
			return ConnectAsync( serverName, OnConnectCompleted, userState );
		}

		public Task ConnectAsync( string serverName )
		{
			return ConnectAsync( serverName, OnConnectCompleted, null );
		}

		#endregion

		public Task ConnectAsync( string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState )
		{
			// Validation runs before queuing, so bad arguments throw here and not from the task.
			// serverName is passed by ref and may be changed before it is stored.
			ValidateConnectArguments( ref serverName, serverPort );

			return AsyncOperationManager.TaskCreate( this, callback, userState, AsyncMethod,
				(int)AsyncMethodId.ConnectCore, serverName, serverPort );
		}

		public Task ConnectAsync( string serverName, int serverPort, object userState )
		{
			return ConnectAsync( serverName, serverPort, OnConnectCompleted, userState );
		}

		public Task ConnectAsync( string serverName, int serverPort )
		{
			return ConnectAsync( serverName, serverPort, OnConnectCompleted, null );
		}

		#endregion ConnectAsync Method

		#region DisconnectAsync Method

		/// <summary>
		/// Occurs after a <see cref="DisconnectAsync(AsyncCompletedEventHandler, object)"/> operation completes.
		/// </summary>
		[Description("Occurs after a DisconnectAsync operation completes.")]		
		public event AsyncCompletedEventHandler DisconnectCompleted
		{
			add { bp += value; }
			remove { bp -= value; }
		}

		/// <summary>
		/// Raises the <see cref="DisconnectCompleted"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> object that contains event data.</param>
		protected virtual void OnDisconnectCompleted( object sender, AsyncCompletedEventArgs e )
		{
			AsyncCompletedEventHandler disconnectCompleted = this.bp;
			if( disconnectCompleted != null )
				disconnectCompleted( sender, e );
		}

		#region TAP Methods

		public Task DisconnectAsync( AsyncCompletedEventHandler callback, object userState )
		{
			// No arguments are queued. DisconnectCore receives only the AsyncOp.
			return AsyncOperationManager.TaskCreate( this, callback, userState, AsyncMethod,
				(int)AsyncMethodId.DisconnectCore );
		}

		public Task DisconnectAsync( object userState )
		{
			return DisconnectAsync( OnDisconnectCompleted, userState );
		}

		public Task DisconnectAsync()
		{
			return DisconnectAsync( OnDisconnectCompleted, null );
		}

		#endregion

		#endregion DisconnectAsync Method

		#region ReuseConnectionAsync Method

		/// <summary>
		/// Occurs after a <see cref="ReuseConnectionAsync(SecureShellConnection, AsyncCompletedEventHandler, object)"/> operation completes.
		/// </summary>
		[Description("Occurs after a ReuseConnectionAsync operation completes.")]
		public event AsyncCompletedEventHandler ReuseConnectionCompleted
		{
			add { bq += value; }
			remove { bq -= value; }
		}

		/// <summary>
		/// Raises the <see cref="ReuseConnectionCompleted"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> object that contains event data.</param>
		protected virtual void OnReuseConnectionCompleted( object sender, AsyncCompletedEventArgs e )
		{
			AsyncCompletedEventHandler reuseConnectionCompleted = this.bq;
			if( reuseConnectionCompleted != null )
				reuseConnectionCompleted( sender, e );
		}

		#region TAP Methods

		/// <summary>
		/// Uses an existing <see cref="SecureShellConnection"/> object for this instance.
		/// </summary>
		/// <param name="connection">An existing <see cref="SecureShellConnection"/> object for this instance to reuse.</param>
		/// <param name="callback">The <see cref="AsyncCompletedEventHandler"/> delegate to execute when the operation completes; can be null.</param>
		/// <param name="userState">An application-specific object that has state information about the operation; can be null.</param>
		public Task ReuseConnectionAsync( SecureShellConnection connection, AsyncCompletedEventHandler callback, object userState )
		{
			// Validate the arguments
			if( connection == null )
				throw new ArgumentNullException( "connection" );

			// The connection object is queued as is. Sharing it with another client is the point
			// of this method.
			return AsyncOperationManager.TaskCreate( this, callback, userState, AsyncMethod,
				(int)AsyncMethodId.ReuseConnectionCore, connection );
		}

		/// <summary>
		/// Uses an existing <see cref="SecureShellConnection"/> object for this instance.
		/// </summary>
		/// <param name="connection">An existing <see cref="SecureShellConnection"/> object for this instance to reuse.</param>
		/// <param name="userState">An application-specific object that has state information about the operation; can be null.</param>
		public Task ReuseConnectionAsync( SecureShellConnection connection, object userState )
		{
			return ReuseConnectionAsync( connection, OnReuseConnectionCompleted, userState );
		}

		/// <summary>
		/// Uses an existing <see cref="SecureShellConnection"/> object for this instance.
		/// </summary>
		/// <param name="connection">An existing <see cref="SecureShellConnection"/> object for this instance to reuse.</param>
		public Task ReuseConnectionAsync( SecureShellConnection connection )
		{
			return ReuseConnectionAsync( connection, OnReuseConnectionCompleted, null );
		}

		/// <summary>
		/// Uses an existing <see cref="ISecureShellClient"/> connection for this instance.
		/// </summary>
		/// <param name="sshClient">An existing <see cref="ISecureShellClient"/>  object for this instance to reuse.</param>
		/// <param name="callback">The <see cref="AsyncCompletedEventHandler"/> delegate to execute when the operation completes; can be null.</param>
		/// <param name="userState">An application-specific object that has state information about the operation; can be null.</param>
		public Task ReuseConnectionAsync( ISecureShellClient sshClient, AsyncCompletedEventHandler callback, object userState )
		{
			// Validate the arguments
			if( sshClient == null )
				throw new ArgumentNullException( "sshClient" );
			else if( !sshClient.IsAuthenticated )
				throw new InvalidOperationException( "Not authenticated to the server." );

			// The client must already be authenticated, because its Connection is taken here and
			// handed to the connection overload, which rejects null.
			return ReuseConnectionAsync( sshClient.Connection, callback, userState );
		}

		/// <summary>
		/// Uses an existing <see cref="ISecureShellClient"/> connection for this instance.
		/// </summary>
		/// <param name="sshClient">An existing <see cref="ISecureShellClient"/>  object for this instance to reuse.</param>
		/// <param name="userState">An application-specific object that has state information about the operation; can be null.</param>
		public Task ReuseConnectionAsync( ISecureShellClient sshClient, object userState )
		{
			return ReuseConnectionAsync( sshClient, OnReuseConnectionCompleted, userState );
		}

		/// <summary>
		/// Uses an existing <see cref="ISecureShellClient"/> connection for this instance.
		/// </summary>
		/// <param name="sshClient">An existing <see cref="ISecureShellClient"/>  object for this instance to reuse.</param>
		public Task ReuseConnectionAsync( ISecureShellClient sshClient )
		{
			return ReuseConnectionAsync( sshClient, OnReuseConnectionCompleted, null );
		}

		#endregion

		#endregion ReuseConnectionAsync Method

		#region Banner Event

		/// <summary>
		/// Occurs when a banner message is received from the server.
		/// </summary>
		[Description( "Occurs when a banner message is received from the server." )]
		public event BannerEventHandler Banner
		{
			add { br += value; }
			remove { br -= value; }
		}

		/// <summary>
		/// Raises the <see cref="Banner"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">A <see cref="BannerEventArgs"/> object that contains event data.</param>
		protected virtual void OnBanner( object sender, BannerEventArgs e )
		{
			// The event is raised with this as the sender, not the sender argument.
			BannerEventHandler banner = this.br;
			if( banner != null )
				banner( this, e );
		}
		#endregion

		#region HostKeyVerifying Event
		/// <summary>
		/// Occurs when a fingerprint is received from the server and needs to be validated.
		/// </summary>
		[Description( "Occurs when a fingerprint is received from the server and needs to be validated." )]
		public event HostKeyVerifyingEventHandler HostKeyVerifying
		{
			add { bs += value; }
			remove { bs -= value; }
		}

		/// <summary>
		/// Raises the <see cref="HostKeyVerifying"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">A <see cref="HostKeyVerifyingEventArgs"/> object that contains event data.</param>
		protected virtual void OnHostKeyVerifying( object sender, HostKeyVerifyingEventArgs e )
		{
			// The event is raised with this as the sender. Handlers decide on the host key through
			// e.
			HostKeyVerifyingEventHandler hostKeyVerifying = this.bs;
			if( hostKeyVerifying != null )
				hostKeyVerifying( this, e );
		}

		#endregion

		#region KeyboardInteractiveAuthentication Event
		/// <summary>
		/// Occurs when an authentication request is received from the server that cannot be answered programatically.
		/// </summary>
		[Description( "Occurs when an authentication request is received from the server that cannot be answered programatically." )]
		public event KeyboardInteractiveAuthenticationEventHandler KeyboardInteractiveAuthentication
		{
			add { bt += value; }
			remove { bt -= value; }
		}

		/// <summary>
		/// Raises the <see cref="KeyboardInteractiveAuthentication"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">A <see cref="KeyboardInteractiveAuthenticationEventArgs"/> object that contains event data.</param>
		protected virtual void OnKeyboardInteractiveAuthentication( object sender, KeyboardInteractiveAuthenticationEventArgs e )
		{
			KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthentication = this.bt;
			// With no subscriber the prompt is ignored instead of being left unanswered.
			if( keyboardInteractiveAuthentication != null )
				keyboardInteractiveAuthentication( this, e );
			else
				e.Ignore();
		}

		#endregion

		#region PasswordChangeRequest Event

		/// <summary>
		/// Occurs when user's password need to be changed.
		/// </summary>
		[Description( "Occurs when user's password need to be changed." )]
		public event PasswordChangeRequestEventHandler PasswordChangeRequest
		{
			add { bu += value; }
			remove { bu -= value; }
		}

		/// <summary>
		/// Raises the <see cref="PasswordChangeRequest"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">A <see cref="PasswordChangeRequestEventArgs"/> object that contains event data.</param>
		protected virtual void OnPasswordChangeRequest( object sender, PasswordChangeRequestEventArgs e )
		{
			// The event is raised with this as the sender. If nothing is subscribed, nothing is
			// done with e.
			PasswordChangeRequestEventHandler passwordChangeRequest = this.bu;
			if( passwordChangeRequest != null )
				passwordChangeRequest( this, e );
		}
		#endregion

		#region CommandResponse Event

		/// <summary>
		/// Occurs when a command has been sent to or a response has been received from the server.
		/// </summary>
		[Description( "Occurs when a command has been sent to or a response has been received from the server." )]
		public event CommandResponseEventHandler CommandResponse
		{
			add { bv += value; }
			remove { bv -= value; }
		}

		/// <summary>
		/// Raises the <see cref="CommandResponse"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">A <see cref="CommandResponseEventArgs"/> object that contains event data.</param>
		protected virtual void OnCommandResponse( object sender, CommandResponseEventArgs e )
		{
			CommandResponseEventHandler commandResponse = this.bv;
			if( commandResponse != null )
			{
				// With no AsyncOp the event fires on the current thread. Otherwise it is
				// marshalled to the context captured for the operation.
				if( e.AsyncOp == null )
					commandResponse( sender, e );
				else
				{
					SynchronizationContext syncContext = e.AsyncOp.SynchronizationContext;
					// Send is synchronous. The worker thread waits until the handler finishes on
					// the operation's context, so the handler sees e before the operation moves
					// on.
					syncContext.Send( delegate( object param0 ) { commandResponse( sender, e ); }, null );
				}

			}
		}

		#endregion

		#region StateChanged Event
		/// <summary>
		/// Occurs when the state of the Sftp object is changed.
		/// </summary>
		[Description( "Occurs when the state of the Sftp object is changed." )]
		public event RemoteFileSystemStateChangedEventHandler StateChanged
		{
			add { bw += value; }
			remove { bw -= value; }
		}

		/// <summary>
		/// Raises the <see cref="StateChanged"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">A <see cref="RemoteFileSystemStateChangedEventArgs"/> object that contains event data.</param>
		protected virtual void OnStateChanged( object sender, RemoteFileSystemStateChangedEventArgs e )
		{
			RemoteFileSystemStateChangedEventHandler stateChanged = this.bw;
			if( stateChanged != null )
			{
				// This uses the same marshalling rule as CommandResponse. With no AsyncOp the
				// handler runs inline; otherwise it runs via Send on the operation's context,
				// which blocks until it returns.
				if( e.AsyncOp == null )
					stateChanged( sender, e );
				else
				{
					SynchronizationContext syncContext = e.AsyncOp.SynchronizationContext;
					syncContext.Send( delegate( object param0 ) { stateChanged( sender, e ); }, null );
				}
			}
		}

		#endregion

		#region CompressionEnabled Property

		/// <summary>
		/// Gets or sets a value indicating whether transfer compression is to be used if supported by the server.
		/// </summary>
		[DefaultValue( false )]
		[Description( "Indicates whether transfer compression is to be used if supported by the server." )]
		[Category( "Data Transfer" )]
		public bool CompressionEnabled
		{
			// This reads and writes straight through to c_V2A. The class keeps no copy of its own.
			get { return c_V2A.CompressionEnabled; }
			set { c_V2A.CompressionEnabled = value; }
		}

		#endregion

		#region AsyncMethod Method

		/// <summary>
		/// Runs the queued operation for TaskCreate. The args array holds the extra TaskCreate
		/// arguments in the order they were passed, so each cast here must keep the same index and
		/// type as the caller. Cases that return null serve the non-generic Task overloads.
		/// </summary>
		private static object AsyncMethod( object target, AsyncOperation asyncOp, int method_id, params object[] args )
		{
			Sftp sftp = (Sftp)target;
			switch( (AsyncMethodId)method_id )
			{
				case AsyncMethodId.Search:
					return sftp.SearchCore(
						(string)args[0],
						(SearchCondition)args[1],
						asyncOp );
				case AsyncMethodId.GetCurrentDirectoryCore:
					return sftp.GetCurrentDirectoryCore( asyncOp );
				case AsyncMethodId.ChangePassword:
					return sftp.ChangePassword( (string)args[0], (string)args[1], (string)args[2] );
				case AsyncMethodId.AuthenticateCore:
					// args[2] and args[3] are the private key and the interactive handler. The
					// password overload queues null for both, so AuthenticateCore gets a password
					// with no key and no handler.
					sftp.AuthenticateCore( (string)args[0], (string)args[1], (SecureShellPrivateKey)args[2],
						(KeyboardInteractiveAuthenticationEventHandler)args[3], asyncOp );
					return null;
				case AsyncMethodId.ConnectCore:
					// c_V2A is the same object that CompressionEnabled reads and writes, and it is
					// handed to ConnectCore here.
					sftp.ConnectCore( (string)args[0], (int)args[1], sftp.c_V2A, asyncOp );
					return null;
				case AsyncMethodId.DisconnectCore:
					sftp.DisconnectCore( asyncOp );
					return null;
				case AsyncMethodId.ReuseConnectionCore:
					sftp.ReuseConnectionCore( (SecureShellConnection)args[0], asyncOp );
					return null;
				case AsyncMethodId.GetStreamCore:
					return sftp.GetStreamCore( (string)args[0], (SecureShellFileMode)args[1], (bool)args[2], asyncOp );
				case AsyncMethodId.SeekReadCore:
					return sftp.SeekReadCore( (string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp );
				case AsyncMethodId.SeekWriteCore:
					return sftp.SeekWriteCore( (string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp );
				case AsyncMethodId.KeepAliveCore:
					sftp.KeepAliveCore( asyncOp );
					return null;
				case AsyncMethodId.CopyCore:
					long count;
					// This copies from a new DiskFileSystem to this Sftp instance. args[0] is the
					// source path and args[1] the destination path. The count is required as an
					// out argument, but its value is dropped.
					return FileSystem.CopyCore( new DiskFileSystem(), null, (string)args[0], sftp, (string)args[1], out count, asyncOp );

				case AsyncMethodId.DownloadCore:
					return FileSystem.CopyToStreamCore( (Stream)args[0], sftp, (string)args[1], asyncOp );

				case AsyncMethodId.UploadCore:
					// This is the reverse of the CopyCore case: the source is this Sftp instance
					// and the destination is the local disk. It reuses the count local declared in
					// that case.
					return FileSystem.CopyCore( sftp, null, (string)args[0], new DiskFileSystem(), (string)args[1], out count, asyncOp );

				case AsyncMethodId.MoveCore:
					// The index order differs from the call order. args[1] and args[3] go to the
					// disk side, and args[0], args[2] and args[4] go to the Sftp side.
					return new DiskFileSystem().CopyFileCore( null, (string)args[1], (long)args[3], sftp, null, (string)args[0], (long)args[2], (long)args[4], asyncOp );

				case AsyncMethodId.ReadStreamWriteStreamCmdCore:
					// The source stream is read from offset 0. args[0] is the remote path and
					// args[2] and args[3] are the two long values.
					return FileSystem.ReadStreamWriteStreamCore( (Stream)args[1], 0L, sftp, null, (string)args[0], (long)args[2], (long)args[3], asyncOp );

				case AsyncMethodId.ReadStreamWriteStreamCore:
					// The source is this Sftp instance at args[0] and the destination is the local
					// disk at args[1]. The three long values come from args[2] to args[4].
					return sftp.CopyFileCore( null, (string)args[0], (long)args[2], new DiskFileSystem(), null, (string)args[1], (long)args[3], (long)args[4], asyncOp );

				case AsyncMethodId.CopyToStreamCore:
					return sftp.CopyFileCore( null, (string)args[0], (Stream)args[1], (long)args[2], (long)args[3], asyncOp );

				case AsyncMethodId.SetFileAttributesCore:
					sftp.SetFileAttributesCore( (string)args[0], (SftpFileAttributes)args[1], asyncOp );
					return null;

				case AsyncMethodId.SetMultipleFilesAttributesCore:
					return sftp.SetMultipleFilesAttributesCore( (string)args[0], (IEnumerable)args[1], (SftpFileAttributes)args[2], (bool)args[3],
						(RecursionMode)args[4], (SearchCondition)args[5], SymlinksResolveAction.Follow, 0, false, asyncOp );

				case AsyncMethodId.Exists:
					return sftp.ExistsCore( (string)args[0], asyncOp );
			}

			// Any id without a case above ends here, so every new AsyncMethodId that is passed to
			// TaskCreate needs a matching case in this switch.
			throw new ArgumentException( string.Format( "Unexpected async method id: {0} of {1}.", method_id, c_RB ) );
		}
		#endregion AsyncMethod Method

		#region GetStreamCompleted Event

		/// <summary>
		/// Occurs when an asynchronous <see cref="GetStreamAsync(String, FileMode)"/> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous GetStreamAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<Stream> GetStreamCompleted
		{
			add { bx += value; }
			remove { bx -= value; }
		}

		/// <summary>
		/// Raises the <see cref="GetStreamCompleted"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">An <see cref="ExtendedAsyncCompletedEventArgs&lt;Stream&gt;"/>object that contains event data.</param>
		protected virtual void OnGetStreamCompleted( object sender, ExtendedAsyncCompletedEventArgs<Stream> e )
		{
			ExtendedAsyncCompletedEventHandler<Stream> getStreamCompleted = this.bx;
			if( getStreamCompleted != null )
				getStreamCompleted( sender, e );
		}

		#region TAP Methods

		public Task<Stream> GetStreamAsync( string remotePath, System.IO.FileMode mode, FileAccess access, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState )
		{
			// Validate the arguments
			SecureShellFileMode requestedAccess;
			bool keepOpen;
			// Validation and mode mapping run on the calling thread, so bad arguments throw from
			// this call instead of through the task. The converted access and keep-open flag are
			// what get queued.
			ValidateCommonFileArguments( remotePath, mode, access, out requestedAccess, out keepOpen );

			// The task result is the stream that GetStreamCore returns.
			return AsyncOperationManager.TaskCreate<Stream>( this, callback, userState, AsyncMethod, (int)AsyncMethodId.GetStreamCore,
				remotePath, requestedAccess, keepOpen );
		}

		public Task<Stream> GetStreamAsync( string remotePath, System.IO.FileMode mode, FileAccess access, object userState )
		{
			return GetStreamAsync( remotePath, mode, access, OnGetStreamCompleted, userState );
		}

		public Task<Stream> GetStreamAsync( string remotePath, System.IO.FileMode mode, FileAccess access )
		{
			return GetStreamAsync( remotePath, mode, access, OnGetStreamCompleted, null );
		}

		public Task<Stream> GetStreamAsync( string remotePath, System.IO.FileMode mode, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState )
		{
			FileAccess access;
			// Truncate empties the file, so only Write is requested. Every other mode asks for
			// ReadWrite.
			if( mode == System.IO.FileMode.Truncate )
				access = FileAccess.Write;
			else
				access = FileAccess.ReadWrite;

			return GetStreamAsync( remotePath, mode, access, callback, userState );
		}

		public Task<Stream> GetStreamAsync( string remotePath, System.IO.FileMode mode, object userState )
		{
			return GetStreamAsync( remotePath, mode, OnGetStreamCompleted, userState );
		}
		
		public Task<Stream> GetStreamAsync( string remotePath, System.IO.FileMode mode )
		{
			return GetStreamAsync( remotePath, mode, OnGetStreamCompleted, null );
		}

		#endregion

		#endregion GetStreamCompleted Event

		#region SetFileAttributesCompleted Event

		/// <summary>
		/// Occurs when an asynchronous SetFileAttributesAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous SetFileAttributesAsync operation completes.")]
		public event AsyncCompletedEventHandler SetFileAttributesCompleted
		{
			add { bz += value; }
			remove { bz -= value; }
		}

		/// <summary>
		/// Raises the <see cref="SetFileAttributesCompleted"/> event.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">An <see cref="AsyncCompletedEventArgs"/> object that contains event data.</param>
		protected virtual void OnSetFileAttributesCompleted( object sender, AsyncCompletedEventArgs e )
		{
			AsyncCompletedEventHandler setFileAttributesCompleted = this.bz;
			if( setFileAttributesCompleted != null )
				setFileAttributesCompleted( sender, e );
		}

		#endregion SetFileAttributesCompleted Event
	}
}
