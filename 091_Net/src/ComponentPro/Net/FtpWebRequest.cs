using System;
using System.Net;
using System.IO;
using System.Threading;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Implements FTP Uniform Resource Identifier (URI) in the .NET Framework.
	/// </summary>
	public class FtpWebRequest : WebRequest
	{
		/// <summary>
		/// Only two kinds of request exist. The Method property maps GET/RETR to Download and
		/// PUT/STOR to Upload.
		/// </summary>
		private enum RequestType
		{
			Download,
			Upload
		}

		private FtpSslExplicitAuthType _SslExplicitAuthType = FtpSslExplicitAuthType.Any;
		private static readonly IWebRequestCreate _Creator;

		/// <summary>
		/// Provides a Creator, a IWebRequestCreate instance that can be used to construct FtpWebRequest instances.
		/// </summary>
		public static IWebRequestCreate Creator
		{
			get
			{
				return _Creator;
			}
		}

		/// <summary>
		/// Occurs when a response status code is available.
		/// </summary>
		public event EventHandler<CommandResponseEventArgs> CommandResponse;

		/// <summary>
		/// Raises the CommandResponse event.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnCommandResponse(object sender, CommandResponseEventArgs e)
		{
			if (CommandResponse != null)
				CommandResponse(this, e);
		}

		/// <summary>
		/// Occurs when the library status changes.
		/// </summary>
		public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged;

		/// <summary>
		/// Raises the StateChanged event.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnStateChanged(object sender, RemoteFileSystemStateChangedEventArgs e)
		{
			if (StateChanged != null)
				StateChanged(this, e);
		}

		/// <summary>
		/// Occurs when a progress notification is available.
		/// </summary>
		public event EventHandler<FileSystemProgressEventArgs> Progress;

		/// <summary>
		/// Raises the Progress event.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnProgress(object sender, FileSystemProgressEventArgs e)
		{
			if (Progress != null)
				Progress(this, e);
		}

		private string _ContentType;
		private RequestType _MethodType;
		private SslSecurityMode _SslSecurityMode;
		private NetworkCredential _Credentials;
		private WebHeaderCollection _HeaderCollection;
		private IWebProxy _Proxy = new FtpProxy();
		private SslConfigBase _Config = new SslConfigBase();
		private IAsyncResult _Result;
		private Ftp _ActiveFtp;
		private int _Timeout;
		private Uri _Uri;

		static FtpWebRequest()
		{
			_Creator = new WebRequestFactory();
		}

		internal FtpWebRequest(Uri uri)
			: base()
		{
			if (uri == null)
				throw new ArgumentNullException("uri");
			_ContentType = null;
			_Credentials = null;
			_HeaderCollection = new WebHeaderCollection();
			_MethodType = FtpWebRequest.RequestType.Download;
			_Uri = uri;
			_Timeout = 60000;
		}

		/// <summary>
		/// Aborts the asynchronous operation started by GetRequestStream or GetResponse method.
		/// </summary>
		public override void Abort()
		{
			// The Ftp reference is taken and cleared inside the lock, but Cancel is called outside
			// it. This means a concurrent End or Begin call does not block while cancellation
			// runs, and only one caller can cancel a given Ftp instance.
			Ftp localFtp = null;
			lock (this)
			{
				// If nothing asynchronous is pending, Abort does nothing. A synchronous call does
				// not set _Result, so it cannot be aborted here.
				if (_Result == null || _ActiveFtp == null)
					return;
				localFtp = _ActiveFtp;
				_ActiveFtp = null;
			}
			localFtp.Cancel();
		}

		/// <summary>
		/// Begins an asynchronous request for a Stream object to use to write data.
		/// </summary>
		/// <param name="callback">The AsyncCallback delegate.</param>
		/// <param name="state">An object containing state information for this asynchronous request.</param>
		/// <returns>An IAsyncResult that references the asynchronous operation.</returns>
		/// <exception cref="T:System.Net.ProtocolViolationException">The value of Method is not an upload verb.</exception>
		/// <exception cref="T:System.InvalidOperationException">Another operation is pending.</exception>
		public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
		{
			lock (this)
			{
				if (_Result != null || _ActiveFtp != null)
					throw new InvalidOperationException("Another operation is pending.");
				if (_MethodType != RequestType.Upload)
					throw new ProtocolViolationException("Cannot send data with this verb-type.");
			}
			// _Result is assigned after the lock is released, so the pending-check and the
			// assignment are not atomic.
			_Result = new WebRequestAsyncResult(this, typeof(FtpWebRequest).GetMethod("GetRequestStream"), callback, state, new object[0]);
			((WebRequestAsyncResult)_Result).Start();
			return _Result;
		}

		/// <summary>
		/// Begins an asynchronous request for an FTP server's response.
		/// </summary>
		/// <param name="callback">An AsyncCallback to be invoked when the request is complete.</param>
		/// <param name="state">A user-defined object that contains information about the request.</param>
		/// <returns>The result object used to poll or wait for completion.</returns>
		/// <exception cref="T:System.Net.ProtocolViolationException">The value of Method is not a download verb.</exception>
		/// <exception cref="T:System.InvalidOperationException">Another operation is pending.</exception>
		public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
		{
			lock (this)
			{
				if (_Result != null || _ActiveFtp != null)
					throw new InvalidOperationException("Another operation is pending.");
				if (_MethodType != RequestType.Download)
					throw new ProtocolViolationException("Cannot send data with this verb-type.");
			}
			// This runs the synchronous GetResponse by reflection and has the same renaming
			// constraint as the request-stream path.
			_Result = new WebRequestAsyncResult(this, typeof(FtpWebRequest).GetMethod("GetResponse"), callback, state, new object[0]);
			((WebRequestAsyncResult)_Result).Start();
			return _Result;
		}

		private void CheckForkActiveFtpSanity()
		{
			lock (this)
			{
				if (_Result != null)
					throw new InvalidOperationException("Cannot set the property while operation is pending.");
			}
		}

		private void AuthenticateAndConnect()
		{
			// The request timeout is copied to the Ftp object only on synchronous calls;
			// asynchronous calls keep the Ftp default.
			if (_Result == null)
				_ActiveFtp.Timeout = Timeout;
			// Only an FtpProxy is applied; any other IWebProxy assigned to Proxy is ignored when
			// connecting.
			if (_Proxy is FtpProxy)
				_ActiveFtp.Proxy = (FtpProxy)_Proxy;
			_ActiveFtp.Connect(_Uri.Host, _Uri.Port, _Config, _SslSecurityMode, _SslExplicitAuthType, null);
			string userName;
			string password;
			// With no credentials set, the request logs in anonymously.
			if (_Credentials == null)
			{
				userName = "anonymous";
				password = "guest";
			}
			else
			{
				userName = _Credentials.UserName;
				password = _Credentials.Password;
			}
			_ActiveFtp.Authenticate(userName, password);
			// Binary type is forced so that file bytes pass through without line-ending
			// translation.
			_ActiveFtp.TransferType = FileTransferType.Binary;
		}

		/// <summary>
		/// The caller must hold the lock. Only one Ftp instance may exist per request at a time,
		/// and its events are re-raised with this request as the sender.
		/// </summary>
		private void NewFtp()
		{
			if (_ActiveFtp != null)
				throw new InvalidOperationException("Another operation is pending.");
			_ActiveFtp = new Ftp();
			_ActiveFtp.CommandResponse += new EventHandler<CommandResponseEventArgs>(OnCommandResponse);
			_ActiveFtp.Progress += new EventHandler<FileSystemProgressEventArgs>(OnProgress);
			_ActiveFtp.StateChanged += new EventHandler<RemoteFileSystemStateChangedEventArgs>(OnStateChanged);
		}

		/// <summary>
		/// Ends an asynchronous request for a Stream instance that the application uses to write data.
		/// </summary>
		/// <param name="asyncResult">The pending request for a stream.</param>
		/// <returns>A Stream instance to write data to.</returns>
		public override Stream EndGetRequestStream(IAsyncResult asyncResult)
		{
			WebRequestAsyncResult res = asyncResult as WebRequestAsyncResult;
			// Only the result returned by this instance's own Begin call is accepted; any other
			// result causes an ArgumentException.
			if (res != null && _Result == res)
			{
				object resultObj = res.GetResult(this, typeof(FtpWebRequest).GetMethod("GetRequestStream"));
				// The pending state is cleared before any error is rethrown, so the request can be
				// reused after a failure. The stream itself still owns the Ftp connection.
				lock (this)
				{
					_Result = null;
					_ActiveFtp = null;
				}
				Exception err = resultObj as Exception;
				if (err == null)
					return (Stream)resultObj;

				// FtpException is converted to a WebException to keep the WebRequest contract. Any
				// other error is wrapped and reported as RequestCanceled.
				if (err is FtpException)
					throw ((FtpException)err).ToWebException();

				throw new WebException("Asynchronous call exception.", err, WebExceptionStatus.RequestCanceled, null);
			}
			else
				throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", "GetRequestStream"));
		}

		/// <summary>
		/// Returns a response from an FTP server.
		/// </summary>
		/// <param name="asyncResult">The pending request for a response.</param>
		/// <returns>An WebResponse containing the response from the FTP server.</returns>
		/// <exception cref="T:System.Net.WebException">There was an error communicating with the FTP server. The <see cref="T:System.Net.WebException"></see> message contains the FTP error code. </exception>
		public override WebResponse EndGetResponse(IAsyncResult asyncResult)
		{
			WebRequestAsyncResult res = asyncResult as WebRequestAsyncResult;
			if (res != null && _Result == res)
			{
				object resultObj = res.GetResult(this, typeof(FtpWebRequest).GetMethod("GetResponse"));
				lock (this)
				{
					_Result = null;
					_ActiveFtp = null;
				}
				Exception err = resultObj as Exception;
				if (err == null)
					return (FtpWebResponse)resultObj;

				if (err is FtpException)
					throw ((FtpException)err).ToWebException();

				throw new WebException("Asynchronous call exception.", err, WebExceptionStatus.RequestCanceled, null);
			}
			else
				throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", "GetResponse"));
		}

		/// <summary>
		/// Returns a Stream object to use to write data.
		/// </summary>
		/// <returns>A Stream to use to write request data.</returns>
		public override Stream GetRequestStream()
		{
			lock (this)
			{
				if (_MethodType != RequestType.Upload)
					throw new ProtocolViolationException("Cannot send data with this verb-type.");
				NewFtp();
			}
			Stream stream = null;
			try
			{
				AuthenticateAndConnect();
				// The path comes from PathAndQuery, so any query part of the URI becomes part of
				// the remote path.
				stream = _ActiveFtp.GetUploadStream(_Uri.PathAndQuery);
				// On success the returned stream takes ownership of the Ftp object. _ActiveFtp
				// stays set, which blocks a second operation until an End call clears it.
				return new FtpWebRequestStream(stream, _ActiveFtp);
			}
			catch (FtpException ex)
			{
				throw ex.ToWebException();
			}
			catch (Exception ex)
			{
				throw new WebException(ex.Message, ex, WebExceptionStatus.ConnectFailure, null);
			}
			finally
			{
				// A null stream means the connection, login or open step failed, so the Ftp object
				// is disposed here to avoid leaking the connection.
				if (stream == null)
				{
					lock (this)
					{
						if (_ActiveFtp != null)
						{
							_ActiveFtp.Dispose();
							_ActiveFtp = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns a response from an FTP server.
		/// </summary>
		/// <returns>An WebResponse containing the response from the FTP server.</returns>
		/// <exception cref="T:System.Net.WebException">There was an error communicating with the FTP server. </exception>
		public override WebResponse GetResponse()
		{
			WebResponse result;
			lock (this)
			{
				// For an upload no server response is read; an empty read-only stream is returned
				// instead, and no Ftp object is created.
				if (_MethodType == RequestType.Upload)
				{
					result = new FtpWebResponse(new MemoryStream(new byte[0], false), _Uri);
					return result;
				}
				if (_MethodType != RequestType.Download)
					throw new ProtocolViolationException("Cannot send data with this verb-type.");
				NewFtp();
			}
			Stream stream = null;
			try
			{
				AuthenticateAndConnect();
				stream = _ActiveFtp.GetDownloadStream(_Uri.PathAndQuery);
				result = new FtpWebResponse(new FtpWebRequestStream(stream, _ActiveFtp), _Uri);
			}
			catch (FtpException ex)
			{
				throw ex.ToWebException();
			}
			catch (Exception ex)
			{
				throw new WebException(ex.Message, ex, WebExceptionStatus.ConnectFailure, null);
			}
			finally
			{
				if (stream == null)
				{
					lock (this)
					{
						if (_ActiveFtp != null)
						{
							_ActiveFtp.Dispose();
							_ActiveFtp = null;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// This member overrides System.Net.WebRequest.ContentLength.
		/// </summary>
		public override long ContentLength
		{
			get
			{
				throw new NotSupportedException(string.Format("FtpWebRequest does not support {0}.", "ContentLength"));
			}
			set
			{
				throw new NotSupportedException(string.Format("FtpWebRequest does not support {0}.", "ContentLength"));
			}
		}

		/// <summary>
		/// This member overrides System.Net.WebRequest.ContentType.
		/// </summary>
		public override string ContentType
		{
			get
			{
				return _ContentType;
			}
			set
			{
				_ContentType = value;
			}
		}

		/// <summary>
		/// This member overrides System.Net.WebRequest.Credentials.
		/// </summary>
		public override ICredentials Credentials
		{
			get
			{
				return _Credentials;
			}
			set
			{
				lock (this)
				{
					// Only NetworkCredential, or null, is accepted, because the login uses its
					// UserName and Password directly.
					if (value != null && !(value is NetworkCredential))
						throw new NotSupportedException("Unsupported credential type.");
					CheckForkActiveFtpSanity();
					_Credentials = (System.Net.NetworkCredential)value;
				}
			}
		}

		/// <summary>
		/// This member overrides System.Net.WebRequest.Headers.
		/// </summary>
		public override WebHeaderCollection Headers
		{
			get
			{
				return _HeaderCollection;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				lock (this)
				{
					CheckForkActiveFtpSanity();
					_HeaderCollection = value;
				}
			}
		}

		/// <summary>
		/// This member overrides System.Net.WebRequest.Method.
		/// </summary>
		/// <exception cref="T:System.ArgumentException">Method is being set to an empty string ("").</exception>
		public override string Method
		{
			get
			{
				// This returns the enum name in upper case ("DOWNLOAD" or "UPLOAD"), not the verb
				// that was set, so Method does not round-trip.
				return _MethodType.ToString().ToUpper();
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				lock (this)
				{
					CheckForkActiveFtpSanity();
					switch (value.ToUpper())
					{
						case "GET":
						case "RETR":
							_MethodType = RequestType.Download;
							break;
						case "PUT":
						case "STOR":
							_MethodType = RequestType.Upload;
							break;
						default:
							// The format string has no placeholder, so the rejected verb does not
							// appear in the message.
							throw new ArgumentException(string.Format("Unsupported verb-type.", value));
					}
				}
			}
		}

		/// <summary>
		/// This property is no-op.
		/// </summary>
		public override bool PreAuthenticate
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// This member overrides System.Net.WebRequest.Proxy.
		/// </summary>
		public override IWebProxy Proxy
		{
			get
			{
				return _Proxy;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				_Proxy = value;
			}
		}

		/// <summary>
		/// This member overrides System.Net.WebRequest.RequestUri.
		/// </summary>
		public override Uri RequestUri
		{
			get
			{
				return _Uri;
			}
		}

		/// <summary>
		/// Gets or sets the security mode to use when connecting to the server.
		/// </summary>
		public SslSecurityMode SslSecurityMode
		{
			get
			{
				return _SslSecurityMode;
			}
			set
			{
				_SslSecurityMode = value;
				// Changing the security mode always resets the AUTH type to Any.
				_SslExplicitAuthType = FtpSslExplicitAuthType.Any;
			}
		}

		/// <summary>
		/// This member overrides System.Net.WebRequest.Timeout.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">Invalid timeout value specified.</exception>
		public override int Timeout
		{
			get
			{
				return _Timeout;
			}
			set
			{
				// Values of 0 and below become -1, meaning infinite, and 1-999 is raised to 1000.
				// For example, 0 becomes -1, 250 becomes 1000 and 5000 stays 5000. Values below -1
				// throw.
				if (value < -1)
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				if (value < 1)
					value = -1;
				else if (value < 1000)
					value = 1000;
				_Timeout = value;
			}
		}

		/// <summary>
		/// Gets the internal Ftp object extensibility property provider.
		/// </summary>
		public SslConfigBase SslConfigBase
		{
			get
			{
				return _Config;
			}
			set
			{
				// Assigning null installs a new default configuration, so the getter never returns
				// null.
				if (value == null)
					value = new SslConfigBase();
				_Config = value;
			}
		}

		private class WebRequestFactory : IWebRequestCreate
		{
			public WebRequest Create(Uri uri)
			{
				return new FtpWebRequest(uri);
			}
		}
	}
}
