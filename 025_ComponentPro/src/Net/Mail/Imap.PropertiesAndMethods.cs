/*
 * Public face of the Imap client: event-based asynchronous wrappers, synchronous connect,
 * authenticate and command methods, and state properties. Each asynchronous operation checks its
 * arguments, then passes AsyncMethod.StartAsync the RunSync delegate, a distinct integer and an
 * object array of its arguments. Shorter overloads fill in defaults and use the class's own
 * On...Completed method as the callback, which raises the matching public event from its backing
 * delegate field. The synchronous methods forward to ...Sync helpers. Properties that describe a
 * live session call CheckConnected inside the _sync monitor before reading the socket or server
 * data.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Security.Sasl;
using ComponentPro.Net.Mail.Headers;
using ComponentPro.Diagnostics;
using AsyncCompletedEventHandler = ComponentPro.AsyncCompletedEventHandler;
using AsyncCompletedEventArgs = ComponentPro.AsyncCompletedEventArgs;


namespace ComponentPro.Net.Mail 
{
	public partial class Imap: Component, INetClient, IAsyncProvider, ITraceSource  
	{
        /// <summary>
        /// Asynchronously unsubscribes from a folder; null or empty names are rejected before any
        /// work is queued, so the caller gets the exception directly rather than through the
        /// completion callback.
        /// </summary>
        public ExtendedAsyncResult UnsubscribeAsync(string folder, AsyncCompletedEventHandler callback, Object userState)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}

			if (folder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}

			// The folder name is converted with ImapTools.ConvertToModUTF7 here, before queuing,
			// and travels as a nested array after the literal command word; the number 16 and this
			// array go unchanged through StartAsync to RunSync.
			return AsyncMethod.StartAsync(this, callback, userState, new RunSyncDelegate(RunSync), 16, new Object[] {"UNSUBSCRIBE", new Object[] {ImapTools.ConvertToModUTF7(folder)}});
		}

        /// <summary>
        /// Overloads without an explicit callback use OnUnsubscribeCompleted, so the result reaches
        /// subscribers of the class's completion event instead of a caller-supplied delegate.
        /// </summary>
        public ExtendedAsyncResult UnsubscribeAsync(string folder, Object userState)
		{		
			return UnsubscribeAsync(folder, new AsyncCompletedEventHandler(OnUnsubscribeCompleted), userState);
 		}

        public ExtendedAsyncResult UnsubscribeAsync(string folder)
		{		
			return UnsubscribeAsync(folder, new AsyncCompletedEventHandler(OnUnsubscribeCompleted), null);
 		}

		public event ExtendedAsyncCompletedEventHandler<Folder> GetFolderInfoCompleted 
		{  
			// MethodImplOptions.Synchronized makes each instance accessor lock on the instance
			// itself, so concurrent add and remove calls cannot lose a handler while
			// Delegate.Combine or Delegate.Remove builds the new invocation list.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add  
			{
				this.ab = (ExtendedAsyncCompletedEventHandler<Folder>) Delegate.Combine(this.ab, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove  
			{
				this.ab = (ExtendedAsyncCompletedEventHandler<Folder>) Delegate.Remove(this.ab, value);
			}
		}

        /// <summary>
        /// Raises the GetFolderInfoCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnGetFolderInfoCompleted(object sender, ExtendedAsyncCompletedEventArgs<Folder> e)
        {
            // The field is copied to a local first, so a handler removed on another thread between
            // the null check and the call cannot make the invocation hit null.
            ExtendedAsyncCompletedEventHandler<Folder> handler = this.ab;
            if (handler != null)
                handler(sender, e);
        }

		public ExtendedAsyncResult<Folder> GetFolderInfoAsync(string folder, ExtendedAsyncCompletedEventHandler<Folder> callback, Object userState)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}

			if (folder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}

			// Unlike UnsubscribeAsync, the folder name is passed as given, without modified UTF-7
			// conversion, together with the number 12.
			return AsyncMethod.StartAsync<Folder>(this, callback, userState, new RunSyncDelegate(RunSync), 12, new Object[] {folder});
		}

        public ExtendedAsyncResult<Folder> GetFolderInfoAsync(string folder, Object userState)
		{		
			// Passes OnGetFolderInfoCompleted as the callback, so the resulting Folder is
			// delivered through the GetFolderInfoCompleted event.
			return GetFolderInfoAsync(folder, new ExtendedAsyncCompletedEventHandler<Folder>(OnGetFolderInfoCompleted), userState);
 		}

        public ExtendedAsyncResult<Folder> GetFolderInfoAsync(string folder)
		{		
			return GetFolderInfoAsync(folder, new ExtendedAsyncCompletedEventHandler<Folder>(OnGetFolderInfoCompleted), null);
 		}

		public event AsyncCompletedEventHandler SetMailboxCheckpointCompleted 
		{  
			[MethodImpl(MethodImplOptions.Synchronized)]
			add  
			{
				this.ac = (AsyncCompletedEventHandler) Delegate.Combine(this.ac, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove  
			{
				this.ac = (AsyncCompletedEventHandler) Delegate.Remove(this.ac, value);
			}
		}

        /// <summary>
        /// Raises the SetMailboxCheckpointCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnSetMailboxCheckpointCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Same local-copy pattern as the other raisers: the snapshot keeps the null check and
            // the call consistent under concurrent unsubscription.
            AsyncCompletedEventHandler handler = this.ac;
            if (handler != null)
                handler(sender, e);
        }

		public ExtendedAsyncResult SetMailboxCheckpointAsync(AsyncCompletedEventHandler callback, Object userState)
		{
			// Takes no operation arguments, so an empty object array is queued with the number 17.
			return AsyncMethod.StartAsync(this, callback, userState, new RunSyncDelegate(RunSync), 17, new Object[0]);
		}

        public ExtendedAsyncResult SetMailboxCheckpointAsync(Object userState)
		{		
			return SetMailboxCheckpointAsync(new AsyncCompletedEventHandler(OnSetMailboxCheckpointCompleted), userState);
 		}

        public ExtendedAsyncResult SetMailboxCheckpointAsync()
		{		
			return SetMailboxCheckpointAsync(new AsyncCompletedEventHandler(OnSetMailboxCheckpointCompleted), null);
 		}

		public event AsyncCompletedEventHandler SelectCompleted 
		{  
			[MethodImpl(MethodImplOptions.Synchronized)]
			add  
			{
				this.ad = (AsyncCompletedEventHandler) Delegate.Combine(this.ad, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove  
			{
				this.ad = (AsyncCompletedEventHandler) Delegate.Remove(this.ad, value);
			}
		}

        /// <summary>
        /// Raises the SelectCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnSelectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Snapshots the SelectCompleted delegate list before invoking it, as the other raisers
            // do.
            AsyncCompletedEventHandler handler = this.ad;
            if (handler != null)
                handler(sender, e);
        }

		/// <summary>
		/// Only null is rejected here; an empty folder string passes this check and reaches RunSync
		/// as is, along with the readOnly flag.
		/// </summary>
		public ExtendedAsyncResult SelectAsync( string folder, bool readOnly, AsyncCompletedEventHandler callback, Object userState)
		{
			if (folder == null) 
			{
				throw new ArgumentNullException("folder");
			}

			return AsyncMethod.StartAsync(this, callback, userState, new RunSyncDelegate(RunSync), 15, new Object[] {folder, readOnly});
		}

		public ExtendedAsyncResult SelectAsync( string folder, bool readOnly, Object userState)
		{
			return SelectAsync(folder, readOnly, new AsyncCompletedEventHandler(OnSelectCompleted), userState);
		}

		public ExtendedAsyncResult SelectAsync( string folder, bool readOnly)
		{
			return SelectAsync(folder, readOnly, new AsyncCompletedEventHandler(OnSelectCompleted), null);
		}

		/// <summary>
		/// Overloads without readOnly pass false, so by default the folder is requested without the
		/// read-only flag.
		/// </summary>
		public ExtendedAsyncResult SelectAsync( string folder, AsyncCompletedEventHandler callback, Object userState)
		{
			return SelectAsync(folder, false, callback, userState);
		}

		public ExtendedAsyncResult SelectAsync( string folder, Object userState)
		{
			return SelectAsync(folder, false, new AsyncCompletedEventHandler(OnSelectCompleted), userState);
		}

		public ExtendedAsyncResult SelectAsync( string folder)
		{
			return SelectAsync(folder, false, new AsyncCompletedEventHandler(OnSelectCompleted), null);
		}

		public event AsyncCompletedEventHandler DeselectCompleted 
		{  
			[MethodImpl(MethodImplOptions.Synchronized)]
			add  
			{
				this.ae = (AsyncCompletedEventHandler) Delegate.Combine(this.ae, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove  
			{
				this.ae = (AsyncCompletedEventHandler) Delegate.Remove(this.ae, value);
			}
		}

        /// <summary>
        /// Raises the DeselectCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnDeselectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Snapshots the DeselectCompleted delegate list before invoking it.
            AsyncCompletedEventHandler handler = this.ae;
            if (handler != null)
                handler(sender, e);
        }

        public ExtendedAsyncResult DeselectAsync(bool purgeDeleted, AsyncCompletedEventHandler callback, Object userState)
		{
			// The single purgeDeleted flag is the only argument queued with the number 14.
			return AsyncMethod.StartAsync(this, callback, userState, new RunSyncDelegate(RunSync), 14, new Object[] {purgeDeleted});
		}

        public ExtendedAsyncResult DeselectAsync(bool purgeDeleted, Object userState)
		{		
			return DeselectAsync(purgeDeleted, new AsyncCompletedEventHandler(OnDeselectCompleted), userState);
 		}

        public ExtendedAsyncResult DeselectAsync(bool purgeDeleted)
		{		
			return DeselectAsync(purgeDeleted, new AsyncCompletedEventHandler(OnDeselectCompleted), null);
 		}

        /// <summary>
        /// Overloads without purgeDeleted pass false, so by default RunSync is asked not to purge.
        /// </summary>
        public ExtendedAsyncResult DeselectAsync(AsyncCompletedEventHandler callback, Object userState)
		{
			return DeselectAsync(false, callback, userState);
		}

        public ExtendedAsyncResult DeselectAsync(Object userState)
		{		
			return DeselectAsync(false, new AsyncCompletedEventHandler(OnDeselectCompleted), userState);
 		}

        public ExtendedAsyncResult DeselectAsync()
		{		
			return DeselectAsync(false, new AsyncCompletedEventHandler(OnDeselectCompleted), null);
 		}

		/// <summary>
		/// Requests cancellation of the running operation. This method only disconnects or sets the
		/// _aborting flag and resets the timeout; it does not wait for the operation to end.
		/// </summary>
		public void Cancel()
		{
			// While a connection is still being set up, cancellation is done by disconnecting
			// outright, and this check runs before the _sync lock is taken.
			if (_state == ImapState.Connecting)
			{
				Disconnect();
				return;
			}

			// Inside the lock the three cases are exclusive: nothing is running when _locked is
			// false, a second call while _aborting is already true only logs, and otherwise the
			// abort is recorded once.
			lock (_sync) 
			{
				if (!_locked) 
				{
					Log(TraceEventType.Debug, LogCategory.General, "Not aborting operation, nothing to abort.");
				}
				else if (_aborting)
				{
					Log(TraceEventType.Debug, LogCategory.General, "Already aborting operation.");
				}
				else 
				{
					Log(TraceEventType.Debug, LogCategory.General, "Aborting operation.");
					// The timeout is reset before the flag is set, within the same lock, so both
					// changes become visible together to code that reads them under _sync.
					ResetTimeout();
					_aborting = true;
				}
			}
		}

		public string Connect(string serverName)
		{
			// Uses DefaultPort with no SSL; the overload that takes a security mode instead passes
			// port 0.
			return Connect(serverName, DefaultPort, SslSecurityMode.None);
		}

		public string Connect(string serverName, int serverPort)
		{
			return Connect(serverName, serverPort, SslSecurityMode.None);
		}

		public string Connect(string serverName, SslSecurityMode security)
		{
			// Port 0 is passed on; ValidateConnectionParameters receives host and port by
			// reference, so ConnectSync gets whatever values that method leaves in them.
			return Connect(serverName, 0, security);
		}

		public string Connect(string serverName, int serverPort, SslSecurityMode securityMode)
		{
			return Connect(serverName, serverPort, null, securityMode);
		}

		internal string Connect(string serverName, int serverPort, SslConfigBase parameters, SslSecurityMode securityMode)
		{
			// Validation runs first and may rewrite serverName and serverPort before the
			// synchronous connect uses them; ConnectSync returns the string this method returns to
			// the caller.
			ValidateConnectionParameters(ref serverName, ref serverPort, securityMode);
			return ConnectSync(serverName, serverPort, null, securityMode, null);
		}

		public string Disconnect()
		{
			return DisconnectSync();
		}

		public void UpgradeConnection()
		{
			// Secures the already open connection in place by calling SecureSync with null.
			SecureSync(null);
		}

		public void Authenticate(string userName, string password)
		{
			// The user-name and password overload defaults to ImapAuthenticationMethod.Auto.
			Authenticate(userName, password, ImapAuthenticationMethod.Auto);
		}

		public void Authenticate(ImapAuthenticationMethod method)
		{
			LoginSync(method);
		}

		public void Authenticate(SspiAuthenticationMethod mechanism, string targetName, string userName, string password, string domain)
		{
			// Wraps the mechanism, target name and credentials in a GssApiProvider and hands that
			// provider to LoginSync instead of a plain user name and password.
			LoginSync(new GssApiProvider(mechanism, targetName, userName, password, domain));
		}

		public void Authenticate(string userName, string password, ImapAuthenticationMethod method)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}

			// Trim makes whitespace-only values count as empty: a user name of three spaces is
			// rejected just like an empty string.
			if (userName.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "userName");
			}

			if (password == null)	
			{
				throw new ArgumentNullException("password");
			}

			if (password.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "password");
			}

			LoginSync(userName, password, method);
		}

		/// <summary>
		/// Authenticates using an OAuth 2.0 token.
		/// </summary>
		public void Authenticate(string token, ImapAuthenticationMethod method)
		{
			if (token == null)
			{
				throw new ArgumentNullException("token");
			}

			if (token.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "token");
			}

			// Only OAuth20 is accepted for a bare token; any other method throws ImapException
			// with status OperationFailed before any network call.
			if (method != ImapAuthenticationMethod.OAuth20)
			{
				throw new ImapException(String.Format("Authentication method {0} is not token-based.", method), MailClientExceptionStatus.OperationFailed);
			}

			// The token goes in the password position with a null user name, so LoginSync receives
			// it in the same slot as a password.
			LoginSync(null, token, method);
		}

		public bool CheckForUpdates(int duration)
		{
			// Any duration below 1, including 0 and negatives, throws; the parameterless overload
			// uses 1, the smallest accepted value.
			if (duration < 1)
			{
				throw new ArgumentOutOfRangeException("duration", "Argument is out of range of valid values.");
			}

			return CheckForUpdatesSync(duration);
		}

		public bool CheckForUpdates()
		{
			return CheckForUpdates(1);
		}

		public void SendCommand(string command, params Object[] parameters) 
		{
			if (command == null) 
			{
				throw new ArgumentNullException("command");
			}

			if (command.Trim().Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "command");
			}

			// The params array is null only when the caller passes null explicitly; a call with no
			// extra arguments produces an empty array and passes this check.
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}

			// Sends without reading a reply; the caller is expected to follow with ReadResponse to
			// get the server's answer.
			SendCommandSync(command, parameters);
		}

		public ImapResponse ReadResponse() 
		{

			return ReadResponseSync();
		}

		public override string ToString()
		{
			// Formats the instance id after the fixed text, so an instance with id 3 prints as
			// "Imap: 3".
			return String.Format("{0}: {1}", "Imap", _id);
		}

		#region ITraceSource members

		public virtual Object TraceSource 
		{
			get
			{
				// Plain field access with no lock, unlike the session properties further down.
				return _traceSource;
			}
			set
			{
				_traceSource = value;
			}
		}

		public virtual XTrace TraceListenerManager
		{
			get
			{
				return _traceListenerManager;
			}
			set
			{
				_traceListenerManager = value;
			}
		}

		#endregion

		#region Properties

		public int InstanceId
		{
			get
			{
				// The value comes from _id, the same field ToString prints.
				return _id;
			}
		}

		public string UserName
		{
			get
			{
				return _userName;
			}
		}

		public string ServerName
		{
			get
			{
				return _serverName;
			}
		}

		public int ServerPort
		{
			get
			{
				return _serverPort;
			}
		}

		public Object LogSource
		{
			get
			{
				return _logSource;
			}
			set
			{
				_logSource = value;
			}
		}

		public Folder WorkingFolder
		{
			get
			{
				// CheckConnected runs inside the lock, so the selected folder is read only after
				// the connection check and cannot change between the check and the read.
				lock (_sync)
				{
					CheckConnected();
					return _selectedFolder;
				}
			}
		}

		public WebProxyEx Proxy
		{
			get
			{
				lock (_sync)
				{
					// The proxy is created on first read under _sync, so two threads reading at
					// once share a single WebProxyEx instance.
					if (_factory == null)
					{
						_factory = new WebProxyEx();
					}

					return (_factory as WebProxyEx);
				}
			}
			set
			{
				// Null is refused, so once the getter has run or a value has been set the field
				// stays non-null.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				lock (_sync)
				{
					_factory = value;
				}
			}
		}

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
				}

				// This setter brackets the assignment with Lock and Unlock instead of taking the
				// _sync monitor used by the other setters.
				Lock();
				_encoding = value;
				Unlock();
			}
		}

		public ImapConfig Config
		{
			get
			{
				return _settings;
			}
			set
			{
				// Null is refused, so the getter only returns null if the field was null before
				// any set.
				if (value == null)
				{
					throw new ArgumentNullException("value", "Value cannot be null.");
				}

				lock (_sync)
				{
					_settings = value;
				}
			}
		}

		public ImapFeatures SupportedFeatures
		{
			get
			{
				lock (_sync)
				{
					// Server capabilities are only reported while connected; CheckConnected runs
					// first, inside the lock.
					CheckConnected();
					return _supportedExtensions;
				}
			}
		}

		public ImapFeatures EnabledFeatures
		{
			get
			{
				// The getter reads without the lock while the setter assigns under _sync.
				return _enabledExtensions;
			}
			set
			{
				lock (_sync)
				{
					_enabledExtensions = value;
				}
			}
		}

		public ImapAuthenticationMethod[] SupportedAuthenticationMethods
		{
			get
			{
				lock (_sync)
				{
					// Returns the stored _authTypesCopy array itself after the connection check;
					// no new copy is made on each read.
					CheckConnected();
					return _authTypesCopy;
				}
			}
		}

		public bool IsConnectionSecured
		{
			get
			{
				lock (_sync)
				{
					CheckConnected();
					return _secured;
				}
			}
		}

		public ISocket SecureSocket
		{
			get
			{
				lock (_sync)
				{
					CheckConnected();
					// Reads the socket's SecureSocket only after CheckConnected, under the same
					// lock.
					return _socket.SecureSocket;
				}
			}
		}

		public int Timeout
		{
			get
			{
				return _timeout;
			}
			set
			{
				// Accepted range: -1 means infinite, 0 is also turned into infinite, values 1 to
				// 999 are raised to 1000, and anything below -1 throws. For example, 0 becomes
				// Timeout.Infinite, 500 becomes 1000 and 5000 is kept.
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException("value", "Timeout is out of range of valid values.");
				}

				if (value < 1)
				{
					value = System.Threading.Timeout.Infinite;
				}
				else if (value < 1000)
				{
					// Sets the 1000 floor for positive values below 1000.
					value = 1000;
				}

				lock (_sync)
				{
					_timeout = value;
				}
			}
		}

		public int AbortTimeout
		{
			get
			{
				return _abortTimeout;
			}
			set
			{
				// Unlike Timeout there is no infinite setting: every value under 1000, including 0
				// and negatives, becomes 1000.
				if (value < 1000)
				{
					value = 1000;
				}

				lock (_sync)
				{
					_abortTimeout = value;
				}
			}
		}

		public ImapState State
		{
			get
			{
				// Returns _state without locking; Cancel and IsConnected read this same field to
				// choose their paths.
				return _state;
			}
		}

		public EndPoint LocalEndPoint 
		{ 
			get 
			{ 
				lock (_sync)
				{
					CheckConnected();
					// The endpoint is read from the socket only after the connection check, inside
					// the lock.
					return _socket.LocalEndPoint;
				}
			} 
		}

		public EndPoint RemoteEndPoint 
		{
			get 
			{ 
				lock (_sync)
				{
					CheckConnected();
					return _socket.RemoteEndPoint;
				}
			} 
		}

		public bool IsConnected 
		{
			get
			{
				// A disposed instance throws rather than reporting false, so this property cannot
				// be used as a liveness probe after disposal.
				if (_state == ImapState.Disposed)
				{
					throw new ObjectDisposedException("Imap");
				}

				if (!_connected)
				{
					return false;
				}

				// Reports connected only when _connected is set and GetSessionStatusInner returns
				// null; any non-null session status counts as not connected.
				if (GetSessionStatusInner() == null)
				{
					return true;
				}

				return false;
			}
		}

		public bool IsAuthenticated
		{
			get
			{
				// Returns the _authenticated flag directly, without a lock or a connection check.
				return _authenticated;
			}
		}

		public bool ClearTextLoginDisabled
		{
			get
			{
				// Returns the _loginDisabled flag directly, without a lock or a connection check.
				return _loginDisabled;
			}
		}

		public bool IsBusy 
		{ 
			get
			{
				// IsBusy exposes the same _locked flag that Cancel checks to decide whether there
				// is anything to abort.
				return _locked;
			}
		}

		#endregion

		public event ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> CopyMessageCompleted 
		{  
			[MethodImpl(MethodImplOptions.Synchronized)]
			add  
			{
				this.af = (ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>) Delegate.Combine(this.af, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove  
			{
				this.af = (ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>) Delegate.Remove(this.af, value);
			}
		}

        /// <summary>
        /// Raises the CopyMessageCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnCopyMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<ImapCopyMessageReference> e)
        {
            // Snapshots the CopyMessageCompleted delegate list before invoking it.
            ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> handler = this.af;
            if (handler != null)
                handler(sender, e);
        }

		public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(ImapMessageIdCollection messageSet, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, Object userState)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}

			if (destinationFolder == null)
			{
				throw new ArgumentNullException("destinationFolder");
			}

			if (destinationFolder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "destinationFolder");
			}

			// All argument checks run in this central overload, so the index and unique-id
			// overloads are validated only after Build has produced their message set.
			return AsyncMethod.StartAsync<ImapCopyMessageReference>(this, callback, userState, new RunSyncDelegate(RunSync), 20, new Object[] { messageSet, destinationFolder });
		}

        public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(ImapMessageIdCollection messageSet, string destinationFolder, Object userState)
		{		
			return CopyMessageAsync(messageSet, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), userState);
 		}

        public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(ImapMessageIdCollection messageSet, string destinationFolder)
		{		
			return CopyMessageAsync(messageSet, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), null);
 		}

        public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(int messageInboxIndex, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, Object userState)
		{
			// A single inbox index is wrapped into a one-element ImapMessageIdCollection by Build,
			// so every copy path queues the same argument shape with the number 20.
			return CopyMessageAsync(ImapMessageIdCollection.Build(messageInboxIndex), destinationFolder, callback, userState);
		}

        public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(int messageInboxIndex, string destinationFolder, Object userState)
		{		
			return CopyMessageAsync(messageInboxIndex, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), userState);
 		}

        public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(int messageInboxIndex, string destinationFolder)
		{		
			return CopyMessageAsync(messageInboxIndex, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), null);
 		}

        public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(string uniqueId, string destinationFolder, ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> callback, Object userState)
		{
			// A single unique id is wrapped by Build the same way, so copy by index and copy by
			// unique id share the central overload's checks.
			return CopyMessageAsync(ImapMessageIdCollection.Build(uniqueId), destinationFolder, callback, userState);
		}

        public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(string uniqueId, string destinationFolder, Object userState)
		{		
			return CopyMessageAsync(uniqueId, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), userState);
 		}

        public ExtendedAsyncResult<ImapCopyMessageReference> CopyMessageAsync(string uniqueId, string destinationFolder)
		{		
			return CopyMessageAsync(uniqueId, destinationFolder, new ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference>(OnCopyMessageCompleted), null);
 		}

		public event AsyncCompletedEventHandler MoveMessageCompleted 
		{  
			[MethodImpl(MethodImplOptions.Synchronized)]
			add  
			{
				this.ag = (AsyncCompletedEventHandler) Delegate.Combine(this.ag, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove  
			{
				this.ag = (AsyncCompletedEventHandler) Delegate.Remove(this.ag, value);
			}
		}

        /// <summary>
        /// Raises the MoveMessageCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnMoveMessageCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Snapshots the MoveMessageCompleted delegate list before invoking it.
            AsyncCompletedEventHandler handler = this.ag;
            if (handler != null)
                handler(sender, e);
        }

		public ExtendedAsyncResult MoveMessageAsync(ImapMessageIdCollection messageSet, string destinationFolder, AsyncCompletedEventHandler callback, Object userState)
		{
			if (messageSet == null)
			{
				throw new ArgumentNullException("messageSet");
			}

			if (destinationFolder == null)
			{
				throw new ArgumentNullException("destinationFolder");
			}

			if (destinationFolder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "destinationFolder");
			}

			// Same checks and argument array as CopyMessageAsync, but queued with the number 19
			// and with no result type.
			return AsyncMethod.StartAsync(this, callback, userState, new RunSyncDelegate(RunSync), 19, new Object[] {messageSet, destinationFolder});
		}

        public ExtendedAsyncResult MoveMessageAsync(ImapMessageIdCollection messageSet, string destinationFolder, Object userState)
		{		
			return MoveMessageAsync(messageSet, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), userState);
 		}

        public ExtendedAsyncResult MoveMessageAsync(ImapMessageIdCollection messageSet, string destinationFolder)
		{		
			return MoveMessageAsync(messageSet, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), null);
 		}

        public ExtendedAsyncResult MoveMessageAsync(int messageInboxIndex, string destinationFolder, AsyncCompletedEventHandler callback, Object userState)
		{
			// Index and unique-id overloads reach this path through ImapMessageIdCollection.Build,
			// as the copy overloads do.
			return MoveMessageAsync(ImapMessageIdCollection.Build(messageInboxIndex), destinationFolder, callback, userState);
		}

        public ExtendedAsyncResult MoveMessageAsync(int messageInboxIndex, string destinationFolder, Object userState)
		{		
			return MoveMessageAsync(messageInboxIndex, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), userState);
 		}

        public ExtendedAsyncResult MoveMessageAsync(int messageInboxIndex, string destinationFolder)
		{		
			return MoveMessageAsync(messageInboxIndex, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), null);
 		}

        public ExtendedAsyncResult MoveMessageAsync(string uniqueId, string destinationFolder, AsyncCompletedEventHandler callback, Object userState)
		{
			return MoveMessageAsync(ImapMessageIdCollection.Build(uniqueId), destinationFolder, callback, userState);
		}

        public ExtendedAsyncResult MoveMessageAsync(string uniqueId, string destinationFolder, Object userState)
		{		
			return MoveMessageAsync(uniqueId, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), userState);
 		}

        public ExtendedAsyncResult MoveMessageAsync(string uniqueId, string destinationFolder)
		{		
			return MoveMessageAsync(uniqueId, destinationFolder, new AsyncCompletedEventHandler(OnMoveMessageCompleted), null);
 		}

		public event ExtendedAsyncCompletedEventHandler<String> UploadRawMessageCompleted 
		{  
			[MethodImpl(MethodImplOptions.Synchronized)]
			add  
			{
				this.ah = (ExtendedAsyncCompletedEventHandler<String>) Delegate.Combine(this.ah, value);
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove  
			{
				this.ah = (ExtendedAsyncCompletedEventHandler<String>) Delegate.Remove(this.ah, value);
			}
		}

        /// <summary>
        /// Raises the UploadRawMessageCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnUploadRawMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<String> e)
        {
            // Snapshots the UploadRawMessageCompleted delegate list before invoking it.
            ExtendedAsyncCompletedEventHandler<String> handler = this.ah;
            if (handler != null)
                handler(sender, e);
        }

		/// <summary>
		/// Queues the upload of a raw message stream to a folder. flags and keywords are not
		/// checked here, so a null keywords array is queued as is.
		/// </summary>
		public ExtendedAsyncResult<String> UploadRawMessageAsync(String folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, String[] keywords, ExtendedAsyncCompletedEventHandler<String> callback, Object userState)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}

			if (folder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}


			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			if (internalDate == null)
			{
				throw new ArgumentNullException("internalDate");
			}

			// Reading Stream.Length makes a stream that cannot report its length, such as a
			// typical non-seekable stream, throw here, before anything is queued.
			long length = input.Length;

			// Streams longer than int.MaxValue bytes are refused up front, so later code can
			// handle the length as an int.
			if (length > int.MaxValue)
			{
				throw new InvalidOperationException("Stream is too long.");
			}

			// The stream object itself is queued, not a copy of its content, so the caller must
			// keep it open and unchanged until the operation completes.
			return AsyncMethod.StartAsync<String>(this, callback, userState, new RunSyncDelegate(RunSync), 21, new Object[] { folder, input, flags, internalDate, keywords });
		}
	}
}
