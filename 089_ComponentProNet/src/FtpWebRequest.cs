/*
 * Implements WebRequest for FTP: Method chooses between download (Retr) and upload (Stor).
 * GetResponse opens a download stream and GetRequestStream opens an upload stream, each through a
 * new Ftp client that CreateClient stores in hk and ConnectAndAuthenticate logs in. The Begin
 * methods find the matching synchronous method by name through reflection and keep the resulting
 * object in pendingResult. The End methods accept only that object and then clear both
 * pendingResult and hk. Both fields are shared state guarded by locking on this. An FtpException
 * is rethrown as the exception returned by its c_63dc3e05 method, and other failures are wrapped
 * in WebException.
 */
using ComponentPro;
using ComponentPro.IO;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ComponentPro.Net;
public partial class FtpWebRequest : WebRequest
{
	/// <summary>
	/// The only two verbs. The Method setter maps GET/RETR and PUT/STOR onto them, and the getter
	/// returns the uppercase name, so after Method = "get" it reads "RETR".
	/// </summary>
	private enum RequestVerb
	{
		Retr,
		Stor
	}

	/// <summary>
	/// Each Create call returns a new FtpWebRequest for the given uri. The shared instance is
	/// exposed through Creator as an IWebRequestCreate, the type WebRequest.RegisterPrefix accepts.
	/// </summary>
	private class WebRequestCreator : IWebRequestCreate
	{
		public WebRequest Create(Uri uri)
		{
			return new FtpWebRequest(uri);
		}
	}

	private static IWebRequestCreate creator = new WebRequestCreator();

	private EventHandler<CommandResponseEventArgs> commandResponse;

	/// <summary>
	/// Passed to ConnectSync. Setting SslSecurityMode resets it to Any.
	/// </summary>
	private FtpSslExplicitAuthType sslExplicitAuthType = FtpSslExplicitAuthType.Any;

	private EventHandler<RemoteFileSystemStateChangedEventArgs> stateChanged;

	private EventHandler<FileSystemProgressEventArgs> progress;

	/// <summary>
	/// Non-null from a Begin call until the matching End call. EnsureNoPendingOperation blocks
	/// property changes while it is set, and Abort acts only while it is set.
	/// </summary>
	private global::c_bn pendingResult;

	private string contentType;

	/// <summary>
	/// Defaults to an FtpProxy. ConnectAndAuthenticate passes it to the client only when it is an
	/// FtpProxy; any other IWebProxy is stored but not used there.
	/// </summary>
	private IWebProxy proxy = new FtpProxy();

	private RequestVerb verb = RequestVerb.Retr;

	private SslSecurityMode sslSecurityMode;

	private NetworkCredential credentials;

	private WebHeaderCollection headers;

	/// <summary>
	/// In milliseconds. The setter keeps it at -1 (System.Threading.Timeout.Infinite) or at least
	/// 1000, and the constructor starts it at 60000.
	/// </summary>
	private int timeout;

	private Uri requestUri;

	private SslConfigBase sslConfig = new SslConfigBase();

	public SslSecurityMode SslSecurityMode
	{
		get
		{
			return sslSecurityMode;
		}
		set
		{
			sslSecurityMode = value;
			// Choosing a mode discards any earlier auth-type choice and returns it to Any.
			sslExplicitAuthType = FtpSslExplicitAuthType.Any;
		}
	}

	public override int Timeout
	{
		get
		{
			return timeout;
		}
		set
		{
			// Values are normalised as follows: -5 throws, 0 and -1 become -1, 500 is raised to
			// 1000, and 1500 is kept as is.
			if (value < -1)
			{
				throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
			}
			if (value < 1)
			{
				value = -1;
			}
			else if (value < 1000)
			{
				value = 1000;
			}
			timeout = value;
		}
	}

	public SslConfigBase SslConfigBase
	{
		get
		{
			return sslConfig;
		}
		set
		{
			// Null is replaced with a new default SslConfigBase, so ConnectAndAuthenticate always
			// receives a non-null configuration from this property.
			if (value == null)
			{
				value = new SslConfigBase();
			}
			sslConfig = value;
		}
	}

	public event EventHandler<CommandResponseEventArgs> CommandResponse
	{
		// Synchronized on an instance method locks on this, the same monitor used by
		// Monitor.Enter(this) elsewhere in the class, so adding a handler waits while an operation
		// holds that lock.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			commandResponse = (EventHandler<CommandResponseEventArgs>)Delegate.Combine(commandResponse, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			commandResponse = (EventHandler<CommandResponseEventArgs>)Delegate.Remove(commandResponse, value);
		}
	}

	/// <summary>
	/// Raises the event with this as the sender, not the Ftp client that fired it, so subscribers
	/// see the request object. CreateClient attaches this handler to every new client, and the
	/// other two On methods below behave the same way.
	/// </summary>
	protected virtual void OnCommandResponse(object sender, CommandResponseEventArgs e)
	{
		commandResponse?.Invoke(this, e);
	}

	public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			stateChanged = (EventHandler<RemoteFileSystemStateChangedEventArgs>)Delegate.Combine(stateChanged, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			stateChanged = (EventHandler<RemoteFileSystemStateChangedEventArgs>)Delegate.Remove(stateChanged, value);
		}
	}

	protected virtual void OnStateChanged(object sender, RemoteFileSystemStateChangedEventArgs e)
	{
		stateChanged?.Invoke(this, e);
	}

	public event EventHandler<FileSystemProgressEventArgs> Progress
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			progress = (EventHandler<FileSystemProgressEventArgs>)Delegate.Combine(progress, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			progress = (EventHandler<FileSystemProgressEventArgs>)Delegate.Remove(progress, value);
		}
	}

	protected virtual void OnProgress(object sender, FileSystemProgressEventArgs e)
	{
		progress?.Invoke(this, e);
	}

	/// <summary>
	/// Internal, so outside code gets instances through Creator. Credentials start as null, which
	/// leads to an anonymous login, and the verb starts as Retr.
	/// </summary>
	internal FtpWebRequest(Uri uri)
	{
		if (uri == null)
		{
			throw new ArgumentNullException("uri");
		}
		contentType = null;
		credentials = null;
		headers = new WebHeaderCollection();
		verb = RequestVerb.Retr;
		requestUri = uri;
		timeout = 60000;
	}

	/// <summary>
	/// Under the lock, takes the client out of hk and clears the field. It then calls Cancel after
	/// releasing the lock, so the lock is not held during cancellation. It does nothing unless an
	/// asynchronous operation is pending and a client exists, so a synchronous GetResponse on its
	/// own is not cancelled.
	/// </summary>
	public override void Abort()
	{
		Ftp ftp = null;
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(this, ref lockTaken);
			if (pendingResult == null || hk == null)
			{
				return;
			}
			ftp = hk;
			hk = null;
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		ftp.Cancel();
	}

	/// <summary>
	/// Rejects the call if any operation is in progress, whether asynchronous (pendingResult) or
	/// synchronous (hk), and requires the Stor verb. A Retr request fails here at once rather than
	/// at End.
	/// </summary>
	public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(this, ref lockTaken);
			if (pendingResult != null || hk != null)
			{
				throw new InvalidOperationException("Another operation is pending.");
			}
			if (verb != RequestVerb.Stor)
			{
				throw new ProtocolViolationException("Cannot send data with this verb-type.");
			}
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		// Finds GetRequestStream by its name through reflection, so renaming that method breaks
		// this lookup.
		pendingResult = new global::c_bn(this, typeof(FtpWebRequest).GetMethod("GetRequestStream"), callback, state, new object[0]);
		pendingResult.c_a15dad3c();
		return pendingResult;
	}

	/// <summary>
	/// Does not check the verb. With Stor, the GetResponse method found by name returns an empty
	/// response without connecting.
	/// </summary>
	public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(this, ref lockTaken);
			if (pendingResult != null || hk != null)
			{
				throw new InvalidOperationException("Another operation is pending.");
			}
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		pendingResult = new global::c_bn(this, typeof(FtpWebRequest).GetMethod("GetResponse"), callback, state, new object[0]);
		pendingResult.c_a15dad3c();
		return pendingResult;
	}

	/// <summary>
	/// Monitor is reentrant, so the property setters that already hold the lock can call this
	/// without blocking. Only pendingResult is checked, so properties can still change during a
	/// synchronous GetResponse or GetRequestStream.
	/// </summary>
	private void EnsureNoPendingOperation()
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(this, ref lockTaken);
			if (pendingResult != null)
			{
				throw new InvalidOperationException("Cannot set the property while operation is pending.");
			}
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(this);
			}
		}
	}

	/// <summary>
	/// Requires that CreateClient has already set hk. The request Timeout is copied to the client
	/// only when no asynchronous operation is pending. It connects to the host and port from the
	/// URI. A null Credentials logs in as "anonymous" with "guest", and the transfer type is then
	/// set to binary.
	/// </summary>
	private void ConnectAndAuthenticate()
	{
		if (pendingResult == null)
		{
			hk.Timeout = Timeout;
		}
		if (proxy is FtpProxy)
		{
			hk.Proxy = (FtpProxy)proxy;
		}
		hk.ConnectSync(requestUri.Host, requestUri.Port, sslConfig, sslSecurityMode, sslExplicitAuthType, null);
		if (credentials == null)
		{
			hk.Authenticate("anonymous", "guest");
		}
		else
		{
			hk.Authenticate(credentials.UserName, credentials.Password);
		}
		hk.TransferType = FileTransferType.Binary;
	}

	/// <summary>
	/// Callers hold the lock here, so the hk check and assignment happen together. A second
	/// operation started while one is active throws instead of replacing the client.
	/// </summary>
	private void CreateClient()
	{
		if (hk != null)
		{
			throw new InvalidOperationException("Another operation is pending.");
		}
		hk = new Ftp();
		hk.CommandResponse += OnCommandResponse;
		hk.Progress += OnProgress;
		hk.StateChanged += OnStateChanged;
	}

	/// <summary>
	/// Accepts only the object currently held in pendingResult. Any other object, or a second End
	/// call after pendingResult was cleared, throws ArgumentException. The value that comes back is
	/// treated as an error if it is an Exception, and otherwise as the stream.
	/// </summary>
	public override Stream EndGetRequestStream(IAsyncResult asyncResult)
	{
		global::c_bn obj = asyncResult as global::c_bn;
		if (obj != null && pendingResult == obj)
		{
			object obj3 = obj.c_e9274cd1(this, typeof(FtpWebRequest).GetMethod("GetRequestStream"));
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(this, ref lockTaken);
				// Clearing both fields lets a new Begin call pass its in-progress check.
				pendingResult = null;
				hk = null;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			Exception ex = obj3 as Exception;
			if (ex == null)
			{
				return (global::c_i)obj3;
			}
			FtpException ex2 = ex as FtpException;
			if (ex2 != null)
			{
				throw ex2.c_63dc3e05();
			}
			// Failures that are not FtpException are reported as a WebException with status
			// RequestCanceled.
			throw new WebException("Asynchronous call exception.", ex, WebExceptionStatus.RequestCanceled, null);
		}
		throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", "GetRequestStream"));
	}

	public override WebResponse EndGetResponse(IAsyncResult asyncResult)
	{
		global::c_bn obj = asyncResult as global::c_bn;
		if (obj != null && pendingResult == obj)
		{
			object obj3 = obj.c_e9274cd1(this, typeof(FtpWebRequest).GetMethod("GetResponse"));
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(this, ref lockTaken);
				pendingResult = null;
				hk = null;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			Exception ex = obj3 as Exception;
			if (ex == null)
			{
				return (FtpWebResponse)obj3;
			}
			FtpException ex2 = ex as FtpException;
			if (ex2 != null)
			{
				throw ex2.c_63dc3e05();
			}
			throw new WebException("Asynchronous call exception.", ex, WebExceptionStatus.RequestCanceled, null);
		}
		throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", "GetResponse"));
	}

	/// <summary>
	/// Checks the verb and creates the client under the lock, then connects and opens the upload
	/// stream outside it. The upload goes to the URI's path and query.
	/// </summary>
	public override Stream GetRequestStream()
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(this, ref lockTaken);
			if (verb != RequestVerb.Stor)
			{
				throw new ProtocolViolationException("Cannot send data with this verb-type.");
			}
			CreateClient();
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		Stream stream = null;
		try
		{
			ConnectAndAuthenticate();
			stream = hk.GetUploadStream(requestUri.PathAndQuery);
			return new global::c_i(stream, hk);
		}
		catch (FtpException ex)
		{
			throw ex.c_63dc3e05();
		}
		catch (Exception ex2)
		{
			// Any failure that is not an FtpException becomes ConnectFailure, even if it happened
			// after the connection was made.
			throw new WebException(ex2.Message, ex2, WebExceptionStatus.ConnectFailure, null);
		}
		finally
		{
			// A null stream means connecting, logging in or opening the stream failed. In that
			// case the client is disposed and hk is cleared, so a later call can create a new one.
			if (stream == null)
			{
				bool lockTaken2 = false;
				try
				{
					System.Threading.Monitor.Enter(this, ref lockTaken2);
					if (hk != null)
					{
						hk.Dispose();
						hk = null;
					}
				}
				finally
				{
					if (lockTaken2)
					{
						System.Threading.Monitor.Exit(this);
					}
				}
			}
		}
	}

	public override WebResponse GetResponse()
	{
		bool lockTaken = false;
		try
		{
			System.Threading.Monitor.Enter(this, ref lockTaken);
			// For an upload, returns an empty read-only response without contacting the server,
			// because the data is sent through GetRequestStream instead.
			if (verb == RequestVerb.Stor)
			{
				return new FtpWebResponse(new MemoryStream(new byte[0], writable: false), requestUri);
			}
			if (verb != RequestVerb.Retr)
			{
				throw new ProtocolViolationException("Cannot send data with this verb-type.");
			}
			CreateClient();
		}
		finally
		{
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		Stream stream = null;
		try
		{
			// Downloads from the URI's path and query. The response wraps the stream together with
			// the client.
			ConnectAndAuthenticate();
			stream = hk.GetDownloadStream(requestUri.PathAndQuery);
			return new FtpWebResponse(new global::c_i(stream, hk), requestUri);
		}
		catch (FtpException ex)
		{
			throw ex.c_63dc3e05();
		}
		catch (Exception ex2)
		{
			throw new WebException(ex2.Message, ex2, WebExceptionStatus.ConnectFailure, null);
		}
		finally
		{
			if (stream == null)
			{
				bool lockTaken2 = false;
				try
				{
					System.Threading.Monitor.Enter(this, ref lockTaken2);
					if (hk != null)
					{
						hk.Dispose();
						hk = null;
					}
				}
				finally
				{
					if (lockTaken2)
					{
						System.Threading.Monitor.Exit(this);
					}
				}
			}
		}
	}

	/// <summary>
	/// Both the getter and the setter throw NotSupportedException.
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

	public override string ContentType
	{
		get
		{
			return contentType;
		}
		set
		{
			contentType = value;
		}
	}

	public static IWebRequestCreate Creator => creator;

	/// <summary>
	/// Null selects the anonymous login in ConnectAndAuthenticate.
	/// </summary>
	public override ICredentials Credentials
	{
		get
		{
			return credentials;
		}
		set
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(this, ref lockTaken);
				// The type check runs before the pending check, so a wrong credential type throws
				// NotSupportedException even while an operation is pending.
				if (value != null && !(value is NetworkCredential))
				{
					throw new NotSupportedException("Unsupported credential type.");
				}
				EnsureNoPendingOperation();
				credentials = (NetworkCredential)value;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}
	}

	public override WebHeaderCollection Headers
	{
		get
		{
			return headers;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(this, ref lockTaken);
				// Null is rejected before the lock is taken. A change during an asynchronous
				// operation throws.
				EnsureNoPendingOperation();
				headers = value;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}
	}

	public override string Method
	{
		get
		{
			return verb.ToString().ToUpper();
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(this, ref lockTaken);
				EnsureNoPendingOperation();
				// Matching is case-insensitive, so "put" selects Stor just as "STOR" does.
				switch (value.ToUpper())
				{
				case "GET":
				case "RETR":
					verb = RequestVerb.Retr;
					break;
				case "PUT":
				case "STOR":
					verb = RequestVerb.Stor;
					break;
				default:
					// The message has no placeholder, so the rejected value does not appear in the
					// text.
					throw new ArgumentException(string.Format("Unsupported verb-type.", value));
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}
	}

	/// <summary>
	/// Always returns false, and the setter ignores whatever is assigned.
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

	public override IWebProxy Proxy
	{
		get
		{
			return proxy;
		}
		set
		{
			// Null throws, but any IWebProxy type is stored.
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			proxy = value;
		}
	}

	public override Uri RequestUri => requestUri;
}
