using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Security.Cryptography;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Security.Cryptography;
using System.Timers;
using ComponentPro;
using System.Net.Security;
using Timer = System.Timers.Timer;
using ComponentPro.Net;

namespace ComponentPro.Net
{
	public partial class Sftp : FileSystem, ITraceSource, IRemoteFileSystem, ISecureShellClient
	{
		internal const string SubSystemName = "Sftp";

		RemoteFileSystemState _state;
		
		public const int DefaultPort = 22;

		AsyncCompletedEventHandler _keepAliveCompleted;
		ExtendedAsyncCompletedEventHandler<TimeSpan> _getServerTimeDifferenceCompleted;
		ExtendedAsyncCompletedEventHandler<Stream> _getDownloadStreamCompleted;
		ExtendedAsyncCompletedEventHandler<Stream> _getUploadStreamCompleted;
		int _globalCommandTimeoutMs = 60000;

		string _UserName;
		string _ServerName;
		ExtendedAsyncCompletedEventHandler<string[]> _listRawNameCompleted;
		SearchCondition[] _AsciiFileSearchConditions;
		int _FailureMaxRetires;
		int _FailureDelay = 5000;
		int _LastKeepAlive;
		bool _reconnect;

		EventHandler<ReconnectionErrorCheckingEventArgs> _reconnectionErrorChecking;
		EventHandler<ReconnectingEventArgs> _reconnecting;
		EventHandler<ReconnectedEventArgs> _reconnected;

		ExtendedAsyncCompletedEventHandler<long> _getFileLengthCompleted;
		ExtendedAsyncCompletedEventHandler<long> _getLastWriteTimeCompleted;
		ExtendedAsyncCompletedEventHandler<long> _getAttributesCompleted;

		ExtendedAsyncCompletedEventHandler<long> _setAttributesCompleted;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> _transferBytesAsyncCompleted;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> _multiPartDownloadCompleted;

		SecureShellChannel _shellChannel;
		SftpSession _session;

		bool _connected = false;
		bool _authenticated = false;
		bool _disabledConnectionCheck = false;
		string _proxyServerName;
		int? _proxyServerPort;
		ISocketFactory _socketFactory = null;
		
		SecureShellAuthentication _authStatus;
		uint _sessionCount = 0;
		int _ServerPort;
		int? _currentWindowSize;

		int _LingerTime;
		int _timeout;
		bool _useEventSelect;
		string _rootPath;
		SftpServerBrand _serverBrand;
		RemoteServerOs _serverOs;

		SecureShellConnection _driver;
		ISocket _MainChannel;
		ISocket _ShellChannel;
		FileTransferType _tranferType;
		SftpConfig _Config;

		ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> _changePasswordCompleted;
		AsyncCompletedEventHandler _connectCompleted;
		AsyncCompletedEventHandler _authenticateCompleted;
		AsyncCompletedEventHandler _disconnectCompleted;
		AsyncCompletedEventHandler _deleteCompleted;
		EventHandler<BannerEventArgs> _banner;
		EventHandler<HostKeyVerifyingEventArgs> _hostKeyVerifying;
		KeyboardInteractiveAuthenticationEventHandler _keyboardInteractiveAuthentication;
		EventHandler<PasswordChangeRequestEventArgs> _passwordChangeRequest;
		EventHandler<CommandResponseEventArgs> _commandResponse;
		EventHandler<RemoteFileSystemStateChangedEventArgs> _stateChanged;
		bool _isDisposing;
		AsyncCompletedEventHandler _setCurrentDirectoryCompleted;
		ExtendedAsyncCompletedEventHandler<Stream> _openStreamCompleted;
		AsyncCompletedEventHandler _createDirectoryCompleted;
		ExtendedAsyncCompletedEventHandler<string> _getCurrentDirectoryCompleted;
		EventHandler<SftpListItemReceivedEventArgs> _listItemReceived;
		object[] _pendingArgs;
		object[] _transferArgs;
		ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> _uploadCompleted;

		Encoding _Encoding = EncodingHelper.Default;
		/// <summary>
		/// The starting feature set is a fixed bit mask. PathNormalization below switches one bit
		/// of it on or off.
		/// </summary>
		FileSystemFeatures _fileSystemFeatures = (FileSystemFeatures)2044;

		Object _lockObj = new object();

		public Sftp()
		{
			Initialize();
			TraceListenerManager = XTrace.Default;
		}

		public void SetSocketFactory(ISocketFactory factory)
		{
			// The factory is set under the lock, so it cannot change partway through a read made
			// under the same lock.
			lock(_lockObj)
				_socketFactory = factory;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current object instance.
		/// </summary>
		/// <returns>
		/// A string that represents the current object instance.
		/// </returns>
		public override string ToString()
		{
			return string.Format("Sftp: {0}, Thread Id: {1}", UniqueId, ThreadId);
		}

		/// <summary>
		/// Reserved for internal use. 
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler KeepAliveCompleted
		{
			add
			{
				AsyncCompletedEventHandler handler = _keepAliveCompleted;

				AsyncCompletedEventHandler oldValue;
				do
				{
					oldValue = handler;
					AsyncCompletedEventHandler newValue
					 = (AsyncCompletedEventHandler)Delegate.Combine(oldValue, value);

					// The add and remove accessors use lock-free compare-and-swap. If another
					// thread changed the handler list between the read and the swap, the loop
					// retries with the newer list so no subscription is lost. All event accessors
					// in this class follow the same pattern.
					handler = Interlocked.CompareExchange(ref _keepAliveCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
			remove
			{
				AsyncCompletedEventHandler handler = _keepAliveCompleted;

				AsyncCompletedEventHandler oldValue;
				do
				{
					oldValue = handler;
					AsyncCompletedEventHandler newValue
					 = (AsyncCompletedEventHandler)Delegate.Remove(oldValue, value);

					handler = Interlocked.CompareExchange(ref _keepAliveCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
		}

		/// <summary>
		/// Raises the <see cref="KeepAliveCompleted"/> event. 
		/// </summary>
		/// <param name="sender">
		/// The source of the event. </param>
		/// <param name="e">
		/// An <see cref="AsyncCompletedEventArgs"/> object that contains the event data. </param>		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnKeepAliveCompleted(Object sender, AsyncCompletedEventArgs e)
		{
			// Copies the handler to a local first, so a handler removed on another thread after
			// the null check cannot cause a null call.
			AsyncCompletedEventHandler completedEvent = _keepAliveCompleted;

			if (completedEvent != null)
				completedEvent(sender, e);
		}

		/// <summary>
		/// Sends a request to the remote host.
		/// </summary>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="KeepAliveCompleted"/> event.</param>
		/// <exception cref="System.ObjectDisposedException"/>
		public Task KeepAliveAsync(Object userState = null)
		{
			return KeepAliveAsync(OnKeepAliveCompleted, userState);
		}

		/// <summary>
		/// Reserved for internal use. 
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<TimeSpan> GetServerTimeDifferenceCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<TimeSpan> handler = _getServerTimeDifferenceCompleted;

				ExtendedAsyncCompletedEventHandler<TimeSpan> oldValue;
				do
				{
					oldValue = handler;
					ExtendedAsyncCompletedEventHandler<TimeSpan> newValue
					 = (ExtendedAsyncCompletedEventHandler<TimeSpan>)Delegate.Combine(oldValue, value);

					handler = Interlocked.CompareExchange(ref _getServerTimeDifferenceCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<TimeSpan> handler = _getServerTimeDifferenceCompleted;

				ExtendedAsyncCompletedEventHandler<TimeSpan> oldValue;
				do
				{
					oldValue = handler;
					ExtendedAsyncCompletedEventHandler<TimeSpan> newValue
					 = (ExtendedAsyncCompletedEventHandler<TimeSpan>)
					 Delegate.Remove(oldValue, value);

					handler = Interlocked.CompareExchange(ref _getServerTimeDifferenceCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
		}

		/// <summary>
		/// Raises the <see cref="GetServerTimeDifferenceCompleted"/> event. 
		/// </summary>
		/// <param name="sender">
		/// The source of the event. </param>
		/// <param name="e">
		/// An <see cref="ExtendedAsyncCompletedEventArgs{TimeSpan}"/> object that contains the event data. </param>		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnGetServerTimeDifferenceCompleted(Object sender, ExtendedAsyncCompletedEventArgs<TimeSpan> e)
		{
			ExtendedAsyncCompletedEventHandler<TimeSpan> completedEvent = _getServerTimeDifferenceCompleted;

			if (completedEvent != null)
				completedEvent(sender, e);
		}

		/// <summary>
		/// Gets the time difference between local and remote host.
		/// </summary>
		/// <param name="userToken">
		/// A user-defined object that is acceptable by the <see cref="GetServerTimeDifferenceCompleted"/> event.</param>
		/// <exception cref="System.ObjectDisposedException"/>
		public Task<TimeSpan> GetServerTimeDifferenceAsync(Object userToken = null)
		{
			return GetServerTimeDifferenceAsync(OnGetServerTimeDifferenceCompleted, userToken);
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<Stream> GetDownloadStreamCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<Stream> handler = _getDownloadStreamCompleted;

				ExtendedAsyncCompletedEventHandler<Stream> oldValue;
				do
				{
					oldValue = handler;
					ExtendedAsyncCompletedEventHandler<Stream> newValue
					 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Combine(oldValue, value);

					handler = Interlocked.CompareExchange(ref _getDownloadStreamCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<Stream> handler = _getDownloadStreamCompleted;

				ExtendedAsyncCompletedEventHandler<Stream> oldValue;
				do
				{
					oldValue = handler;
					ExtendedAsyncCompletedEventHandler<Stream> newValue
					 = (ExtendedAsyncCompletedEventHandler<Stream>)
					 Delegate.Remove(oldValue, value);

					handler = Interlocked.CompareExchange(ref _getDownloadStreamCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
		}

		/// <summary>
		/// Raises the <see cref="GetDownloadStreamCompleted"/> event. 
		/// </summary>
		/// <param name="sender">
		/// The source of the event. </param>
		/// <param name="e">
		/// An <see cref="ExtendedAsyncCompletedEventArgs{Stream}"/> object that contains the event data. </param>		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnGetDownloadStreamCompleted(Object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
		{
			ExtendedAsyncCompletedEventHandler<Stream> completedEvent = _getDownloadStreamCompleted;

			if (completedEvent != null)
				completedEvent(sender, e);
		}

		/// <summary>
		/// Gets the stream for downloading the specified file.
		/// </summary>
		/// <param name="remotePath">Remote file name.</param>
		/// <param name="origin">The start position of the offset.</param>
		/// <param name="offset">The start position of the downloaded bytes.</param>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="GetDownloadStreamCompleted"/> event.</param>
		/// <returns>
		/// The opened stream if callback is not specified. Otherwise returns null.</returns>
		/// <exception cref="System.ObjectDisposedException"/>
		public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, Object userState = null)
		{
			return GetDownloadStreamAsync(remotePath, origin, offset, OnGetDownloadStreamCompleted, userState);
		}

		/// <summary>
		/// Gets the stream for downloading the specified file.
		/// </summary>
		/// <param name="remotePath">Remote file name.</param>
		/// <param name="callback">Method to invoke asynchronously when this operation completes.</param>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="GetDownloadStreamCompleted"/> event.</param>
		/// <returns>
		/// The opened stream if callback is not specified. Otherwise returns null.</returns>
		/// <exception cref="System.ObjectDisposedException"/>
		public Task<Stream> GetDownloadStreamAsync(string remotePath, ExtendedAsyncCompletedEventHandler<Stream> callback, Object userState = null)
		{
			return GetDownloadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
		}

		/// <summary>
		/// Gets the stream for downloading the specified file.
		/// </summary>
		/// <param name="remotePath">Remote file name.</param>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="GetDownloadStreamCompleted"/> event.</param>
		/// <returns>
		/// The opened stream if callback is not specified. Otherwise returns null.</returns>
		/// <exception cref="System.ObjectDisposedException"/>
		public Task<Stream> GetDownloadStreamAsync(string remotePath, Object userState = null)
		{
			return GetDownloadStreamAsync(remotePath, OnGetDownloadStreamCompleted, userState);
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		public event ExtendedAsyncCompletedEventHandler<Stream> GetUploadStreamCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<Stream> handler = _getUploadStreamCompleted;

				ExtendedAsyncCompletedEventHandler<Stream> oldValue;
				do
				{
					oldValue = handler;
					ExtendedAsyncCompletedEventHandler<Stream> newValue
					 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Combine(oldValue, value);

					handler = Interlocked.CompareExchange(ref _getUploadStreamCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<Stream> handler = _getUploadStreamCompleted;

				ExtendedAsyncCompletedEventHandler<Stream> oldValue;
				do
				{
					oldValue = handler;
					ExtendedAsyncCompletedEventHandler<Stream> newValue
					 = (ExtendedAsyncCompletedEventHandler<Stream>)
					 Delegate.Remove(oldValue, value);

					handler = Interlocked.CompareExchange(ref _getUploadStreamCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
		}

		/// <summary>
		/// Raises the <see cref="GetUploadStreamCompleted"/> event. 
		/// </summary>
		/// <param name="sender">
		/// The source of the event. </param>
		/// <param name="e">
		/// An <see cref="ExtendedAsyncCompletedEventArgs{Stream}"/> object that contains the event data. </param>		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnGetUploadStreamCompleted(Object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
		{
			ExtendedAsyncCompletedEventHandler<Stream> completedEvent = _getUploadStreamCompleted;

			if (completedEvent != null)
				completedEvent(sender, e);
		}

		/// <summary>
		/// Gets the stream for uploading the specified file.
		/// </summary>
		/// <param name="remotePath">Remote file name.</param>
		/// <param name="origin">The start position of the offset.</param>
		/// <param name="offset">The start position of the uploaded bytes.</param>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="GetUploadStreamCompleted"/> event.</param>
		/// <returns>
		/// The opened stream if callback is not specified. Otherwise returns null.
		/// </returns>
		/// <exception cref="System.ObjectDisposedException"/>
		public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, Object userState = null)
		{
			return GetUploadStreamAsync(remotePath, origin, offset, OnGetUploadStreamCompleted, userState);
		}

		/// <summary>
		/// Gets the stream for uploading the specified file.
		/// </summary>
		/// <param name="remotePath">Remote file name.</param>
		/// <param name="callback">Method to invoke asynchronously when this operation completes.</param>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="GetUploadStreamCompleted"/> event.</param>
		/// <returns>
		/// The opened stream if callback is not specified. Otherwise returns null.
		/// </returns>
		/// <exception cref="System.ObjectDisposedException"/>
		public Task<Stream> GetUploadStreamAsync(string remotePath, ExtendedAsyncCompletedEventHandler<Stream> callback, Object userState = null)
		{
			return GetUploadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
		}

		/// <summary>
		/// Gets the stream for uploading the specified file.
		/// </summary>
		/// <param name="remotePath">Remote file name.</param>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="GetUploadStreamCompleted"/> event.</param>
		/// <returns>
		/// The opened stream if callback is not specified. Otherwise returns null.
		/// </returns>
		/// <exception cref="System.ObjectDisposedException"/>
		public Task<Stream> GetUploadStreamAsync(string remotePath, Object userState = null)
		{
			return GetUploadStreamAsync(remotePath, OnGetUploadStreamCompleted, userState);
		}

		public bool IsBusy
		{
			get
			{
				// Open, Idle and Disposed count as not busy. Every other state means an operation
				// is in progress.
				return _state != RemoteFileSystemState.Ready
					&& _state != RemoteFileSystemState.Idle
					&& _state != RemoteFileSystemState.Disposed;
			}
		}

		public Exception GetConnectionState(out bool connected, out int nativeErrorCode)
		{
			connected = false;
			nativeErrorCode = 0;

			// After disposal this returns the exception instead of throwing it, so callers can
			// check the connection state without a try block.
			if (this._state == RemoteFileSystemState.Disposed)
			{
				return new ObjectDisposedException("Sftp");
			}

			// When not connected, this returns null with connected left false. A null return
			// therefore does not by itself mean the link is up.
			if (!IsConnected)
			{
				return null;
			}

			// Test whether network is up and the connection exists
			SocketException sockException = TestWhetherConnectionExists(null);
			if (sockException == null) 
			{
				connected = true;
				return null;
			} 
			else 
			{
				SftpExceptionStatus status;
				switch (sockException.NativeErrorCode)
				{
				    // Native socket error 10054 is reported as ConnectionClosed. Every other
				    // socket error is reported as a generic SocketError status.
				    case 10054:
						status = SftpExceptionStatus.ConnectionClosed;
						break;
					default:
						status = SftpExceptionStatus.SocketError;
						break;
				}

				// The raw error code is passed out as well, so callers can tell socket failures
				// apart beyond the two mapped statuses.
				nativeErrorCode = sockException.NativeErrorCode;
				return new SftpException(sockException, status);
			}
		}

		public bool IsConnected
		{
			get
			{
				return _connected;
			}
		}

		public bool IsAuthenticated
		{
			get
			{
				// Authentication is judged by whether an auth status object exists, not by the
				// _authenticated flag.
				return _authStatus != null;
			}
		}

		public int ServerPort
		{
			get
			{
				return _ServerPort;
			}
		}

		public string UserName
		{
			get
			{
				return _UserName;
			}
		}

		public string ServerName
		{
			get
			{
				return _ServerName;
			}
		}

		/// <summary>
		/// Reserved for internal use. 
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<string[]> ListRawNameCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<string[]> handler = _listRawNameCompleted;

				ExtendedAsyncCompletedEventHandler<string[]> oldValue;
				do
				{
					oldValue = handler;
					ExtendedAsyncCompletedEventHandler<string[]> newValue
					 = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Combine(oldValue, value);

					handler = Interlocked.CompareExchange(ref _listRawNameCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<string[]> handler = _listRawNameCompleted;

				ExtendedAsyncCompletedEventHandler<string[]> oldValue;
				do
				{
					oldValue = handler;
					ExtendedAsyncCompletedEventHandler<string[]> newValue
					 = (ExtendedAsyncCompletedEventHandler<string[]>)
					 Delegate.Remove(oldValue, value);

					handler = Interlocked.CompareExchange(ref _listRawNameCompleted, newValue, oldValue);
				} while (handler != oldValue);
			}
		}

		/// <summary>
		/// Raises the <see cref="ListRawNameCompleted"/> event. 
		/// </summary>
		/// <param name="sender">
		/// The source of the event. </param>
		/// <param name="e">
		/// An <see cref="ExtendedAsyncCompletedEventArgs{String[]}"/> object that contains the event data. </param>		
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnListRawNameCompleted(Object sender, ExtendedAsyncCompletedEventArgs<string[]> e)
		{
			ExtendedAsyncCompletedEventHandler<string[]> completedEvent = _listRawNameCompleted;

			if (completedEvent != null)
				completedEvent(sender, e);
		}

		/// <summary>
		/// Asynchronously lists the raw directory (or file) information in remote host, using the specified search condition.
		/// </summary>
		/// <param name="path">Path to be listed. If is null or empty, the current 
		/// working directory is displayed.</param>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="ListRawNameCompleted"/> event.</param>
		/// <returns>The raw directory information of each item.</returns>
		public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, Object userState = null)
		{
			return ListRawNameAsync(path, searchCondition, OnListRawNameCompleted, userState);
		}

		/// <summary>
		/// Begins an asynchronous operation to get the raw directory information of the 
		/// current working directory.
		/// </summary>
		/// <param name="callback">Method to invoke asynchronously when this operation completes.</param>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="ListRawNameCompleted"/> event.</param>
		/// <returns>The raw directory information of each item.</returns>
		public Task<string[]> ListRawNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, Object userState = null)
		{
			return ListRawNameAsync((string)null, null, callback, userState);
		}

		/// <summary>
		/// Asynchronously returns the raw directory information of the 
		/// current working directory.
		/// </summary>
		/// <param name="userState">
		/// A user-defined object that is acceptable by the <see cref="ListRawNameCompleted"/> event.</param>
		/// <returns>The raw directory information of each item.</returns>
		public Task<string[]> ListRawNameAsync(Object userState = null)
		{
			return ListRawNameAsync(OnListRawNameCompleted, userState);
		}

		public SearchCondition[] AsciiFileSearchConditions
		{			
			get
			{
				return _AsciiFileSearchConditions;
			}
			set
			{
				_AsciiFileSearchConditions = value;
			}
		}

		public int ReconnectionMaxRetries
		{
			get
			{
				return _FailureMaxRetires;
			}
			set
			{
				// Reconnection retries are limited to between 0 and 100.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value",
						"Argument is out of range of valid values.");
				}
				_FailureMaxRetires = value;
			}
		}

		public int ReconnectionFailureDelay
		{
			get
			{
				return _FailureDelay;
			}
			set
			{
				// The upper bound is always true for an int, so only negative delays are rejected.
				// The delay defaults to 5000.
				if (value < 0 || value > Int32.MaxValue)
				{
					throw new ArgumentOutOfRangeException("value", 
						"Argument is out of range of valid values.");
				}
				_FailureDelay = value;
			}
		}

		internal void ResetLastKeepAlive()
		{
			// Environment.TickCount wraps around after about 24.9 days of uptime. Any comparison
			// with this value has to allow for wraparound.
			_LastKeepAlive = System.Environment.TickCount;
		}

		public bool PathNormalization
		{
			get
			{
				return 
					(_fileSystemFeatures & FileSystemFeatures.RequirePathNormalization) != 0;
			}
			set
			{
				if (value)
				{
					_fileSystemFeatures |= FileSystemFeatures.RequirePathNormalization;
				} else
				{
					_fileSystemFeatures &= ~FileSystemFeatures.RequirePathNormalization;
				}
			}
		}

		/// <summary>
		/// Gets or sets the trace source object responsible for the trace event.
		/// </summary>
		/// <value>
		/// A user-defined trace source object. If a context object is registered to multiple <see cref="XTrace"/> 
		/// objects, those objects can easily identify the sources of the traces via a special name.</value>
		public override object TraceSource
		{
			get
			{
				return base.TraceSource;
			}
			set
			{
				base.TraceSource = value;
				// The driver exists only after a connection has been set up. A later driver does
				// not pick up this value here.
				if (_driver != null)
				{
					_driver.TraceSource = value;
				}
			}
		}

		/// <summary>
		/// Manages the log traces of the specified context object.
		/// </summary>
		public XTrace TraceListenerManager
		{
			get
			{
				return base.TraceListenerManager;
			}
			set
			{
				base.TraceListenerManager = value;
				if (_driver != null)
				{
					_driver.TraceListenerManager = value;
				}
			}
		}
		
		internal void LogError(TraceEventType type, TraceId id, string message)
		{
			// Tracing is skipped when there is no listener manager. Without a TraceSource, this
			// instance itself is used as the source.
			if (TraceListenerManager != null)
				TraceListenerManager.WriteLine(
					TraceSource ?? this, type, id.ToString(), message);
		}

		internal void LogError(TraceEventType type, TraceId id, string message, params object[] args)
		{
			if (TraceListenerManager != null)
				TraceListenerManager.WriteLine(
					TraceSource ?? this, type, id.ToString(), message, args);
		}

		internal void LogError(TraceEventType type, TraceId id, string message,
			Byte[] data, int start, int length)
		{
			if (TraceListenerManager != null)
			{
				TraceListenerManager.WriteLine(
					TraceSource ?? this, type, id.ToString(),
					message, data, start, length);
			}
		}
		#region MulitPart Download

		public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath,
			int parts, MultiPartDownloadErrorEventHandler errorHandler,
			MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			// Defaults: start of both files, whole remaining file (-1), one connection, and wait
			// until all parts finish.
			return MultiPartDownload(remotePath, localPath, 0, 0, -1, parts, false, true, errorHandler, downloadCompletedEventHandler);
		}

		public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath,
			long remoteOffset, long localOffset, long length,
			int parts, MultiPartDownloadErrorEventHandler errorHandler,
			MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			return MultiPartDownload(remotePath, localPath, remoteOffset, localOffset, length,
				parts, false, true, errorHandler, downloadCompletedEventHandler);
		}

		public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath,
			long remoteOffset, long localOffset, long length,
			int parts, bool waitForCompletion, MultiPartDownloadErrorEventHandler errorHandler,
			MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			// Passes false for useMultipleConnections, so the parts share this connection.
			return MultiPartDownload(remotePath, localPath, remoteOffset, localOffset, length, parts, false,
				waitForCompletion, errorHandler, downloadCompletedEventHandler);
		}

		public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath,
			long remoteOffset, long localOffset, long length,
			int parts, bool useMultipleConnections, bool waitForCompletion, MultiPartDownloadErrorEventHandler errorHandler,
			MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			// Zero or negative parts is rejected before any remote call, because partLength is
			// computed as fileLength / parts.
			if (parts <= 0)
			{
				throw new ArgumentOutOfRangeException("parts");
			}

			ValidateDownloadArguments(remotePath, localPath, remoteOffset,
				localOffset, length);

			CheckReady();
			var manualResetEvent = new ManualResetEvent(false);

			var transferState = new MultiPartTransfer()
			{
				manualResetEvent = manualResetEvent,
				owner = this,
				useMultipleConnections = useMultipleConnections
			};

			// The current directory is read once on this thread before the workers start, so every
			// part works from the same directory.
			transferState.currentDirectory = GetCurrentDirectorySync(null);
			transferState.downloadCompleted = downloadCompletedEventHandler;
			transferState.errorHandler = errorHandler;

			transferState.statistics = FileSystemTransferStatistics.CreateStreamItem(null, this, null, remotePath, null, remoteOffset, DiskFileSystem.Default,
				null, localPath, null, localOffset, length).TransferStatistics;
			// Length is measured from remoteOffset, so every part offset below is relative to that
			// starting point. With a 10,000-byte file and remoteOffset 1,000, fileLength starts at
			// 9,000.
			transferState.fileLength = GetFileLengthSync(remotePath, null) - remoteOffset;
			// -1 means "to end of file". An explicit length larger than what remains is ignored,
			// so the download never runs past the end of the remote file.
			if (length != -1 && length < transferState.fileLength)
			    transferState.fileLength = length;
			// Integer division leaves a remainder; it is added to the last part rather than
			// dropped. For example, 10,000 bytes in 3 parts gives partLength 3,333, so parts 0 and
			// 1 get 3,333 bytes each and the last part gets 10,000 - 3,333 * 2 = 3,334.
			transferState.partLength = transferState.fileLength / parts;

			transferState.downloadStates = new MultiPartDownloadState[parts];

			Boolean hasWorker = false;
			for (int i = 0; i < parts; i++)
			{
				Stream localStream = null;
				var downloadState = new MultiPartDownloadState(transferState, i, remotePath);
				transferState.downloadStates[i] = downloadState;

				// Each part starts remoteOffset + partLength * i into the remote file. The local
				// stream below is opened at localOffset plus the same amount, so each part lands
				// at the matching position in the local file.
				downloadState.remoteOffset = remoteOffset + transferState.partLength * i;

				bool failed = false;
				// This loop repeats the local open only when the error handler sets Retry. With no
				// handler, or when Retry stays false, the part is marked failed and no worker is
				// started for it.
				while (true)
				{
					try
					{
						// Every part opens its own write stream on the same local file at a
						// different offset. Parts never overlap because their ranges come from the
						// same partLength.
						localStream = DiskFileSystem.Default.GetStreamForWriting(
							DiskFileSystem.Default.CreateFileInfo(localPath, true),
							localOffset + transferState.partLength * i, null);
					} catch (Exception ex)
					{
						if (localStream != null)
						{
							localStream.Close();
						}
						if (errorHandler != null)
						{

							var transferErrorInfo = new MultiPartDownloadErrorEventArgs(
								MultiPartDownloadErrorType.OpenLocalStreamFailed,
								ex, this, i);

							errorHandler(transferErrorInfo);

							// A retry re-runs the open for the same part index. A handler that
							// always asks to retry keeps this loop going forever.
							if (transferErrorInfo.Retry)
								continue;
						}

						// A failed part keeps its exception in its own state. The other parts
						// still run, and errorCount counts how many parts could not start.
						downloadState.exception = ex;
						transferState.errorOccurred = true;
						transferState.errorCount++;
						failed = true;
						break;
					}
					break;
				}

				if (failed)
					continue;

				downloadState.localStream = localStream;
				// The last part takes everything after the earlier parts, so the sum of the part
				// lengths always equals fileLength, even when it does not divide evenly by parts.
				if (i == parts - 1)
					downloadState.partialLength =
						transferState.fileLength - transferState.partLength * (parts - 1);
				else
					downloadState.partialLength = transferState.partLength;

				// Each part runs on its own dedicated thread, not the thread pool. The worker owns
				// localStream once it starts.
				Thread worker = new Thread(new ThreadStart(downloadState.Transfer));
				worker.Start();
				hasWorker = true;
			}

			// When at least one worker started, the result comes from transferState, which the
			// workers fill in and signal through manualResetEvent. Without waitForCompletion the
			// caller gets null and must rely on downloadCompletedEventHandler.
			if (hasWorker)
			{
				if (waitForCompletion)
				{
					manualResetEvent.WaitOne();
					return transferState.result;
				}
				else
					return null;
			}
			else
			{
				// This branch runs only when no part could open its local stream. The completion
				// handler is then called on this thread right away, with 0 as the first result
				// value and one exception slot per part.
				var exceptions = new System.Exception[parts];
				for (int i = 0; i < parts; i++)
				{
					var downloadState = transferState.downloadStates[i];
					exceptions[i] = downloadState.exception;
				}
				var overallresult =
					new MultiPartDownloadResult(0, exceptions);
				if (downloadCompletedEventHandler != null)
					downloadCompletedEventHandler(overallresult);
				return overallresult;
			}
		}

		#endregion

		protected internal override void OnTransferConfirm(TransferConfirmEventArgs e)
		{
			// When TryHandlingException deals with the error, for example by reconnecting, the
			// base confirmation step is skipped for that transfer.
			if (e.Exception != null && TryHandlingException(e.Exception, e.AsyncOp))
				return;
			base.OnTransferConfirm(e);
		}
	}
}
