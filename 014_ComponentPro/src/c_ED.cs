/*
 * Base for TCP connections made directly or through a SOCKS4, SOCKS4A, SOCKS5 or HTTP CONNECT
 * proxy. The c_ZKA factories pick a subclass, either from the proxy type or by cloning an existing
 * instance, and copy the proxy host, port, credentials, port range and timeout into it. c_NUB
 * registers a single pending c_DD. c_XSB, c_YSB and c_VSB record and signal its outcome. The End
 * methods pass through c_WSB, which validates the handle, waits up to the timeout, clears the
 * pending slot and returns the result or rethrows. Only one operation may be pending at a time,
 * because c_JTB holds at most one.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Net.Mail;

using System.IO;

/// <summary>
/// The base socket class communicating directly or through a proxy.
/// </summary>
internal abstract class c_ED {

    private System.Net.Sockets.Socket socket;
	protected ProxyHttpConnectAuthMethod c_LSB;
    protected string c_ZSB;
    protected string c_ATB;
    protected string c_BTB;
    protected string c_CTB;
	/// <summary>
	/// Set from proxy.c_FHA in c_ZKA; it stays -1 when no proxy is configured.
	/// </summary>
	protected int c_DTB = -1;
	/// <summary>
	/// While this is PortRange.Any, c_TTB does not bind the socket to a local port.
	/// </summary>
	protected PortRange c_ETB = PortRange.Any;
	protected System.Text.Encoding c_FTB = c_MC.c_DEB;
	private int sendBufferSize = 8192;
	private int receiveBufferSize = 8192;
    /// <summary>
    /// Non-null while an operation is pending. It is cleared by c_WSB and c_RUB.
    /// </summary>
    protected IAsyncResult c_JTB;

	private static int instanceCounter;
	private readonly int instanceId;
	/// <summary>
	/// In milliseconds. It is applied as the socket send and receive timeout and as the End wait
	/// limit in c_PUB. The default of 0 means no limit in both places.
	/// </summary>
	private int timeout;

	/// <summary>
	/// Construct a new instance.
	/// </summary>
	public c_ED() {
		// The interlocked increment gives each instance a distinct id even when instances are
		// constructed on several threads at once.
		this.instanceId = System.Threading.Interlocked.Increment(ref instanceCounter);
	}

	/// <summary>
	/// Sets the encoding used by this socket.
	/// </summary>
	public System.Text.Encoding c_MTB {
		set {
			this.c_FTB = value;
		}
	}

	/// <summary>
	/// Sets the read/write timeout interval in milliseconds.
	/// </summary>
	public int c_LTB {
		set {
            this.timeout = value;
		}
	}

    public System.Net.Sockets.Socket c_NTB {
        get { return this.socket; }
    }

	/// <summary>
	/// Gets or sets the size of the send buffer in bytes.
	/// </summary>
	public int c_OTB {
        get {
            return this.sendBufferSize;
        }
		set {
			// Values below 1024 are raised to 1024, so a request for 512 stores 1024.
			this.sendBufferSize = Math.Max(1024, value);
		}
	}

	/// <summary>
	/// Gets or sets the size of the receive buffer in bytes.
	/// </summary>
	public int c_PTB {
        get {
            return this.receiveBufferSize;
        }
		set {
            this.receiveBufferSize = Math.Max(1024, value);
		}
	}

	/// <summary>
	/// The buffer sizes are applied only when c_J.c_GCA is false. NoDelay turns off Nagle batching,
	/// so short protocol messages are sent at once.
	/// </summary>
	internal System.Net.Sockets.Socket c_RTB(AddressFamily addressFamily) {
		System.Net.Sockets.Socket q = new System.Net.Sockets.Socket(addressFamily, SocketType.Stream, ProtocolType.Tcp);
		if (!c_J.c_GCA) {
			q.ReceiveBufferSize = this.receiveBufferSize;
			q.SendBufferSize = this.sendBufferSize;
		}
		q.SendTimeout = this.timeout;
		q.ReceiveTimeout = this.timeout;
		q.NoDelay = true;
		return q;
	}

	internal void c_TTB(System.Net.Sockets.Socket newSocket) {
        this.socket = newSocket;
	}

	protected void c_TTB(System.Net.Sockets.Socket newSocket, bool bindLocal) {
		// The socket is bound to a local port from the range on IPAddress.Any, but only when the
		// caller asks for it and a range other than Any is set.
		if (bindLocal && this.c_ETB != PortRange.Any) {
			this.c_ETB.c_VTB(newSocket, IPAddress.Any);
		}
        this.socket = newSocket;
	}

	/// <summary>
	/// Construct a new socket with the same settings as the supplied socket
	/// </summary>
	public static c_ED c_ZKA(c_ED source, int timeout, PortRange portRange) {
		c_ED q;
		// A direct connection copies only the buffer sizes. Other types are rebuilt through their
		// parameterless constructor with the proxy fields copied. In both cases the socket and
		// encoding are not copied, so c_FTB keeps its default.
		if (source is c_HD) {
			q = new c_HD();
			q.sendBufferSize = source.sendBufferSize;
			q.receiveBufferSize = source.receiveBufferSize;
		} else {
			q = (c_ED)Activator.CreateInstance(source.GetType());
            q.c_LSB = source.c_LSB;
            q.c_CTB = source.c_CTB;
			q.c_DTB = source.c_DTB;
            q.c_ZSB = source.c_ZSB;
            q.c_ATB = source.c_ATB;
            q.c_BTB = source.c_BTB;
			q.sendBufferSize = source.sendBufferSize;
			q.receiveBufferSize = source.receiveBufferSize;
		}
		q.c_ETB = portRange;
		q.timeout = timeout;
		return q;
	}

	/// <summary>
	/// Construct a new instance based on the Proxy class.
	/// </summary>
	public static c_ED c_ZKA(c_SD proxy, int timeout, bool bypassProxy) {
		ProxyType q = proxy.c_AUB;
		string s = proxy.c_BUB;
		// The host is checked before bypassProxy is applied, so a bypassed proxy with a blank host
		// still throws unless its type is None.
		if (q != ProxyType.None) {
			if (s == null) {
				throw new ProxySocketException("Hostname cannot be null.", ProxySocketExceptionStatus.UnknownProxyHost);
			} else if (s.Trim().Length == 0) {
				throw new ProxySocketException("Hostname cannot be empty.", ProxySocketExceptionStatus.UnknownProxyHost);
			}
		}

		// Bypassing forces the direct subclass, and the proxy fields below are left unset.
		if (bypassProxy) {
			q = ProxyType.None;
		}
		c_ED result;
        string userName, password, domain;
		switch (q) {
			case ProxyType.Socks4:
				result = new c_OD();
				break;
			case ProxyType.Socks4A:
				result = new c_PD();
				break;
			case ProxyType.Socks5:
				result = new c_RD();
				break;
			case ProxyType.HttpConnect:
                result = new c_FD();
				break;
			default:
				result = new c_HD();
				break;
		}
		result.c_ETB = proxy.c_FUB;
		result.timeout = timeout;
		result.c_FTB = proxy.c_MTB;
		if (q != ProxyType.None) {
            result.c_LSB = proxy.c_GUB;
            result.c_CTB = s;
			result.c_DTB = proxy.c_FHA;
            userName = proxy.c_JUB;
            password = proxy.c_MUB;
            domain = proxy.c_FF;
            // A null user name, password or domain is stored as an empty string.
            if (userName != null) {
                result.c_ZSB = userName;
            } else {
                result.c_ZSB = "";
            }
            if (password != null) {
                result.c_ATB = password;
            } else {
                result.c_ATB = "";
            }
            if (domain != null) {
                result.c_BTB = domain;
            } else {
                result.c_BTB = "";
            }
		}
		return result;
	}

	public abstract IAsyncResult c_SUB(string host, int port, AsyncCallback callback, object state);

	public abstract IAsyncResult c_SUB(IPEndPoint endPoint, AsyncCallback callback, object state);

    public abstract IAsyncResult c_UUB(c_ED listener, AsyncCallback callback, object state);

    public abstract IAsyncResult c_VUB(AsyncCallback callback, object state);

	protected void c_NUB(string methodName, AsyncCallback callback, object state) {
		// A second Begin call made before End or c_RUB clears the slot throws here.
		if (this.c_JTB != null) {
			throw new InvalidOperationException("Another asynchronous operation is pending.");
		}
		this.c_JTB = new c_DD(this, methodName, callback, state);
	}

	protected void c_PUB(IAsyncResult asyncResult) {
		WaitCallback WaitCallback = null;
		// A timeout of 0 or below waits without limit. On expiry the socket is closed on a pool
		// thread and a timeout is thrown.
		if (this.timeout > 0 && !asyncResult.AsyncWaitHandle.WaitOne(this.timeout, false)) {
			if (WaitCallback == null) {
				WaitCallback = delegate(object state) { System.Net.Sockets.Socket s = socket; if (s != null) s.Close(); };
			}
			// The close runs on a pool thread, so throwing the timeout does not wait for it. The
			// socket field is read into a local once, so a concurrent change cannot null it
			// between the check and the Close.
			ThreadPool.QueueUserWorkItem(WaitCallback);
			throw new ProxySocketException("An operation timed out.", ProxySocketExceptionStatus.Timeout);
		}
	}

	private object c_WSB(IAsyncResult asyncResult, string methodName) {
		if (asyncResult == null) {
			throw new ArgumentNullException("asyncResult");
		}
		c_DD q = asyncResult as c_DD;
		// The handle must be a c_DD created by this instance with the same method name. For
		// example, passing a Connect handle to the Accept End method throws ArgumentException.
		if (q == null || q.c_SSB != this || q.c_TSB != methodName) {
			throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName));
		}
		this.c_PUB(q);
		// The slot is cleared before the stored outcome is read, so an operation that failed still
		// lets the next Begin proceed.
		this.c_JTB = null;
		return q.c_WSB(methodName);
	}

	/// <summary>
	/// Ends the pending operation and wraps a SocketException in a ProxySocketException. Other
	/// exceptions are returned unchanged for the caller to throw.
	/// </summary>
	protected Exception c_RUB(Exception exception) {
		this.c_JTB = null;
		if (exception is System.Net.Sockets.SocketException) {
			return new ProxySocketException((System.Net.Sockets.SocketException)exception);
		}
		return exception;
	}

	protected void c_XSB(object result) {
		c_DD q = this.c_JTB as c_DD;
		if (q != null) {
			q.c_XSB(result);
		}
	}

	protected void c_YSB(Exception exception) {
		c_DD q = this.c_JTB as c_DD;
		if (q != null) {
			// Socket errors are stored wrapped, so End callers receive ProxySocketException rather
			// than SocketException.
			System.Net.Sockets.SocketException w = exception as System.Net.Sockets.SocketException;
			if (w == null) {
				q.c_YSB(exception);
			} else {
				q.c_YSB(new ProxySocketException(w));
			}
		}
	}

	protected void c_VSB() {
		// The c_DD invokes the user callback synchronously on the thread that calls this.
		c_DD q = this.c_JTB as c_DD;
		if (q != null) {
			q.c_VSB();
		}
	}

    /// <summary>
    /// This constructor does not assign instanceId, so it stays 0.
    /// </summary>
    public c_ED(System.Net.Sockets.Socket newSocket) {
        this.socket = newSocket;
    }

	public virtual void c_WUB(IAsyncResult asyncResult) {
		// The names "Connect", "Listen" and "Accept" must match the names passed to c_NUB,
		// otherwise c_WSB rejects the handle.
		this.c_WSB(asyncResult, "Connect");
	}

	public virtual IPEndPoint c_XUB(IAsyncResult asyncResult) {
		// The stored result is cast to IPEndPoint, so whatever completes a Listen operation must
		// record one.
		return (IPEndPoint)this.c_WSB(asyncResult, "Listen");
	}

	public virtual void c_YUB(IAsyncResult asyncResult) {
		this.c_WSB(asyncResult, "Accept");
	}

	public virtual void c_ZUB() {
	}

	/// <summary>
	/// Returns the number of buffered bytes if any are waiting. Otherwise it polls for up to 1000
	/// microseconds and returns 0 if the socket is still not readable. It returns -1 when the
	/// socket is readable but has no data, which on a TCP socket means the peer closed the
	/// connection.
	/// </summary>
	protected int c_QTB {
		get {
			try {
                int available = this.socket.Available;
				if (available > 0) {
					return available;
				}
				if (!this.socket.Poll(1000, SelectMode.SelectRead)) {
					return 0;
				}
                available = this.socket.Available;
				if (available > 0) {
					return available;
				}
				return -1;
			} catch (System.Net.Sockets.SocketException e) {
				throw new ProxySocketException(e);
			}
		}
	}
}
