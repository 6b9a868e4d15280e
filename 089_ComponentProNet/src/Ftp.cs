using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Runtime;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides FTP file transfer services.
	/// </summary>
	/// <seealso cref="!:ftp://ftp.internic.net/rfc/rfc959.txt"></seealso>
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		///<overloads>
		///Overloaded constructors.
		///</overloads>
		public Ftp()
		{
			// The constructor sets the defaults: a 5000 ms delay between reconnect attempts,
			// passive data connections, 64 KB client stream buffers and transfer buffer, a 60000
			// ms read/write timeout, and a 3000 ms status-check interval.
			reconnectionFailureDelay = 5000;
			this.ActualFileSystemFeatures = (FileSystemFeatures)1020;
			passiveMode = true;
			clientDownloadStreamBufferSize = 65536;
			clientUploadStreamBufferSize = 65536;
			statusCheckInterval = 3000;
			transferBuffer = new byte[65536];
			// IPAddress.None here means no host address has been resolved yet.
			hostAddress = IPAddress.None;
			clientDataTransferPortRange = PortRange.Any;
			supportedFeatures =
				FtpFeatures.MachineProcessingList |
				FtpFeatures.ModifyFileModificationTime |
				FtpFeatures.PreTransferCommand |
				FtpFeatures.SetSecuredClientNegotiation | 
				FtpFeatures.CrcChecksum | 
				FtpFeatures.MD5Hash | 
				FtpFeatures.SHA1Hash |
				FtpFeatures.ModeZlib |
				FtpFeatures.UTF8;
			internalSettings = FtpInternalSettings.Default;
			checkSslClientCertificates = true;
			proxy = new FtpProxy();
			keepAliveDuringTransfer = true;
			// A dedicated lock object lets keep-alive traffic be serialized without locking on
			// this instance.
			this.keepAliveSyncRoot = new object();
			readWriteTimeout = 60000;
			dataChannelState = FtpChannelState.Idle;
			dataBufferSize = 16384;
			// The ASCII-mode file conditions start from their default set, and callers may replace
			// them through AsciiFileSearchConditions.
			resetAsciiFileSearchCondition();
			TraceListenerManager = XTrace.Default;
		}

		/// <summary>
		/// Sets the underlying socket factory that is used to verify authenticate client/server
		/// certificates.
		/// </summary>
		/// <param name="factory">The socket factory to use.</param>
		public void SetSocketFactory(ISocketFactory factory)
		{
			// A disposed instance throws before the factory is stored.
			CheckDisposed();

			// The factory must be stored before the socket is recreated, so that the new socket is
			// built with it.
			this.sockFactory = factory;

			//recreate the socket
			CreateSocket();
		}

		/// <summary>
		/// Returns the string representation of the socket for debugging purposes.
		/// </summary>
		/// <returns>The identifier and thread id of this instance.</returns>
		public override string ToString()
		{
			return string.Format("Ftp: {0}, Thread Id: {1}", UniqueId, ThreadId);
		}

		#region KeepAliveAsync

		/// <summary>
		/// Occurs when an asynchronous keep-alive operation completes.
		/// </summary>
		/// <include file='Examples.xml' path='Examples/KeepAliveCompleted/Ftp/*'/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler KeepAliveCompleted
		{
			add
			{
				// The add and remove accessors use a compare-exchange loop so that concurrent
				// subscribers cannot lose each other's handlers. The loop repeats until no other
				// thread has replaced the delegate between the read and the swap.
				AsyncCompletedEventHandler t = this.KeepAliveCompletedEvent;
				AsyncCompletedEventHandler t2;
				do
				{
					t2 = t;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(t2, value);
					t = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.KeepAliveCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
			remove
			{
				AsyncCompletedEventHandler t = this.KeepAliveCompletedEvent;
				AsyncCompletedEventHandler t2;
				do
				{
					t2 = t;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Remove(t2, value);
					t = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.KeepAliveCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
		}

		/// <summary>
		/// Raises the <see cref="KeepAliveCompleted"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="AsyncCompletedEventArgs"/> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// The handler list is copied to a local first, so that an unsubscribe on another
			// thread between the null check and the call cannot cause a null invocation.
			AsyncCompletedEventHandler t = this.KeepAliveCompletedEvent;
			if (t != null)
			{
				t(sender, e);
			}
		}

		/// <summary>
		/// Sends a keep-alive message to the server. This is
		/// an asynchronous method, please see <see cref="KeepAliveCompleted"/> event for 
		/// querying job result.
		/// </summary>
		/// <param name="userState">An object containing state information that you can query later. This parameter is optional.</param>
		/// <include file='Examples.xml' path='Examples/KeepAliveCompleted/Ftp/*'/>
		public Task KeepAliveAsync(object userState = null)
		{
			return KeepAliveAsync(OnKeepAliveCompleted, userState);
		}
		#endregion

		#region GetServerTimeDifferenceAsync
		/// <summary>
		/// Fires when the asynchronous operation <see cref="GetServerTimeDifferenceAsync(object)"/> completes, 
		/// is cancelled, or raises an exception.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<TimeSpan> GetServerTimeDifferenceCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<TimeSpan> t = this.GetServerTimeDifferenceCompletedEvent;
				ExtendedAsyncCompletedEventHandler<TimeSpan> t2;
				do
				{
					t2 = t;
					ExtendedAsyncCompletedEventHandler<TimeSpan> value2 = (ExtendedAsyncCompletedEventHandler<TimeSpan>)Delegate.Combine(t2, value);
					t = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<TimeSpan>>(ref this.GetServerTimeDifferenceCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<TimeSpan> t = this.GetServerTimeDifferenceCompletedEvent;
				ExtendedAsyncCompletedEventHandler<TimeSpan> t2;
				do
				{
					t2 = t;
					ExtendedAsyncCompletedEventHandler<TimeSpan> value2 = (ExtendedAsyncCompletedEventHandler<TimeSpan>)Delegate.Remove(t2, value);
					t = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<TimeSpan>>(ref this.GetServerTimeDifferenceCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
		}


		/// <summary>
		/// Raises the <see cref="GetServerTimeDifferenceCompleted"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{TimeSpan}"/> object that contains event data.</param>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnGetServerTimeDifferenceCompleted(object sender, ExtendedAsyncCompletedEventArgs<TimeSpan> e)
		{
			// Copying to a local guards against a concurrent unsubscribe between the check and the
			// call.
			ExtendedAsyncCompletedEventHandler<TimeSpan> t = this.GetServerTimeDifferenceCompletedEvent;
			if (t != null)
			{
				t(sender, e);
			}
		}

		/// <summary>
		/// Asynchronously gets the time difference between the server and the client.
		/// </summary>
		/// <param name="userToken">A user-defined object that contains information about the asynchronous operation; passed to the <see cref="GetServerTimeDifferenceCompleted"/> event handler 
		/// when the operation finishes.</param>
		/// <include file="Examples.xml" path="Examples/GetServerTimeDifferenceCompleted/Ftp/*"/>
		public Task<TimeSpan> GetServerTimeDifferenceAsync(object userToken = null)
		{
			return GetServerTimeDifferenceAsync(OnGetServerTimeDifferenceCompleted, userToken);
		}
		#endregion

		#region GetDownloadStreamAsync

		/// <summary>
		/// Occurs when an asynchronous file read operation completes. This event is raised regardless of whether or not the operation was canceled; however, an exception if any,
		/// must be evaluated to determine whether the operation was successful or not. It is safe to read the result of the asynchronous operation.
		/// The stream parameter of the event handler can be 
		/// evaluated to determine whether the stream is actually created or not.
		/// </summary>
		/// <remarks>
		/// You need to close the stream after all read/write/seek operations are finished.
		/// </remarks>
		/// <include file="Examples.xml" path="Examples/GetDownloadStreamCompleted/Ftp/*"/>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<Stream> GetDownloadStreamCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<Stream> t = this.GetDownloadStreamCompletedEvent;
				ExtendedAsyncCompletedEventHandler<Stream> t2;
				do
				{
					t2 = t;
					ExtendedAsyncCompletedEventHandler<Stream> value2 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Combine(t2, value);
					t = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<Stream>>(ref this.GetDownloadStreamCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<Stream> t = this.GetDownloadStreamCompletedEvent;
				ExtendedAsyncCompletedEventHandler<Stream> t2;
				do
				{
					t2 = t;
					ExtendedAsyncCompletedEventHandler<Stream> value2 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Remove(t2, value);
					t = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<Stream>>(ref this.GetDownloadStreamCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
		}

		/// <summary>
		/// Raises the <see cref="GetDownloadStreamCompleted"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{Stream}"/> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnGetDownloadStreamCompleted(object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
		{
			// Copying to a local guards against a concurrent unsubscribe between the check and the
			// call.
			ExtendedAsyncCompletedEventHandler<Stream> t = this.GetDownloadStreamCompletedEvent;
			if (t != null)
			{
				t(sender, e);
			}
		}

		/// <overloads>
		/// <para>Opens a file from the remote file system on a specified path for reading.</para>
		/// <para>This method is implemented in an asynchronous way. That means, you don't need to worry much about the delay that is caused by the time
		/// it takes to connect to the remote file system.</para>
		/// <para>Note: If you want to read text data from the returned stream, you should wrap it inside a .NET StreamReader class (and you 
		/// might want to wrap it in a stream buffer for better speed).</para>
		/// <para>Warning: Please make sure to not forget closing the stream in case of success.</para>
		/// </overloads>
		/// <summary>
		/// Opens a file from the remote file system on a specified path for reading.
		/// </summary>
		/// <param name="remotePath">Specifies the full path and file name of the remote file to read; all relative remote
		/// path are treated as related to the current working directory.</param>
		/// <param name="origin">Relative point</param>
		/// <param name="offset">Relative offset</param>
		/// <param name="userState">User state</param>
		/// <include file="Examples.xml" path="Examples/GetDownloadStreamCompleted/Ftp/*"/>
		public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, object userState = null)
		{
			return GetDownloadStreamAsync(remotePath, origin, offset, OnGetDownloadStreamCompleted, userState);
		}

		/// <summary>
		/// Opens a file from the remote file system on a specified path for reading.
		/// </summary>
		/// <param name="remotePath">Specifies the full path and file name of the remote file to read; all relative remote
		/// path are treated as related to the current working directory.</param>
		/// <param name="userState">User state</param>
		/// <param name="callback">The handler that is called when the operation completes.</param>
		/// <include file="Examples.xml" path="Examples/GetDownloadStreamCompleted/Ftp/*"/>
		public Task<Stream> GetDownloadStreamAsync(string remotePath, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState = null)
		{
			// With no offset given, the download starts at byte 0 of the remote file.
			return GetDownloadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
		}

		/// <summary>
		/// Opens a file from the remote file system on a specified path for reading.
		/// </summary>
		/// <param name="remotePath">Specifies the full path and file name of the remote file to read; all relative remote
		/// path are treated as related to the current working directory.</param>
		/// <param name="userState">User state</param>
		/// <include file="Examples.xml" path="Examples/GetDownloadStreamCompleted/Ftp/*"/>
		public Task<Stream> GetDownloadStreamAsync(string remotePath, object userState = null)
		{
			return GetDownloadStreamAsync(remotePath, OnGetDownloadStreamCompleted, userState);
		}
		#endregion

		#region GetUploadStreamAsync

		/// <summary>
		/// Opens a file from the remote file system on a specified path for writing.
		/// </summary>
		/// <param name="remotePath">Specifies the full path and file name of the remote file to write; all relative remote
		/// path are treated as related to the current working directory.</param>
		/// <param name="origin">Relative point</param>
		/// <param name="offset">Relative offset</param>
		/// <param name="userState">User state</param>
		/// <include file="Examples.xml" path="Examples/GetDownloadStreamCompleted/Ftp/*"/>
		public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, object userState = null)
		{
			return GetUploadStreamAsync(remotePath, origin, offset, OnGetUploadStreamCompleted, userState);
		}

		/// <summary>
		/// Opens a file from the remote file system on a specified path for writing.
		/// </summary>
		/// <include file="Examples.xml" path="Examples/GetDownloadStreamCompleted/Ftp/*"/>
		public Task<Stream> GetUploadStreamAsync(string remotePath, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState = null)
		{
			// With no offset given, the upload starts at offset 0 from the beginning of the remote
			// file.
			return GetUploadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
		}

		/// <summary>
		/// Opens a file from the remote file system on a specified path for writing.
		/// </summary>
		/// <param name="remotePath">Specifies the full path and file name of the remote file to write; all relative remote
		/// path are treated as related to the current working directory.</param>
		/// <param name="userState">User state</param>
		/// <include file="Examples.xml" path="Examples/GetDownloadStreamCompleted/Ftp/*"/>
		public Task<Stream> GetUploadStreamAsync(string remotePath, object userState = null)
		{
			return GetUploadStreamAsync(remotePath, OnGetUploadStreamCompleted, userState);
		}

		/// <summary>
		/// Occurs when an asynchronous file write operation completes. This event is raised regardless of whether or not the operation was canceled; however, an exception if any,
		/// must be evaluated to determine whether the operation was successful or not. It is safe to read the result of the asynchronous operation.
		/// The stream parameter of the event handler can be evaluated to determine whether the stream is actually created or not.
		/// </summary>
		/// <remarks>
		/// You need to close the stream after all read/write/seek operations are finished.
		/// <para>Warning: Please make sure to call End/Close method of the stream after the upload operation is complete.</para>
		/// </remarks>
		/// <include file="Examples.xml" path="Examples/GetUploadStreamCompleted/Ftp/*"/>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<Stream> GetUploadStreamCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<Stream> t = this.GetUploadStreamCompletedEvent;
				ExtendedAsyncCompletedEventHandler<Stream> t2;
				do
				{
					t2 = t;
					ExtendedAsyncCompletedEventHandler<Stream> value2 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Combine(t2, value);
					t = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<Stream>>(ref this.GetUploadStreamCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<Stream> t = this.GetUploadStreamCompletedEvent;
				ExtendedAsyncCompletedEventHandler<Stream> t2;
				do
				{
					t2 = t;
					ExtendedAsyncCompletedEventHandler<Stream> value2 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Remove(t2, value);
					t = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<Stream>>(ref this.GetUploadStreamCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
		}

		/// <summary>
		/// Raises the <see cref="GetUploadStreamCompleted"/> event.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// A <see cref="ExtendedAsyncCompletedEventArgs{Stream}"/> that contains the event data.
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnGetUploadStreamCompleted(object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
		{
			// Copying to a local guards against a concurrent unsubscribe between the check and the
			// call.
			ExtendedAsyncCompletedEventHandler<Stream> t = this.GetUploadStreamCompletedEvent;
			if (t != null)
			{
				t(sender, e);
			}
		}
		#endregion

		/// <summary>
		/// Gets whether the current FTP client is busy.
		/// </summary>
		/// <remarks>
		/// Only one asynchronous operation at a time is allowed by the FTP object. 
		/// </remarks>
		public bool IsBusy
		{
			get
			{
				// An in-progress reconnect counts as busy even while the state reads Ready, so no
				// new operation starts during a reconnect.
				return this.m_reconnecting 
					|| (this.fileSystemState != RemoteFileSystemState.Ready &&
					this.fileSystemState != RemoteFileSystemState.Disconnected &&
					this.fileSystemState != RemoteFileSystemState.Disposed);
			}
		}

		/// <summary>
		/// Checks whether the control channel is still connected to the remote host.
		/// </summary>
		/// <param name="connected">Receives true if the control channel is connected; otherwise, false.</param>
		/// <param name="nativeErrorCode">Receives the native socket error code, or 0 if there is none.</param>
		/// <returns>The exception that describes the connection problem, or null if there is none.</returns>
		public Exception GetConnectionState(out bool connected, out int nativeErrorCode)
		{
			connected = false;
			nativeErrorCode = 0;
			// A disposed instance reports an ObjectDisposedException instead of probing the
			// socket.
			if (this.fileSystemState == RemoteFileSystemState.Disposed)
			{
				return new ObjectDisposedException("Ftp");
			}
			// When no connection has been made, the result is "not connected" with no error, and
			// the socket is not checked.
			if (!this.connected)
			{
				return null;
			}
			// A null result from the check means the control socket is still usable.
			SocketException socketError = CheckControlConnection(null);
			if (socketError == null)
			{
				connected = true;
				return null;
			}
			FtpExceptionStatus status;
			// Winsock error 10054 is a connection reset by the peer, so it is reported as a closed
			// connection. Every other socket error is reported as a generic socket error.
			if (socketError.NativeErrorCode == 10054)
			{
				status = FtpExceptionStatus.ConnectionClosed;
			}
			else
			{
				status = FtpExceptionStatus.SocketError;
			}
			nativeErrorCode = socketError.NativeErrorCode;
			return new FtpException(socketError, status);
		}

		/// <summary>
		/// Gets whether the control channel is still connected to the remote host. This property is read-only.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				return this.connected;
			}
		}

		/// <summary>
		/// Gets whether the client is authenticated by the server. This property is read-only.
		/// </summary>
		public bool IsAuthenticated
		{
			get
			{
				return this.loggedIn;
			}
		}

		/// <summary>
		/// Gets an integer value that represents the port number of 
		/// the remote host to which the object is connected. This property is read-only.
		/// </summary>
		public int ServerPort
		{
			get
			{
				return this.port;
			}
		}

		/// <summary>
		/// Gets the user name used to log on the server. This property is read-only.
		/// </summary>
		public string UserName
		{
			get
			{
				return this.user;
			}
		}

		/// <summary>
		/// Gets the name of the server to which the client is connected.
		/// This property is read-only.
		/// </summary>
		public string ServerName
		{
			get
			{
				return this.serverName;
			}
		}

		#region ListRawNameAsync
		/// <summary>
		/// Occurs when an asynchronous list operation completes, 
		/// is cancelled, or raises an exception. Clients must handle this event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<string[]> ListRawNameCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<string[]> t = this.ListRawNameCompletedEvent;
				ExtendedAsyncCompletedEventHandler<string[]> t2;
				do
				{
					t2 = t;
					ExtendedAsyncCompletedEventHandler<string[]> value2 = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Combine(t2, value);
					t = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string[]>>(ref this.ListRawNameCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<string[]> t = this.ListRawNameCompletedEvent;
				ExtendedAsyncCompletedEventHandler<string[]> t2;
				do
				{
					t2 = t;
					ExtendedAsyncCompletedEventHandler<string[]> value2 = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Remove(t2, value);
					t = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string[]>>(ref this.ListRawNameCompletedEvent, value2, t2);
				}
				while (t != t2);
			}
		}

		/// <summary>
		/// Raises the <see cref="ListRawNameCompleted"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{T}"/> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnListRawNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e)
		{
			// Copying to a local guards against a concurrent unsubscribe between the check and the
			// call.
			ExtendedAsyncCompletedEventHandler<string[]> t = this.ListRawNameCompletedEvent;
			if (t != null)
			{
				t(sender, e);
			}
		}

		/// <summary>
		/// Lists the names of the files that match the specified directory path and search condition.
		/// This method is implemented in an asynchronous way. That means, you don't need to worry much about the delay that is caused by the time
		/// it takes to connect to the remote file system.
		/// </summary>
		/// <param name="path">Specifies the path of the remote directory to be listed. When the value of this parameter is null,
		/// the directory will be the current working directory.</param>
		/// <param name="searchCondition">The search condition to filter file names.</param>
		/// <param name="userState">User state</param>
		/// <returns>The names of the files and sub-directories contained in the remote directory specified by <paramref name="path"/>
		/// matching the specified search condition.
		/// </returns>
		public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, object userState = null)
		{
			return ListRawNameAsync(path, searchCondition, OnListRawNameCompleted, userState);
		}

		/// <summary>
		/// Lists the names of the files in the current working directory.
		/// </summary>
		/// <param name="callback">The handler that is called when the operation completes.</param>
		/// <param name="userState">User state</param>
		/// <returns>The names of the files and sub-directories contained in the current working directory.</returns>
		public Task<string[]> ListRawNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null)
		{
			// A null path and a null condition list the current working directory without a
			// filter.
			return ListRawNameAsync(null, null, callback, userState);
		}

		/// <summary>
		/// Lists the names of the files in the current working directory.
		/// </summary>
		/// <param name="userState">User state</param>
		/// <returns>The names of the files and sub-directories contained in the current working directory.</returns>
		public Task<string[]> ListRawNameAsync(object userState = null)
		{
			return ListRawNameAsync(OnListRawNameCompleted, userState);
		}
		#endregion

		/// <summary>
		/// Gets or sets the file search conditions for ASCII transfer mode.
		/// </summary>
		public SearchCondition[] AsciiFileSearchConditions
		{
			get
			{
				return this.asciiFileSearchConditions;
			}
			set
			{
				this.asciiFileSearchConditions = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of retries when trying to re-connect to the server if
		/// a connection fault has been detected. This can be any value between 0 and 100, inclusive.
		/// </summary>
		/// <remarks>
		/// In unstable network environment or where workstation or server would shut down, hibernate, or standby frequently, this value
		/// can be increased so the SDK has more chances to re-connect to the FTP server automatically. Set this value to 0 can disable the
		/// reconnection feature.
		/// </remarks>
		public int ReconnectionMaxRetries
		{
			get
			{
				return this.reconnectionMaxRetries;
			}
			set
			{
				// The value is limited to 0 through 100. Zero turns off every reconnect-and-retry
				// wrapper in this class.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
				}
				this.reconnectionMaxRetries = value;
			}
		}

		/// <summary>
		/// Gets or sets the time interval in milliseconds between each consecutive reconnection failures. 
		/// This can be any value between 0 and <see cref="int.MaxValue"/>.
		/// Default is 5000.
		/// </summary>
		public int ReconnectionFailureDelay
		{
			get
			{
				return this.reconnectionFailureDelay;
			}
			set
			{
				if (value < 0 || value > int.MaxValue)
				{
					throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
				}
				this.reconnectionFailureDelay = value;
			}
		}

		internal void RecordOperationBeginTime()
		{
			// Environment.TickCount is in milliseconds and wraps around roughly every 49.7 days,
			// so elapsed times should be taken as a difference of two readings.
			this.preTransferTime = Environment.TickCount;
		}

		/// <summary>
		/// Gets or sets whether the file system is in path normalization state.  Default is true.
		/// </summary>
		public bool PathNormalization
		{
			get
			{
				return (this.ActualFileSystemFeatures & FileSystemFeatures.PathNormalization) != 0;
			}
			set
			{
				// Toggling this property only sets or clears the PathNormalization flag, leaving
				// every other feature flag as it is.
				if (value)
				{
					this.ActualFileSystemFeatures |= FileSystemFeatures.PathNormalization;
				}
				else
				{
					this.ActualFileSystemFeatures &= ~FileSystemFeatures.PathNormalization;
				}
			}
		}

		/// <summary>
		/// Downloads a file with a specified remote file path and a local file path into multiple connections.
		/// This is a blocking method. You will need to supply a MultiPartDownloadCompletedEventHandler instance as the parameter to retrieve download results.
		/// </summary>
		/// <remarks>
		/// <include file='Examples.xml' path='Examples/MultiPartDownload/Ftp/*'/>
		/// </remarks>
		/// <param name="remotePath">The full path and file name of the remote file to be downloaded; all relative remote paths are treated as related to the current working directory.</param>
		/// <param name="localPath">The full path and file name to save the downloaded file; all relative local paths are treated as related to the current working directory of current process.</param>
		/// <param name="parts">The amount of connections to be created.</param>
		/// <param name="errorHandler">The error handler to be registered. This parameter is optional.</param>
		/// <param name="downloadCompletedEventHandler">
		/// Specifies the event handler when the download operation has been completed. 
		/// The return value of this event is a instance of <see cref="MultiPartDownloadResult"/> class.
		/// This parameter is optional.
		/// </param>
		/// <returns>
		/// The <see cref="MultiPartDownloadResult"/> result of the multi-part download.
		/// </returns>
		public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath, int parts, MultiPartDownloadErrorEventHandler errorHandler, MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			// The remote and local offsets are 0, a length of -1 means the whole file, and the
			// call blocks until every part completes.
			return MultiPartDownload(remotePath, localPath, 0, 0, -1, parts, true, errorHandler, downloadCompletedEventHandler);
		}

		/// <summary>
		/// Downloads a file with a specified remote file path and a local file path, beginning at the specified offset, up to the specified length and into multiple connections.
		/// This is a blocking method. You will need to supply a MultiPartDownloadCompletedEventHandler instance as the parameter to retrieve download results.
		/// </summary>
		/// <remarks>
		/// <include file='Examples.xml' path='Examples/MultiPartDownload/Ftp/*'/>
		/// </remarks>
		/// <param name="remotePath">The full path and file name of the remote file to be downloaded; all relative remote paths are treated as related to the current working directory.</param>
		/// <param name="localPath">The full path and file name to save the downloaded file; all relative local paths are treated as related to the current working directory of current process.</param>
		/// <param name="parts">The amount of connections to be created.</param>
		/// <param name="remoteOffset">The offset from the start of the remote file to be downloaded.</param>
		/// <param name="localOffset">The offset from the start of the local file during the transfer of local file.</param>
		/// <param name="length">The amount of data to be downloaded, in bytes. Pass -1 to download to the end of the remote file.</param>
		/// <param name="errorHandler">The error handler to be registered. This parameter is optional.</param>
		/// <param name="downloadCompletedEventHandler">
		/// Specifies the event handler when the download operation has been completed. 
		/// The return value of this event is a instance of <see cref="MultiPartDownloadResult"/> class.
		/// This parameter is optional.
		/// </param>
		/// <returns>
		/// The <see cref="MultiPartDownloadResult"/> result of the multi-part download.
		/// </returns>
		public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath, long remoteOffset, long localOffset, long length, int parts, MultiPartDownloadErrorEventHandler errorHandler, MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			// This overload always waits for completion before returning.
			return MultiPartDownload(remotePath, localPath, remoteOffset, localOffset, length, parts, true, errorHandler, downloadCompletedEventHandler);
		}

		/// <summary>
		/// Downloads a file with a specified remote file path and a local file path, beginning at the specified offset, up to the specified length and into multiple connections.
		/// Depending on the value of <paramref name="waitForCompletion"/>, you can either wait until the download operation finishes and get the download result;
		/// or download data in other threads and get the result in a registered event handler.
		/// </summary>
		/// <remarks>
		/// <include file='Examples.xml' path='Examples/MultiPartDownload/Ftp/*'/>
		/// </remarks>
		/// <param name="remotePath">The full path and file name of the remote file to be downloaded; all relative remote paths are treated as related to the current working directory.</param>
		/// <param name="localPath">The full path and file name to save the downloaded file; all relative local paths are treated as related to the current working directory of current process.</param>
		/// <param name="parts">The amount of connections to be created.</param>
		/// <param name="remoteOffset">The offset from the start of the remote file to be downloaded.</param>
		/// <param name="localOffset">The offset from the start of the local file during the transfer of local file.</param>
		/// <param name="length">The amount of data to be downloaded, in bytes. Pass -1 to download to the end of the remote file.</param>
		/// <param name="waitForCompletion">true to wait in the current thread until the download operation is completed; false to perform the file copying in other threads </param>
		/// <param name="errorHandler">The error handler to be registered. This parameter is optional.</param>
		/// <param name="downloadCompletedEventHandler">
		/// Specifies the event handler when the download operation has been completed. 
		/// The return value of this event is an instance of <see cref="MultiPartDownloadResult"/> class.
		/// This parameter is optional.
		/// </param>
		/// <returns>
		/// The <see cref="MultiPartDownloadResult"/> result of the multi-part download when <paramref name="waitForCompletion"/> is true
		/// or no part could be started; otherwise, null.
		/// </returns>
		public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath, long remoteOffset, long localOffset, long length, int parts, bool waitForCompletion, MultiPartDownloadErrorEventHandler errorHandler, MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
		{
			// Zero parts would divide by zero when computing partLength, so at least one part is
			// required.
			if (parts <= 0)
				throw new ArgumentOutOfRangeException("parts");

			CheckMultiPartTransferArgs(remotePath, localPath, remoteOffset, localOffset, length);
			CheckReady();

			ManualResetEvent e = new ManualResetEvent(false);
			MultiPartDownloadState state = new MultiPartDownloadState();
			state.completedEvent = e;
			state.client = this;
			// The current directory is captured now so that each part works relative to the same
			// directory as this call, even if the directory changes afterwards.
			state.currentDirectory = this.GetCurrentDirectorySync(null);
			state.completedHandler = downloadCompletedEventHandler;
			state.errorHandler = errorHandler;
			state.statistics = FileSystemTransferStatistics.Create(null, this, null, remotePath, null, remoteOffset, DiskFileSystem.Default, null, localPath, null, localOffset, length);
			// The length to fetch is measured from remoteOffset to the end of the remote file. A
			// requested length of -1, or one longer than what remains, leaves this value
			// unchanged, so a download never reads past the end of the file.
			state.totalLength = this.GetFileLengthSync(remotePath, null) - remoteOffset;
			if(length != -1 && length < state.totalLength)
				state.totalLength = length;

			// Integer division gives every part the same base size, and the last part takes the
			// remainder. For a total of 10 bytes in 3 parts: partLength is 3, the offsets are 0, 3
			// and 6, and the lengths are 3, 3 and 4.
			state.partLength = state.totalLength / parts;
			state.ranges = new DownloadRange[parts];
			bool actualDownload = false;
			for(int i = 0;i < parts;i++)
			{
				Stream threadStream = null;
				DownloadRange dRange = new DownloadRange(state, i, remotePath);
				state.ranges[i] = dRange;
				dRange.offset = remoteOffset + state.partLength * i;
				bool opened = false;
				while(true)
				{
					try
					{
						// Each part opens its own writer on the same local file, positioned at
						// localOffset plus its share. This lets the threads write disjoint regions
						// without sharing one stream.
						threadStream = DiskFileSystem.Default.GetStreamForWriting(DiskFileSystem.Default.CreateFileInfo(localPath, true), localOffset + state.partLength*i, null);
						opened = true;
					}
					catch(Exception ex)
					{
						if(threadStream != null)
							threadStream.Close();

						if(errorHandler != null)
						{
							MultiPartDownloadErrorEventArgs errorEventArgs = new MultiPartDownloadErrorEventArgs(MultiPartDownloadErrorType.Local, ex,
								this, i);

							errorHandler(errorEventArgs);
							// When the handler asks for a retry, opening the stream for this part
							// is attempted again with no limit. Otherwise the error is recorded
							// and the part is skipped.
							if(errorEventArgs.Retry)
								continue;
						}
					
						dRange.error = ex;
						state.failed = true;
						state.errorCount++;
					}
					break;
				}
				// A part whose local stream could not be opened gets no length and no thread. Its
				// error stays on its range and is reported in the final result.
				if(!opened)
					continue;

				dRange.stream = threadStream;
				// The last part's length is computed from the total so that the integer-division
				// remainder is not lost.
				if(i == parts - 1)
					dRange.length = state.totalLength - state.partLength * (parts - 1);
				else
					dRange.length = state.partLength;

				// Each part runs on its own dedicated thread rather than a pool thread.
				new Thread(new ThreadStart(dRange.Run)).Start();
				actualDownload = true;
			}
		
			// Waiting is done only if at least one part started. If none did, no thread exists to
			// signal the event, so a result is built here from the per-part errors instead.
			if(actualDownload)
			{
				if(waitForCompletion)
				{
					e.WaitOne();
					return state.result;
				}
				// Without waiting, the caller gets null and must take the result from the
				// completion handler.
				return null;
			}
			else
			{
				Exception[] exs = new Exception[parts];
				for(int i = 0;i < parts; i++)
				{
					DownloadRange dRange = state.ranges[i];
					exs[i] = dRange.error;
				}
				// No bytes were transferred. The exception array has one slot per part, in part
				// order.
				MultiPartDownloadResult result2 = new MultiPartDownloadResult(0, exs);
				// In this case the completion handler runs synchronously on the calling thread
				// before the result is returned.
				if(downloadCompletedEventHandler != null)
					downloadCompletedEventHandler(result2);
				return result2;
			}
		}

		/// <summary>
		/// Raises the TransferConfirm event. 
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected internal override void OnTransferConfirm(TransferConfirmEventArgs e)
		{
			// A transfer-confirm notification carrying a connection-level error is swallowed here,
			// so that the reconnect logic handles it instead of the confirmation handlers.
			if(e.Exception != null)
			{
				if(IsFatalError(e.Exception, e.AsyncOp))
					return;
			}
			base.OnTransferConfirm(e);
		}

		/// <summary>
		/// Occurs when the SDK detects if the previous error is caused by an unstable connection. Clients can check the cause of the exception, possibly using the <see cref="System.Net.Sockets.SocketException"/>,
		/// <see cref="ComponentPro.Diagnostics.DiagnosticsException"/>, or <see cref="TlsException"/> classes to determine whether they can handle or retry the current operation; 
		/// and if so, simply set a <see cref="ReconnectionErrorCheckingEventArgs.ReconnectionRequired"/> value to artificially inform whether the specific error needs to be treated as a connection problem. 
		/// </summary>
		/// <remarks>
		/// You may set <see cref="ReconnectionMaxRetries"/> to 0 to disable the connectivity failure detection and leave
		/// all connection problems to be handled by clients. 
		/// </remarks>
		public event EventHandler<ReconnectionErrorCheckingEventArgs> ReconnectionErrorChecking
		{
			add
			{
				EventHandler<ReconnectionErrorCheckingEventArgs> t = this.ReconnectionErrorCheckingEvent;
				EventHandler<ReconnectionErrorCheckingEventArgs> t2;
				do
				{
					t2 = t;
					EventHandler<ReconnectionErrorCheckingEventArgs> value2 = (EventHandler<ReconnectionErrorCheckingEventArgs>)Delegate.Combine(t2, value);
					t = Interlocked.CompareExchange<EventHandler<ReconnectionErrorCheckingEventArgs>>(ref this.ReconnectionErrorCheckingEvent, value2, t2);
				}
				while (t != t2);
			}
			remove
			{
				EventHandler<ReconnectionErrorCheckingEventArgs> t = this.ReconnectionErrorCheckingEvent;
				EventHandler<ReconnectionErrorCheckingEventArgs> t2;
				do
				{
					t2 = t;
					EventHandler<ReconnectionErrorCheckingEventArgs> value2 = (EventHandler<ReconnectionErrorCheckingEventArgs>)Delegate.Remove(t2, value);
					t = Interlocked.CompareExchange<EventHandler<ReconnectionErrorCheckingEventArgs>>(ref this.ReconnectionErrorCheckingEvent, value2, t2);
				}
				while (t != t2);
			}
		}

		/// <summary>
		/// Occurs when the SDK tries to reconnect to the remote server.
		/// </summary>
		public event EventHandler<ReconnectingEventArgs> Reconnecting
		{
			add
			{
				EventHandler<ReconnectingEventArgs> t = this.ReconnectingEvent;
				EventHandler<ReconnectingEventArgs> t2;
				do
				{
					t2 = t;
					EventHandler<ReconnectingEventArgs> value2 = (EventHandler<ReconnectingEventArgs>)Delegate.Combine(t2, value);
					t = Interlocked.CompareExchange<EventHandler<ReconnectingEventArgs>>(ref this.ReconnectingEvent, value2, t2);
				}
				while (t != t2);
			}
			remove
			{
				EventHandler<ReconnectingEventArgs> t = this.ReconnectingEvent;
				EventHandler<ReconnectingEventArgs> t2;
				do
				{
					t2 = t;
					EventHandler<ReconnectingEventArgs> value2 = (EventHandler<ReconnectingEventArgs>)Delegate.Remove(t2, value);
					t = Interlocked.CompareExchange<EventHandler<ReconnectingEventArgs>>(ref this.ReconnectingEvent, value2, t2);
				}
				while (t != t2);
			}
		}

		/// <summary>
		/// Occurs when the SDK is successfully reconnected to the remote server.
		/// </summary>
		public event EventHandler<ReconnectedEventArgs> Reconnected
		{
			add
			{
				EventHandler<ReconnectedEventArgs> t = this.ReconnectedEvent;
				EventHandler<ReconnectedEventArgs> t2;
				do
				{
					t2 = t;
					EventHandler<ReconnectedEventArgs> value2 = (EventHandler<ReconnectedEventArgs>)Delegate.Combine(t2, value);
					t = Interlocked.CompareExchange<EventHandler<ReconnectedEventArgs>>(ref this.ReconnectedEvent, value2, t2);
				}
				while (t != t2);
			}
			remove
			{
				EventHandler<ReconnectedEventArgs> t = this.ReconnectedEvent;
				EventHandler<ReconnectedEventArgs> t2;
				do
				{
					t2 = t;
					EventHandler<ReconnectedEventArgs> value2 = (EventHandler<ReconnectedEventArgs>)Delegate.Remove(t2, value);
					t = Interlocked.CompareExchange<EventHandler<ReconnectedEventArgs>>(ref this.ReconnectedEvent, value2, t2);
				}
				while (t != t2);
			}
		}

		/// <summary>
		/// Indicates if the specified exception is a fatal error of a connection disconnection type rather than a per-operation-based service fault.
		/// </summary>
		/// <param name="ex">The exception to check.</param>
		/// <returns>true if the exception is a fatal connection error; otherwise, false.</returns>
		public bool IsFatalError(Exception ex)
		{
			return IsFatalError(ex, null);
		}

		/// <summary>
		/// Gets whether the current FileSystem instance has encountered a fatal error at the connection layer rather than a per-operation-based error.
		/// </summary>
		public bool EncounteredFatalError
		{
			get
			{
				return this.fatalErrorEncountered;
			}
		}

		/// <summary>
		/// The internal-use version of IsFatalError.
		/// </summary>
		/// <param name="t">The exception to check.</param>
		/// <param name="asyncOp">The current asynchronous operation, or null.</param>
		/// <returns>true if the exception is a fatal connection error; otherwise, false.</returns>
		private bool IsFatalError(Exception t, AsyncOperation asyncOp)
		{
			ReconnectionErrorCheckingEventArgs e = new ReconnectionErrorCheckingEventArgs(asyncOp, t);
			OnReconnectionErrorChecking(e);
			// A handler's explicit True or False answer overrides every built-in rule below; only
			// an unset value falls through to the type and status checks.
			switch(e.ReconnectionRequired)
			{
				case OptionValue.True:
					return true;
				case OptionValue.False:
					return false;
			}

			// Only the innermost exception is classified, so a socket or TLS error wrapped in any
			// number of outer exceptions still counts as a connection failure.
			while(t.InnerException != null)
				t = t.InnerException;

			SocketException se = t as SocketException;
			if (se != null)
				return true;

			// Any InvalidOperationException is also treated as a connection failure, so it too
			// triggers a reconnect and retry in the wrappers below.
			InvalidOperationException ioe = t as InvalidOperationException;
			if (ioe != null)
				return true;

			TlsException tlsEx = t as TlsException;
			if (tlsEx != null)
				return true;

			FtpException ftEx = t as FtpException;
			if(ftEx != null)
			{
				// These are RFC 959 replies that mean the connection, not the request, failed: 421
				// (service closing the control connection), 425 (cannot open the data connection)
				// and 426 (connection closed, transfer aborted). Any other FTP reply code is
				// treated as a per-operation error and is not retried.
				if(ftEx.Status == FtpExceptionStatus.Timeout || ftEx.Status == FtpExceptionStatus.ConnectionClosed ||
					(ftEx.Response != null && (ftEx.Response.Code == 421 || ftEx.Response.Code == 425 || ftEx.Response.Code == 426)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Performs a fatal error reconnection detection wrapper.
		/// </summary>
		/// <param name="path">The path of the directory to create.</param>
		/// <param name="item">The progress item.</param>
		/// <param name="asyncOp">The current asynchronous operation.</param>
		/// <returns>The path of the created directory.</returns>
		protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			// With retries set to 0, the core call runs once and every error reaches the caller
			// unchanged.
			if(this.reconnectionMaxRetries == 0)
			{
				return CreateDirectoryCore(path, item, asyncOp);
			}
			else
			{
				while(true)
				{
					try
					{
						return CreateDirectoryCore(path, item, asyncOp);
					}
					catch(Exception e)
					{
						// Non-fatal errors are rethrown with their original stack. Fatal ones
						// reconnect and rerun the whole operation from the start.
						if(!IsFatalError(e, asyncOp))
							throw;

						Reconnect(e, asyncOp);
					}
				}
			}
		}

		/// <summary>
		/// Performs a fatal error reconnection detection wrapper.
		/// </summary>
		/// <param name="path">The path of the new current directory.</param>
		/// <param name="asyncOp">The current asynchronous operation.</param>
		protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
		{
			if(this.reconnectionMaxRetries == 0)
			{
				SetCurrentDirectoryCore(path, asyncOp);
			}
			else
			{
				while(true)
				{
					try
					{
						SetCurrentDirectoryCore(path, asyncOp);
						// This method returns nothing, so an explicit break is needed to leave the
						// retry loop after a success.
						break;
					}
					catch(Exception e)
					{
						if(!IsFatalError(e, asyncOp))
							throw;

						Reconnect(e, asyncOp);
					}
				}
			}
		}

		/// <summary>
		/// Performs a fatal error reconnection detection wrapper.
		/// </summary>
		/// <param name="filePath">The path of the file to check.</param>
		/// <param name="asyncOp">The current asynchronous operation.</param>
		/// <returns>true if the file exists; otherwise, false.</returns>
		protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
		{
			if(this.reconnectionMaxRetries == 0)
			{
				return FileExistsCore(filePath, asyncOp);
			}
			else
			{
				while(true)
				{
					try
					{
						return FileExistsCore(filePath, asyncOp);
					}
					catch(Exception e)
					{
						if(!IsFatalError(e, asyncOp))
							throw;

						Reconnect(e, asyncOp);
					}
				}
			}
		}

		/// <summary>
		/// Performs an internal-use fatal error reconnection detection wrapper.
		/// </summary>
		/// <param name="path">The path of the directory to check.</param>
		/// <param name="asyncOp">The current asynchronous operation.</param>
		/// <returns>true if the directory exists; otherwise, false.</returns>
		protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
		{
			if(this.reconnectionMaxRetries == 0)
			{
				return DirectoryExistsCore(path, asyncOp);
			}
			else
			{
				while(true)
				{
					try
					{
						return DirectoryExistsCore(path, asyncOp);
					}
					catch(Exception e)
					{
						if(!IsFatalError(e, asyncOp))
							throw;

						Reconnect(e, asyncOp);
					}
				}
			}
		}

		/// <summary>
		/// Performs an internal-use fatal error reconnection detection wrapper.
		/// </summary>
		/// <param name="path">The path of the file to delete.</param>
		/// <param name="item">The progress item.</param>
		/// <param name="asyncOp">The current asynchronous operation.</param>
		protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			if(this.reconnectionMaxRetries == 0)
			{
				DeleteFileCore(path, item, asyncOp);
			}
			else
			{
				while(true)
				{
					try
					{
						DeleteFileCore(path, item, asyncOp);
						// An explicit break ends the retry loop once the core delete succeeds.
						break;
					}
					catch(Exception e)
					{
						if(!IsFatalError(e, asyncOp))
							throw;

						Reconnect(e, asyncOp);

						// A fatal error may occur after the server has already deleted the file.
						// If the file is gone after reconnecting, the delete counts as done rather
						// than being retried against a missing file.
						if(!FileExistsCore(path, asyncOp))
							break;
					}
				}
			}
		}
	}
}
