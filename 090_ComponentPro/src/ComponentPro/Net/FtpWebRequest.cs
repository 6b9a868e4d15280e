using System;
using System.Net;
using System.IO;
using System.Threading;
using ComponentPro.Net;
using ComponentPro.IO;

namespace ComponentPro.Net {
	/// <summary>
	/// Provides an FTP implementation of the WebRequest class.
	/// </summary>
	public class FtpWebRequest: WebRequest {
		/// <summary>
		/// Requests are single use in practice: property setters and new operations are refused
		/// while m_request or m_ftp is set.
		/// </summary>
		string m_contentType = null;
		NetworkCredential m_credentials = null;
		WebHeaderCollection m_headers = new WebHeaderCollection ();
		RequestMethod m_method = RequestMethod.Retr;
		Uri m_uri;
		int m_timeout;
		Ftp m_ftp = null;
		WebRequestAsyncResult m_request = null;
		FtpSecurityMode m_security;

		event CommandResponseEventHandler _CommandResponse;
		event RemoteFileSystemStateChangedEventHandler _StateChanged;
		event FileSystemProgressEventHandler _Progress;

		/// <summary>
		/// Occurs when an FTP command is sent to an FTP server, or a command response is received from an FTP server.
		/// </summary>
		public event CommandResponseEventHandler CommandResponse {
			add {_CommandResponse += value;}
			remove {_CommandResponse -= value;}
		}

		/// <summary>
		/// Raises the CommandResponse event.
		/// </summary>
		/// <param name="e">An CommandResponseEventArgs that contains the event data.</param>
		protected virtual void OnCommandResponse (object sender, CommandResponseEventArgs e) {
			if (_CommandResponse != null) {
				_CommandResponse (this, e);
			}
		}

		/// <summary>
		/// Occurs when the state of the FTP client has changed.
		/// </summary>
		public event RemoteFileSystemStateChangedEventHandler StateChanged {
			add {_StateChanged += value;}
			remove {_StateChanged -= value;}
		}

		/// <summary>
		/// Occurs when a data transfer progress changes.
		/// </summary>
		public event FileSystemProgressEventHandler Progress {
			add {_Progress += value;}
			remove {_Progress -= value;}
		}

		internal TlsDebugMask TlsDebugMask {
			get {return m_debugMask;}
			set {m_debugMask = value;}
		}

		internal SslConfig SslConfig {
			get { return m_sslConfig; }
			set {
				if (value == null)
					value = new SslConfig ();
				m_sslConfig = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="FtpSecurityMode"/> used by this instance.
		/// <para>The default value is <see cref="FtpSecurityMode.None"/>.</para>
		/// </summary>
		public FtpSecurityMode Security {
			get { return m_security; }
			set { m_security = value; }
		}

		event TlsDebugEventHandler _TlsDebug;
		internal event TlsDebugEventHandler TlsDebug {
			add { _TlsDebug += value; }
			remove{ _TlsDebug -= value; }
		}

		void OnTlsDebug(object sender, TlsDebugEventArgs e) {
			if(_TlsDebug != null)
				_TlsDebug(this, e);
		}

		/// <summary>
		/// Raises the StateChanged event.
		/// </summary>
		/// <param name="e">An RemoteFileSystemStateChangedEventArgs that contains the event data.</param>
		protected virtual void OnStateChanged (object sender, RemoteFileSystemStateChangedEventArgs e) {
			if (_StateChanged != null) {
				_StateChanged (this, e);
			}
		}

		/// <summary>
		/// Raises the Progress event.
		/// </summary>
		/// <param name="e">An FileSystemProgressEventArgs that contains the event data.</param>
		protected virtual void OnProgress (object sender, FileSystemProgressEventArgs e) {
			if (_Progress != null) {
				_Progress (this, e);
			}
		}

		class RequestCreator: IWebRequestCreate {
			public WebRequest Create (Uri uri) {
				return new FtpWebRequest (uri);
			}
		}

		private static IWebRequestCreate s_creator = new RequestCreator ();

		System.Net.IWebProxy m_proxy = null; // 094's FtpProxy is no IWebProxy: the default connects directly
		/// <summary>
		/// Default TLS debug mask passed to the Ftp client.
		/// </summary>
		private TlsDebugMask m_debugMask = (global::TlsDebugMask)2;
		SslConfig m_sslConfig = new SslConfig ();

		internal FtpWebRequest(Uri uri) {
			m_contentType = null;
			m_credentials = null;
			m_headers = new WebHeaderCollection ();
			m_method = RequestMethod.Retr;
			m_uri = uri;
			// Timeout is in milliseconds.
			m_timeout = 60000;
		}

		/// <summary>
		/// Gets the object that initializes FtpWebRequest instances.
		/// </summary>
		public static IWebRequestCreate Creator {
			get { return s_creator; }
		}

		/// <summary>
		/// The ContentLength property is not supported.
		/// </summary>
		/// <exception cref="NotSupportedException"/>
		public override long ContentLength {
			get { throw new NotSupportedException (string.Format ("FtpWebRequest does not support {0}.", "ContentLength")); }
			set { throw new NotSupportedException (string.Format ("FtpWebRequest does not support {0}.", "ContentLength")); }
		}

		/// <summary>
		/// Gets or sets the value of the Content-type HTTP header.
		/// <para>The default value is <see langword="null"/>.</para>
		/// </summary>
		/// <value>
		/// The value of the Content-type HTTP header.
		/// </value>
		/// <returns>
		/// The value of the Content-type HTTP header.
		/// </returns>
		public override string ContentType {
			get { return m_contentType; }
			set { m_contentType = value; }
		}

		/// <summary>
		/// Gets or sets the network credentials used for authenticating the request with the FTP server.
		/// <para>The initial value is <see langword="null"/>; in that case the user name "anonymous"
		/// and the password "guest" are used.</para>
		/// </summary>
		/// <exception cref="InvalidOperationException"/><exception cref="NotSupportedException"/>
		public override ICredentials Credentials {
			get { return m_credentials; }
			set {
				lock (this) {
					// Only NetworkCredential is accepted, because user name and password are read
					// directly from it when logging in.
					if (value != null && !(value is NetworkCredential))
						throw new NotSupportedException ("Unsupported credential type.");
					EnsureNotPending ();
					m_credentials = (NetworkCredential)value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the proxy used for the request.
		/// <para>The initial value is <see cref="FtpProxy"/>.</para>
		/// </summary>
		/// <exception cref="ArgumentNullException"/>
		public override IWebProxy Proxy {
			get { return m_proxy; }
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				m_proxy = value;
			}
		}

		/// <summary>
		/// Gets or sets the Headers property of the FtpWebRequest class.
		/// <para>The initial value is an empty WebHeaderCollection.</para>
		/// </summary>
		/// <exception cref="ArgumentNullException"/><exception cref="InvalidOperationException"/>
		public override WebHeaderCollection Headers {
			get { return m_headers; }
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				lock (this) {
					EnsureNotPending ();
					m_headers = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the information about the method used in this Ftp request.
		/// <para>When set, the value of specified method is case-insensitive and defaults to RETR.</para>
		/// <para>Supported verbs: GET, RETR, and STOR, PUT, all verbs are case-insensitive.</para>
		/// </summary>
		/// <exception cref="ArgumentNullException"/><exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		public override string Method {
			// Reports RETR or STOR regardless of which alias was set.
			get { return m_method.ToString ().ToUpper (); }
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				lock (this) {
					EnsureNotPending ();
					switch (value.ToUpper ()) {
						case "GET":
						case "RETR":
							m_method = RequestMethod.Retr;
							break;
						case "PUT":
						case "STOR":
							m_method = RequestMethod.Stor;
							break;
						default:
							throw new ArgumentException (string.Format ("Unsupported verb-type.", value));
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a Boolean value that indicates whether to pre-authenticate the request.
		/// <para>The default value is <see langword="false"/>. It cannot be set.</para>
		/// </summary>
		public override bool PreAuthenticate {
			get { return false; }
			set { }
		}

		/// <summary>
		/// Gets the Uniform Resource Identifier (URI) of the FTP resource.
		/// </summary>
		public override Uri RequestUri {
			get { return m_uri; }
		}

		/// <summary>
		/// Gets or sets a time-out when reading from or writing to a stream.
		/// <para>The default value is 60 seconds.</para>
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public override int Timeout {
			get { return m_timeout; }
			set {
				// -1 means no time-out; 0 is also mapped to -1, and positive values below 1000 are
				// raised to one second, so 250 becomes 1000.
				if (value < -1)
					throw new ArgumentOutOfRangeException ("value", "Argument is out of range of valid values.");
				if (value < 1) value = -1;
				else if (value < 1000) value = 1000;
				m_timeout = value;
			}
		}

		void EnsureNotPending () {
			lock (this) {
				if (m_request != null)
					throw new InvalidOperationException ("Cannot set the property while operation is pending.");
			}
		}

		/// <summary>
		/// Aborts the Ftp request.
		/// </summary>
		public override void Abort () {
			Ftp ftp;
			lock (this) {
				// Nothing to cancel unless an asynchronous request owns a live Ftp client;
				// clearing m_ftp under the lock makes a second Abort a no-op.
				if (m_request == null || m_ftp == null)
					return; // Request has not started or has done.
				ftp = m_ftp;
				m_ftp = null;
			}
			// Cancel is called outside the lock so a blocking cancel cannot hold up other members
			// that lock this instance.
			ftp.Cancel ();
		}

		/// <summary>
		/// Begins an asynchronous request to get the stream to write data to that
		/// means your FtpWebRequest.Method is set to STOR of PUT.
		/// </summary>
		/// <param name="callback">The method to be called when the asynchronous
		/// operation to get the stream to write the data to is complete.</param>
		/// <param name="state">An object containing state information for this asynchronous
		/// request.</param>
		/// <returns>
		/// An IAsyncResult that references the asynchronous request for a stream to which
		/// to write the stream of endpoint data.
		/// </returns>
		/// <exception cref="InvalidOperationException" /> <exception cref="ProtocolViolationException" />
		public override IAsyncResult BeginGetRequestStream (AsyncCallback callback, object state) {
			lock (this) {
				if (m_request != null || m_ftp != null)
					throw new InvalidOperationException ("Cannot do another operation because the Ftp object is locked by another operation which is still in progress.");
				if (m_method != RequestMethod.Stor)
					throw new ProtocolViolationException ("Cannot send data with this verb-type.");
			}
			// The asynchronous work calls the synchronous method, so the same checks and cleanup
			// apply.
			m_request = new WebRequestAsyncResult (() => { return GetRequestStream (); }, callback, state);
			m_request.Start ();
			return m_request;
		}

		/// <summary>
		/// Completes an asynchronous request to get the stream to write
		/// data to that means your FtpWebRequest.Method is set to STOR of PUT.
		/// </summary>
		/// <returns>
		/// A Stream to write data to.
		/// </returns>
		/// <param name="asyncResult">The pending request for a stream.</param>
		/// <exception cref="ArgumentException">The IAsyncResult
		/// object supplied to End{0} was not returned from the corresponding Begin{0}
		/// method on this class.</exception><exception cref="WebException">An error
		/// occurred while attempting to communicate with the FTP server.</exception>
		public override Stream EndGetRequestStream (IAsyncResult asyncResult) {
			var request = asyncResult as WebRequestAsyncResult;
			if (request == null || m_request != request)
				throw new ArgumentException (string.Format ("The IAsyncResult object supplied to End{0} was not returned from"
					+ " the corresponding Begin{0} method on this class.", "GetRequestStream"));

			// Returns either the stream or the exception thrown by the worker.
			var result = WebRequestAsyncResult.GetResult (request);
			lock (this) {
				// Both are cleared so the request can start another operation.
				m_request = null;
				m_ftp = null;
			}

			var error = result as Exception;
			if (error != null) {
				if (error is FtpException)
					throw ((FtpException)error).ToWebException ();
				throw new WebException ("Asynchronous call exception.", error, WebExceptionStatus.RequestCanceled, null);
			}

			return (FtpWebRequestStream)result;
		}

		/// <summary>
		/// Returns a Stream object to write data to for this FtpWebRequest.
		/// </summary>
		/// <returns>
		/// A Stream to write data to.
		/// </returns>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ProtocolViolationException"/>
		/// <exception cref="WebException">An error occurred while attempting
		/// to communicate with the FTP server.</exception>
		public override Stream GetRequestStream () {
			lock (this) {
				if (m_ftp != null)
					throw new InvalidOperationException ("Cannot do another operation because the Ftp object is locked by another operation which is still in progress.");
				if (m_method != RequestMethod.Stor)
					throw new ProtocolViolationException ("Cannot send data with this verb-type.");
				m_ftp = new Ftp ();
				m_ftp.CommandResponse += OnCommandResponse;
				m_ftp.Progress += OnProgress;
				m_ftp.StateChanged += OnStateChanged;
			}

			Stream s = null;
			try {
				ConnectAndAuthenticate ();
				s = m_ftp.GetUploadStream (m_uri.PathAndQuery);
				return new FtpWebRequestStream (s, m_ftp);
			} catch (FtpException ex) {
				throw ex.ToWebException ();
			} catch (Exception ex) {
				throw new WebException (ex.Message, ex, WebExceptionStatus.ConnectFailure, null);
			}
			finally {
				// The Ftp client is disposed only when no stream was obtained; on success the
				// stream takes ownership and disconnects on Close.
				if (s == null) {
					lock (this) {
						if (m_ftp != null) {
							m_ftp.Dispose ();
							m_ftp = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Begins an asynchronous request for an Internet resource.
		/// </summary>
		/// <param name="callback">The method to be called when the asynchronous
		/// operation to get the response is complete.</param>
		/// <param name="state">An object containing state information for this
		/// asynchronous request.</param>
		/// <returns>
		/// An IAsyncResult that references the asynchronous request for a response.
		/// </returns>
		/// <exception cref="InvalidOperationException" />
		public override IAsyncResult BeginGetResponse (AsyncCallback callback, object state) {
			lock (this) {
				if (m_request != null || m_ftp != null)
					throw new InvalidOperationException ("Cannot do another operation because the Ftp object is locked by another operation which is still in progress.");
			}
			m_request = new WebRequestAsyncResult (() => { return GetResponse (); }, callback, state);
			m_request.Start ();
			return m_request;
		}

		/// <summary>
		/// End an asynchronous request for a response from a resource.
		/// </summary>
		/// <returns>
		/// A WebResponse that contains the response from the FTP server. Call Close on the
		/// returned FtpWebResponse object when it is no longer needed.
		/// </returns>
		/// <param name="asyncResult">The pending request for a response.</param>
		/// <exception cref="ArgumentException">The IAsyncResult object supplied
		/// to End{0} was not returned from the corresponding Begin{0} method on this
		/// class.</exception><exception cref="WebException">An error occurred while
		/// attempting to communicate with the FTP server.</exception>
		public override WebResponse EndGetResponse (IAsyncResult asyncResult) {
			var request = asyncResult as WebRequestAsyncResult;
			if (request == null || m_request != request)
				throw new ArgumentException (string.Format ("The IAsyncResult object supplied to End{0} was not returned from"
					+ " the corresponding Begin{0} method on this class.", "GetResponse"));

			var result = WebRequestAsyncResult.GetResult (request);
			lock (this) {
				m_request = null;
				m_ftp = null;
			}

			var error = result as Exception;
			if (error != null) {
				if (error is FtpException)
					throw ((FtpException)error).ToWebException ();
				throw new WebException ("Asynchronous call exception.", error, WebExceptionStatus.RequestCanceled, null);
			}

			return (FtpWebResponse)result;
		}

		/// <summary>
		/// Returns a response from an FTP server.
		/// </summary>
		/// <returns>
		/// A WebResponse that contains the response from the FTP server.
		/// </returns>
		/// <exception cref="InvalidOperationException" /> <exception cref="ProtocolViolationException" />
		/// <exception cref="WebException">An error occurred while attempting to
		/// communicate with the FTP server.</exception>
		public override WebResponse GetResponse () {
			lock (this) {
				// For uploads the data goes through the request stream, so the response is an
				// empty, read-only stream and no connection is made.
				if (m_method == RequestMethod.Stor) {
					return new FtpWebResponse (new MemoryStream (new byte [0], false), m_uri);
				}
				if (m_ftp != null)
					throw new InvalidOperationException ("Cannot do another operation because the Ftp object is locked by another operation which is still in progress.");
				if (m_method != RequestMethod.Retr)
					throw new ProtocolViolationException ("Cannot send data with this verb-type.");
				m_ftp = new Ftp ();
				m_ftp.CommandResponse += OnCommandResponse;
				m_ftp.Progress += OnProgress;
				m_ftp.StateChanged += OnStateChanged;
				m_ftp.TlsDebug += new TlsDebugEventHandler (OnTlsDebug);
				m_ftp.TlsDebugMask = m_debugMask;
			}

			Stream s = null;
			try {
				ConnectAndAuthenticate ();
				// Only encoded spaces are decoded; other percent escapes are passed to the server
				// as they are.
				s = m_ftp.GetDownloadStream (m_uri.PathAndQuery.Replace ("%20", " "));
				return new FtpWebResponse (new FtpWebRequestStream (s, m_ftp), m_uri);
			} catch (FtpException ex) {
				throw ex.ToWebException ();
			} catch (Exception ex) {
				throw new WebException (ex.Message, ex, WebExceptionStatus.ConnectFailure, null);
			}
			finally {
				if (s == null) {
					lock (this) {
						if (m_ftp != null) {
							m_ftp.Dispose ();
							m_ftp = null;
						}
					}
				}
			}
		}

		void ConnectAndAuthenticate () {
			// Only synchronous calls apply the request time-out; an asynchronous request leaves
			// the client's own default.
			if (m_request == null)
				m_ftp.Timeout = Timeout;
			// Other IWebProxy implementations are ignored and the connection is made directly.
			if (m_proxy is FtpProxy)
				m_ftp.SetSocketFactory ((FtpProxy)m_proxy);
			m_ftp.Connect (m_uri.Host, m_uri.Port, m_security);

			string username;
			string password;
			// Null credentials log in as anonymous with password "guest".
			if (m_credentials == null) {
				username = "anonymous";
				password = "guest";
			} else {
				username = m_credentials.UserName;
				password = m_credentials.Password;
			}
			m_ftp.Authenticate (username, password);
			// Binary type so downloaded and uploaded bytes are not altered by line-ending
			// conversion.
			m_ftp.TransferType = FileTransferType.Binary;
		}

		enum RequestMethod {
			Retr,
			Stor
		}
	}

	/// <summary>
	/// Provides an FTP implementation of the WebResponse class.
	/// </summary>
	public class FtpWebResponse: WebResponse {
		const string DefaultContentType = "binary/octet-stream";

		WebHeaderCollection m_headers;
		Uri m_uri;
		Stream m_stream;

		internal FtpWebResponse (Stream stream, Uri uri) {
			m_headers = new WebHeaderCollection ();
			// Headers always hold only the fixed content type; ContentType ignores the request's
			// value.
			m_headers.Add ("Content-type", DefaultContentType);
			m_uri = uri;
			m_stream = stream;
		}

		public override long ContentLength {
			get { throw new NotSupportedException (string.Format ("FtpWebRequest does not support {0}.", "ContentLength")); }
		}

		public override string ContentType {
			get { return DefaultContentType; }
		}

		public override WebHeaderCollection Headers {
			get { return m_headers; }
		}

		public override Uri ResponseUri {
			get { return m_uri; }
		}

		public override Stream GetResponseStream () {
			return m_stream;
		}

		/// <summary>
		/// Closing the response closes the transfer stream, which disconnects the FTP client.
		/// </summary>
		public override void Close () {
			m_stream.Close ();
		}
	}


	/// <summary>
	/// Wraps the transfer stream so FTP errors surface as web errors and closing it ends the FTP
	/// session.
	/// </summary>
	internal class FtpWebRequestStream: Stream {
		private readonly Stream m_stream;
		private readonly Ftp m_ftp;

		public override int Read (byte [] buffer, int offset, int count) {
			try {
				return m_stream.Read (buffer, offset, count);
			} catch (FtpException e) {
				throw e.ToWebException ();
			}
		}

		public override void Write (byte [] buffer, int offset, int count) {
			try {
				m_stream.Write (buffer, offset, count);
			} catch (FtpException e) {
				throw e.ToWebException ();
			}
		}

		public override bool CanRead {
			get { return m_stream.CanRead; }
		}

		public override bool CanWrite {
			get { return m_stream.CanWrite; }
		}

		public override bool CanSeek {
			get { return m_stream.CanSeek; }
		}

		public override long Length {
			get { return m_stream.Length; }
		}

		public override long Position {
			get { return m_stream.Position; }
			set { m_stream.Position = value; }
		}

		public override void SetLength (long length) {
			m_stream.SetLength (length);
		}

		public override long Seek (long offset, SeekOrigin origin) {
			return m_stream.Seek (offset, origin);
		}

		public override void Flush () {
			m_stream.Flush ();
		}

		public override void Close () {
			try {
				try {
					m_stream.Close ();
				} catch (FtpException e) {
					throw e.ToWebException ();
				}
			} finally {
				// Disconnect runs even if closing the inner stream throws, so the control
				// connection is never left open.
				m_ftp.Disconnect (); // Do not invoke Dispose method now so that the return value of GetResponse can be accessed.
			}
		}

		public FtpWebRequestStream (Stream stream, Ftp ftp) {
			m_stream = stream;
			m_ftp = ftp;
		}
	}
}
