/*
 * Adds convenience overloads for keep-alive, server time difference, and opening download or
 * upload streams; each fills in default arguments and, if no callback is given, routes completion
 * to an On...Completed method that raises the matching event. It also reports connection and
 * session state: IsBusy combines the async flag with the state value, IsConnected and
 * IsAuthenticated return stored flags, and GetConnectionState goes further and checks the socket
 * for an error before saying the client is connected.
 */
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Diagnostics;
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ComponentPro.Globalization;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Net 
{
	public partial class Ftp
	{
		#region KeepAlive
		public event AsyncCompletedEventHandler KeepAliveCompleted;
		protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// The handler is copied to a local so it cannot become null between the check and the
			// call.
			AsyncCompletedEventHandler eh = KeepAliveCompleted;
			if (eh != null)
			{
				eh(sender, e);
			}
		}
		
		public ExtendedAsyncResult KeepAliveAsync(object userState)
		{
			// Keep-alive overloads without a callback report through OnKeepAliveCompleted and the
			// KeepAliveCompleted event.
			return KeepAliveAsync(new AsyncCompletedEventHandler(OnKeepAliveCompleted), userState);
		}
		
		public ExtendedAsyncResult KeepAliveAsync()
		{
			return KeepAliveAsync(new AsyncCompletedEventHandler(OnKeepAliveCompleted), null);
		}

		#endregion

		#region GetServerTimeDifference

		public event ExtendedAsyncCompletedEventHandler<TimeSpan> GetServerTimeDifferenceCompleted;
		protected virtual void OnGetServerTimeDifferenceCompleted(object sender,
			ExtendedAsyncCompletedEventArgs<TimeSpan> e)
		{
			ExtendedAsyncCompletedEventHandler<TimeSpan> eh = GetServerTimeDifferenceCompleted;
			if (eh != null)
			{
				eh(sender, e);
			}
		}

		public ExtendedAsyncResult<TimeSpan> GetServerTimeDifferenceAsync(object userToken)
		{
			return GetServerTimeDifferenceAsync(this.OnGetServerTimeDifferenceCompleted, userToken);
		}

		public ExtendedAsyncResult<TimeSpan> GetServerTimeDifferenceAsync()
		{
			return GetServerTimeDifferenceAsync(this.OnGetServerTimeDifferenceCompleted, null);
		}
		#endregion

		#region Upload/Download stream

		public event ExtendedAsyncCompletedEventHandler<System.IO.Stream> GetDownloadStreamCompleted;
		protected virtual void OnGetDownloadStreamCompleted(object sender,
			ExtendedAsyncCompletedEventArgs<System.IO.Stream> e)
		{
			ExtendedAsyncCompletedEventHandler<System.IO.Stream> eh = GetDownloadStreamCompleted;
			if (eh != null)
			{
				eh(sender, e);
			}
		}

		public ExtendedAsyncResult<System.IO.Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, object userState)
		{
			return GetDownloadStreamAsync(remotePath, origin, offset, OnGetDownloadStreamCompleted, userState);
		}

		public ExtendedAsyncResult<System.IO.Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset)
		{
			return GetDownloadStreamAsync(remotePath, origin, offset, OnGetDownloadStreamCompleted, null);
		}

		public ExtendedAsyncResult<System.IO.Stream> GetDownloadStreamAsync(string remotePath, ExtendedAsyncCompletedEventHandler<System.IO.Stream> callback, object userState)
		{
			// Without an origin and offset, the stream starts at the beginning of the remote file
			// (SeekOrigin.Begin, offset 0); the upload overloads below use the same defaults.
			return GetDownloadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
		}

		public ExtendedAsyncResult<System.IO.Stream> GetDownloadStreamAsync(string remotePath, object userState)
		{
			return GetDownloadStreamAsync(remotePath, OnGetDownloadStreamCompleted, userState);
		}

		public ExtendedAsyncResult<System.IO.Stream> GetDownloadStreamAsync(string remotePath)
		{
			return GetDownloadStreamAsync(remotePath, OnGetDownloadStreamCompleted, null);
		}

		public event ExtendedAsyncCompletedEventHandler<System.IO.Stream> GetUploadStreamCompleted;
		protected virtual void OnGetUploadStreamCompleted(object sender,
			ExtendedAsyncCompletedEventArgs<System.IO.Stream> e)
		{
			ExtendedAsyncCompletedEventHandler<System.IO.Stream> eh = GetUploadStreamCompleted;
			if (eh != null)
			{
				eh(sender, e);
			}
		}

		public ExtendedAsyncResult<System.IO.Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, object userState)
		{
			return GetUploadStreamAsync(remotePath, origin, offset, OnGetUploadStreamCompleted, userState);
		}

		public ExtendedAsyncResult<System.IO.Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset)
		{
			return GetUploadStreamAsync(remotePath, origin, offset, OnGetUploadStreamCompleted, null);
		}

		public ExtendedAsyncResult<System.IO.Stream> GetUploadStreamAsync(string remotePath, ExtendedAsyncCompletedEventHandler<System.IO.Stream> callback, object userState)
		{
			return GetUploadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
		}

		public ExtendedAsyncResult<System.IO.Stream> GetUploadStreamAsync(string remotePath, object userState)
		{
			return GetUploadStreamAsync(remotePath, OnGetUploadStreamCompleted, userState);
		}

		public ExtendedAsyncResult<System.IO.Stream> GetUploadStreamAsync(string remotePath)
		{
			return GetUploadStreamAsync(remotePath, OnGetUploadStreamCompleted, null);
		}
		#endregion


		#region State
		public bool IsBusy
		{
			get
			{
				// Busy while an async operation is flagged, or while the state is anything other
				// than Ready, Closed or Disposed.
				return this.asyncOper || (m_state != RemoteFileSystemState.Ready &&
					m_state != RemoteFileSystemState.Closed
					&& m_state != RemoteFileSystemState.Disposed);
			}
		}

		public Exception GetConnectionState(out bool connected, out int nativeErrorCode)
		{
			connected = false;
			nativeErrorCode = 0;
			// A disposed client returns an ObjectDisposedException instead of throwing it, with
			// connected false and error code 0.
			if (m_state == RemoteFileSystemState.Disposed)
			{
				return new ObjectDisposedException("Ftp");
			}
			// When the stored flag says not connected, the result is null with connected false,
			// and no socket check is made.
			if (ecConnected == false)
			{
				return null;
			}
			// A null result from CheckSocketError is the only path that sets connected to true.
			SocketException e = CheckSocketError(null);
			if (e == null)
			{
				connected = true;
				return null;
			}
			FtpExceptionStatus status;
			switch (e.NativeErrorCode)
			{
				// 10054 is the Winsock code for a connection reset by the peer and maps to
				// ConnectionClosed; every other code maps to SocketError.
				case 10054:
					status = FtpExceptionStatus.ConnectionClosed;
					break;
				default:
					status = FtpExceptionStatus.SocketError;
					break;
			}
			nativeErrorCode = e.NativeErrorCode;
			return new FtpException(e, status);
		}

		public bool IsConnected
		{
			get
			{
				// Returns the stored flag without checking the socket; GetConnectionState performs
				// that check.
				return ecConnected;
			}
		}

		public bool IsAuthenticated
		{
			get
			{
				return loggedIn;
			}
		}
		#endregion

		#region Properties
		public int ServerPort
		{
			get
			{
				return port;
			}
		}

		public string UserName
		{
			get
			{
				return loginName;
			}
		}

		public string ServerName
		{
			get
			{
				return hostName;
			}
		}
		#endregion
	}
}
